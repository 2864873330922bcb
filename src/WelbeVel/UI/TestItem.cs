namespace WelbeVel.UI
{
    /// <summary>
    /// Placeholder payload a UIKeyItem gets when no KeyItem is assigned; it carries only the
    /// image of the base KeyItem.
    /// </summary>
    public class TestItem : KeyItem
    {
    }
}
