/*
 * Forwards drag and scroll events from this object to a parent scroll view, so content that
 * catches those events still scrolls it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ScrollRectNoDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{

    public ScrollRect MainScroll;

    public void Start()
    {
        // An inspector value wins. Otherwise the nearest ScrollRect on this object or its parents
        // is used, then a ScrollRectEx. If none is found, every handler below throws.
        if (MainScroll == null)
        {
            MainScroll = transform.GetComponentInParent<ScrollRect>();
        }
        if (MainScroll == null)
        {
            MainScroll = transform.GetComponentInParent<ScrollRectEx>();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        MainScroll.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        MainScroll.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        MainScroll.OnEndDrag(eventData);
    }

    public void OnScroll(PointerEventData data)
    {
        MainScroll.OnScroll(data);
    }
}
