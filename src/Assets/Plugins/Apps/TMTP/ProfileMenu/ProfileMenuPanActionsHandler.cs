/*
 * Forwards UI events, such as buttons wired to these public methods, to whichever
 * IProfileMenuPanActionsHandler is assigned. The slot number for slot loads is passed along
 * unchanged. Each method uses a null-conditional call, so an event raised before a delegate is set
 * does nothing.
 */
using UnityEngine;

public class ProfileMenuPanActionsHandler : MonoBehaviour
{
    /// <summary>
    /// ProfileMenuPanController.Setup assigns the controller itself here. Until then every action
    /// below is dropped.
    /// </summary>
    public IProfileMenuPanActionsHandler actionsDelegate;

    public void CloseMenuAction()
    {
        actionsDelegate?.OnCloseMenuAction();
    }

    public void CreateProfileAction()
    {
        actionsDelegate?.OnCreateNewProfileAction();
    }

    public void DuplicateProfileOpenAction()
    {
        actionsDelegate?.OnDuplicateProfileOpenAction();
    }

    public void DuplicateProfileCloseAction()
    {
        actionsDelegate?.OnDuplicateProfileCloseAction();
    }

    public void DuplicateProfileCreateAction()
    {
        actionsDelegate?.OnDuplicateProfileCreateAction();
    }

    public void ResetProfileAction()
    {
        actionsDelegate?.OnResetProfileAction();
    }

    /// <summary>
    /// slotNumber is passed through unchanged and is not range-checked here.
    /// </summary>
    public void LoadProfileOnSlot(int slotNumber)
    {
        actionsDelegate?.OnLoadProfileOnSlotAction(slotNumber);
    }
    
    public void RenameProfileOpenAction()
    {
        actionsDelegate?.OnRenameProfileOpenAction();
    }

    public void RenameProfileCloseAction()
    {
        actionsDelegate?.OnRenameProfileCloseAction();
    }

    public void RenameProfilePerformAction()
    {
        actionsDelegate?.OnRenameProfilePerformAction();
    }

    public void DeleteProfileAction()
    {
        actionsDelegate?.OnDeleteProfileAction();
    }

    public void OnInputTextfieldSelected()
    {
        actionsDelegate?.OnInputTextfieldSelected();
    }
    public void OnExportPresetAction()
    {
        actionsDelegate?.OnExportPresetAction();
    }
}
