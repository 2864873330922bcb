using System;
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Draws an int field as a multi-select mask over the strings a static method returns; the
    /// flags and list fields name where the drawer keeps the mask and the chosen entries.
    /// </summary>
    public class MultiSelectionPopupAttribute : PropertyAttribute
    {
        public readonly Type SourceType;
        public readonly string MethodName;
        public readonly string FlagsField;
        public readonly string ListField;

        public MultiSelectionPopupAttribute(Type p_sourceType, string p_methodName, string p_flagsField, string p_listField)
        {
            SourceType = p_sourceType;
            MethodName = p_methodName;
            FlagsField = p_flagsField;
            ListField = p_listField;
        }
    }
}
