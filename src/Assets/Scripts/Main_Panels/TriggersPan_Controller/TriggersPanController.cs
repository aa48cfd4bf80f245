/*
 * Drives the triggers screen: it reads each trigger's four-point response curve from
 * MappingManager, turns the first and last x values into an active zone for the panel, and writes
 * any edited zone back as a new four-point curve. Setup must run before ShowScreen so that the
 * actions handler reports zone changes here and panelManager is set. Load then fills the panel and
 * reports success to the screen-loaded callback. Save, reset and rollback go through the base
 * mapping hooks and reload the panel when they succeed, while duplicate copies the active
 * trigger's zone to the other trigger and live trigger presses go to the panel's gauges.
 */
using System;
using Utils;
using UnityEngine;

[RequireComponent(typeof(TriggersPanActionsHandler))]
[RequireComponent(typeof(TriggersPanUIManager))]
public class TriggersPanController : BaseScreenController, ITriggersPanActions, IFeatureSpecificActions, IProfileSelectionDropwdown
{
    /// <summary>
    /// Filled from the same GameObject in Setup when not assigned in the inspector;
    /// RequireComponent guarantees that one exists there.
    /// </summary>
    public TriggersPanUIManager panelManager;

    /// <summary>
    /// Floor for the minimum selection width handed to the panel; it only wins when a tenth of the
    /// range is smaller than this.
    /// </summary>
    private const int kMinimumSelection = 4;
    /// <summary>
    /// Span of the curve: x is the y value of the first slope point and y is the y value of the
    /// last one, and the whole pair is the panel's slider range.
    /// </summary>
    private Vector2 range = new Vector2(0f, 255f);

    public override CanvasMainPanelsEnum GetScreenType()
    {
        return CanvasMainPanelsEnum.TriggersPanel;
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
        // Lets the actions handler call the ITriggersPanActions methods below on this controller.
        this.GetComponent<TriggersPanActionsHandler>().PanelDelegate = this;

        if (this.panelManager == null)
        {
            this.panelManager = this.GetComponent<TriggersPanUIManager>();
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
        // Skips the base hide and the panel Setup call when the object is already inactive, so
        // repeated hides do nothing.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        base.HideScreen();

        this.panelManager.Setup(null, null, 0, null);
    }

    #region general mapping manage

    protected override void PerformMappingsSave(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        FeatureScreensSaveManager.SaveMappings(ProfilesManager.GetPreviewProfileNumber(Profile), Profile, showPopup, callback);
    }

    protected override void PerformMappingsRollback(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        // Only the DropMappings result reaches the callback; the profile is re-previewed on its
        // preview slot even when dropping fails.
        bool result = MappingManager.DropMappings();
        MappingManager.PreviewProfileOnSlot(Profile, ProfilesManager.GetPreviewProfileNumber(Profile));
        if (callback != null)
        {
            callback.Invoke(result, FeatureOption.Rollback);
        }
    }

    protected override void PerformMappingsReset(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        FeatureScreensResetManager.ResetMappingsTriggersScreen(ProfilesManager.GetPreviewProfileNumber(Profile), Profile, callback);
    }

    protected override void WatcherDidUpdate()
    {
        base.WatcherDidUpdate();

        // After the device reconnects, the mapping manager is prepared again for it.
        if (this.deviceState == DeviceState.Reconnected)
        {
            PrepareMappingManager();
        }
    }
    #endregion

    protected override void Load()
    {
        Vector2[] leftTriggerPoints = null;
        Vector2[] rightTriggerPoints = null;
        bool success;

        // The arrays are only non-null and four points long when success comes back true, so they
        // must not be indexed otherwise.
        GetPreviewTriggersSlopePoints(ref leftTriggerPoints, ref rightTriggerPoints, out success);

        if (success)
        {
            // Point 0 starts the curve and point 3 ends it, so their x values bound the zone; a
            // curve from x 20 to x 200 gives zone (20, 200).
            Vector2 leftActiveZone = new Vector2(leftTriggerPoints[0].x, leftTriggerPoints[3].x);
            Vector2 rightActiveZone = new Vector2(rightTriggerPoints[0].x, rightTriggerPoints[3].x);

            panelManager.Load(this.range, leftActiveZone, rightActiveZone, GeMinimumSelection(), true);
        }

        if (!success)
        {
            OnLoadFailed();
        }

        // Invoked on both success and failure, and again each time Load reruns after a successful
        // save, reset or rollback.
        if (this.screenLoadedCallback != null)
        {
            this.screenLoadedCallback(success);
        }
    }

    #region Utils
        private void GetPreviewTriggersSlopePoints(ref Vector2[] leftTriggerPoints, ref Vector2[] rightTriggerPoints, out bool success)
        {
            // The out call overwrites the ref arguments, so whatever the caller passed in is
            // discarded.
            MappingManager.GetPreviewTriggersSlopePoints(out leftTriggerPoints, out rightTriggerPoints, out success);

            if (!success || leftTriggerPoints == null || leftTriggerPoints.Length != 4)
            {
                success = false;
            }

            // Once success is false it stays false; each array must be non-null and hold exactly
            // four points.
            if (!success || rightTriggerPoints == null || rightTriggerPoints.Length != 4)
            {
                success = false;
            }
        }

        private void UpdateSDKTriggerActiveZone(ref Vector2 activeZone, bool isLeftTrigger)
        {
            // Builds a straight curve from (zone start, range.x) to (zone end, range.y) with inner
            // points at 33% and 66%; zone (20, 200) with range (0, 255) gives span (180, 255),
            // slope1 (79.4, 84.15) and slope2 (138.8, 168.3).
            Vector2 triggerPredefinedRange = new Vector2(activeZone.x, this.range.x);
            Vector2 triggerMissingRangeUnit = new Vector2(activeZone.y, this.range.y);
            Vector2 triggerMissingRange = triggerMissingRangeUnit - triggerPredefinedRange;
            Vector2 slope1 = triggerPredefinedRange + (triggerMissingRange * 0.33f);
            Vector2 slope2 = triggerPredefinedRange + (triggerMissingRange * 0.66f);
            // This array is written for whichever trigger isLeftTrigger selects.
            Vector2[] leftTriggerPoints = new Vector2[] { triggerPredefinedRange, slope1, slope2, triggerMissingRangeUnit };

            // A rejected write only shows the error popup; callers still refresh their gauge with
            // the zone they passed.
            if (!MappingManager.SetTriggerActiveZonePreview(ref leftTriggerPoints, isLeftTrigger))
            {
                BaseScreenPopupUtils.ShowMappingError();
            }
        }

        /// <summary>
        /// Only a successful action reloads the panel from the mapping.
        /// </summary>
        private void OnFeatureActionCompletion(bool success, FeatureOption featureOption)
        {
            if (success)
            {
                Load();
            }
        }

        private void PerformDuplication()
        {
            Vector2 activeZone;
            bool leftIsActive;
            panelManager.GetActiveTriggerActiveZone(out activeZone, out leftIsActive);

            // The active trigger's zone is written to the opposite trigger, so leftIsActive true
            // targets the right one.
            UpdateSDKTriggerActiveZone(ref activeZone, leftIsActive == false);

            // Both sides get the copied zone; unlike Load, this neither re-reads the curves nor
            // calls screenLoadedCallback.
            panelManager.Load(this.range, activeZone, activeZone, GeMinimumSelection(), false);
        }

        private int GeMinimumSelection()
        {
            // With range (0, 255) this is max(4, 25.5), rounded to 26; the floor of 4 only applies
            // to a span under 40.
            return Mathf.RoundToInt(Mathf.Max(kMinimumSelection, (range.y - range.x) / 10f));
        }
    #endregion

    #region TriggersPanActions

    public void DidChangeLeftTriggerActiveZone(Vector2 activeZone)
    {
        // The gauge is refreshed with the zone as passed in, even if the mapping write failed.
        UpdateSDKTriggerActiveZone(ref activeZone, true);

        panelManager.RefreshLeftGaugeActiveZone(activeZone.x, activeZone.y);
    }

    public void DidChangeRightTriggerActiveZone(Vector2 activeZone)
    {
        UpdateSDKTriggerActiveZone(ref activeZone, false);

        panelManager.RefreshRightGaugeActiveZone(activeZone.x, activeZone.y);
    }
    #endregion

    #region IFeatureSpecificActions

    public void OnSaveAction()
    {
        PerformMappingsSave(true, OnFeatureActionCompletion);
    }

    public void OnResetAction()
    {
        PerformMappingsReset(true, OnFeatureActionCompletion);
    }

    public void OnDuplicateAction()
    {
        PerformDuplication();
    }

    public void OnRollbackAction()
    {
        PerformMappingsRollback(true, OnFeatureActionCompletion);
    }

    public override void OnControlDidChange(GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE notification)
    {
        // Each trigger reading is converted through UInt16 and handed to the gauges without
        // scaling.
        uint leftTriggerValue = System.Convert.ToUInt16(notification.bLeftTrigger);
        uint rightTriggerValue = System.Convert.ToUInt16(notification.bRightTrigger);

        panelManager.RefreshGaugePress(leftTriggerValue, rightTriggerValue);
    }

    #endregion

    #region IProfileSelectionDropwdown

    public void ProfileDropdownDidSelectOption(ProfileSelectionDropwdown dropdown, string selectedProfileName)
    {
        // Selections from any dropdown other than this panel's own are ignored.
        if (panelManager.profileDropdown != dropdown)
        {
            return;
        }

        OnProfileSelectedFromDropdown(selectedProfileName);
    }

    #endregion
}
