/// <summary>
/// Actions of the profile menu's buttons
/// </summary>
public interface IProfileMenuPanActionsHandler
{
    void OnCloseMenuAction();
    void OnCreateNewProfileAction();
    void OnDeleteProfileAction();
    /// <summary>
    /// The duplicate and rename dialogs each get an open, an action and a close call; for duplicate
    /// the action is OnDuplicateProfileCreateAction, for rename OnRenameProfilePerformAction.
    /// </summary>
    void OnDuplicateProfileCloseAction();
    void OnDuplicateProfileCreateAction();
    void OnDuplicateProfileOpenAction();
    void OnExportPresetAction();
    void OnInputTextfieldSelected();
    void OnLoadProfileOnSlotAction(int slotNumber);
    void OnRenameProfileCloseAction();
    void OnRenameProfileOpenAction();
    void OnRenameProfilePerformAction();
    void OnResetProfileAction();
}
