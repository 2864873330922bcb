namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Selection state
    /// </summary>
    public enum SelectionState { CheckForSelection, CheckForDeselection, Reset }
}
