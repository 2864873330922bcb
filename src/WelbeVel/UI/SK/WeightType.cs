namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Types of calculating layout size
    /// </summary>
    public enum WeightType { UseDefinedWeight, UseKeyCount }
}
