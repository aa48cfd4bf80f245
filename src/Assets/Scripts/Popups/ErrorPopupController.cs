/*
 * Setup stores the popup data, finds the UI manager and the action handler, and registers this
 * controller as the handler's delegate before filling the UI. The close button then routes back
 * here, and the popup is hidden.
 */
using UnityEngine;

[RequireComponent(typeof(ErrorPopupUIManager))]
[RequireComponent(typeof(ErrorPopupActionsHandler))]
public class ErrorPopupController : BasePopupController, IErrorPopupActions
{
    public ErrorPopupUIManager panelManger;

    public override void Setup(string title, string message, bool isDismissable, bool blocksInteraction)
    {
        base.Setup(title, message, isDismissable, blocksInteraction);

        this.PreparePopup();

        this.SetupPopup();
    }

    #region
    private void PreparePopup()
    {
        if (this.panelManger == null)
        {
            // Searches this object and its ancestors, inactive ones included; the RequireComponent
            // attributes ensure a match exists on this object.
            this.panelManger = this.GetComponentsInParent<ErrorPopupUIManager>(true)[0];
        }

        this.GetComponentsInParent<ErrorPopupActionsHandler>(true)[0].ErrorPopupDelegate = this;
    }

    private void SetupPopup()
    {
        this.panelManger.Setup(Title, Message, IsDismissible);
    }
    #endregion

    public void OnCloseButton()
    {
        PopupsPanelController.HideErrorPopup(1102);
    }
}
