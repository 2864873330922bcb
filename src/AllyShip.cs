using UnityEngine;
using WelbeVel.Utility;

/// <summary>
/// A friendly AI ship: registers as an ally and fires allied (PlayerFire) shells.
/// </summary>
public class AllyShip : Enemy
{
    /// <summary>
    /// A disabled ally (sinking) stops its guns too.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        AllyFireable[] guns = GetComponents<AllyFireable>();
        for (int i = 0; i < guns.Length; i++)
        {
            guns[i].enabled = false;
        }
    }

    protected override void Register()
    {
        EventManager.RegisterAlly(transform);
    }

    protected override Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<AllyFireable>();
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"), LayerMask.NameToLayer("Guns"));
        AddVisibility(go);
    }
}
