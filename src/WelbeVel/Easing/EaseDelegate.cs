/*
 * Signature for easing functions that take four doubles, t, b, c and d, and return a double.
 */
namespace WelbeVel.Easing
{
    public delegate double EaseDelegate(double t, double b, double c, double d);
}
