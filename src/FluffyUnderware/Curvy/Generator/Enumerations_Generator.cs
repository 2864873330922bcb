namespace FluffyUnderware.Curvy.Generator
{
    /// <summary>
    /// None is 0, so a field of this type defaults to no collider.
    /// </summary>
    public enum CGColliderEnum
    {
        None,
        Mesh,
        Box,
        Sphere
    }

    /// <summary>
    /// How to keep U,V aspect ratio
    /// </summary>
    public enum CGKeepAspectMode
    {
        /// <summary>
        /// No aspect ratio fix
        /// </summary>
        Off,
        /// <summary>
        /// Keep U -> V 1:1
        /// </summary>
        ScaleU,
        /// <summary>
        /// Keep V -> U 1:1
        /// </summary>
        ScaleV
    }

    /// <summary>
    /// Reference Options
    /// </summary>
    public enum CGReferenceMode
    {
        /// <summary>
        /// Based on source Spline ref
        /// </summary>
        Source,
        /// <summary>
        /// based on cache called ref
        /// </summary>
        Self
    }
    /// <summary>
    /// UV Enum
    /// </summary>
    public enum CGUVEnum
    {
        /// <summary>
        /// U Direction
        /// </summary>
        U,
        /// <summary>
        /// V Direction
        /// </summary>
        V
    }
    /// <summary>
    /// Yes|No|Auto Enum
    /// </summary>
    public enum CGYesNoAuto
    {
        /// <summary>
        /// Yes
        /// </summary>
        Yes,
        /// <summary>
        /// Yes is 0, so a field of this type defaults to Yes, not Auto.
        /// </summary>
        No,
        Auto
    }
}
