/*
 * Connects the profiles panel UI to ProfilesManager data and to an outside delegate. The reload
 * methods fetch slot names, slot preset names and custom profile names, then hand them to the UI
 * manager, which builds the entries. Selection queries and commands pass straight through to the
 * UI manager. Entry presses come back here through IProfileElementHandler and are forwarded to
 * pDelegate, as are the create, import and export buttons. Any of these does nothing while
 * pDelegate is null.
 */
using UnityEngine;
using Utils;

[RequireComponent(typeof(ProfilesPanUIManager))]
public class ProfilesPanController : MonoBehaviour, IProfileElementHandler
{

    public ProfilesPanUIManager uiManager;
    public IProfilesPanController pDelegate;

    public void ReloadPresets()
    {

        // Entries copy actionsDelegate when they load, so it must be set before SetupSlots runs.
        // ReloadCustomProfiles does not set it, so custom entries only report back here if this
        // value is already in place.
        uiManager.actionsDelegate = this;

        string[] profileNames = ProfilesManager.GetSlotNames();

        string[] presetNames = new string[0];
        // The empty array is only an initial value; the out parameter replaces it.
        ProfilesManager.GetSlotPresetNames(out presetNames);

        uiManager.SetupSlots(profileNames, presetNames);

    }

    public void ReloadCustomProfiles()
    {

        string[] profiles;
        ProfilesManager.GetProfileNames(out profiles);

        uiManager.ReloadCustomProfiles(profiles);

    }

    /// <summary>
    /// Reports the UI manager's current selection, giving null and false when nothing is selected.
    /// </summary>
    public void GetSelectedProfileInfo(out string name, out bool isSlot)
    {

        if (uiManager.SelectedHandler != null)
        {

            name = uiManager.SelectedHandler.MainLabelString;
            isSlot = uiManager.SelectedHandler.IsSlot;

        }
        else
        {

            name = null;
            isSlot = false;

        }

    }

    public void SelectProfile(string name, bool isSlot, bool activateSecondaryState = false)
    {
        uiManager.SelectElement(name, isSlot, activateSecondaryState);
    }

    public void DeselectProfile(bool deactivateSecondaryStateOnly)
    {
        uiManager.DeselectElement(deactivateSecondaryStateOnly);
    }

    public bool IsSelected(string name) { return uiManager.IsSelected(name); }

    public bool IsSecondaryActive(string name) { return uiManager.IsSecondaryActive(name); }

    #region UI ACTIONS

    public void CreateNewProfileButtonAction()
    {

        pDelegate?.OnCreateNewProfileAction();

    }

    public void ImportProfileButtonAction()
    {

        pDelegate?.OnImportPresetAction();

    }

    public void ExportProfileButtonAction()
    {

        pDelegate?.OnExportPresetAction();

    }

    #endregion

    #region IProfileElementHandler METHOD IMPLEMENTATIONS

    public void OnCustomMainButtonAction(string profileName, bool isSlot)
    {
        pDelegate?.OnProfileSelected(profileName, isSlot);
    }

    public void OnCustomSideButtonAction(string profileName, bool isSlot)
    {
        pDelegate?.OnProfileOptionsAction(profileName, isSlot);
    }

    #endregion

}
