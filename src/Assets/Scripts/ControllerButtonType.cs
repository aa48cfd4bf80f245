// PROJECT SPECIFIC
/// <summary>
/// Buttons of the controller, as shown and mapped by the app
/// </summary>
public enum ControllerButtonType
{
    /// <summary>
    /// Unknown is the default value. Control IDs and bitmasks that have no case map back to it.
    /// </summary>
    Unknown,
    Disabled,

    Circle,
    Cross,
    Square,
    Triangle,

    DPad_Up,
    DPad_Down,
    DPad_Left,
    DPad_Right,

    L1,
    L2,
    L3,
    R1,
    R2,
    R3,

    M1,
    M2,
    M3,
    M4,
    M5,
    M6,

    Options,
    Share
}
