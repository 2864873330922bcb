using System;
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Marks a string or int field as a slot-and-key registration id. With a type and a method
    /// name, the popup lists the strings that static method returns.
    /// </summary>
    public class RegistrationIDAttribute : PropertyAttribute
    {
        public readonly Type SourceType;
        public readonly string MethodName;

        public RegistrationIDAttribute()
        {
        }

        public RegistrationIDAttribute(Type p_sourceType, string p_methodName)
        {
            SourceType = p_sourceType;
            MethodName = p_methodName;
        }
    }
}
