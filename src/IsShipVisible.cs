using UnityEngine;

/// <summary>
/// ship Visibility is used to detect when a ship can be seen by the player camera.
/// </summary>
public class IsShipVisible : MonoBehaviour {
    /// <summary>
    /// Event for when visible.
    /// </summary>
    public event EventManager.Event BecameVisible;

    /// <summary>
    /// Event for when invisible.
    /// </summary>
    public event EventManager.Event BecameInVisible;

	/// <summary>
	/// Raises the became visible event.
    /// invoke BecameVisble
    /// invoke ShipBecameVisible with ship transform
	/// </summary>
	public void OnBecameVisible()
	{
	    // Reports the root, so a renderer on a child stands for the whole ship.
	    if (BecameVisible != null)
		    BecameVisible();
        EventManager.ShipBecameVisible(this.transform.root);
	}

	/// <summary>
	/// Raises the became in visible event.
    /// invoke BecameInvisble
    /// invoke ShipBecameInvisible with ship transform
	/// </summary>
	public void OnBecameInvisible()
	{
	    if(BecameInVisible != null)
		    BecameInVisible();
        EventManager.ShipBecameInvisible(this.transform.root);
	}

    /// <summary>
    /// When the object has been disabled.
    /// Call the ShipBecameInvisible call.
    /// </summary>
    private void OnDisable()
    {
        // A disabled or destroyed ship gets no OnBecameInvisible, so it is reported here so
        // listeners stop treating it as seen.
        EventManager.ShipBecameInvisible(this.transform.root);
    }

    /// <summary>
    /// When the object has been destroyed.
    /// Call the ShipBecameInvisible call.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.ShipBecameInvisible(this.transform.root);
    }
}
