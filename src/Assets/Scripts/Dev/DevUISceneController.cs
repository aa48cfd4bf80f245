/*
 * Opens the save and reset popups through PopupsPanelController, gives each one its own id, and
 * uses PopupCallback as the shared result handler. When a button is pressed, PopupCallback logs
 * the id and the button, then hides the popup that matches the id.
 */
using static Utils.DelegateUtils;

public class DevUISceneController : UnityEngine.MonoBehaviour
{
    private const int SavePopupId = PopupConstants.kSaveSettings;
    private const int ResetPopupId = PopupConstants.kResetSettings;

    public void ShowSave()
    {
        PopupsPanelController.ShowSavePopup(new CallbackBlock<PopupButtonType, int>(PopupCallback), "Default1", true, SavePopupId);
    }

    public void ShowReset()
    {
        PopupsPanelController.ShowResetPopup(CanvasMainPanelsEnum.HomePanel, new CallbackBlock<PopupButtonType, int>(PopupCallback), true, ResetPopupId);
    }

    private void PopupCallback(PopupButtonType buttonType, int identifier)
    {
        UnityEngine.Debug.Log(string.Format("PopupCallback : Popup ID {0} pressed button {1}", identifier, buttonType));

        // Case labels must be distinct compile-time constants, so kSaveSettings and kResetSettings
        // must differ. Any other id is logged, but nothing is hidden.
        switch (identifier)
        {
            case SavePopupId:
                PopupsPanelController.HideSavePopup(SavePopupId);
                break;

            case ResetPopupId:
                PopupsPanelController.HideResetPopup(ResetPopupId);
                break;
        }
    }
}
