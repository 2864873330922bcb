namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Severity levels for messages
    /// </summary>
    public enum DTMessageType
    {
        /// <summary>
        /// No Message
        /// </summary>
        None,
        /// <summary>
        /// Information Severity
        /// </summary>
        Info,
        /// <summary>
        /// Warning Severity
        /// </summary>
        Warning,
        /// Error Severity
        Error
    }

    /// <summary>
    /// How to limit values
    /// </summary>
    public enum DTValueClamping
    {
        /// <summary>
        /// No limitations
        /// </summary>
        None,
        /// <summary>
        /// Any value lesser than Min will be adjusted
        /// </summary>
        Min,
        /// <summary>
        /// Any value greater than Max will be adjusted
        /// </summary>
        Max,
        /// <summary>
        /// Value has to be between Min and Max
        /// </summary>
        Range,
    }
}

namespace FluffyUnderware.Curvy
{

    /// <summary>
    /// Minus is set to -1, so Sharp is 0 and the default value, and Plus and Auto count on to 1 and
    /// 2.
    /// </summary>
    public enum ConnectionHeadingEnum
    {
        Minus = -1,
        Sharp = 0,
        Plus,
        Auto
    }
    
    /// <summary>
    /// Bezier mode
    /// </summary>
    public enum CurvyAdvBezierModeEnum
    {
        /// <summary>
        /// Values are single bits and can be combined with bitwise OR, so Direction | Length is 3.
        /// No member here uses 4.
        /// </summary>
        None = 0,
        Direction = 1,
        Length = 2,
        Combine = 8
    }

    /// <summary>
    /// Bezier Mode
    /// </summary>
    public enum CurvyBezierModeEnum
    {
        /// <summary>
        /// Shares the Direction, Length and Combine values with CurvyAdvBezierModeEnum, so a cast
        /// between them keeps those bits. Connections = 4 exists only here, and all four bits set
        /// is 15.
        /// </summary>
        None = 0,
        Direction = 1,
        Length = 2,
        Connections = 4,
        Combine = 8
    }

    /// <summary>
    /// How to clamp spline position 
    /// </summary>
    public enum CurvyClamping
    {
        /// <summary>
        /// Clamp position between 0 and 1
        /// </summary>
        Clamp,
        /// <summary>
        /// Clamp position between 0 and 1 with repeating
        /// </summary>
        Loop,
        /// <summary>
        /// Loop position between 0 and 1 alternating direction
        /// </summary>
        PingPong,
    }

    /// <summary>
    /// Interpolation Mode
    /// </summary>
    public enum CurvyInterpolation
    {
        /// <summary>
        /// Linear interpolation
        /// </summary>
        Linear,
        /// <summary>
        /// CatmullRom interpolation
        /// </summary>
        CatmullRom,
        /// <summary>
        /// TCB interpolation
        /// </summary>
        TCB,
        /// <summary>
        /// Bezier interpolation
        /// </summary>
        Bezier,
    }
    /// <summary>
    /// How to orientate along a CurvySpline
    /// </summary>
    public enum CurvyOrientation
    {
        /// <summary>
        /// No orientation
        /// </summary>
        None,
        /// <summary>
        /// Gradually interpolate Orientations depending on position
        /// </summary>
        Dynamic,
        /// <summary>
        /// Use Orientions of nearest CurvySplineSegment
        /// </summary>
        Static
    }
    /// <summary>
    /// How orientation should be swirled across a spline
    /// </summary>
    public enum CurvyOrientationSwirl
    {
        /// <summary>
        /// No Swirl
        /// </summary>
        None,
        /// <summary>
        /// Swirl Orientation using nearest segment
        /// </summary>
        Segment,
        /// <summary>
        /// Swirl Orientation using nearest AnchorGroup
        /// </summary>
        AnchorGroup,
        /// <summary>
        /// Swirl Orientation using nearest AnchorGroup (RollAbsolute)
        /// </summary>
        AnchorGroupAbs
    }
    /// <summary>
    /// Specifies a plane
    /// </summary>
    public enum CurvyPlane
    {
        /// <summary>
        /// X-Y Plane
        /// </summary>
        XY,
        /// <summary>
        /// X-Z Plane
        /// </summary>
        XZ,
        /// <summary>
        /// Y-Z Plane
        /// </summary>
        YZ,
    }
    /// <summary>
    /// Specify position to be relative of world units
    /// </summary>
    public enum CurvyPositionMode
    {
        /// <summary>
        /// Position relative to spline (0-1 value range, where 1 is the end and 0 the beginning of the spline)
        /// </summary>
        Relative,
        /// <summary>
        /// World unit based positioning
        /// </summary>
        WorldUnits
    }
    /// <summary>
    /// delivers the order type
    /// </summary>
    public enum CurvyRepeatingOrderEnum
    {
        /// <summary>
        /// Random is 0, so it is the default order.
        /// </summary>
        Random,
        /// <summary>
        /// in row
        /// </summary>
        Row
    }
    /// <summary>
    /// When to update transform 
    /// </summary>
    public enum CurvyUpdateMethod
    {
        /// <summary>
        /// Names match Unity's update callbacks. FixedUpdate follows the fixed physics timestep,
        /// while Update and LateUpdate run once per frame, LateUpdate after all Update calls.
        /// </summary>
        Update,
        LateUpdate,
        FixedUpdate
    }

    /// <summary>
    /// Specifies an Orientation Axis
    /// </summary>
    public enum OrientationAxisEnum
    {
        /// <summary>
        /// Local Up
        /// </summary>
        Up,
        /// <summary>
        /// Local Down
        /// </summary>
        Down,
        /// <summary>
        /// Local Forward
        /// </summary>
        Forward,
        /// <summary>
        /// Local Backward
        /// </summary>
        Backward,
        /// <summary>
        /// Local Left
        /// </summary>
        Left,
        /// <summary>
        /// Local Right
        /// </summary>
        Right
    }
    /// <summary>
    /// Specifies an Orientation Mode
    /// </summary>
    public enum OrientationModeEnum
    {
        /// <summary>
        /// No orientation
        /// </summary>
        None,
        /// <summary>
        /// Specific orientation, if defined
        /// </summary>
        Orientation,
        /// <summary>
        /// Tangent over Position
        /// </summary>
        Tangent
    }
    /// <summary>
    /// Untyped access for code that does not know the value type; value-type results come back
    /// boxed as object.
    /// </summary>
    public interface ICurvyInterpolatableMetadata : ICurvyMetadata
    {
        object Value { get; }

        object InterpolateObject(ICurvyMetadata b, float f);
    }

    /// <summary>
    /// Typed counterpart: an implementer supplies Interpolate returning U as well as the untyped
    /// InterpolateObject and Value.
    /// </summary>
    public interface ICurvyInterpolatableMetadata<U> : ICurvyMetadata, ICurvyInterpolatableMetadata
    {
        U Interpolate(ICurvyMetadata b, float f);
    }

}
