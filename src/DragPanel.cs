/*
 * Turns horizontal pointer drags into one force value that decays after release and is broadcast
 * whenever it changes. Pointer down zeroes the force and sets the dragging flag, and each drag
 * event adds its frame-scaled horizontal delta. Pointer up clears the flag, after which Update
 * multiplies the force by Drag every frame. Update invokes OnForceChanged only when the force
 * differs from the last value it broadcast.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DragPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [Serializable]
    public class OnDragEvent : UnityEvent<float> { }
    /// <summary>
    /// Per-frame decay factor applied while not dragging; with 0.98 a force of 10 becomes 9.8 after
    /// one frame and about 1.3 after 100 frames.
    /// </summary>
    public float Drag = 0.98f;

    public float Multiplier = 1f;
    public UnityEvent OnTouch;
    public UnityEvent OnRelease;
    public OnDragEvent OnForceChanged;
    private float force = 0;
    private float prevDrag = 0;
    private int prevSign = 1;
    private bool isDragging;

    public virtual void OnDrag(PointerEventData eventData)
    {
        // Uses unscaled frame time so the amount does not depend on Time.timeScale.
        float dragAmount = eventData.delta.x * Time.unscaledDeltaTime * Multiplier;

        // prevDrag holds the force Update last broadcast; when its magnitude exceeds the new step,
        // the accumulated force restarts, e.g. prevDrag 5 and dragAmount 0.3 leave force at 0.3.
        if (Mathf.Abs(prevDrag) > Mathf.Abs(dragAmount))
        {
            force = 0;
        }
            force += dragAmount;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (OnTouch != null)
            OnTouch.Invoke();

        force = 0;
        isDragging = true;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (OnRelease != null)
            OnRelease.Invoke();

        isDragging = false;
    }

    protected virtual void Update()
    {
        //slowly bring force to zero
        if (!isDragging)
        {
            force *= Drag;
        }

        //update what ever uses the drag panel
        if (force != prevDrag)
        {
            if (OnForceChanged != null)
                OnForceChanged.Invoke(force);

            prevDrag = force;
        }
    }
}
