/// <summary>
/// Receives the selection of a VibrationSettingsHandler
/// </summary>
public interface IVibrationSettingsHandler
{
    void OnSelect(VibrationSettingsHandler handler);
}
