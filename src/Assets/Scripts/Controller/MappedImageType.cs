/// <summary>
/// Kind of controller map composed by a MappedImageComposer
/// </summary>
public enum MappedImageType
{
    /// <summary>
    /// Full is the first member, so it is the default value of a MappedImageType.
    /// </summary>
    Full,
    Zoomed
}
