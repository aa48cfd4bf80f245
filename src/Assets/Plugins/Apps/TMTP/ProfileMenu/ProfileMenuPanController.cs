/*
 * Sits between the actions handler and the UI manager: Setup makes it the handler's delegate and
 * prepares the UI, after which UI events arrive here. Open and close events for rename and
 * duplicate only change which sub-panel the UI manager shows. Create, duplicate, rename, reset,
 * delete, load and export requests go to the IProfileMenuPanController delegate, with names read
 * from the UI. Update lets Return or keypad Enter submit whichever name form is visible, but only
 * after a text field has reported selection.
 */
using UnityEngine;

[RequireComponent(typeof(ProfileMenuPanUIManager))]
[RequireComponent(typeof(ProfileMenuPanActionsHandler))]
public class ProfileMenuPanController : MonoBehaviour, IProfileMenuPanActionsHandler
{
    public ProfileMenuPanUIManager uiManager;
    public ProfileMenuPanActionsHandler actionsHandler;

    public IProfileMenuPanController actionsDelegate;

    /// <summary>
    /// Set by OnInputTextfieldSelected and cleared on the next Enter release, so one selection
    /// allows one keyboard submit.
    /// </summary>
    bool inputTextFieldSelected;

    #region Public

    /// <summary>
    /// Must run before any UI event counts: it links actionsHandler back to this controller, and
    /// the UI manager sets up its animator and starts hidden.
    /// </summary>
    public void Setup()
    {
        this.inputTextFieldSelected = false;
        this.actionsHandler.actionsDelegate = this;
        this.uiManager.Setup();
    }
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            if (this.inputTextFieldSelected)
            {
                this.inputTextFieldSelected = false;
                // The create menu is checked first; the rename and duplicate checks also depend on
                // which options menu is active. If no form matches, the flag is still cleared and
                // nothing is submitted.
                if (this.uiManager.ActiveMenu == ProfileMenuPanUIManager.ProfileMenus.CreateProfile)
                {
                    OnCreateNewProfileAction();
                }
                else if (this.uiManager.IsShowingRename)
                {
                    this.OnRenameProfilePerformAction();
                }
                else if (this.uiManager.IsShowingDuplicate)
                {
                    this.OnDuplicateProfileCreateAction();
                }
            }
        }
    }

    public void ShowOrHideCreateProfileMenu()
    {

        // Works as a toggle: calling again while the create menu is active hides the panel instead
        // of reopening it.
        if (ProfileMenuPanUIManager.ProfileMenus.CreateProfile == this.uiManager.ActiveMenu)
        {
            this.HideMenu();
            return;
        }

        this.uiManager.ShowMenu(ProfileMenuPanUIManager.ProfileMenus.CreateProfile);
    }

    public void ShowProfileOptionsMenu(bool isSlot)
    {
        if (isSlot)
        {
            this.ShowSlotOptionsMenu();
            return;
        }

        this.ShowCustomProfileOptionsMenu();
    }

    private void ShowCustomProfileOptionsMenu()
    {
        this.uiManager.ShowMenu(ProfileMenuPanUIManager.ProfileMenus.CustomProfileOptions);
        // ShowMenu has to come first, because ShowMainOptions picks the slot or profile handler
        // from ActiveMenu.
        this.uiManager.ShowMainOptions();
    }

    private void ShowSlotOptionsMenu()
    {
        this.uiManager.ShowMenu(ProfileMenuPanUIManager.ProfileMenus.SlotOptions);
        this.uiManager.ShowMainOptions();
    }

    public void HideMenu()
    {
        this.uiManager.ShowMenu(ProfileMenuPanUIManager.ProfileMenus.None);
    }

    public bool IsMenuOpened()
    {
        // ActiveMenu can be non-None while the manager's GameObject is inactive, so both
        // conditions are required.
        return (this.uiManager.ActiveMenu != ProfileMenuPanUIManager.ProfileMenus.None && this.uiManager.gameObject.activeSelf);
    }

    public void OnCloseMenuAction()
    {
        this.actionsDelegate?.CloseProfileMenuAction();
    }

    public void OnCreateNewProfileAction()
    {
        string profileName = this.uiManager.GetCreateProfileName();
        this.actionsDelegate?.CreateNewProfileAction(profileName);
    }

    public void OnDuplicateProfileOpenAction()
    {
        this.uiManager.ShowDuplicateMenu();
    }

    public void OnDuplicateProfileCloseAction()
    {
        this.uiManager.ShowMainOptions();
    }

    public void OnDuplicateProfileCreateAction()
    {
        string profileName = this.uiManager.GetDuplicateProfileName();
        this.actionsDelegate?.DuplicateProfileAction(profileName);
    }

    public void OnResetProfileAction()
    {
        this.actionsDelegate?.ResetProfileAction();
    }

    public void OnLoadProfileOnSlotAction(int slotNumber)
    {
        this.actionsDelegate?.LoadProfileOnSlotAction(slotNumber);
    }

    public void OnRenameProfileOpenAction()
    {
        this.uiManager.ShowRenameMenu();
    }

    public void OnRenameProfileCloseAction()
    {
        this.uiManager.ShowMainOptions();
    }

    public void OnRenameProfilePerformAction()
    {
        string profileName = this.uiManager.GetRenameProfileName();
        this.actionsDelegate?.RenameProfileAction(profileName);
    }

    public void OnDeleteProfileAction()
    {
        this.actionsDelegate?.DeleteProfileAction();
    }

    public void OnInputTextfieldSelected()
    {
        this.inputTextFieldSelected = true;
    }
    public void OnImportPresetAction()
    {
        Debug.Log("Button action");
    }
    public void OnExportPresetAction()
    {
        this.actionsDelegate?.OnExportPresetAction();
    }
    #endregion
}
