// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, VertexHelper): they keep their state and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// SetNativeSize, the dirty calls and OnPopulateMesh do nothing; Unity resizes the rect and
    /// rebuilds the mesh.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
