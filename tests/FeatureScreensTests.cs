/*
 * Drives the Ministicks, Triggers and Vibrations screens as a user would. Each test starts the
 * program with one controller and opens a screen through the side bar's action. It changes a
 * control through that screen's UI handler, then checks in turn the preview MappingManager
 * reports, the live test through the TMStub_ calls, and what the controller holds after the bar's
 * Save, Duplicate, Rollback or Reset. Popup 1202 follows a save, and popup 1302 follows Reset,
 * which its Right button confirms.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GarbenixEGMapper;

// The Ministicks, Triggers and Vibrations screens, opened from the side bar, on slot profile 1.
public class FeatureScreensTests
{
    [Fact]
    public void MinisticksCurveLiveTestSquareDeadzoneDuplicateAndSaveReachTheController()
    {
        using (new App().Started())
        {
            var screen = Open<MinisticksPanController>(p => p.OnMiniSticksAction());
            MinisticksPanUIManager ui = screen.panelManager;
            // The left curve's lower value before the change, used to show that only the left
            // stick moves.
            int lower = ui.leftMinistickHandler.ResponseCurve.lower;
            ui.leftMinistickHandler.graphControlsHandler.centerStepperHandler.stepperControls[0].OnIncreaseButtonAction();
            // The preview's first point x follows the raised lower value on the left, while the
            // right preview keeps the old one.
            MappingManager.GetPreviewMinisticksSlopePoints(out Vector2[] left, out Vector2[] right, out bool ok);
            Assert.True(ok && ui.leftMinistickHandler.ResponseCurve.lower > lower);
            Assert.Equal(ui.leftMinistickHandler.ResponseCurve.lower, (int)left[0].x);
            Assert.Equal(lower, (int)right[0].x);

            // Side 0 is the left stick; pushing it to (20000, 20000) must move only the left
            // tester's point right, and the right tester stays at zero.
            App.TMStub_SendStick(0, 20000, 20000);
            Assert.True(App.Until(() => ui.leftMinistickTester.testPointRTransf.anchoredPosition.x > 0));
            Assert.Equal(Vector2.zero, ui.rightMinistickTester.testPointRTransf.anchoredPosition);

            ui.leftMinistickTester.squareDeadzone.isOn = true;
            screen.OnLeftSquareDeadzoneClick();
            // Turning the square deadzone on does not change the controller's sensitivity by
            // itself; it still reads STANDARD until Save.
            Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_LEFT));
            Bar.OnSaveButton();
            App.Frames(2);
            Assert.NotNull(Popup(1202));
            // After Save the left stick's sensitivity reads HIGH, so the square deadzone is
            // written as the sensitivity mode, and the right stick keeps STANDARD.
            Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_LEFT));
            Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_RIGHT));
            // The saved slot's first curve point in AxisMappingStates[0] matches the left preview
            // computed before the save.
            Assert.Equal((uint)left[0].x, Stored().AxisMappingStates[0].AxisMappingState[0].PointA.xValue);

            // Duplicate copies left onto right: the curve point, the toggle and the sensitivity,
            // which reads HIGH on the right with no second Save.
            Bar.OnDuplicateAction();
            MappingManager.GetPreviewMinisticksSlopePoints(out left, out right, out ok);
            Assert.Equal(left[0].x, right[0].x);
            Assert.True(ui.rightMinistickTester.squareDeadzone.isOn);
            Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_RIGHT));
        }
    }

    [Fact]
    public void MinisticksSquareDeadzoneOfACustomProfileGoesToItsFileNotToTheSlot()
    {
        using (new App().Started())
        {
            // SaveProfile reports through its callback, so frames run until it fires before the
            // profile is used.
            bool created = false;
            ProfilesManager.SaveProfile(ProfilesManager.CreateNewProfile("Mine"), ok => created = ok);
            Assert.True(App.Until(() => created));
            var screen = Open<MinisticksPanController>(p => p.OnMiniSticksAction());
            MinisticksPanUIManager ui = screen.panelManager;
            // Option 2 of the dropdown selects the new profile; the wait checks this by the
            // screen's Profile name.
            ui.profileDropdown.OnDidSelectOption(2);
            Assert.True(App.Until(() => screen.Profile.Name == "Mine"));
            ui.rightMinistickTester.squareDeadzone.isOn = true;
            screen.OnRightSquareDeadzoneClick();
            Bar.OnSaveButton();
            Assert.True(App.Until(() => Popup(1202) != null));
            // The profile's own file gets the square deadzone (left 0, right 1), while the
            // controller's right sensitivity stays STANDARD, so the slot is left alone.
            byte[] data = System.IO.File.ReadAllBytes(ProfileUtils.StorePath("Mine"));
            var stored = ProfileUtils.FromData(ref data).MappingState;
            Assert.Equal((0u, 1u), (stored.LeftSquareDeadzone, stored.RightSquareDeadzone));
            Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_RIGHT));

            // Closing the popup, going Home and reopening the screen rebuilds the toggles from the
            // saved profile: right on, left off.
            Popup(1202).OnButtonAction(0);
            Assert.NotNull(Open<HomePanelController>(p => p.OnHomeAction()));
            ui = Open<MinisticksPanController>(p => p.OnMiniSticksAction()).panelManager;
            Assert.True(ui.rightMinistickTester.squareDeadzone.isOn);
            Assert.False(ui.leftMinistickTester.squareDeadzone.isOn);
        }
    }

    [Fact]
    public void TriggersActiveZoneGaugeDuplicateAndSaveReachTheController()
    {
        using (new App().Started())
        {
            TriggersPanUIManager ui = Open<TriggersPanController>(p => p.OnTriggersAction()).panelManager;
            // A drag to 20 of the slider's 0..100 gives a first preview x of 51: 20 / 100 × 255 =
            // 51. The right trigger stays at 0.
            Drag(ui.leftTriggerHandler, 20f);
            MappingManager.GetPreviewTriggersSlopePoints(out Vector2[] left, out Vector2[] right, out bool ok);
            Assert.True(ok);
            Assert.Equal(51f, left[0].x);
            Assert.Equal(0f, right[0].x);

            // A full press (255) must bring the press gauge's bottom to the active zone's bottom.
            // Releasing to 0 brings it to the active zone's top.
            App.TMStub_SendTrigger(0, 255);
            Assert.True(App.Until(() => Shader(ui.leftTriggerFeedback.pressZoneMat, "_Bottom") == Shader(ui.leftTriggerFeedback.activeZoneMat, "_Bottom")));
            App.TMStub_SendTrigger(0, 0);
            Assert.True(App.Until(() => Shader(ui.leftTriggerFeedback.pressZoneMat, "_Bottom") == Shader(ui.leftTriggerFeedback.activeZoneMat, "_Top")));

            Bar.OnDuplicateAction();
            MappingManager.GetPreviewTriggersSlopePoints(out left, out right, out ok);
            // Duplicate copies the 51 to the right trigger; after Save both AxisMappingStates[4]
            // and [5] hold it.
            Assert.Equal(51f, right[0].x);
            Bar.OnSaveButton();
            App.Frames(2);
            Assert.NotNull(Popup(1202));
            Assert.Equal(51u, Stored().AxisMappingStates[4].AxisMappingState[0].PointA.xValue);
            Assert.Equal(51u, Stored().AxisMappingStates[5].AxisMappingState[0].PointA.xValue);
        }
    }

    [Fact]
    public void VibrationsIntensityTestDuplicateAndSaveReachTheControllerAndLeavingStopsTheTest()
    {
        using (new App().Started())
        {
            VibrationsPanUIManager ui = Open<VibrationsPanController>(p => p.OnVibrationsAction()).panelManager;
            // Setting the left slider to 100 changes only the left motor in the preview; the right
            // keeps 255.
            ui.leftHandler.intensitySlider.value = 100f;
            MappingManager.GetPreviewVibrationsIntensities(out uint left, out uint right, out bool ok);
            Assert.True(ok);
            Assert.Equal((100u, 255u), (left, right));

            // Pressing the left trigger (side 0) drives only the left motor, at the set intensity
            // 100 rather than the trigger's 200.
            App.TMStub_SendTrigger(0, 200);
            Assert.True(App.Until(() => Vibration() == (100u, 0u)));

            Bar.OnDuplicateAction();
            MappingManager.GetPreviewVibrationsIntensities(out left, out right, out ok);
            Assert.Equal((100u, 100u), (left, right));
            Bar.OnSaveButton();
            App.Frames(2);
            Assert.NotNull(Popup(1202));
            Assert.Equal(100u, Stored().MotorMappingStates[1].MotorMappingStates[0].PointB.yValue);
            Popup(1202).OnButtonAction(0);

            // With both triggers pressed both motors run at 100; leaving for Home must stop them,
            // read after five frames.
            App.TMStub_SendTrigger(1, 200);
            Assert.True(App.Until(() => Vibration() == (100u, 100u)));
            App.Get<PersistentPanelController>().OnHomeAction();
            App.Frames(5);
            Assert.Equal((0u, 0u), Vibration());
        }
    }

    [Fact]
    public void VibrationsTestMotorsStopWhenTheWindowLosesFocus()
    {
        using (new App().Started())
        {
            Open<VibrationsPanController>(p => p.OnVibrationsAction());
            App.TMStub_SendTrigger(0, 200);
            App.TMStub_SendTrigger(1, 200);
            Assert.True(App.Until(() => Vibration() == (255u, 255u)));
            // The motors read zero at once, with no frame run, so the stop happens while
            // OnApplicationFocus(false) is handled.
            PlayerLoopHost.SetFocus(false);
            Assert.Equal((0u, 0u), Vibration());
        }
    }

    [Fact]
    public void MinisticksRollbackAndResetBringBackCurveAndSquareDeadzone()
    {
        using (new App().Started())
        {
            var screen = Open<MinisticksPanController>(p => p.OnMiniSticksAction());
            MinisticksPanUIManager ui = screen.panelManager;
            // Kept to show that rollback and reset bring the curve back to the value it had at the
            // start.
            int lower = ui.leftMinistickHandler.ResponseCurve.lower;
            ui.leftMinistickHandler.graphControlsHandler.centerStepperHandler.stepperControls[0].OnIncreaseButtonAction();
            ui.leftMinistickTester.squareDeadzone.isOn = true;
            screen.OnLeftSquareDeadzoneClick();
            for (int i = 0; i < 2; i++)   // a second rollback, with nothing changed, changes nothing
            {
                // Each rollback must restore the curve, clear the toggle and leave the left
                // sensitivity at STANDARD.
                Bar.OnRollbackButton();
                App.Frames(2);
                MappingManager.GetPreviewMinisticksSlopePoints(out Vector2[] left, out _, out _);
                Assert.Equal(lower, (int)left[0].x);
                Assert.False(ui.leftMinistickTester.squareDeadzone.isOn);
                Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_LEFT));
            }

            ui.leftMinistickHandler.graphControlsHandler.centerStepperHandler.stepperControls[0].OnIncreaseButtonAction();
            ui.leftMinistickTester.squareDeadzone.isOn = true;
            screen.OnLeftSquareDeadzoneClick();
            Bar.OnSaveButton();
            Popup(1202).OnButtonAction(0);
            // Reset asks for confirmation in popup 1302; pressing Right resets both the stored
            // slot and the screen to the starting curve with the toggle off.
            Bar.OnResetButton();
            App.Frames(2);
            Popup(1302).OnButtonAction((int)PopupButtonType.Right);
            App.Frames(2);
            Assert.Equal((uint)lower, Stored().AxisMappingStates[0].AxisMappingState[0].PointA.xValue);
            Assert.Equal(lower, ui.leftMinistickHandler.ResponseCurve.lower);
            Assert.Equal(TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD, Sensitivity(TM_DEVICE_MINISTICK.MINISTICK_LEFT));
            Assert.False(ui.leftMinistickTester.squareDeadzone.isOn);
        }
    }

    [Fact]
    public void TriggersAndVibrationsRollbackAndResetOnlyTheirOwnGroup()
    {
        using (new App().Started())
        {
            TriggersPanUIManager triggers = Open<TriggersPanController>(p => p.OnTriggersAction()).panelManager;
            Drag(triggers.leftTriggerHandler, 20f);
            // Rollback takes effect with no frame run: the preview and the handle are back to 0 at
            // once.
            Bar.OnRollbackButton();
            MappingManager.GetPreviewTriggersSlopePoints(out Vector2[] left, out _, out _);
            Assert.Equal(0f, left[0].x);
            Assert.Equal(0f, triggers.leftTriggerHandler.ActiveZone.x);
            Drag(triggers.leftTriggerHandler, 20f);
            Bar.OnSaveButton();
            Popup(1202).OnButtonAction(0);

            VibrationsPanUIManager vibrations = Open<VibrationsPanController>(p => p.OnVibrationsAction()).panelManager;
            vibrations.leftHandler.intensitySlider.value = 100f;
            Bar.OnRollbackButton();
            MappingManager.GetPreviewVibrationsIntensities(out uint leftMotor, out _, out _);
            Assert.Equal(255u, leftMotor);
            Assert.Equal(255f, vibrations.leftHandler.VibrationIntensity);
            vibrations.leftHandler.intensitySlider.value = 100f;
            Bar.OnSaveButton();
            Popup(1202).OnButtonAction(0);
            // Reset on the Vibrations screen brings the left motor back to 255 but keeps the
            // triggers' saved 51, so it resets only its own group.
            Bar.OnResetButton();
            App.Frames(2);
            Popup(1302).OnButtonAction((int)PopupButtonType.Right);
            App.Frames(2);
            Assert.Equal(255u, Stored().MotorMappingStates[0].MotorMappingStates[0].PointB.yValue);
            Assert.Equal(255f, vibrations.leftHandler.VibrationIntensity);
            Assert.Equal(51u, Stored().AxisMappingStates[4].AxisMappingState[0].PointA.xValue);

            // Reset from the Triggers screen then brings the saved trigger back to 0.
            triggers = Open<TriggersPanController>(p => p.OnTriggersAction()).panelManager;
            Bar.OnResetButton();
            App.Frames(2);
            Popup(1302).OnButtonAction((int)PopupButtonType.Right);
            App.Frames(2);
            Assert.Equal(0u, Stored().AxisMappingStates[4].AxisMappingState[0].PointA.xValue);
            Assert.Equal(0f, triggers.leftTriggerHandler.ActiveZone.x);
        }
    }

    // The user drags a trigger's lower handle to a point of its slider (0..100 across).
    static void Drag(TriggerSettingsHandler trigger, float x) =>
        trigger.rangeSlider.leftHandleHandler.OnDrag(new PointerEventData(null) { position = new Vector2(x, 0f) });

    /// <summary>
    /// Looked up by type on each use, so it finds the bar of whichever screen is shown.
    /// </summary>
    static FeatureSpecificActionsHandler Bar => App.Get<FeatureSpecificActionsHandler>();

    static T Open<T>(System.Action<PersistentPanelController> sideBarAction) where T : BaseScreenController
    {
        // The five frames let the newly shown screen get its Start and Update before it is found
        // by type.
        sideBarAction(App.Get<PersistentPanelController>());
        App.Frames(5);
        return App.Get<T>();
    }

    /// <summary>
    /// The first popup under the popups panel with that identifier, or null when none is shown.
    /// </summary>
    static CustomPopupHandler Popup(int id) =>
        PopupsPanelController.instance.GetComponentsInChildren<CustomPopupHandler>().FirstOrDefault(p => p.Identifier == id);

    // Slot profile 1 as stored on the controller.
    static TM_DEVICE_CONTROL_MAPPING_STATE Stored()
    {
        // Reads slot 0's non-volatile profile from the controller; a failed read fails the test
        // instead of giving an empty state.
        var state = new TM_DEVICE_CONTROL_MAPPING_STATE();
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(0, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_NON_VOLATILE_MEMORY, ref state, out bool ok);
        Assert.True(ok);
        return state;
    }

    static TM_DEVICE_MINISTICK_SENSITIVITY Sensitivity(TM_DEVICE_MINISTICK stick)
    {
        // Reads the sensitivity mode of controller 0 for the given stick, with the same failure
        // check.
        DALDELIOWrapper.GetDeviceSensitivityMode(0, stick, out bool ok, out var sensitivity);
        Assert.True(ok);
        return sensitivity;
    }

    static (uint, uint) Vibration()
    {
        // The two motor levels as the TMStub_ call reports them, paired as (left, right) for tuple
        // comparisons.
        App.TMStub_GetVibration(out uint left, out uint right);
        return (left, right);
    }

    // A gauge's value as the screen set it on its material (the stand-in keeps them by name).
    static float Shader(Material material, string name) =>
        ((System.Collections.Generic.Dictionary<string, float>)typeof(Material)
            .GetField("floats", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(material))[name];
}
