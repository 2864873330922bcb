/// <summary>
/// Three ways to combine stats: AddStats, AddStatsPercentage and AddStatsFixed.
/// </summary>
public enum CombineMethod { AddStats, AddStatsPercentage, AddStatsFixed}
