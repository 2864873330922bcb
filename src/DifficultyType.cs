/// <summary>
/// Difficulty levels from easiest to hardest.
/// </summary>
public enum DifficultyType { Normal, Hard, Veteran}
