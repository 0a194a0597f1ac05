// Stand-in for UnityEngine.UI's layout (ScrollRect, GridLayoutGroup): a drag moves the content; layout is not computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Content follows the pointer one to one, with no bounds, elasticity, inertia or wheel
    /// scrolling, unlike Unity; GridLayoutGroup arranges nothing.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        Vector2 pointerStart, contentStart;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            pointerStart = eventData.position;
            contentStart = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition = contentStart + eventData.position - pointerStart;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData data)
        {
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 spacing;
    }
}
