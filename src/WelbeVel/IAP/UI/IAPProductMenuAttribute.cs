using System;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Tells the editor which IAPProduct type a button class accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IAPProductMenuAttribute : Attribute
    {
        public readonly Type ProductType;

        public IAPProductMenuAttribute(Type p_productType)
        {
            ProductType = p_productType;
        }
    }
}
