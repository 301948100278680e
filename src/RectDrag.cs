/*
 * Forwards Unity's pointer and drag events on this object to callbacks registered by other code.
 * It passes only the pointer id, so several touches can be told apart, plus the screen position
 * for down, begin-drag and drag. Each event has its own multicast delegate, and an event with no
 * listener is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The drawing area's pointer events, passed on as pointer ids and screen positions.
/// </summary>
public class RectDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Action<int, Vector2> OnPointerDownListener;
    private Action<int> OnPointerUpListener;
    private Action<int> OnPointerExitListener;
    private Action<int, Vector2> OnBeginDragListener;
    private Action<int, Vector2> OnDraggingListener;
    private Action<int> OnFinishDragListener;

    public void AddPointerDownListener(Action<int, Vector2> pListener)
    {
        // Removing first makes each Add idempotent: adding the same delegate twice still fires it
        // once per event. There is no remove method, so listeners stay for the object's lifetime.
        OnPointerDownListener -= pListener;
        OnPointerDownListener += pListener;
    }

    public void AddPointerUpListener(Action<int> pListener)
    {
        OnPointerUpListener -= pListener;
        OnPointerUpListener += pListener;
    }

    public void AddPointerExitListener(Action<int> pListener)
    {
        OnPointerExitListener -= pListener;
        OnPointerExitListener += pListener;
    }

    public void AddBeginDragListener(Action<int, Vector2> pListener)
    {
        OnBeginDragListener -= pListener;
        OnBeginDragListener += pListener;
    }

    public void AddDraggingListener(Action<int, Vector2> pListener)
    {
        OnDraggingListener -= pListener;
        OnDraggingListener += pListener;
    }

    public void AddFinishDragListener(Action<int> pListener)
    {
        OnFinishDragListener -= pListener;
        OnFinishDragListener += pListener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Up, exit and end-drag pass only the pointer id, so listeners must track positions from
        // the down and drag calls.
        if (OnPointerDownListener != null)
            OnPointerDownListener(eventData.pointerId, eventData.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnPointerUpListener != null)
            OnPointerUpListener(eventData.pointerId);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnPointerExitListener != null)
            OnPointerExitListener(eventData.pointerId);
    }

    /// <summary>
    /// Unity sends begin-drag only after the pointer moves past the EventSystem's drag threshold,
    /// so a tap gives down and up with no drag calls in between.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnBeginDragListener != null)
            OnBeginDragListener(eventData.pointerId, eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDraggingListener != null)
            OnDraggingListener(eventData.pointerId, eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnFinishDragListener != null)
            OnFinishDragListener(eventData.pointerId);
    }
}
