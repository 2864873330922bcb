namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Dragable gameObjects parent types
    /// </summary>
    public enum ParentType { Default, ForceGroup, ForceScroll, ForceVoid }
}
