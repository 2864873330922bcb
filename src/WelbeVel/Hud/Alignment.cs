/*
 * Five alignment values; None is declared last at 4, so the type's default value is Left.
 */
namespace WelbeVel.Hud
{
    public enum Alignment { Left, Right, Top, Bottem, None }
}
