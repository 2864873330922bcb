/*
 * Finds a descendant transform by name. It first tries Transform.Find on the direct children, then
 * recurses depth-first into each child in turn, and returns the first match or null.
 */
using UnityEngine;

public static class TransformDeepChildExtension
{
    public static UnityEngine.Transform FindDeepChild(this UnityEngine.Transform aParent, string aName)
    {
        UnityEngine.Transform result = aParent.Find(aName);
        if (result != null)
            return result;
        foreach (UnityEngine.Transform child in aParent)
        {
            result = child.FindDeepChild(aName);
            if (result != null)
                return result;
        }
        return null;
    }

}
