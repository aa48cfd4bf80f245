/// <summary>
/// Style of the lines linking a caption to its control on the controller image
/// </summary>
public enum CaptionLineStyle
{
    Regular,
    Faded,

    kMappedLine = Regular   // name read by MapElementCaptionHandler
}
