/*
 * When an ally ship dies, reports the kill through EventManager. If the ship has an AllyShip,
 * disables it and each EnemyFireable on it, then plays its Death sequence. When that ends, the
 * ship is recycled through its visibility listener and destroyed.
 */
using UnityEngine;
using WelbeVel.Utility;

/// <summary>
/// Health component
/// </summary>
public class AllyHealth : Health
{
    public override void ResetHealth()
    {
        base.ResetHealth();
    }

    protected override void Death()
    {
        base.Death();
        EventManager.AllyKilled(transform);
        SinkShip();
    }

    void SinkShip()
    {
        var allyShip = GetComponent<AllyShip>();
        if (allyShip == null) return;
        GetComponent<AllyShip>().enabled = false;
        var fireables = GetComponents<EnemyFireable>();
        for (int i = 0; i < fireables.Length; i++)
        {
            fireables[i].enabled = false;
        }
        GetComponent<Death>().DoDeath(SinkComplete);
    }

    private void SinkComplete()
    {
        GetComponent<IsShipVisibleListener>().Recycle();
        UnityEngine.Object.Destroy(gameObject);
    }

}
