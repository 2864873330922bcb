/*
 * Serializable UnityEvent types that carry a purchased product, a failure message with its
 * product, or an initialization failure message.
 */
using System;
using UnityEngine.Events;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP
{
    [Serializable]
    public class OnProductPurchaseEvent : UnityEvent<IAPProduct>
    {
    }

    [Serializable]
    public class OnFailPurchaseProductEvent : UnityEvent<string, IAPProduct>
    {
    }

    [Serializable]
    public class OnInitializeFailEvent : UnityEvent<string>
    {
    }
}
