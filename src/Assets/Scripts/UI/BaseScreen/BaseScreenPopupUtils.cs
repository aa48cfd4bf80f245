/// <summary>
/// Created on 2019-02-07
/// 
/// Popups shown by the base screen
/// </summary>

using Utils;

/// <summary>
/// Static helpers that build localized popups for the base screen and pass the user's answer back
/// to the caller. Each popup's response handler first hides its own popup by ID and then invokes
/// the caller's callback if one was given. The three error popups are shown and hidden under one
/// shared ID, while the two custom popups use their named constants.
/// </summary>
public class BaseScreenPopupUtils {
    public static void ShowReconnectOrGoHomeWarning(Utils.DelegateUtils.CallbackBlock callback) {
        string message_title = LocalizationManager.GetLocalizedValue("Controller disconnected", true);
        string message_description = LocalizationManager.GetLocalizedValue("Please reconnect your controller to continue current configuration or click on \"Return home\" button to configure another controller.", true);

        string message_button_label = LocalizationManager.GetLocalizedValue("home", true);
        // Any button press hides the popup and calls back, and the button type is ignored.
        var popupResponse = new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>((PopupButtonType buttonType, int popupID) => {
            PopupsPanelController.HideCustomPopup(PopupConstants.kCustomReconnectDeviceOrGoHome);

            callback?.Invoke();
        });

        var popupModel = new OneOptionPopupModel(null, message_title, message_description, PopupConstants.kCustomReconnectDeviceOrGoHome,
            message_button_label, false, popupResponse);

        PopupsPanelController.ShowCustomPopup(popupModel, true);
    }

    /// <summary>
    /// This builds the same title, text and ID as ShowLoadError, so the two popups look identical
    /// to the user.
    /// </summary>
    public static void ShowPrepareMappingManagerError(Utils.DelegateUtils.CallbackBlock callback) {
        string error_title = LocalizationManager.GetLocalizedValue("DEVICE ERROR", false);
        string error_description = LocalizationManager.GetLocalizedValue("YOU WILL BE RETURNED HOME", false);

        PopupsPanelController.ShowErrorPopup(
                new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>((PopupButtonType buttonType, int popupID) => {
                        // The error is hidden by the same ID it was shown with, before the
                        // caller's callback runs.
                        PopupsPanelController.HideErrorPopup(1102);

                        callback?.Invoke();
                }), error_title, error_description, true, 1102);
    }

    public static void ShowLoadError(Utils.DelegateUtils.CallbackBlock callback) {
        string error_title = LocalizationManager.GetLocalizedValue("DEVICE ERROR", false);
        string error_description = LocalizationManager.GetLocalizedValue("YOU WILL BE RETURNED HOME", false);

        PopupsPanelController.ShowErrorPopup(
                new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>((PopupButtonType buttonType, int popupID) => {
                        PopupsPanelController.HideErrorPopup(1102);

                        callback?.Invoke();
                }), error_title, error_description, true, 1102);
    }

    public static void ShowMappingError() {
        // This error popup can only be dismissed and reports nothing back.
        string error_title = LocalizationManager.GetLocalizedValue("DEVICE ERROR", false);
        string error_description = LocalizationManager.GetLocalizedValue("PLEASE TRY AGAIN", false);

        PopupsPanelController.ShowErrorPopup(
                new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>((PopupButtonType buttonType, int popupID) => {
                        PopupsPanelController.HideErrorPopup(1102);
                }), error_title, error_description, true, 1102);
    }

    public static void ShowPendingChangesPopup(Utils.DelegateUtils.CallbackBlock<bool> callback) {
        string message_title = LocalizationManager.GetLocalizedValue("Warning", true);
        string message_description = LocalizationManager.GetLocalizedValue("Exiting this page will lose all unsaved changes", true);

        string discard_button_label = LocalizationManager.GetLocalizedValue("Discard", true);
        string save_button_label = LocalizationManager.GetLocalizedValue("Save", true);

        var popupResponse = new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>((PopupButtonType buttonType, int popupID) => {
            PopupsPanelController.HideCustomPopup(PopupConstants.kCustomPendingChanges);

            // The save label is passed second, and only the Right button reports true, meaning
            // save. Any other button reports false, meaning discard.
            callback?.Invoke(buttonType == PopupButtonType.Right);

        });

        var popupModel = new TwoOptionPopupModel(null, message_title, message_description, PopupConstants.kCustomPendingChanges,
            discard_button_label, save_button_label, false, popupResponse);

        PopupsPanelController.ShowCustomPopup(popupModel, true);
    }
}
