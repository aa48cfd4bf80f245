/*
 * Two-motor vibration panel view that also arbitrates selection between its two settings handlers.
 * Load configures both sliders and intensity visualizers from per-motor ranges and initial values,
 * then selects one handler. Selecting routes back through OnSelect, which keeps exactly one
 * handler selected and shows only its visualizer. The getters turn slider values into unsigned
 * integers for callers.
 */
using UnityEngine;

public class VibrationsPanUIManager : BaseUIManager, IVibrationSettingsHandler
{
    public VibrationSettingsHandler leftHandler;
    public VibrationSettingsHandler rightHandler;

    public ImageIntensityVisualizer leftVisualizer;
    public ImageIntensityVisualizer rightVisualizer;

    #region public methods
    public void Load(Vector2[] ranges, uint[] initValues, bool resetToDefaultSelection)
    {
        // Must be read before Setup, which clears each handler's selected state.
        bool wasCurrentlySelected = leftHandler.IsSelected;

        // Index 0 is the left motor and index 1 the right; with shorter or null arrays nothing is
        // set up, but a selection is still made.
        if(ranges != null && initValues != null && ranges.Length >= 2 && initValues.Length >= 2)
        {
            // Setup handlers
            leftHandler.Setup(ranges[0].x, ranges[0].y, initValues[0], this);
            rightHandler.Setup(ranges[1].x, ranges[1].y, initValues[1], this);

            // Setup visualizers
            float leftModuleRange = ranges[0].y - ranges[0].x;
            // Maps the initial value into 0..1: range (10, 110) and value 60 give 0.5; a
            // zero-width range yields 0 instead of dividing by zero.
            float normalizedLeftIntensity = (leftModuleRange == 0) ? 0 : (initValues[0] - ranges[0].x) / leftModuleRange;
            this.UpdateLeftIntensityVisual(normalizedLeftIntensity);

            float rightModuleRange = ranges[1].y - ranges[1].x;
            float normalizedRightIntensity = (rightModuleRange == 0) ? 0 : (initValues[1] - ranges[1].x) / rightModuleRange;
            this.UpdateRightIntensityVisual(normalizedRightIntensity);
        }


        // Reset selection states
        if (resetToDefaultSelection || wasCurrentlySelected == true)
        {
            leftHandler.Select();
        }
        else
        {
            rightHandler.Select();
        }

    }

    public void GetCurrentValues(out uint leftValue, out uint rightValue)
    {
        // The cast truncates, so an intensity of 42.7 becomes 42.
        leftValue = (uint)leftHandler.VibrationIntensity;
        rightValue = (uint)rightHandler.VibrationIntensity;
    }

    public void GetActiveVibrationValue(out uint value, out bool leftIsActive)
    {
        leftIsActive = leftHandler.IsSelected;

        value = (uint)(leftIsActive ? leftHandler.VibrationIntensity : rightHandler.VibrationIntensity);
    }
    #endregion

    #region visual slider action
    public void UpdateLeftIntensityVisual(float intensity)
    {
        this.leftVisualizer.UpdateIntensity(intensity);
    }

    public void UpdateRightIntensityVisual(float intensity)
    {
        this.rightVisualizer.UpdateIntensity(intensity);
    }
    #endregion

    #region IVibrationSettingsHandler
    public void OnSelect(VibrationSettingsHandler handler)
    {
        // Reference comparison; any handler other than leftHandler counts as the right one.
        bool isLeftSelected = handler == this.leftHandler;
        this.leftHandler.UpdateSelectedState(isLeftSelected);
        this.rightHandler.UpdateSelectedState(!isLeftSelected);

        this.leftVisualizer.gameObject.SetActive(isLeftSelected);
        this.rightVisualizer.gameObject.SetActive(!isLeftSelected);
    }
    #endregion
}
