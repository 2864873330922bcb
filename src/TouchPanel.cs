/*
 * Turns pointer drags on a UI panel into a decaying force. OnDrag adds the scaled delta to force
 * and forwards the raw drag to EventManager. Update multiplies force by Drag each frame and sends
 * its x and y to EventManager whenever the force changed. Pointer down and up raise the OnTouch
 * and OnRelease events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    Vector2 origin;

    public UnityEvent OnTouch;

	public UnityEvent OnRelease;

	public bool UniformDrag;
	public float Drag = 0.98f;
	public float Multiplier = 1f;

	Vector2 force = Vector2.zero;

	Camera cam;

	void Awake ()
	{
		cam = Camera.main;
	}

	#region IDragHandler implementation

	public virtual void OnDrag (PointerEventData eventData)
	{
		if (UniformDrag)
		{
			// With UniformDrag the delta is turned into viewport units, fractions of the camera
			// view, so the force doesn't depend on screen resolution.
			Vector2 vpdelta = cam.ScreenToViewportPoint (eventData.delta);
			// Unscaled delta time keeps drag input working while Time.timeScale is 0.
			force += vpdelta * Time.unscaledDeltaTime * Multiplier;
		}

		else
		{
			force += eventData.delta * Time.unscaledDeltaTime * Multiplier;
		}

		EventManager.DragInputBattleMap(eventData.position, eventData.delta);
	}
	#endregion

	#region IPointerDownHandler implementation
	public virtual void OnPointerDown (PointerEventData eventData)
	{
		origin = eventData.position;

		// The battle map hears of the touch only when OnTouch is assigned.
		if (OnTouch != null)
		{
			OnTouch.Invoke ();
			EventManager.TouchInputBattleMap(eventData.position);
		}
	}
	#endregion

	#region IPointerUpHandler implementation
	public virtual void OnPointerUp (PointerEventData eventData)
	{
		if (OnRelease != null)
		{
			OnRelease.Invoke ();
		}
	}
	#endregion

	Vector2 prevDrag=Vector2.zero;
	protected virtual void Update ()
	{
		// Decay is applied per frame, not per second. With Drag 0.98 the force halves in about 34
		// frames.
		force *= Drag;

		// prevDrag holds the last force sent, so an unchanged force is not sent again.
		if (force != prevDrag)
		{
			EventManager.UpdateXAcceleration(force.x);
			EventManager.UpdateYAcceleration(force.y);
			prevDrag = force;
		}
	}
}
