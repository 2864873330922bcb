namespace WelbeVel.Audio
{
    /// <summary>
    /// Types of sounds
    /// </summary>
    public enum SoundType
    {
        /// <summary>
        /// Music
        /// </summary>
        Music,
        /// <summary>
        /// Gameplay sounds
        /// </summary>
        FX,
        /// <summary>
        /// UI sounds
        /// </summary>
        UI,
        /// <summary>
        /// Voices and narrators
        /// </summary>
        Voice
    }
}
