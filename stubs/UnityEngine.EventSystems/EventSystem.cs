// Stand-in for UnityEngine.EventSystems.EventSystem: each frame sends the mouse's pointer events to the UI object under it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only the left mouse button is read, with no touch, pointer-up or scroll events, which Unity
    /// does send. Hits are found by walking every live canvas and ordering graphics by sibling
    /// path, not by Unity's raycasters and canvas sort order.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        static GameObject over;
        static MonoBehaviour hovered, pressed, dragged;
        static bool dragging;
        static Vector2 pressPosition, lastPosition;

        static EventSystem()
        {
            Engine.PreUpdate += Process;
        }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
                current = null;
        }

        public bool IsPointerOverGameObject()
        {
            return over != null;
        }

        static void Process()
        {
            over = null;
            if (current == null || !current.isActiveAndEnabled)
                return;
            var data = new PointerEventData { position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
            over = Raycast(data.position);

            // Enter and exit go only to the nearest enter handler, and exit only if that same
            // behaviour handles it; Unity notifies every handler along the hierarchy.
            var enter = Handler<IPointerEnterHandler>(over);
            if (enter != hovered)
            {
                if (hovered != null)
                    (hovered as IPointerExitHandler)?.OnPointerExit(data);
                hovered = enter;
                (enter as IPointerEnterHandler)?.OnPointerEnter(data);
            }

            if (Input.GetMouseButtonDown(0))
            {
                (Handler<IPointerDownHandler>(over) as IPointerDownHandler)?.OnPointerDown(data);
                pressed = Handler<IPointerClickHandler>(over);
                dragged = Handler<IDragHandler>(over);
                dragging = false;
                pressPosition = data.position;
            }
            else if (dragged != null)
            {
                // As in Unity, a drag starts once the pointer has moved 10 pixels, and it cancels the click.
                if (!dragging && Vector2.Distance(data.position, pressPosition) >= 10)
                {
                    dragging = true;
                    pressed = null;
                    (dragged as IBeginDragHandler)?.OnBeginDrag(data);
                }
                if (dragging && data.position != lastPosition)
                    ((IDragHandler)dragged).OnDrag(data);
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (pressed != null && pressed == Handler<IPointerClickHandler>(over))
                    ((IPointerClickHandler)pressed).OnPointerClick(data);
                if (dragging && dragged != null)
                    (dragged as IEndDragHandler)?.OnEndDrag(data);
                pressed = dragged = null;
                dragging = false;
            }
            lastPosition = data.position;
        }

        // The topmost raycast target under the point: a canvas graphic's world position is in screen pixels.
        static GameObject Raycast(Vector2 point)
        {
            Graphic top = null;
            foreach (var graphic in Physics.Live<Canvas>().SelectMany(canvas => canvas.GetComponentsInChildren<Graphic>()).Distinct())
            {
                var rt = graphic.rectTransform;
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || rt == null)
                    continue;
                Rect rect = rt.rect;
                Vector3 position = rt.position, scale = rt.lossyScale;
                float x = (point.x - position.x) / scale.x, y = (point.y - position.y) / scale.y;
                if (x >= rect.x && x <= rect.x + rect.width && y >= rect.y && y <= rect.y + rect.height
                    && BlocksRaycasts(rt) && (top == null || Above(rt, top.rectTransform)))
                    top = graphic;
            }
            return top == null ? null : top.gameObject;
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                    return false;
            }
            return true;
        }

        // Drawn later, so on top: a later sibling on the first differing level, or a descendant.
        static bool Above(Transform a, Transform b)
        {
            var pa = SiblingPath(a);
            var pb = SiblingPath(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
            {
                if (pa[i] != pb[i])
                    return pa[i] > pb[i];
            }
            return pa.Count > pb.Count;
        }

        static List<int> SiblingPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent)
                path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        // The nearest enabled handler of T on the object or its parents, as Unity looks it up.
        static MonoBehaviour Handler<T>(GameObject go)
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                foreach (var behaviour in t.GetComponents<MonoBehaviour>())
                {
                    if (behaviour is T && behaviour.isActiveAndEnabled)
                        return behaviour;
                }
            }
            return null;
        }
    }
}
