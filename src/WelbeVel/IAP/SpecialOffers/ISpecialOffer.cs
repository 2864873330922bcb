/*
 * Contract for an offer that exposes a read-only float Discount.
 */
namespace WelbeVel.IAP.SpecialOffers
{
    public interface ISpecialOffer
    {
        float Discount { get; }
    }
}
