namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// Offers order type
    /// </summary>
    public enum ProductOrder { InOrder, Random }
}
