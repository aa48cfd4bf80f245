/*
 * Shows a popup saying the required driver is missing: ShowNoDriverError activates this object,
 * builds a popup model from localized title and description strings, and passes it to the popup
 * handler, while Hide deactivates the object again.
 */
using UnityEngine;

using static GarbenixEGMapper.TMUtils;

/// <summary>
/// Show the popup that the eSwap driver is not found
/// </summary>
public class NoDriverPanController : MonoBehaviour
{
    public CustomPopupHandler popupHandler;
    
    public void ShowNoDriverError()
    {
        gameObject.SetActive(true);

        string title = LocalizationManager.GetLocalizedValue("Driver not found", true);
        string description = LocalizationManager.GetLocalizedValue("Please install/reinstall the driver", true);

        BasePopupModel model = new BasePopupModel(titleText: title, descriptionText: description, popupId: DISPLAY_POPUP_TEXT.POPUP_INSTALL_DRIVER);

        popupHandler.Setup(model);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
