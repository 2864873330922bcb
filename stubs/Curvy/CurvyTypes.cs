// Stand-in for Curvy's metadata interface, Generator types and DevTools' SectionAttribute (FluffyUnderware), used by src only as types.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public interface ICurvyMetadata
    {
    }
}

namespace FluffyUnderware.Curvy.Generator
{
    public class CGModule : MonoBehaviour
    {
    }

    public class CGData
    {
    }

    public class CGModuleInputSlot
    {
    }

    public class CGModuleOutputSlot
    {
    }

    public class CGDataRequestParameter
    {
    }
}

namespace FluffyUnderware.DevTools
{
    /// <summary>Inspector grouping of the fields that follow.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public class SectionAttribute : System.Attribute
    {
        public readonly string Label;
        public readonly bool Expanded;
        public readonly bool Sort;
        public readonly int SortOrder;

        public SectionAttribute(string label, bool expanded = true, bool sort = false, int sortOrder = 0)
        {
            Label = label;
            Expanded = expanded;
            Sort = sort;
            SortOrder = sortOrder;
        }
    }
}
