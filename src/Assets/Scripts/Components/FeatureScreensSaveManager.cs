/*
 * Saves the mappings being previewed into a profile and reports the result through a callback kept
 * in shared static state. Slot profiles are confirmed through MappingManager. Other profiles get
 * the preview mapping copied in and are written with ProfilesManager.SaveProfile. OnSaveDone then
 * either shows a success or error popup and waits for its button, or reports at once.
 * OnProcessCompleted invokes the stored callback once and clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;
using static Utils.DelegateUtils;

/// <summary>
/// Implementation class needed for factoring save logic
/// </summary>
public class FeatureScreensSaveManager
{
    /// <summary>
    /// Save process completion
    /// </summary>
    private static CallbackBlock<bool, FeatureOption> processCompletion;

    /// <summary>
    /// Save mapping processing
    /// </summary>
    public static void SaveMappings(uint previewProfileNumber, ProfileConfig profile, bool showPopups, CallbackBlock<bool, FeatureOption> callback)
    {
        // Stored statically so the popup callback can reach it later; a new call before completion
        // replaces the previous callback.
        processCompletion = callback;

        if (profile.IsSlotProfile)
        {
            // Slot profiles skip SaveProfile: the slot tag is cleared, the preview changes are
            // confirmed, and the profile's state is refreshed only when the preview reports
            // mappings.
            ProfilesManager.ClearSlotTag(previewProfileNumber);

            bool success = MappingManager.ConfirmChanges();

            bool hasMappings = false;
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState;
            MappingManager.GetPreviewMappingState(previewProfileNumber, out hasMappings, out mappingState);

            if(hasMappings)
                profile.UpdateMappingState(mappingState);

            OnSaveDone(success, profile.Name, showPopups);
        }
        else
        {
            if (DALDELIOWrapper.OpenedDeviceMappingPreviewIsValid(previewProfileNumber))
            {
                bool hasMappings = false;
                GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE oldProfileState = profile.MappingState;

                GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState;
                MappingManager.GetPreviewMappingState(previewProfileNumber, out hasMappings, out mappingState);

                // The preview's square deadzones are replaced by the profile's existing values, so
                // only the other mapping fields change.
                mappingState.RightSquareDeadzone = oldProfileState.RightSquareDeadzone;
                mappingState.LeftSquareDeadzone = oldProfileState.LeftSquareDeadzone;

                if (hasMappings)
                {
                    profile.UpdateMappingState(mappingState);
                    ProfilesManager.SaveProfile(profile, (success) =>
                    {
                        if(success)
                        {
                            // Slot tags are cleared only after a successful write.
                            MappingManager.ClearSlotTagsIfNeeded(profile, true);
                        }

                        OnSaveDone(success, profile.Name, showPopups);
                    });
                }
                else
                {
                    // A preview without mappings, like an invalid preview, counts as a failed
                    // save.
                    OnSaveDone(false, profile.Name, showPopups);
                }
            }
            else
            {
                OnSaveDone(false, profile.Name, showPopups);
            }
        }
    }
    
    /// <summary>
    /// Callback for save process ended
    /// </summary>
    /// <param name="success"></param>
    private static void OnSaveDone(bool success, string profileName, bool showPopup)
    {
        // With popups shown, completion waits for the user's button press in PopupCallback;
        // without them the result is reported immediately.
        if(showPopup)
        {
            if (success)
            {
                ShowSaveSuccess(profileName);
            }
            else
            {
                ShowSaveErrorDefault();
            }
        }
        else
        {
            OnProcessCompleted(success);
        }
    }
    
    /// <summary>
    /// On process completed handler, calls the completion block
    /// </summary>
    /// <param name="success"></param>
    private static void OnProcessCompleted(bool success)
    {
        processCompletion?.Invoke(success, FeatureOption.Save);
        processCompletion = null;
    }

    #region Popup methods

    private static void ShowSaveSuccess(string profileName)
    {
        PopupsPanelController.ShowSavePopup(PopupCallback, profileName, true, PopupConstants.kSaveSettings);
    }
    private static void ShowSaveErrorDefault()
    {
        string title = LocalizationManager.GetLocalizedValue("Save failed");
        string description = LocalizationManager.GetLocalizedValue("Please try again.");

        // Uses kErrorSettings so PopupCallback hides the same popup id it was shown with.
        PopupsPanelController.ShowErrorPopup(PopupCallback, title, description, true, PopupConstants.kErrorSettings);
    }
    private static void PopupCallback(PopupButtonType type, int id)
    {
        bool isSavePopup = PopupUtils.IsSaveID(id);

        if(isSavePopup)
        {
            PopupsPanelController.HideSavePopup(PopupConstants.kSaveSettings);
        }
        else if(PopupUtils.IsErrorID(id))
        {
            PopupsPanelController.HideErrorPopup(PopupConstants.kErrorSettings);
        }

        // The outcome comes from the popup kind, not the button pressed: a save popup reports true
        // and anything else reports false.
        OnProcessCompleted(isSavePopup);
    }
    /// <summary>
    /// Are popups handled by us
    /// </summary>
    /// <param name="popupId"></param>
    /// <returns></returns>
    private static bool IsExpectedPopupId(int popupId)
    {
        return PopupUtils.IsSaveID(popupId) || PopupUtils.IsErrorID(popupId);
    }
    #endregion
}
