namespace FluffyUnderware.Curvy.Utils
{
    /// <summary>
    /// Specifies the positioning of loaded or saved data (Generator output slots)
    /// </summary>
    public enum CurvySerializationSpace
    {
        /// <summary>
        /// Origin
        /// </summary>
        World,
        /// <summary>
        /// Relative to CurvySpline
        /// </summary>
        Self,
        /// <summary>
        /// Use CurvySpline scalings
        /// </summary>
        WorldSpline,
    }
}
