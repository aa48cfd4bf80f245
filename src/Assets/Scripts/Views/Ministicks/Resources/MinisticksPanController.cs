/*
 * Drives the ministick tuning screen: it reads slope points from the mapping layer, turns them
 * into response curves for the panel, and writes edited curves back as previews. Square-deadzone
 * toggles are kept in step with the profile's mapping state, and each tester's changesSuffered
 * flag records unsaved toggle edits for save, rollback and duplication. Save, reset, rollback and
 * duplicate go through the feature-action interface, and reset and rollback reload the screen when
 * they succeed. A second part handles D-pad navigation between the two sticks and their five
 * steppers. Live stick positions arrive as control notifications and are passed to the testers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Setup fetches both of these components with GetComponent, so Unity is made to add them alongside
/// this controller.
/// </summary>
[RequireComponent(typeof(MinisticksPanActionsHandler))]
[RequireComponent(typeof(MinisticksPanUIManager))]
public class MinisticksPanController : BaseScreenController, IMinisticksPanActions, IFeatureSpecificActions, IProfileSelectionDropwdown {
    public MinisticksPanUIManager panelManager;

    /// <summary>
    /// When true, D-pad moves in Selection and AttributesSelection take effect; when false, this
    /// area ignores them.
    /// </summary>
    private bool currentArea;
    /// <summary>
    /// Set when focus arrives so that the next Selection call only clears it and does not move.
    /// </summary>
    private bool stopMovement;
    private bool directionLeftRight;
    private bool directionUpDown;
    private bool dropdown;
    /// <summary>
    /// selectedRightMinistick picks the side GetHandler reads from; modifyMinisticks must be true
    /// for GetHandler to return any stepper.
    /// </summary>
    private bool selectedRightMinistick, modifyMinisticks, modifyMinisticksOption;
    public GameObject panelPosition1, leftMinistick, rightMinistick, profileDropdown, popupBlocker;
    public Image leftSelection, rightSelection;

    private SteppersHandler ministickStepper;
    /// <summary>
    /// buttonID indexes the five steppers: 0–2 are the small, medium and large move steppers, and
    /// 3–4 are the center and outer steppers.
    /// </summary>
    private int value, buttonID;
    private float up_down, left_right;
    /// <summary>
    /// Each hold-to-repeat coroutine sets this back to true when the held direction is released.
    /// </summary>
    private bool repeatButtonPress = true, lockTesting = true;
    /// <summary>
    /// hoveredColor is used for a focused outline or stepper, and selectedColor replaces it once
    /// GetHandler has picked a side.
    /// </summary>
    private Color hoveredColor = new Color(16f / 255f, 124f / 255f, 16f / 255f);
    private Color selectedColor = new Color(93 / 255f, 194 / 255f, 30 / 255f);
    private GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE Triggers;
    // Start is called before the first frame update

    private void Start()
    {
        // Brings each square-deadzone toggle in line with the stored flag, where 1 means on.
        if (Profile.MappingState.LeftSquareDeadzone == 1)
        {
            panelManager.leftMinistickTester.squareDeadzone.isOn = true;
        }
        if (Profile.MappingState.RightSquareDeadzone == 1)
        {
            panelManager.rightMinistickTester.squareDeadzone.isOn = true;
        }
        // Cleared after the toggles are set, so the screen opens with no pending edits whatever
        // the toggle setup did.
        panelManager.leftMinistickTester.changesSuffered = false;
        panelManager.rightMinistickTester.changesSuffered = false;
    }
    #region Abstract Methods

    public override CanvasMainPanelsEnum GetScreenType()
    {
        return CanvasMainPanelsEnum.MinisticksPanel;
    }

    public override IFeatureSpecificActions GetFeatureActionsDelegate()
    {
        return this;
    }

    /// <summary>
    /// Duplicate is only offered when both ministicks are active, which matches the guard in
    /// PerformDuplication.
    /// </summary>
    public override FeatureOption[] AvailableFeatureOptions()
    {
        if (panelManager.HasBothSidesActive())
        {
            return new FeatureOption[] { FeatureOption.Duplicate, FeatureOption.Reset, FeatureOption.Rollback,
                 FeatureOption.Save};
        }
        else
        {
            return new FeatureOption[] { FeatureOption.Reset, FeatureOption.Rollback, FeatureOption.Save };
        }
    }

    /// <summary>
    /// Registers this controller as the delegate so that slope edits reach
    /// DidChangeLeftMinistickSlope and DidChangeRightMinistickSlope. A panelManager assigned in the
    /// inspector is kept.
    /// </summary>
    public override void Setup()
    {
        GetComponent<MinisticksPanActionsHandler>().PanelDelegate = this;
        if (panelManager == null)
        {
            panelManager = GetComponent<MinisticksPanUIManager>();
        }
    }

    /// <summary>
    /// The base show runs first, then the panel manager and the mapping manager are prepared for
    /// this screen.
    /// </summary>
    public override void ShowScreen(DelegateUtils.CallbackBlock<bool> screenLoadedCallback = null)
    {
        base.ShowScreen(screenLoadedCallback);
        PreparePanelManager(panelManager, this);
        PrepareMappingManager();
    }

    /// <summary>
    /// Returns at once if the object is already inactive, so the panel is not cleared twice.
    /// </summary>
    public override void HideScreen()
    {
        if (!this.gameObject.activeSelf) return;

        base.HideScreen();
        panelManager.Setup(null, null, 0, null);
    }

    /// <summary>
    /// Slot profiles send each stick's sensitivity and DS4 mode straight to the mapping manager.
    /// Other profiles with a valid preview turn HIGH sensitivity into a square-deadzone flag of 1
    /// and anything else into 0. The mappings are saved in every case, including when neither
    /// branch ran.
    /// </summary>
    protected override void PerformMappingsSave(bool showPopup, DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        if (Profile.IsSlotProfile)
        {
            MappingManager.SetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_LEFT, panelManager.leftMinistickTester.ReturnSensitivity(), panelManager.leftMinistickTester.ReturnDS4Mode());
              MappingManager.SetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_RIGHT, panelManager.rightMinistickTester.ReturnSensitivity(), panelManager.rightMinistickTester.ReturnDS4Mode());
        }
        else if (DALDELIOWrapper.OpenedDeviceMappingPreviewIsValid(ProfilesManager.GetPreviewProfileNumber(Profile)))
         {
            // Works on a copy of the mapping state, and the changed copy is written back below.
            var tempState = Profile.MappingState;
            if (panelManager.leftMinistickTester.ReturnSensitivity() == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
            {
                tempState.LeftSquareDeadzone = 1;
            }
            else
            {
                tempState.LeftSquareDeadzone = 0;
            }
            if (panelManager.rightMinistickTester.ReturnSensitivity() == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
            {
                tempState.RightSquareDeadzone = 1;
                Debug.Log("Right square is high");
            }
            else
            {
                tempState.RightSquareDeadzone = 0;
            }
            // Both the current profile and this screen's profile get the same state, so they agree
            // before the save.
            ProfilesManager.CurrentProfile.UpdateMappingState(tempState);
            Profile.UpdateMappingState(tempState);
            Debug.Log(Profile.MappingState.LeftSquareDeadzone);
            Debug.Log(Profile.MappingState.RightSquareDeadzone);
            
        }
        // With showPopup false and no callback, the save only writes and reports nothing back.
        FeatureScreensSaveManager.SaveMappings(ProfilesManager.GetPreviewProfileNumber(Profile), Profile, showPopup, callback);
    }

    /// <summary>
    /// Toggles are reverted only if DropMappings succeeds. The slot preview and the callback run
    /// either way, and the callback gets the drop result.
    /// </summary>
    protected override void PerformMappingsRollback(bool showPopup, DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        // Discards the pending mapping edits. The result decides whether the UI state below is
        // restored.
        bool result = MappingManager.DropMappings();
        if (result)
        {
            // changesSuffered is true after an odd number of toggle clicks. The toggle is then set
            // from the current sensitivity: HIGH turns it off and anything else turns it on.
            if (panelManager.leftMinistickTester.changesSuffered)
            {
                if (panelManager.leftMinistickTester.ReturnSensitivity() == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
                {
                    panelManager.leftMinistickTester.squareDeadzone.isOn = false;
                }
                else
                {
                    panelManager.leftMinistickTester.squareDeadzone.isOn = true;
                }
                panelManager.leftMinistickTester.changesSuffered = false;
            }
            if (panelManager.rightMinistickTester.changesSuffered)
            {
                if (panelManager.rightMinistickTester.ReturnSensitivity() == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
                {
                    panelManager.rightMinistickTester.squareDeadzone.isOn = false;
                }
                else
                {
                    panelManager.rightMinistickTester.squareDeadzone.isOn = true;
                }
                panelManager.rightMinistickTester.changesSuffered = false;
            }
            // For slot profiles the reverted stick states are pushed to the mapping manager again.
            if (Profile.IsSlotProfile)
            {
                MappingManager.SetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_LEFT, panelManager.leftMinistickTester.ReturnSensitivity(), panelManager.leftMinistickTester.ReturnDS4Mode());
                MappingManager.SetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_RIGHT, panelManager.rightMinistickTester.ReturnSensitivity(), panelManager.rightMinistickTester.ReturnDS4Mode());
            }
        }
        // Re-previews the profile on its slot whether or not the drop succeeded.
        MappingManager.PreviewProfileOnSlot(Profile, ProfilesManager.GetPreviewProfileNumber(Profile));
        if (callback != null)
        {
            callback.Invoke(result, FeatureOption.Rollback);
        }
    }

    protected override void PerformMappingsReset(bool showPopup, DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        FeatureScreensResetManager.ResetMappingsMinisticksScreen(ProfilesManager.GetPreviewProfileNumber(Profile), Profile, callback);
    }

    /// <summary>
    /// After a device reconnect the mapping manager is prepared again for this screen.
    /// </summary>
    protected override void WatcherDidUpdate()
    {
        base.WatcherDidUpdate();

        if (deviceState == DeviceState.Reconnected)
        {
            PrepareMappingManager();
        }
    }

    /// <summary>
    /// Reads both sticks' preview slope points. If the firmware supports them, it builds a curve
    /// for each side with a connected module and leaves unconnected sides null. The screen-loaded
    /// callback always gets the support flag.
    /// </summary>
    protected override void Load()
    {
        bool isFWVersionSupported;
        Vector2[] leftSlopePoints, rightSlopePoints;
        MappingManager.GetPreviewMinisticksSlopePoints(out leftSlopePoints, out rightSlopePoints, out isFWVersionSupported);

        if (isFWVersionSupported)
        {
            // A null curve tells panelManager.Load that this side has no data.
            MiniStickAxisCurve? leftResponseCurve = null;
            MiniStickAxisCurve? rightResponseCurve = null;
            var geography = Profile.Geography;
            if (DALDELIOUtils.HasLeftMinistickModuleConnected(ref geography))
            {
                InitResponseCurves(ref leftSlopePoints, out leftResponseCurve);
            }

            if (DALDELIOUtils.HasRightMinistickModuleConnected(ref geography))
            {
                InitResponseCurves(ref rightSlopePoints, out rightResponseCurve);
            }

            // The third argument is true here and false in PerformDuplication.
            panelManager.Load(leftResponseCurve, rightResponseCurve, true);
        }
        else
        {
            // An unsupported firmware version goes to the failure path, and no curves are loaded.
            OnLoadFailed();
        }

        screenLoadedCallback?.Invoke(isFWVersionSupported);
    }

    #endregion
    /// <summary>
    /// Replaces the caller's array with four zero points.
    /// </summary>
    private void DefaultPoints(ref Vector2[] points)
    {
        points = new Vector2[4];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = new Vector2(0f, 0f);
        }
    }

    /// <summary>
    /// Converts four slope points into a curve by rounding. For example, (10,0), (60.4,80.6),
    /// (150,170) and (240,255) become lower 10, upper 240, pointA (60,81) and pointB (150,170). The
    /// y values of the two end points are dropped, and curveRange fixes them at 0 and 255.
    /// </summary>
    private void InitResponseCurves(ref Vector2[] slopePoints, out MiniStickAxisCurve? responseCurve)
    {
        responseCurve = null;
        // A null array, or one whose length is not exactly four, leaves the curve null.
        if (slopePoints == null || slopePoints.Length != 4) return;

        MiniStickAxisCurve curve = new MiniStickAxisCurve();
        // UpdateSDKMinistickSlope reads both entries of this range as the end points' y values, so
        // it must hold two entries.
        curve.curveRange = new int[2] { 0, 255 };
        curve.lower = Mathf.RoundToInt(slopePoints[0].x);
        curve.upper = Mathf.RoundToInt(slopePoints[3].x);

        int x = Mathf.RoundToInt(slopePoints[1].x);
        int y = Mathf.RoundToInt(slopePoints[1].y);
        curve.pointA = new Vector2(x, y);

        x = Mathf.RoundToInt(slopePoints[2].x);
        y = Mathf.RoundToInt(slopePoints[2].y);
        curve.pointB = new Vector2(x, y);

        responseCurve = curve;
    }

    /// <summary>
    /// Rebuilds the four slope points from a curve and sends them as a preview for one side. This
    /// is the reverse of InitResponseCurves.
    /// </summary>
    private void UpdateSDKMinistickSlope(ref MiniStickAxisCurve curve, bool isLeftMinistick)
    {
        Vector2[] points = new Vector2[4];
        // The end points take x from lower and upper and y from curveRange, so curveRange must be
        // non-null with at least two entries.
        points[0] = new Vector2(curve.lower, curve.curveRange[0]);
        points[1] = curve.pointA;
        points[2] = curve.pointB;
        points[3] = new Vector2(curve.upper, curve.curveRange[1]);

        // A failed preview shows the mapping error popup, and the panel keeps its current curve.
        if (!MappingManager.SetMinistickSlopePreview(ref points, isLeftMinistick))
        {
            BaseScreenPopupUtils.ShowMappingError();
        }
    }

    /// <summary>
    /// Used as the callback for reset and rollback; success reloads curves and toggles from the
    /// device.
    /// </summary>
    private void OnFeatureActionCompletion(bool success, FeatureOption featureOption)
    {
        if (success)
        {
            Load();
        }
    }

    /// <summary>
    /// Copies the active side's curve and square-deadzone setting to the other side. The deadzone
    /// state follows whichever side is active.
    /// </summary>
    private void PerformDuplication()
    {
        if (!panelManager.HasBothSidesActive()) return;

        MiniStickAxisCurve curve;
        bool isActivePanelLeft = false;
        panelManager.GetActiveMinistickCurve(out curve, out isActivePanelLeft);
        var tempState = Profile.MappingState;
        // Both branches set both toggles and both flags to the active side's toggle value; they
        // differ only in which toggle they read.
        if (isActivePanelLeft)
        {
            if (panelManager.leftMinistickTester.squareDeadzone.isOn)
            {
                panelManager.rightMinistickTester.squareDeadzone.isOn = true;
                panelManager.leftMinistickTester.squareDeadzone.isOn = true;
                tempState.LeftSquareDeadzone = tempState.RightSquareDeadzone = 1;
            }
            else
            {
                panelManager.rightMinistickTester.squareDeadzone.isOn = false;
                panelManager.leftMinistickTester.squareDeadzone.isOn = false;
                tempState.LeftSquareDeadzone = tempState.RightSquareDeadzone = 0;
            }
        }
        else
        {
            if (panelManager.rightMinistickTester.squareDeadzone.isOn)
            {
                panelManager.rightMinistickTester.squareDeadzone.isOn = true;
                panelManager.leftMinistickTester.squareDeadzone.isOn = true;
                tempState.LeftSquareDeadzone = tempState.RightSquareDeadzone = 1;
            }
            else
            {
                panelManager.rightMinistickTester.squareDeadzone.isOn = false;
                panelManager.leftMinistickTester.squareDeadzone.isOn = false;
                tempState.LeftSquareDeadzone = tempState.RightSquareDeadzone = 0;
            }
        }
        // Non-slot profiles keep the new flags in their mapping state. Slot profiles send stick
        // states to the mapping manager instead.
        if (!Profile.IsSlotProfile)
        {
            Profile.UpdateMappingState(tempState);
        }
        else
        {
            MappingManager.SetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_LEFT, panelManager.leftMinistickTester.ReturnSensitivity(), panelManager.leftMinistickTester.ReturnDS4Mode());
            MappingManager.SetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_RIGHT, panelManager.rightMinistickTester.ReturnSensitivity(), panelManager.rightMinistickTester.ReturnDS4Mode());
        }
        // Passing the negated flag writes the copied curve to the opposite stick. The active
        // stick's curve does not change.
        UpdateSDKMinistickSlope(ref curve, !isActivePanelLeft);
        // Both sides are shown with the same curve.
        panelManager.Load(curve, curve, false);
    }

    /// <summary>
    /// Converts the raw notification values into the coordinates the tester expects, then moves its
    /// point.
    /// </summary>
    private void UpdateMinistickPosition(ref MinistickTestHandler handler, ushort notificationX, ushort notificationY)
    {
        MappingManager.ConvertMinistickNotificationValues(ref notificationX, ref notificationY,
            out int x, out int y);

        handler.UpdatePointPosition(x, y);
        Debug.Log("Jordan ministick values are " + x + " " + y);
    }

    /// <summary>
    /// Called with true when focus enters this area. It selects the left ministick, dims the right
    /// one, resets buttonID to 0, colors both outlines hovered and shows only the left outline. A
    /// false value only records that focus has left.
    /// </summary>
    public void CurrentArea(bool current)
    {
        currentArea = current;
        if (currentArea)
        {
            // Makes the next Selection call only clear this flag and not move.
            stopMovement = true;
            selectedRightMinistick = false;
            modifyMinisticks = false;
            modifyMinisticksOption = false;
            leftMinistick.GetComponent<MinistickSettingsHandler>().deselectedStateOverlay.SetActive(false);
            rightMinistick.GetComponent<MinistickSettingsHandler>().deselectedStateOverlay.SetActive(true);
            buttonID = 0;

            // GameObject.active is an older Unity property that turns the outline objects on.
            leftSelection.gameObject.active = true;
            rightSelection.gameObject.active = true;

            leftSelection.color = hoveredColor;
            rightSelection.color = hoveredColor;

            leftSelection.enabled = true;
            rightSelection.enabled = false;
            lockTesting = true;
        }
    }
    /// <summary>
    /// Starts the coroutine every frame.
    /// </summary>
    private void Update()
    {
        StartCoroutine(PendingChanges());
    }

    /// <summary>
    /// StartCoroutine runs the body up to the first yield right away, so the profile's left and
    /// right flags are refreshed from the testers every frame.
    /// </summary>
    private IEnumerator PendingChanges()
    {
        Profile.left = panelManager.leftMinistickTester.changesSuffered;
        Profile.right = panelManager.rightMinistickTester.changesSuffered;
        yield return new WaitForSeconds(1);
    }

    #region Stepper Selection

    /// <summary>
    /// While down is held on the vertical axis or the D-pad, this lowers the stepper value by 1
    /// every 0.2 seconds. It reads the starting value from StepperValue(0).
    /// </summary>
    private IEnumerator DecreaseValue()
    {
        while (Input.GetAxis("Vertical") < 0 || Input.GetAxisRaw("DPadY") < 0)
        {
            value = ministickStepper.StepperValue(0);

            // Center and outer steppers (3 and 4) update their first control directly. The others
            // go through StepperControlDidChangeValue with buttonID.
            if (buttonID == 3 || buttonID == 4)
                ministickStepper.stepperControls[0].UpdateValue(value = value - 1);
            else
                ministickStepper.StepperControlDidChangeValue(buttonID, value = value - 1);

            yield return new WaitForSeconds(0.20f);
        }
        // Releasing the direction allows the repeat to start again.
        repeatButtonPress = true;
    }

    /// <summary>
    /// Works like DecreaseValue, but raises the value by 1 every 0.2 seconds while up is held.
    /// </summary>
    private IEnumerator IncreaseValue()
    {
        while (Input.GetAxis("Vertical") > 0 || Input.GetAxisRaw("DPadY") > 0)
        {
            value = ministickStepper.StepperValue(0);

            if (buttonID == 3 || buttonID == 4)
                ministickStepper.stepperControls[0].UpdateValue(value = value + 1);
            else
                ministickStepper.StepperControlDidChangeValue(buttonID, value = value + 1);

            yield return new WaitForSeconds(0.20f);
        }
        repeatButtonPress = true;
    }

    /// <summary>
    /// Returns the stepper for buttonID on the selected side. It also sets that side's outline to
    /// selectedColor, even when it returns null.
    /// </summary>
    private SteppersHandler GetHandler()
    {
        if (!selectedRightMinistick)
        {
            leftSelection.color = selectedColor;
            if (modifyMinisticks)
            {
                switch (buttonID)
                {
                    case 0:
                        return leftMinistick.GetComponent<GraphControlsHandler>().smallMovesStepperHandler;
                    case 1:
                        return leftMinistick.GetComponent<GraphControlsHandler>().mediumMovesStepperHandler;
                    case 2:
                        return leftMinistick.GetComponent<GraphControlsHandler>().largeMovesStepperHandler;
                    case 3:
                        return leftMinistick.GetComponent<GraphControlsHandler>().centerStepperHandler;
                    case 4:
                        return leftMinistick.GetComponent<GraphControlsHandler>().outerStepperHandler;
                }
            }
        }
        else
        {
            rightSelection.color = selectedColor;
            if (modifyMinisticks)
            {
                switch (buttonID)
                {
                    case 0:
                        return rightMinistick.GetComponent<GraphControlsHandler>().smallMovesStepperHandler;
                    case 1:
                        return rightMinistick.GetComponent<GraphControlsHandler>().mediumMovesStepperHandler;
                    case 2:
                        return rightMinistick.GetComponent<GraphControlsHandler>().largeMovesStepperHandler;
                    case 3:
                        return rightMinistick.GetComponent<GraphControlsHandler>().centerStepperHandler;
                    case 4:
                        return rightMinistick.GetComponent<GraphControlsHandler>().outerStepperHandler;
                }
            }
        }

        // Reached when modifyMinisticks is false or buttonID is outside 0–4.
        return null;
    }
    #endregion

    #region Selections Handling

    /// <summary>
    /// Moves focus with the D-pad. Up hands focus to the profile dropdown, down hands it to the
    /// feature options, and left or right picks a ministick. Each move needs currentArea to be
    /// true.
    /// </summary>
    private void Selection(string direction)
    {
        if (!stopMovement)
        {
            // Leaving the area hides both outlines and marks currentArea false before the dropdown
            // takes focus.
            if (direction == "UP" && currentArea)
            {
                currentArea = false;
                profileDropdown.GetComponent<ProfileSelectionDropwdown>().CurrentArea(true, "MINISTICKS");
                leftSelection.enabled = false;
                rightSelection.enabled = false;
                lockTesting = false;
            }
            else if (direction == "DOWN" && currentArea)
            {
                // Down leaves the area in the same way, but gives focus to the feature options
                // panel.
                currentArea = false;
                leftSelection.enabled = false;
                rightSelection.enabled = false;
                lockTesting = false;
                panelPosition1.GetComponent<FeatureOptionsHandler>().CurrentArea(true);
            }
            else if (direction == "LEFT" && currentArea)
            {
                // Left and right move the deselected overlay to the other stick and swap which
                // outline is visible.
                leftMinistick.GetComponent<MinistickSettingsHandler>().deselectedStateOverlay.SetActive(false);
                rightMinistick.GetComponent<MinistickSettingsHandler>().deselectedStateOverlay.SetActive(true);
                leftSelection.enabled = true;
                rightSelection.enabled = false;
                selectedRightMinistick = false;
            }
            else if (direction == "RIGHT" && currentArea)
            {
                leftMinistick.GetComponent<MinistickSettingsHandler>().deselectedStateOverlay.SetActive(true);
                rightMinistick.GetComponent<MinistickSettingsHandler>().deselectedStateOverlay.SetActive(false);
                leftSelection.enabled = false;
                rightSelection.enabled = true;
                selectedRightMinistick = true;
            }
        }
        else
            stopMovement = false;
    }

    /// <summary>
    /// Moves between steppers. The left column is 0, 1, 2 from top to bottom and the right column
    /// is 3, 4. For example, from 1, RIGHT goes to 3, then DOWN goes to 4, then LEFT goes to 2.
    /// Moves with no target keep buttonID unchanged.
    /// </summary>
    private void AttributesSelection(string direction)
    {
        // Removes the highlight from the stepper being left before buttonID changes.
        ministickStepper = GetHandler();
        if (ministickStepper != null)
        {
            ministickStepper.controllerSelected.color = hoveredColor;
            ministickStepper.controllerSelected.enabled = false;
        }
        if (direction == "UP" && currentArea)
        {
            switch (buttonID)
            {
                case 1:
                    buttonID = 0;
                    break;
                case 2:
                    buttonID = 1;
                    break;
                case 4:
                    buttonID = 3;
                    break;
                default:
                    break;
            }
        }
        else if (direction == "DOWN" && currentArea)
        {
            switch (buttonID)
            {
                case 0:
                    buttonID = 1;
                    break;
                case 1:
                    buttonID = 2;
                    break;
                case 3:
                    buttonID = 4;
                    break;
                default:
                    break;
            }

        }
        else if (direction == "LEFT" && currentArea)
        {
            switch (buttonID)
            {
                case 3:
                    buttonID = 1;
                    break;
                case 4:
                    buttonID = 2;
                    break;
                default:
                    break;
            }

        }
        else if (direction == "RIGHT" && currentArea)
        {
            // Both 0 and 1 go to 3, because the right column has only two steppers.
            switch (buttonID)
            {
                case 0:
                    buttonID = 3;
                    break;
                case 1:
                    buttonID = 3;
                    break;
                case 2:
                    buttonID = 4;
                    break;
                default:
                    break;
            }

        }

        // Highlights the stepper for the new buttonID.
        ministickStepper = GetHandler();
        if (ministickStepper != null)
        {
            ministickStepper.controllerSelected.color = hoveredColor;
            ministickStepper.controllerSelected.enabled = true;
        }
    }

    #endregion

    #region Movement Handling
    /// <summary>
    /// Repeats Selection every 0.2 seconds while the D-pad is held. Vertical and horizontal are
    /// checked in the same pass, so a diagonal press moves both ways.
    /// </summary>
    private IEnumerator SelectionMovement()
    {
        while (Input.GetAxisRaw("DPadY") != 0 || Input.GetAxisRaw("DPadX") != 0)
        {
            // DPadY and DPadX are raw axes, so only exact ±1 values trigger a move.
            if (Input.GetAxisRaw("DPadY") == 1)
            {
                Selection("UP");
            }
            else if (Input.GetAxisRaw("DPadY") == -1)
            {
                Selection("DOWN");
            }
            if (Input.GetAxisRaw("DPadX") == 1)
            {
                Selection("RIGHT");
            }
            else if (Input.GetAxisRaw("DPadX") == -1)
            {
                Selection("LEFT");
            }
            yield return new WaitForSeconds(0.20f);
        }
        repeatButtonPress = true;
    }

    /// <summary>
    /// Works like SelectionMovement, but moves between steppers through AttributesSelection.
    /// </summary>
    private IEnumerator MenuMovement()
    {
        while (Input.GetAxisRaw("DPadY") != 0 || Input.GetAxisRaw("DPadX") != 0)
        {

            if (Input.GetAxisRaw("DPadY") == 1)
            {
                AttributesSelection("UP");
            }
            else if (Input.GetAxisRaw("DPadY") == -1)
            {
                AttributesSelection("DOWN");
            }
            if (Input.GetAxisRaw("DPadX") == 1)
            {
                AttributesSelection("RIGHT");
            }
            else if (Input.GetAxisRaw("DPadX") == -1)
            {
                AttributesSelection("LEFT");
            }
            yield return new WaitForSeconds(0.20f);

        }
        repeatButtonPress = true;
    }
    #endregion

    /// <summary>
    /// Runs after the toggle has already changed, so isOn is the new state and is stored as 1 or 0.
    /// </summary>
    public void OnLeftSquareDeadzoneClick()
    {
        var tempState = Profile.MappingState;
        if (panelManager.leftMinistickTester.squareDeadzone.isOn)
        {
            tempState.LeftSquareDeadzone = 1;
        }
        else
        {
            tempState.LeftSquareDeadzone = 0;
        }
        // The flag flips on every click, so two clicks leave it false, which matches the saved
        // value.
        panelManager.leftMinistickTester.changesSuffered = !panelManager.leftMinistickTester.changesSuffered;
        Debug.Log("MYPLAY -- Left Changed " + panelManager.leftMinistickTester.changesSuffered);
        // Only slot profiles get the mapping state here. Other profiles get theirs from the
        // sensitivity when they save.
        if (Profile.IsSlotProfile)
        {
            Profile.UpdateMappingState(tempState);
        }
        Debug.Log("jordan mapping for   left is " + tempState.LeftSquareDeadzone + " and right " + tempState.RightSquareDeadzone);
    }
    /// <summary>
    /// Does the same for the right stick as the left-stick click handler.
    /// </summary>
    public void OnRightSquareDeadzoneClick()
    {
        var tempState = Profile.MappingState;
        if (panelManager.rightMinistickTester.squareDeadzone.isOn)
        {
            tempState.RightSquareDeadzone = 1;
        }
        else
        {
            tempState.RightSquareDeadzone = 0;
        }

        panelManager.rightMinistickTester.changesSuffered = !panelManager.rightMinistickTester.changesSuffered;
        Debug.Log("MYPLAy -- Right Changed " + panelManager.rightMinistickTester.changesSuffered);

        if (Profile.IsSlotProfile)
        {
            Profile.UpdateMappingState(tempState);
        }
        Debug.Log("jordan mapping for right  left is " + tempState.LeftSquareDeadzone + " and right " + tempState.RightSquareDeadzone);
    }

    /// <summary>
    /// Each edited curve is sent to the mapping manager as a preview right away.
    /// </summary>
    public void DidChangeLeftMinistickSlope(MiniStickAxisCurve curve)
    {
        UpdateSDKMinistickSlope(ref curve, true);
    }

    public void DidChangeRightMinistickSlope(MiniStickAxisCurve curve)
    {
        UpdateSDKMinistickSlope(ref curve, false);
    }

    #region Functional Methods
    /// <summary>
    /// The flags are cleared right after the save call, without waiting for the save to finish.
    /// </summary>
    public void OnSaveAction()
    {
        PerformMappingsSave(true);
        panelManager.leftMinistickTester.changesSuffered = false;
        panelManager.rightMinistickTester.changesSuffered = false;
    }

    /// <summary>
    /// Success reloads the screen through OnFeatureActionCompletion.
    /// </summary>
    public void OnResetAction()
    {
        PerformMappingsReset(true, OnFeatureActionCompletion);
    }

    public void OnDuplicateAction()
    {
        PerformDuplication();
    }

    /// <summary>
    /// Success reloads the screen through OnFeatureActionCompletion.
    /// </summary>
    public void OnRollbackAction()
    {
        PerformMappingsRollback(true, OnFeatureActionCompletion);
    }
    #endregion

    /// <summary>
    /// Each notification moves both testers to their stick's current position.
    /// </summary>
    public override void OnControlDidChange(GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE notification)
    {
        Debug.Log("Jordan notification left " + notification.wLeftStickX + " " + notification.wLeftStickY);
        UpdateMinistickPosition(ref panelManager.leftMinistickTester, notification.wLeftStickX, notification.wLeftStickY);
        UpdateMinistickPosition(ref panelManager.rightMinistickTester, notification.wRightStickX, notification.wRightStickY);
    }

    /// <summary>
    /// Reloads only when the new geography is supported and differs from the one before the
    /// refresh, so an unchanged layout does not reload the curves.
    /// </summary>
    public override void OnGeographyDidChange()
    {
        var previousGeography = Profile.Geography;
        RefreshGeography(Profile);
        var geography = Profile.Geography;
        if (DALDELIOUtils.IsGeographySupported(ref geography) &&
            !DALDELIOUtils.GeographyEqual(ref previousGeography, ref geography))
        {
            Load();
        }
    }

    /// <summary>
    /// Other dropdowns that report to this handler are ignored.
    /// </summary>
    public void ProfileDropdownDidSelectOption(ProfileSelectionDropwdown dropdown, string selectedProfileName)
    {
        if (dropdown != panelManager.profileDropdown) return;
        OnProfileSelectedFromDropdown(selectedProfileName);
    }
}
