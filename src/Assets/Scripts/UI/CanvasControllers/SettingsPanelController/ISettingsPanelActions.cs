/// <summary>
/// Actions of the settings panel
/// </summary>
public interface ISettingsPanelActions {
	void OnUpdateAction(SettingsPanelController.SettingsVersionType type);
}
