namespace WelbeVel.Audio
{
    /// <summary>
    /// Order in which audio is played
    /// </summary>
    public enum PlayType { InOrder, Random }
}
