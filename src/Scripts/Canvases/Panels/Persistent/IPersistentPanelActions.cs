/// <summary>
/// Actions of the persistent panel's buttons
/// </summary>
public interface IPersistentPanelActions
{
    void OnHomeAction();
    void OnButtonsMappingAction();
    void OnMiniSticksAction();
    void OnTriggersAction();
    void OnVibrationsAction();
    void OnSettingsAction();
}
