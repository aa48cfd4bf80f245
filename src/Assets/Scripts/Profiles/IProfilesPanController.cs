/// <summary>
/// Receives the actions of the profiles panel
/// </summary>
public interface IProfilesPanController
{
    void OnCreateNewProfileAction();
    void OnExportPresetAction();
    void OnImportPresetAction();
    void OnProfileOptionsAction(string profileName, bool isSlot);
    void OnProfileSelected(string profileName, bool isSlot);
}
