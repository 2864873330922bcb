using UnityEngine;

/// <summary>
/// ship Visibility listener.
/// </summary>
public class IsShipVisibleListener : MonoBehaviour
{

    /// <summary>
    /// current ship.
    /// </summary>
	private Transform Currentship;

    private IsShipVisible curShip;
    
    protected Database.Ship shipData;

    private Transform destroyedShip;

    private GameObject shipPrefab;

    private GameObject placeholderPrefab;

    /// <summary>
    /// Shows if this level block is visible to the player.
    /// </summary>
    [HideInInspector]
    public bool VisibilityState;

    private System.Action<GameObject> setLayer;

    private bool isAlive = true;

    void Start()
    {
        // Ships without Health are never marked dead and keep swapping.
        if(base.transform.root.GetComponent<Health>() != null)
            base.transform.root.GetComponent<Health>().OnDeath += isShipDead;
        
    }

    /// <summary>
    /// When the object has been disabled.
    /// Unsubscribe from the ship's visibility events.
    /// </summary>
    private void OnDisable()
    {
        if (curShip != null)
        {
            curShip.BecameInVisible -= this.IsInvisible;
            curShip.BecameVisible -= IsVisible;
        }
    }

    public void Recycle()
    {              
        ResetShip();

        EventManager.ShipRecycle(Currentship);
    }

    private void ResetShip()
    {
        if(curShip == null)
            return;
        
        // Only one visibility handler is subscribed at a time, but VisibilityState may already
        // hold the new state, so both are removed.
        curShip.BecameInVisible -= this.IsInvisible;
        curShip.BecameVisible -= IsVisible;
    }

    /// <summary>
    /// Request an enemy from the enemymanager to fill and reset our spawningpoint.
    /// Unsubsribes from visibility events too.
    /// </summary>
    void ToggleVisibility()
    {      
        if(this == null)
        {
            curShip.BecameInVisible -= this.IsInvisible;
            curShip.BecameVisible -= IsVisible;
            return;
        }

        // The current instance goes back to the pool before a replacement is requested.
        if(Currentship != null)
        {
            ResetShip();
            EventManager.ShipRecycle(Currentship);
        }

        GameObject enemy = null;

        // Visible slots get the full ship, hidden ones a placeholder.
        if(VisibilityState)
            enemy = EventManager.RequestEnemy(shipPrefab);
        else
            enemy = EventManager.RequestEnemy(placeholderPrefab);

        if(enemy != null)
        {            
            enemy.transform.SetParent (transform); // set us as parent
            enemy.transform.localPosition = Vector3.zero;
            enemy.transform.localEulerAngles = Vector3.zero;            
                
            Currentship = enemy.transform;
            curShip = enemy.GetComponentInChildren<IsShipVisible>();

            // Without IsShipVisible the new instance gets no layer set and will never swap again.
            if(curShip == null)
                return;

            if(setLayer != null)
                setLayer(this.gameObject);
              
            // Listens only for the opposite transition, invisible on a real ship and visible on a
            // placeholder.
            if(VisibilityState)
                curShip.BecameInVisible += this.IsInvisible;
            else
                curShip.BecameVisible += IsVisible;              
        }      
    }

    public void IsVisible()
    {
        SetVisibility(true);
    }

    public void IsInvisible()
    {
        SetVisibility(false);
    }

    public void SetVisibility(bool state)
    {
        // After death the slot keeps its current object.
        if(!isAlive)
            return;

        // Repeated reports of the same state do not swap the object.
        if(VisibilityState == state) // if the visibility is unchanged
            return;
        
        VisibilityState = state;

        ToggleVisibility();
    }

    public void SetShipPrefabs(GameObject ship, GameObject placeholder, System.Action<GameObject> action)
    {
        shipPrefab = ship;
        placeholderPrefab = placeholder;
        this.setLayer = action;
               
        // Fills the slot at once; VisibilityState starts false, so the first object is a
        // placeholder.
        ToggleVisibility();
    }

    void isShipDead()
    {
        isAlive = false;
    }
}
