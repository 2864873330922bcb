/// <summary>
/// Easy is set to -1, so Normal is 0, Hard 1 and Veteran 2.
/// </summary>
public enum DifficultyType { Easy = -1, Normal, Hard, Veteran}
