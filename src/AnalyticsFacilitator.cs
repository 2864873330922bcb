/// <summary>
/// Context that analytics events carry: where the current purchase or free-currency video was
/// started ("Hub", "Shipyard", "MissionMap", "Gameplay").
/// </summary>
public static class AnalyticsFacilitator
{
    private static string iapLocation = string.Empty;

    public static string IAPLocation
    {
        get { return iapLocation; }
        set { iapLocation = value ?? string.Empty; }
    }
}
