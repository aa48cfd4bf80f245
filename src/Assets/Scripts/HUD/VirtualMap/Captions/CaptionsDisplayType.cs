/// <summary>
/// Which captions a MapCaptionsManager displays
/// </summary>
public enum CaptionsDisplayType
{
    OnlyChanged
}
