/// <summary>
/// The campaign difficulty levels as LoadInScenes.Difficulty stores them: 0 easy, 1 normal, 2 hard.
/// Constants rather than an enum, because callers switch on the stored int.
/// </summary>
public static class Difficulty
{
    public const int Easy = 0;
    public const int Normal = 1;
    public const int Hard = 2;
}
