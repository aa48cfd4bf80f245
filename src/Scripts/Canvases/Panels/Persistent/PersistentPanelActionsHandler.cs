/*
 * Unity button callbacks for the persistent panel forward each press to an IPersistentPanelActions
 * delegate. Every handler forwards only when a delegate is assigned and
 * SettingsPanelActionsHandler.isUpdatingFirmware is false; otherwise the press is ignored.
 */
using UnityEngine;

/// <summary>
/// Thin class to handle the actions of the buttons in the persistent panel and tell the PersistentPanelController what button was pressed.
/// </summary>
public class PersistentPanelActionsHandler : MonoBehaviour
{
    /// <summary>
    /// This is assigned from outside the component; until it is set, every button press is silently
    /// dropped.
    /// </summary>
    public IPersistentPanelActions PersistentPanelDelegate {get; set;}


    public void OnHomeButton()
    {
        // The static firmware flag is read at the moment of the press, so presses made during an
        // update are discarded rather than queued.
        if (PersistentPanelDelegate != null && !SettingsPanelActionsHandler.isUpdatingFirmware)
        {
            PersistentPanelDelegate.OnHomeAction();
        }
    }

    public void OnButtonsMappingButton()
    {
        if (PersistentPanelDelegate != null && !SettingsPanelActionsHandler.isUpdatingFirmware)
        {
            PersistentPanelDelegate.OnButtonsMappingAction();
        }
    }

    public void OnMiniSticksButton()
    {
        if (PersistentPanelDelegate != null && !SettingsPanelActionsHandler.isUpdatingFirmware)
        {
            PersistentPanelDelegate.OnMiniSticksAction();
        }
    }

    public void OnTriggersButton()
    {
        if (PersistentPanelDelegate != null && !SettingsPanelActionsHandler.isUpdatingFirmware)
        {
            PersistentPanelDelegate.OnTriggersAction();
        }
    }

    public void OnVibrationsButton()
    {
        if (PersistentPanelDelegate != null && !SettingsPanelActionsHandler.isUpdatingFirmware)
        {
            PersistentPanelDelegate.OnVibrationsAction();
        }
    }

    public void OnSettingsButton()
    {            
        if (PersistentPanelDelegate != null && !SettingsPanelActionsHandler.isUpdatingFirmware)
        {
            PersistentPanelDelegate.OnSettingsAction();
        }
    }
}
