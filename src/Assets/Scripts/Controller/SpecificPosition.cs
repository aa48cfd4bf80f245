/// <summary>
/// Precise position on the controller image (module slots, clipping areas)
/// </summary>
public enum SpecificPosition
{
    /// <summary>
    /// Unspecified is the default value. IsGeometryValid rejects any module whose position is
    /// Disabled.
    /// </summary>
    Unspecified,
    Disabled,

    TopLeft,
    TopCenter,
    TopRight,
    CenterLeft,
    Center,
    CenterRight,
    BottomLeft,
    BottomCenter,
    BottomRight
}
