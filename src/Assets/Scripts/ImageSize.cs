/// <summary>
/// Size variant of a controller image
/// </summary>
public enum ImageSize
{
    /// <summary>
    /// Small adds no suffix to controller image names; Big adds "_big".
    /// </summary>
    Small,
    Big
}
