using System;
using UnityEngine;

namespace WelbeVel.Tools
{
    /// <summary>
    /// Draws each string as a popup of the names of the subclasses of BaseType.
    /// </summary>
    public class TypePopupAttribute : PropertyAttribute
    {
        public readonly Type BaseType;

        public TypePopupAttribute(Type p_baseType)
        {
            BaseType = p_baseType;
        }
    }
}
