/*
 * Forwards left or right slider changes to the panel delegate as that slider's current intensity;
 * when no delegate is assigned, the change is dropped.
 */
using UnityEngine;

public class VibrationsPanActionsHandler : MonoBehaviour
{
    private IVibrationsPanActions _PanelDelegate;
    public IVibrationsPanActions PanelDelegate { get { return this._PanelDelegate; } set { this._PanelDelegate = value; } }
		#region leftslider action
    /// <summary>
    /// Reads the value from the handler's slider at call time rather than taking it as an argument.
    /// </summary>
    public void OnLeftSliderDidChangeValue(VibrationSettingsHandler handler)
    {
        if (this.PanelDelegate != null)
        {
            this.PanelDelegate.DidChangeLeftVibrationIntensity(handler.VibrationIntensity);
        }
    }
    #endregion
    #region rightslider action
    public void OnRightSliderDidChangeValue(VibrationSettingsHandler handler)
    {
        if (this.PanelDelegate != null)
        {
            this.PanelDelegate.DidChangeRightVibrationIntensity(handler.VibrationIntensity);
        }
    }
    #endregion
}
