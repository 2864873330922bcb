namespace WelbeVel.Audio
{
    /// <summary>
    /// Stack operations
    /// </summary>
    public enum StackOperation { Pop, Push }
}
