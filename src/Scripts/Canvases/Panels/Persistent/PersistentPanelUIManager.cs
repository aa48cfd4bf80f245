/*
 * Mirrors the currently shown main panel on the persistent panel's navigation buttons and turns
 * input on the panel on or off. OnPanelSelected records the new panel, deselects the previous
 * panel's button and selects the new one. Each button's HoverActivator lock and forced state
 * follow that selection. UpdateInteraction switches the whole panel's input through the
 * CanvasGroup that RequireComponent guarantees.
 */
using TMUtils = GarbenixEGMapper.TMUtils;

using UnityEngine;

/// <summary>
/// Manages the updating of the UI in the panel persistent
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class PersistentPanelUIManager : MonoBehaviour
{
    public GameObject homeButtonGO;
    public GameObject buttonsMappingButtonGO;
    public GameObject ministicksButtonGO;
    public GameObject triggersButtonGO;
    public GameObject vibrationsButtonGO;
    public GameObject settingsButtonGO;
    public GameObject vendorLogoGO;

    /// <summary>
    /// This starts at the enum's default value, so the first refresh deselects whichever button
    /// maps to that value, if any.
    /// </summary>
    private CanvasMainPanelsEnum currentPanel;

    private void RefreshSelectedUI(CanvasMainPanelsEnum activePanel)
    {
        // The old value must be read before it is overwritten. Deselecting before selecting means
        // that choosing the same panel twice, for example HomePanel then HomePanel, still leaves
        // the Home button selected.
        var previousPanel = currentPanel;

        currentPanel = activePanel;

        UpdateButtonState(GetButtonHandlerForPanel(previousPanel), false);

        UpdateButtonState(GetButtonHandlerForPanel(currentPanel), true);
    }

    private void UpdateButtonState(ButtonSelectorHandler handler, bool select)
    {

        // The handler is null for panels that have no button mapping, which makes this a no-op.
        if (handler == null)
            return;

        
        if (select)
        {
            handler.Select();
        }
        else
        {
            handler.Deselect();
        }
        
        // Both calls receive select. The selected button is locked and forced into its active
        // hover state, and the deselected one is unlocked and forced off.
        var hoverActivator = handler.gameObject.GetComponent<HoverActivator>();
        hoverActivator.UpdateLockState(select);

        hoverActivator.ForceUpdateState(select);
        
    }

    private ButtonSelectorHandler GetButtonHandlerForPanel(CanvasMainPanelsEnum panel)
    {
        switch(panel)
        {
            case CanvasMainPanelsEnum.HomePanel:
                return homeButtonGO.GetComponent<ButtonSelectorHandler>();

            case CanvasMainPanelsEnum.MappingPanel:
                return buttonsMappingButtonGO.GetComponent<ButtonSelectorHandler>();

            case CanvasMainPanelsEnum.MinisticksPanel:
                return ministicksButtonGO.GetComponent<ButtonSelectorHandler>();

            case CanvasMainPanelsEnum.TriggersPanel:
                return triggersButtonGO.GetComponent<ButtonSelectorHandler>();

            case CanvasMainPanelsEnum.VibrationsPanel:
                return vibrationsButtonGO.GetComponent<ButtonSelectorHandler>();

            case CanvasMainPanelsEnum.SettingsPanel:
                return settingsButtonGO.GetComponent<ButtonSelectorHandler>();
        }

        // Any panel value outside the six mapped cases falls through to here.
        return null;
    }

    public void OnPanelSelected(CanvasMainPanelsEnum activePanel)
    {
        RefreshSelectedUI(activePanel);
    }

    public void UpdateInteraction(bool interactable)
    {
        // The component is fetched on every call. Toggling CanvasGroup.interactable enables or
        // disables every selectable beneath this panel at once.
        GetComponent<CanvasGroup>().interactable = interactable;
    }
}
