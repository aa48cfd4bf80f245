/*
 * Drives the vibrations screen: Load reads the two motors' allowed ranges and preview intensities
 * from MappingManager and fills the panel. Slider changes are written back through MapVibrations,
 * and then a normalized bar is updated. Pressing a trigger tests the matching motor on the opened
 * device with the panel's current value. Releasing it, hiding the screen, losing application focus
 * or starting any feature action sends zero to stop the test. lockTesting is set when save, reset,
 * duplicate or rollback starts and cleared when they finish or Load runs, so any test requested in
 * between sends zero; index 0 is the left motor and index 1 the right throughout.
 */
using System;
using static GarbenixEGMapper;
using UnityEngine;
using Utils;

[RequireComponent(typeof(VibrationsPanActionsHandler))]
[RequireComponent(typeof(VibrationsPanUIManager))]
public class VibrationsPanController : BaseScreenController, IFeatureSpecificActions, IVibrationsPanActions, IProfileSelectionDropwdown
{
    /// <summary>
    /// Filled from the same GameObject in Setup when left unassigned.
    /// </summary>
    public VibrationsPanUIManager panelManager;

    /// <summary>
    /// Min (x) and max (y) intensity per motor, left at 0 and right at 1; it is only assigned in
    /// Load, so the visualizer needs a Load first.
    /// </summary>
    private Vector2[] vibrationRanges;
				// Used to restrict user actions, prevent unwated results
    private bool lockTesting;

    protected override void OnApplicationFocus(bool hasFocus)
    {
        // Stopping both motors before the base handler runs keeps a test vibration from continuing
        // while the app is unfocused.
        if (!hasFocus)
        {
            this.UpdateTestVibrationsIntensity(false, false);
        }

        base.OnApplicationFocus(hasFocus);
    }
    #region
    public override CanvasMainPanelsEnum GetScreenType()
    {
        return CanvasMainPanelsEnum.VibrationsPanel;
    }

    public override IFeatureSpecificActions GetFeatureActionsDelegate()
    {
        return this;
    }

    public override FeatureOption[] AvailableFeatureOptions()
    {
        return new FeatureOption[]
        {
            FeatureOption.Duplicate,
            FeatureOption.Reset,
            FeatureOption.Rollback,
            FeatureOption.Save
        };
    }

    public override void Setup()
    {
        // Lets the actions handler call the IVibrationsPanActions methods on this controller.
        this.GetComponent<VibrationsPanActionsHandler>().PanelDelegate = this;
        if (this.panelManager == null)
        {
            this.panelManager = this.GetComponent<VibrationsPanUIManager>();
        }
    }

    public override void ShowScreen(Utils.DelegateUtils.CallbackBlock<bool> screenLoadedCallback)
    {
        base.ShowScreen(screenLoadedCallback);
        PreparePanelManager(this.panelManager, this);
        PrepareMappingManager();
    }

    public override void HideScreen()
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
								// Make sure vibratins are not active
        this.UpdateTestVibrationsIntensity(false, false);

        base.HideScreen();

        this.panelManager.Setup(null, null, 0, null);
    }
    #endregion

    #region general mapping manage

    protected override void PerformMappingsSave(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        // Each mapping action first stops any running test, so no vibration keeps playing while
        // mappings are saved, dropped or reset.
        this.UpdateTestVibrationsIntensity(false, false);
        FeatureScreensSaveManager.SaveMappings(ProfilesManager.GetPreviewProfileNumber(Profile), Profile, showPopup, callback);
    }

    protected override void PerformMappingsRollback(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        this.UpdateTestVibrationsIntensity(false, false);
        // Only the DropMappings result is reported; the profile is re-previewed on its slot
        // regardless.
        bool result = MappingManager.DropMappings();
        MappingManager.PreviewProfileOnSlot(Profile, ProfilesManager.GetPreviewProfileNumber(Profile));
        if (callback != null)
        {
            callback.Invoke(result, FeatureOption.Rollback);
        }
    }

    protected override void PerformMappingsReset(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        this.UpdateTestVibrationsIntensity(false, false);
        FeatureScreensResetManager.ResetMappingsVibrationsScreen(ProfilesManager.GetPreviewProfileNumber(Profile), Profile, callback);
    }

    protected override void WatcherDidUpdate()
    {
        base.WatcherDidUpdate();

        // After a reconnect, the mapping manager is prepared again for the device.
        if (this.deviceState == DeviceState.Reconnected)
        {
            PrepareMappingManager();
        }
    }
    #endregion

    protected override void Load()
    {
        // The ranges are re-read on every Load, including reloads after reset, rollback or
        // duplicate.
        MappingManager.GetVibrationRanges(out vibrationRanges);

        bool success;
        uint leftVibrationPreviewValue, rightVibrationPreviewValue;
        // The two intensities are only used when success is true.
        MappingManager.GetPreviewVibrationsIntensities(out leftVibrationPreviewValue, out rightVibrationPreviewValue, out success);

        if (success)
        {
            uint[] initValues = new uint[2] { leftVibrationPreviewValue, rightVibrationPreviewValue };
            this.panelManager.Load(vibrationRanges, initValues, true);
        }

        if (!success)
        {
            OnLoadFailed();
        }

        // Testing is unlocked whether or not loading succeeded.
        this.lockTesting = false;

        if (this.screenLoadedCallback != null)
        {
            this.screenLoadedCallback(success);
        }
    }

    #region
    private bool UpdateSDKVibrationIntensity(uint intensityValue, bool isLeftVibration)
    {
        // On a rejected write, the error popup is shown and the bar is left unchanged; returning
        // false lets duplication stop early.
        if (!MappingManager.MapVibrations(intensityValue, isLeftVibration))
        {
            BaseScreenPopupUtils.ShowMappingError();
            return false;
        }

        UpdateIntensityVisualizer(intensityValue, isLeftVibration);
        return true;
    }

    private void UpdateIntensityVisualizer(uint intensityValue, bool isLeftVibration)
    {
        if (isLeftVibration)
        {
            float leftModuleRange = this.vibrationRanges[0].y - this.vibrationRanges[0].x;
            // Maps the value into 0..1 within the motor's range; range (10, 110) and value 60 give
            // 50 / 100 = 0.5. A zero-width range yields 0 instead of dividing by zero, and values
            // outside the range fall outside 0..1.
            float normalizedLeftIntensity = (leftModuleRange == 0) ? 0 : (intensityValue - this.vibrationRanges[0].x) / leftModuleRange;
            this.panelManager.UpdateLeftIntensityVisual(normalizedLeftIntensity);
            return;
        }

        float rightModuleRange = this.vibrationRanges[1].y - this.vibrationRanges[1].x;
        float normalizedRightIntensity = (rightModuleRange == 0) ? 0 : (intensityValue - this.vibrationRanges[1].x) / rightModuleRange;
        this.panelManager.UpdateRightIntensityVisual(normalizedRightIntensity);
    }

    private void UpdateTestVibrationsIntensity(bool testLeft, bool testRight)
    {
        // Both start at 0, so a locked call or one with no tested side sends zero.
        uint leftIntensity = 0, rightIntensity = 0;
								// Only fetch UI values if we're allowed and one of the actuators is being tested
        if (!this.lockTesting && (testLeft || testRight))
        {
            this.panelManager.GetCurrentValues(out leftIntensity, out rightIntensity);
        }

        // Even when UI values were read, an untested side is forced to zero, so only pressed
        // triggers vibrate.
        if (testLeft == false)
        {
            leftIntensity = 0;
        }

        if (testRight == false)
        {
            rightIntensity = 0;
        }

        // Sent on every call, including stop requests, so sending (0, 0) is how vibrations are
        // turned off.
        DALDELIOWrapper.OpenedDeviceSendVibrationIntensity(leftIntensity, rightIntensity);
    }

    private void PerformDuplication()
    {
								// Stop tests while duplicating
							this.UpdateTestVibrationsIntensity(false, false);
								// Get active value from panel
        uint activeVibrationValue;
        bool leftIsActive;
        // The active side's value is written to the opposite motor, so leftIsActive true targets
        // the right motor.
        this.panelManager.GetActiveVibrationValue(out activeVibrationValue, out leftIsActive);
								// Update SDK vibrations
        if (!UpdateSDKVibrationIntensity(activeVibrationValue, !leftIsActive))
        {
            // The error popup has already been shown; unlocking here is needed because duplication
            // never reaches OnFeatureActionCompletion.
            this.lockTesting = false;
            return;
        }
								// Refresh panel
        uint[] initValues = new uint[2] { activeVibrationValue, activeVibrationValue };
        // Both sliders show the copied value; unlike Load, this neither re-reads the ranges nor
        // calls screenLoadedCallback.
        this.panelManager.Load(vibrationRanges, initValues, false);
        this.lockTesting = false;
    }

    private void OnFeatureActionCompletion(bool success, FeatureOption featureOption)
    {
        if (success)
        {
            // A successful save does not reload the panel; reset, duplicate and rollback do, which
            // reruns Load and the screen-loaded callback.
            if (featureOption == FeatureOption.Reset || featureOption == FeatureOption.Duplicate || featureOption == FeatureOption.Rollback)
            {
                Load();
            }
        }

        // Testing is unlocked on failure too, so a failed action does not leave trigger tests
        // stuck at zero.
        this.lockTesting = false;
    }
    #endregion

    #region vibre panel action

    public void DidChangeLeftVibrationIntensity(float intensity)
    {
        // The slider value is truncated to a whole intensity, so 37.9 becomes 37, and is then
        // mapped and shown on the left bar.
        UpdateSDKVibrationIntensity((uint)intensity, true);
    }

    public void DidChangeRightVibrationIntensity(float intensity)
    {
        UpdateSDKVibrationIntensity((uint)intensity, false);
    }

    public void OnSaveAction()
    {
        // While locked, any trigger test sends zero; the matching unlock comes from
        // OnFeatureActionCompletion, Load or PerformDuplication.
        this.lockTesting = true;
        PerformMappingsSave(true, OnFeatureActionCompletion);
    }

    public void OnResetAction()
    {
        this.lockTesting = true;
        PerformMappingsReset(true, OnFeatureActionCompletion);
    }

    public void OnDuplicateAction()
    {
        this.lockTesting = true;
        PerformDuplication();
    }

    public void OnRollbackAction()
    {
        this.lockTesting = true;
        PerformMappingsRollback(true, OnFeatureActionCompletion);
    }

    public override void OnControlDidChange(TM_NOTIFICATION_CONTROL_CHANGE notification)
    {
        // A trigger reading above zero tests that side's motor, and a reading of zero stops it.
        bool testLeft = Convert.ToUInt16(notification.bLeftTrigger) > 0;
        bool testRight = Convert.ToUInt16(notification.bRightTrigger) > 0;
        UpdateTestVibrationsIntensity(testLeft, testRight);
    }
    #endregion

    #region IProfileSelectionDropwdown

    public void ProfileDropdownDidSelectOption(ProfileSelectionDropwdown dropdown, string selectedProfileName)
    {
        // Events from any other dropdown are ignored.
        if (this.panelManager.profileDropdown != dropdown)
        {
            return;
        }

        OnProfileSelectedFromDropdown(selectedProfileName);
    }

    #endregion
}
