/// <summary>
/// How a MinistickTestHandler shows the ministick test
/// </summary>
public enum MinistickTestStyle
{
    FreeStyle,
    CurveRepresentation
}
