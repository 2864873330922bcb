namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// Offers validity state
    /// </summary>
    public enum ValidType { NotReady, Ready, Expired }
}
