/*
 * Declares gameplay contracts with no implementation: weapon firing state, directional movement,
 * pooled scroll-list entries, ad display with fail and close events, key typing, networked ship
 * ownership, and tactical attack and damage interfaces.
 */
using BehaviorDesigner.Runtime.Tactical;
using System.Collections.Generic;
using UnityEngine;

public interface IFireLoad
{
    bool IsReloading { get; }
    bool IsFiring { get; }
    void Use(Transform target);
}

public interface IDirectionMover
{
    float Speed { get; set; }
    Vector3 Direction { get; set; }
    Vector3 Gravity { get; set; }
}

public interface IPooledScrollRectElement<T>
{
    /// <summary>
    /// The callback receives a MenuPart&lt;T&gt;, so an element reports back with the same item
    /// type T that its Setup list holds.
    /// </summary>
    void SetCallBack(System.Action<MenuPart<T>> cb);
    void Setup(int placement, List<T> ScrollListData);
    int GetIndex();
}

public interface IShowAd
{
    void Show();
    void InvokeClose();
    void Preload();
    event System.Action OnFailCallBack;
    event System.Action OnCloseCallBack;
    void ClearFailCallBack();
    void ClearCloseCallBack();
}

public interface IKey
{
    string GetKeyType();
}

// Network Related

    public interface INetworkShipController
{
    bool IsMaster { get; set; }
    string GetNetworkID { get; set; }
    void SetAsMaster();
    void TryToInitNetworkGameObject();
}

namespace BehaviorDesigner.Runtime.Tactical
{
    public interface IAttackAgent
    {
        float AttackDistance();
        bool CanAttack();
        float AttackAngle();
        void Attack(Vector3 targetPosition);
    }

    public interface IDamageable
    {
        void Damage(float amout);
        bool IsAlive();
    }
}
