/*
 * Drives the save panel. Setup stores the outer save-actions delegate, registers this controller
 * with the actions handler and prepares the UI manager. Presses come back through
 * OnSaveButtonAction: Save toggles the options view, while SaveNew and SaveExisting are passed
 * outward. Setup has to run first so that presses reach this controller and the UI manager has its
 * animator.
 */
using UnityEngine;

[RequireComponent(typeof(SavePanelActionsHandler))]
[RequireComponent(typeof(SavePanelUIManager))]
public class SavePanelController : MonoBehaviour, ISavePanelActions
{
    public SavePanelUIManager uiManager;

    ISaveActions actionsDelegate;

	public void Setup(ISaveActions actionsDelegate)
    {
        this.actionsDelegate = actionsDelegate;
        SetupPanel();
    }

    void SetupPanel()
    {
        // panel actions delegate
        GetComponent<SavePanelActionsHandler>().PanelDelegate = this;

        // ui manager
        if (uiManager == null)
        {
            uiManager = GetComponent<SavePanelUIManager>();
        }
        uiManager.Setup();
    }

    public void RefreshState(bool shouldEnable)
    {
        gameObject.SetActive(shouldEnable);
        // Each refresh collapses the options without animation, so the panel always reappears
        // closed.
        uiManager.HideSaveOptions(false);
    }

    void ShowOrHideSaveOptions(bool animated = true)
    {
        // A view that is still animating in counts as active, so pressing Save while it opens
        // closes it again.
        if (uiManager.IsViewActive)
            uiManager.HideSaveOptions(animated);
        else
            uiManager.ShowSaveOptions(animated);
    }

    public void OnSaveButtonAction(SaveButtonType type)
    {
        switch(type)
        {
            case SaveButtonType.Save:
                ShowOrHideSaveOptions();
                break;
            
            case SaveButtonType.SaveNew:
                if (actionsDelegate != null)
                    actionsDelegate.OnSaveNewAction();
                break;
            
            case SaveButtonType.SaveExisting:
                if (actionsDelegate != null)
                    actionsDelegate.OnSaveExistingAction();
                break;
        }
    }

}
