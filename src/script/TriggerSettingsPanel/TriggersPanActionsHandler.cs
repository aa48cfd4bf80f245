using UnityEngine;

/// <summary>
/// Handle user interactions with Triggers settings menu, notifying the exterior as needed
/// </summary>
public class TriggersPanActionsHandler : MonoBehaviour
{
    /// <summary>
    ///The exterior class which should be notified of relevant events
    /// </summary>
    public ITriggersPanActions PanelDelegate;

    /// <summary>
    /// User changed activeZone of LeftTrigger
    /// </summary>
    public void OnLeftSliderDidChangeValue(TriggerSettingsHandler handler)
    {
        if(PanelDelegate != null)
        {
            PanelDelegate.DidChangeLeftTriggerActiveZone(handler.ActiveZone);
        }
    }

    /// <summary>
    /// User changed activeZone of RightTrigger
    /// </summary>
    public void OnRightSliderDidChangeValue(TriggerSettingsHandler handler)
    {
        if (PanelDelegate != null)
        {
            PanelDelegate.DidChangeRightTriggerActiveZone(handler.ActiveZone);
        }
    }
}
