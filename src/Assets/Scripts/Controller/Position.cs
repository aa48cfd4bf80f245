/// <summary>
/// Area of the controller image
/// </summary>
public enum Position
{
    /// <summary>
    /// None is the first member, so it is the default value of an unset Position.
    /// </summary>
    None,
    Left,
    Right,
    Top,
    Bottom,
    Center
}
