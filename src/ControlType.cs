/// <summary>
/// Two control kinds, Tilt and Touch.
/// </summary>
public enum ControlType {Tilt,Touch}
