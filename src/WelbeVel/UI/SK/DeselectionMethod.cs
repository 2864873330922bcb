/*
 * Deselection choices; Default is declared last at 4, so the type's default value is
 * DeselectFirst.
 */
namespace WelbeVel.UI.SK
{
    public enum DeselectionMethod { DeselectFirst, DeselectLast, DeselectNone, DeselectAll, Default }
}
