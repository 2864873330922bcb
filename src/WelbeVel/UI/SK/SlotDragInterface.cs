namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Non-generic marker of every SlotDrag&lt;T&gt;, so slots of any item type can be told apart
    /// from other droppables.
    /// </summary>
    public interface SlotDrag
    {
    }
}
