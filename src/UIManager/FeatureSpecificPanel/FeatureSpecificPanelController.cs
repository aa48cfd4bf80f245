/*
 * Sets up the feature panel's UI manager and maps panel state to where the options appear. A panel
 * that is not a feature panel gets no position; otherwise the options go to the center or the
 * left. It also gives the actions handler the delegate that receives option presses.
 */
using UnityEngine;

[RequireComponent(typeof(FeatureSpecificActionsHandler))]
[RequireComponent(typeof(FeatureSpecificPanelUIManager))]
public class FeatureSpecificPanelController : MonoBehaviour
{
    public FeatureSpecificPanelUIManager uiManager;

    public void Setup()
    {
        SetupPanel();
    }

    public void RefreshAvailableFunctions(
        bool activePanelIsFeature, 
        bool optionsCenterPositioned, 
        FeatureOption[] availableOptions, 
        bool hideUnavailableOptions)
    {
        // Example: activePanelIsFeature true with optionsCenterPositioned false gives Left, while
        // activePanelIsFeature false gives None, which hides both handlers.
        Position position = activePanelIsFeature ? (optionsCenterPositioned ? Position.Center : Position.Left) : Position.None;
        uiManager.RefreshState(activePanelIsFeature, position, availableOptions, hideUnavailableOptions);
    }

    void SetupPanel()
    {
        // ui manager
        if (uiManager == null)
        {
            uiManager = GetComponent<FeatureSpecificPanelUIManager>();
        }

        uiManager.Setup(null);
    }

    public void UpdateActionsDelegate(IFeatureSpecificActions actionsDelegate)
    {
        GetComponent<FeatureSpecificActionsHandler>().PanelActionsDelegate = actionsDelegate;
    }
}
