/*
 * Seven message kinds, from Default at 0 through YesNo at 6.
 */
namespace WelbeVel.UI
{
    public enum MessageType
    {
        Default, Error, Warning, RateMe, Okay, ConfirmPurchase, YesNo
    }
}
