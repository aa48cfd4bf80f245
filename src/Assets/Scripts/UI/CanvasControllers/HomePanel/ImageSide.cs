/// <summary>
/// Side of the controller shown by an image
/// </summary>
public enum ImageSide
{
    /// <summary>
    /// None is the default value of an unset ImageSide, and it is not a real side.
    /// </summary>
    None,
    Invalid,
    Front,
    Back,
    Left,
    Right
}
