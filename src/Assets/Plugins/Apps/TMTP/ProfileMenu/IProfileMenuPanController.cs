/// <summary>
/// Performs the actions chosen in the profile menu
/// </summary>
public interface IProfileMenuPanController
{
    void CloseProfileMenuAction();
    void CreateNewProfileAction(string profileName);
    void DeleteProfileAction();
    void DuplicateProfileAction(string profileName);
    void LoadProfileOnSlotAction(int slotNumber);
    void OnExportPresetAction();
    void RenameProfileAction(string newProfileName);
    void ResetProfileAction();
}
