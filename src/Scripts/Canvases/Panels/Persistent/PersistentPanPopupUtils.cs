/// <summary>
/// Utilities to control the  popups of the PersistentPanel
/// </summary>
public class PersistentPanPopupUtils
{

    /// <summary>
    /// Shows the error popup if an incompatible version is showing
    /// </summary>
    public static void ShowIncompatibleLibraryError()
    {
        // Shown by the persistent panel on every watcher update or focus gain while the library
        // incompatibility lasts, so it can appear repeatedly.
        string title = LocalizationManager.GetLocalizedValue("DRIVER INCOMPATIBLE", false);
        string desc = LocalizationManager.GetLocalizedValue("PLEASE UPDATE THE DRIVER TO THE CORRECT VERSION.", false);
        PopupsPanelController.ShowCustomPopup(new BasePopupModel(titleText: title, descriptionText: desc, popupId: GarbenixEGMapper.TMUtils.DISPLAY_POPUP_TEXT.POPUP_CONTINUE_NO_KEYBOARD));
    }
}
