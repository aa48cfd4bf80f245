using UnityEngine;
using UnityEngine.UI;
using static GarbenixEGMapper;

using static GarbenixEGMapper.TMUtils;

/// <summary>
/// Coordinate the UI updates for the Ministicks panel
/// </summary>
public class MinisticksPanUIManager : BaseUIManager
{
    public MinistickSettingsHandler leftMinistickHandler;
    public MinistickSettingsHandler rightMinistickHandler;
    
    public MinistickTestHandler leftMinistickTester;
    public MinistickTestHandler rightMinistickTester;

    /// <summary>
    /// Updates the settings and testers according to new parameters
    /// </summary>
    /// <param name="leftResponseCurve">The curve for the left axis</param>
    /// <param name="rightResponseCurve">The curve for the right axis</param>
    /// <param name="resetToDefaultSelection">If true, the panel is reset to the left axis selected. If false, the previously selected layout remains</param>
    public void Load(MiniStickAxisCurve? leftResponseCurve, MiniStickAxisCurve? rightResponseCurve, bool resetToDefaultSelection)
    {
        // Read before any setup call, so the selection decision below uses the selection as it was
        // on entry.
        bool wasSelectedWhenCalled = leftMinistickHandler.IsSelected;

        bool leftIsActive = leftResponseCurve.HasValue;
        bool rightIsActive = rightResponseCurve.HasValue;

        leftMinistickHandler.gameObject.SetActive(true);
        rightMinistickHandler.gameObject.SetActive(true);

        // Both handlers were set active just above, so the graph controls are always shown here;
        // only the testers depend on whether a curve was given.
        leftMinistickHandler.graphControlsHandler.gameObject.SetActive(leftMinistickHandler.gameObject.activeSelf);
        rightMinistickHandler.graphControlsHandler.gameObject.SetActive(rightMinistickHandler.gameObject.activeSelf);

        leftMinistickTester.gameObject.SetActive(leftIsActive);
        rightMinistickTester.gameObject.SetActive(rightIsActive);

        // If the ministick is active, setup with settings, else setup as inactive
        if (leftIsActive)
        {
            SetupMinistickHandlers(leftMinistickHandler, leftMinistickTester, leftResponseCurve.Value, TM_DEVICE_MINISTICK.MINISTICK_LEFT);
        }
        else
        {
            leftMinistickHandler.SetupAsInactive();
        }
        
        if (rightIsActive)
        {
            SetupMinistickHandlers(rightMinistickHandler, rightMinistickTester, rightResponseCurve.Value, TM_DEVICE_MINISTICK.MINISTICK_RIGHT);
        }
        else
        {
            rightMinistickHandler.SetupAsInactive();
        }

        // Determine with selection path to trigger
        bool selectLeft = (resetToDefaultSelection || wasSelectedWhenCalled) && leftResponseCurve != null;
        // Right is chosen only when left was not. If neither side has a curve, nothing is
        // selected.
        bool selectRight = (selectLeft == false) && rightResponseCurve != null;

        if (selectLeft)
        {
            leftMinistickHandler.Select();
        }
        else if (selectRight)
        {
            rightMinistickHandler.Select();
        }
    }

    /// <summary>
    /// Returns true if both left and right ministicks are setup as active
    /// </summary>
    public bool HasBothSidesActive()
    {
        return leftMinistickHandler.IsSetupAsActive && rightMinistickHandler.IsSetupAsActive;
    }

    /// <summary>
    /// Returns the active curve that is showing in the UI
    /// </summary>
    /// <param name="activeCurve">The currently selected curve</param>
    /// <param name="leftIsActive">True if left is currently selected</param>
    public void GetActiveMinistickCurve(out MiniStickAxisCurve activeCurve, out bool leftIsActive)
    {
        // If left is not selected, the right curve is returned, whether or not right is actually
        // selected.
        leftIsActive = leftMinistickHandler.IsSelected;
        activeCurve = leftIsActive ? leftMinistickHandler.ResponseCurve : rightMinistickHandler.ResponseCurve;
    }

    private void SetupMinistickHandlers(MinistickSettingsHandler settingsHandler, MinistickTestHandler testhandler, MiniStickAxisCurve curve, TM_DEVICE_MINISTICK ministick)
    {

        TM_DEVICE_MINISTICK_SENSITIVITY sensitivity;
        TM_DEVICE_MINISTICK_DS4_MODE ds4Mode;

        MappingManager.GetMinistickStates(ministick, out sensitivity, out ds4Mode);

        // High sensitivity turns the square deadzone on and standard turns it off. Any other
        // sensitivity leaves the toggle as it was. The fields are used here, not the testhandler
        // parameter.
        if(sensitivity == TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
        {
            if(ministick == TM_DEVICE_MINISTICK.MINISTICK_LEFT)
            {
                leftMinistickTester.squareDeadzone.isOn = true;
                Debug.Log("Setting left ministick ON");
            }
            else if (ministick == TM_DEVICE_MINISTICK.MINISTICK_RIGHT)
            {
                rightMinistickTester.squareDeadzone.isOn = true;
                Debug.Log("Setting right ministick ON");
            }
        }
        else if (sensitivity == TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD)
        {
            if (ministick == TM_DEVICE_MINISTICK.MINISTICK_LEFT)
            {
                leftMinistickTester.squareDeadzone.isOn = false;
                Debug.Log("Setting left ministick OFF");
            }
            else if (ministick == TM_DEVICE_MINISTICK.MINISTICK_RIGHT)
            {
                rightMinistickTester.squareDeadzone.isOn = false;
                Debug.Log("Setting right ministick OFF");
            }
        }
            

        // Both testers are refreshed whichever stick is being set up, because either toggle may
        // have changed.
        leftMinistickTester.UpdateMinistickModificationSuffered();
        rightMinistickTester.UpdateMinistickModificationSuffered();

        settingsHandler.Setup(curve);
        // The full short range is used as the stick limits: -32768 to 32767.
        testhandler.Setup(lowerStickLimit: short.MinValue, upperStickLimit: short.MaxValue, sensitivity, ds4Mode, MinistickTestStyle.CurveRepresentation);
    }
}
