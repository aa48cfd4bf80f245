/// <summary>
/// Actions of the mapping panel
/// </summary>
public interface IMappingPanelActions
{
    /// <summary>
    /// Takes no arguments; the tap itself is the whole event.
    /// </summary>
    void OnForegroundOverlayTap();
}
