/*
 * A UI Graphic that generates no geometry, so it shows nothing while still being a raycast target.
 */
using UnityEngine;
using UnityEngine.UI;

public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty()
    {
    }

    public override void SetVerticesDirty()
    {
    }

    /// <summary> Probably the most important bit. If you dont clear the mesh here, Unity will draw whatever shape it has. By clearing it, you wont see anything! </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
