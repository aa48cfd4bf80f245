/*
 * Runs a reset-to-defaults flow started from one of four feature screens. Each public entry point
 * stores the preview profile number, profile, reset group and completion callback in static
 * fields, then shows a confirmation popup. Confirming resets the group, reads the preview mapping
 * state and writes it into the profile. A non-slot profile is then saved asynchronously; a slot
 * profile has both ministicks set to standard instead. Any failure shows an error popup, and every
 * path ends in OnCompletion, which invokes the callback and clears the shared fields, so starting
 * a second reset before the first completes overwrites its state.
 */
using static GarbenixEGMapper;

/// <summary>
/// Handles the complexity of properly resetting a profile from within a feature screen.
/// </summary>
public class FeatureScreensResetManager
{
    #region Constants

    private const ulong MappingStateButtons = DALDELIOConstants.CONTROL_GROUP_ALL_BUTTONS;
    private const ulong MappingStateMinisticks = DALDELIOConstants.CONTROL_GROUP_ALL_MINISTICKS;
    private const ulong MappingStateTriggers = DALDELIOConstants.CONTROL_GROUP_ALL_TRIGGERS;
    private const ulong MappingStateVibrations = DALDELIOConstants.CONTROL_GROUP_ALL_MOTORS;
    private const ulong MappingStatePovCoolie = 262144;
    private const ulong MappingStatePovCoolieAsPov = 524288;

    private const int PopupMappingResetCategory = PopupConstants.kResetSettings;
    private const int PopupErrorResetCategory = PopupConstants.kErrorSettings;

    #endregion

    #region Static Fields

    /// <summary>
    /// State shared between an entry point and the popup callbacks that fire later. Prepare fills
    /// it and Clear wipes it after the completion callback runs.
    /// </summary>
    private static Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> completion;
    private static ulong resetGroup;
    private static ProfileConfig profile;
    private static uint previewProfileNumber;

    #endregion

    #region Public API

    /// <summary>
    /// Resets the buttons group; the other three entry points differ only in the reset group and
    /// the panel passed to the popup.
    /// </summary>
    public static void ResetMappingsMappingScreen(uint previewProfileNumber, ProfileConfig profile,
                                                  Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> completion)
    {
        Prepare(previewProfileNumber, profile, MappingStateButtons, completion);
        // The user's choice comes back through ResetPopupCallback, which reads the fields Prepare
        // just set, so Prepare must run before the popup is shown.
        PopupsPanelController.ShowResetPopup(CanvasMainPanelsEnum.MappingPanel, ResetPopupCallback, true,
                                             PopupMappingResetCategory);
    }

    public static void ResetMappingsMinisticksScreen(uint previewProfileNumber, ProfileConfig profile,
                                                     Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> completion)
    {
        Prepare(previewProfileNumber: previewProfileNumber, profile: profile,
                resetGroup: MappingStateMinisticks, completion: completion);
        PopupsPanelController.ShowResetPopup(CanvasMainPanelsEnum.MinisticksPanel, ResetPopupCallback, true,
                                             PopupMappingResetCategory);
    }

    public static void ResetMappingsTriggersScreen(uint previewProfileNumber, ProfileConfig profile,
                                                   Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> completion)
    {
        Prepare(previewProfileNumber, profile, MappingStateTriggers, completion);
        PopupsPanelController.ShowResetPopup(CanvasMainPanelsEnum.TriggersPanel, ResetPopupCallback, true,
                                             PopupMappingResetCategory);
    }

    public static void ResetMappingsVibrationsScreen(uint previewProfileNumber, ProfileConfig profile,
                                                     Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> completion)
    {
        Prepare(previewProfileNumber, profile, MappingStateVibrations, completion);
        PopupsPanelController.ShowResetPopup(CanvasMainPanelsEnum.VibrationsPanel, ResetPopupCallback, true,
                                             PopupMappingResetCategory);
    }

    #endregion

    #region Popups

    private static void ShowResetErrorDefault()
    {
        var title = LocalizationManager.GetLocalizedValue("Reset failed");
        var content = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, title, content, true,
                                             PopupErrorResetCategory);
    }

    #endregion Popups

    #region Private

    private static void Prepare(uint previewProfileNumber, ProfileConfig profile, ulong resetGroup,
                                Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> completion)
    {
        FeatureScreensResetManager.previewProfileNumber = previewProfileNumber;
        FeatureScreensResetManager.profile = profile;
        FeatureScreensResetManager.resetGroup = resetGroup;
        FeatureScreensResetManager.completion = completion;
    }

    private static void Clear()
    {
        previewProfileNumber = 0;
        profile = null;
        resetGroup = 0;
        completion = null;
    }

    /// <summary>
    /// The Right button confirms. Any other button cancels without touching mappings and reports
    /// true to the completion callback, since nothing failed.
    /// </summary>
    private static void ResetPopupCallback(PopupButtonType type, int id)
    {
        PopupsPanelController.HideResetPopup(PopupMappingResetCategory);
        if (type == PopupButtonType.Right)
        {
            OnConfirmReset();
        }
        else
        {
            // Cancelled
            OnCompletion(true);
        }
    }

    /// <summary>
    /// Dismissing the error popup with any button reports false and clears the shared state.
    /// </summary>
    private static void ErrorPopupCallback(PopupButtonType type, int id)
    {
        PopupsPanelController.HideErrorPopup(PopupErrorResetCategory);
        OnCompletion(false);
    }

    /// <summary>
    /// overallSuccess starts false, and the reset runs only for a listed group with a non-null
    /// profile. shouldPush stays false unless the reset succeeded and GetPreviewMappingState sets
    /// it; when it stays false the result is forced to false and the error popup follows.
    /// </summary>
    private static void OnConfirmReset()
    {
        bool overallSuccess = false;

        if (IsResetGroupValid() && profile != null)
        {
            overallSuccess = MappingManager.ResetGroupToDefault(resetGroup, profile.IsSlotProfile);
        }

        bool shouldPush = false;
        var tempMappingState =
            default(GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE);

        if (overallSuccess)
        {
            MappingManager.GetPreviewMappingState(previewProfileNumber,
                                                  out shouldPush,
                                                  out tempMappingState);
        }

        if (shouldPush)
        {
            // The in-memory profile is updated first so that SaveProfile below writes the reset
            // state.
            profile.UpdateMappingState(tempMappingState);

            if (!profile.IsSlotProfile)
            {
                // For a non-slot profile this returns early and hands OnResetDone to SaveProfile
                // as its callback, so the outcome comes from the save rather than from
                // overallSuccess. ClearSlotTagsIfNeeded runs right after the save is started.
                ProfilesManager.SaveProfile(profile, OnResetDone);
                MappingManager.ClearSlotTagsIfNeeded(profile);
                return;
            }
            else
            {
                // Slot profiles are not saved. Both ministicks are set to standard sensitivity
                // with DS4 mode on, then control falls through to OnResetDone with overallSuccess,
                // which is true on this path.
                MappingManager.SetMinistickStates(TM_DEVICE_MINISTICK.MINISTICK_LEFT,
                                                  TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD,
                                                  TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON);
                MappingManager.SetMinistickStates(TM_DEVICE_MINISTICK.MINISTICK_RIGHT,
                                                  TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD,
                                                  TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON);
            }
        }
        else
        {
            overallSuccess = false;
        }

        OnResetDone(overallSuccess);
    }

    /// <summary>
    /// On failure the completion callback isn't called here. It fires with false only once the
    /// error popup is dismissed through ErrorPopupCallback.
    /// </summary>
    private static void OnResetDone(bool success)
    {
        if (success)
        {
            OnCompletion(success);
        }
        else
        {
            ShowResetErrorDefault();
        }
    }

    /// <summary>
    /// A null completion is tolerated. Clear then zeroes the group, so a later confirm without
    /// Prepare fails IsResetGroupValid and finds no profile.
    /// </summary>
    private static void OnCompletion(bool success)
    {
        completion?.Invoke(success, FeatureOption.Reset);
        Clear();
    }

    // Checks if the reset group corresponds to any of the groups that can be reset from a feature screen.
    private static bool IsResetGroupValid()
    {
        // IMPORTANT: Keep this list up to date with the API whenever we add a new MACRO that can be reset in the Apps.
        return resetGroup == MappingStateButtons ||
               resetGroup == MappingStateMinisticks ||
               resetGroup == MappingStateTriggers ||
               resetGroup == MappingStatePovCoolie ||
               resetGroup == MappingStatePovCoolieAsPov ||
               resetGroup == MappingStateVibrations;
    }

    #endregion
}
