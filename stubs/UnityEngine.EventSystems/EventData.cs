// Stand-in for UnityEngine.EventSystems: UIBehaviour, PointerEventData and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Handlers receive only the pointer position; Unity's PointerEventData also carries the
    /// button, delta, press position, click count and raycast results.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position;

        // Canvases are screen-space overlays here, which press without a camera.
        public Camera pressEventCamera => null;
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
