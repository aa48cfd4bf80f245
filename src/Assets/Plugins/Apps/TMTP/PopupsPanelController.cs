/*
 * Manages one scene-wide popup panel: it creates, reuses and destroys popup handlers keyed by an
 * integer id, and its static entry points build localized popup models for settings, device,
 * firmware and update messages. Every static method reaches the panel through the instance stored
 * in Awake, so none of them can be called before Awake has run. Showing sets a full-screen
 * blocking object, then finds or clones a handler from the prefab, calls Setup with the model and
 * then Show. Hiding looks the handler up by id, hides it, drops it from the active set, recomputes
 * the blocker from the remaining count and destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Utils.DelegateUtils;

[RequireComponent(typeof(CanvasGroup))]
public class PopupsPanelController : MonoBehaviour
{
    /// <summary>
    /// Holds the panel whose Awake ran last. The static methods use it without a null check, so it
    /// must be set before any popup is requested.
    /// </summary>
    public static PopupsPanelController instance;

    /// <summary>
    /// Cloned under this panel's transform each time an id with no live popup is shown.
    /// </summary>
    public CustomPopupHandler popupPrefab;
    /// <summary>
    /// Handlers that are currently alive. Lookups scan it by Identifier, and its Count decides
    /// whether the blocker stays on after a hide.
    /// </summary>
    private HashSet<CustomPopupHandler> activePopups;

    /// <summary>
    /// Switched on or off by the locksInteraction flag on show, and switched off by HidePopup once
    /// no popup remains.
    /// </summary>
    public GameObject blockInteractionGO;
    /// <summary>
    /// Set to true by both outdated-firmware callbacks whichever button is pressed. Nothing in this
    /// class resets it.
    /// </summary>
    public static bool firmwareWarningAppearedOnce = false;

    void Awake()
    {
        PopupsPanelController.instance = this;
        this.activePopups = new HashSet<CustomPopupHandler>();
    }

    /// <summary>
    /// Each public overload assigns the blocker from the flag rather than adding to it. Showing a
    /// non-locking popup while a locking one is open therefore turns the blocker off.
    /// </summary>
    public static void ShowCustomPopup(BasePopupModel popupModel, Boolean locksInteraction = false)
    {
        PopupsPanelController.instance.blockInteractionGO.SetActive(locksInteraction);
        PopupsPanelController.instance.ShowCustomPopup(popupModel);
    }

    public static void ShowCustomPopup(OneOptionPopupModel popupModel, Boolean locksInteraction = false)
    {
        PopupsPanelController.instance.blockInteractionGO.SetActive(locksInteraction);
        PopupsPanelController.instance.ShowCustomPopup(popupModel);
    }

    public static void ShowCustomPopup(TwoOptionPopupModel popupModel, Boolean locksInteraction = false)
    {
        PopupsPanelController.instance.blockInteractionGO.SetActive(locksInteraction);
        PopupsPanelController.instance.ShowCustomPopup(popupModel);
    }

    /// <summary>
    /// Does nothing when no live popup has the id. This covers a second hide call after the popup
    /// has already been destroyed.
    /// </summary>
    public static void HideCustomPopup(int popupId = PopupConstants.kCustomGeneric)
    {
        CustomPopupHandler popup = PopupsPanelController.instance.GetPopupWithID(popupId);

        if (popup != null)
        {
            PopupsPanelController.instance.HidePopup(popup);
        }
    }

    /// <summary>
    /// Reuses a live popup with the same id, so showing an id twice reconfigures and refronts one
    /// popup instead of stacking a duplicate.
    /// </summary>
    private void ShowCustomPopup(BasePopupModel model)
    {
        CustomPopupHandler popup = this.GetOrCreatePopupWithID(model.PopupID);
        // Setup runs before Show so the popup appears with the new model's content, including when
        // an existing handler is reused.
        popup.Setup(model);
        popup.Show();
    }

    private void ShowCustomPopup(OneOptionPopupModel model)
    {
        CustomPopupHandler popup = this.GetOrCreatePopupWithID(model.PopupID);
        popup.Setup(model);
        popup.Show();
    }

    private void ShowCustomPopup(TwoOptionPopupModel model)
    {
        CustomPopupHandler popup = this.GetOrCreatePopupWithID(model.PopupID);
        popup.Setup(model);
        popup.Show();
    }

    /// <summary>
    /// Removal comes before the count check so the popup being closed is not counted. With two
    /// popups open, hiding one leaves Count 1 and the blocker on. Hiding the last one leaves 0 and
    /// turns it off, whatever the remaining popups asked for.
    /// </summary>
    private void HidePopup(CustomPopupHandler popup)
    {
        popup.Hide();
        this.activePopups.Remove(popup);
        this.blockInteractionGO.SetActive(this.activePopups.Count != 0);
        Destroy(popup.gameObject);
    }

    /// <summary>
    /// A new handler is added to the active set before the caller runs Setup on it. Later lookups
    /// by id therefore depend on the Identifier that Setup leaves on the handler.
    /// </summary>
    CustomPopupHandler GetOrCreatePopupWithID(int popupID)
    {
        CustomPopupHandler popup = this.GetPopupWithID(popupID);

        if (popup == null)
        {
            popup = Instantiate(this.popupPrefab, base.transform);
            popup.transform.localScale = Vector3.one; // Instantiate's "worldPositionStays" creates issues with rect transforms
            this.activePopups.Add(popup);
        }
        else
        {
            // In Unity UI the last sibling draws on top, so a reused popup is brought in front of
            // the others.
            popup.transform.SetAsLastSibling();
        }

        return popup;
    }

    /// <summary>
    /// Returns the first handler whose Identifier matches, or null when none does. Every show and
    /// hide goes through this linear scan.
    /// </summary>
    CustomPopupHandler GetPopupWithID(int popupID)
    {
        foreach (CustomPopupHandler popup in this.activePopups)
        {
            if (popup.Identifier == popupID)
            {
                return popup;
            }
        }

        return null;
    }


    /// <summary>
    /// Builds a one-button popup whose title is the localized prefix followed by the uppercased
    /// profile name, e.g. profile "Race" gives "&lt;prefix&gt; RACE". A null profileName throws at
    /// ToUpper.
    /// </summary>
    public static void ShowSavePopup(CallbackBlock<PopupButtonType, int> callback, string profileName, bool locksInteraction, int popupId = PopupConstants.kSaveSettings)
    {
        PopupsPanelController.instance.blockInteractionGO.SetActive(locksInteraction);
        string title = LocalizationManager.GetLocalizedValue("all settings have been saved on");
        title = string.Format("{0} {1}", title, profileName.ToUpper());
        string confirmButtonTitle = LocalizationManager.GetLocalizedValue("Close");
        bool autoHide = false;
        OneOptionPopupModel popupModel = new OneOptionPopupModel(popupContent: null, title: title, description: null, popupId: popupId, buttonTitle: confirmButtonTitle, autoHide: autoHide, buttonCallback: callback);
        // Calls the private instance overload directly, so the blocker state comes only from the
        // assignment at the top of this method.
        PopupsPanelController.instance.ShowCustomPopup(popupModel);
    }

    public static void HideSavePopup(int popupId = PopupConstants.kSaveSettings)
    {
        HideCustomPopup(popupId);
    }

    /// <summary>
    /// The title comes from the screen passed in. The localized "No" and "Yes" become the first and
    /// second button titles of a two-option model, and the caller's callback receives the pressed
    /// button and the popup id.
    /// </summary>
    public static void ShowResetPopup(CanvasMainPanelsEnum screen, CallbackBlock<PopupButtonType, int> callback, bool locksInteraction = true, int popupId = PopupConstants.kResetSettings)
    {
        PopupsPanelController.instance.blockInteractionGO.SetActive(locksInteraction);
        string title = GetResetPopuptTitle(screen);
        string description = LocalizationManager.GetLocalizedValue("This action is irreversible.");
        string closeButtonTitle = LocalizationManager.GetLocalizedValue("No");
        string goButtonTitle = LocalizationManager.GetLocalizedValue("Yes");
        Sprite icon = ImagesManager.instance.GetIcon("icon_exclamation_mark");
        bool autoHide = false;

        // Goes through the public overload, which sets the blocker a second time with the same
        // flag.
        ShowCustomPopup(new TwoOptionPopupModel(icon, title, description, popupId, closeButtonTitle, goButtonTitle, autoHide, callback), locksInteraction);
    }

    public static void HideResetPopup(int popupId = PopupConstants.kResetSettings)
    {
        HideCustomPopup(popupId);
    }

    /// <summary>
    /// The literal 1102 is the default id here, in HideErrorPopup and in PopupCallback. These
    /// values must stay equal for that callback to close this popup.
    /// </summary>
    public static void ShowErrorPopup(CallbackBlock<PopupButtonType, int> callback, string title, string description, bool locksInteraction, int popupId = 1102)
    {
        Sprite icon = ImagesManager.instance.GetIcon("icon_exclamation_mark");
        string buttonTitle = LocalizationManager.GetLocalizedValue("Close");
        bool autoHide = false;

        // The caller's callback gets the button and id; closing the popup is left to that callback
        // or to HideErrorPopup.
        ShowCustomPopup(new OneOptionPopupModel(icon, title, description, popupId, buttonTitle, autoHide, callback), locksInteraction);
    }

    public static void HideErrorPopup(int popupId = 1102)
    {
        HideCustomPopup(popupId);
    }

    /// <summary>
    /// Uses a fixed error id and always blocks interaction. It is closed through
    /// HideInvalidMappingPreviewError or by the callback.
    /// </summary>
    public static void ShowInvalidMappingPreviewError(CallbackBlock<PopupButtonType, int> callback)
    {
        string title = LocalizationManager.GetLocalizedValue("Invalid configuration");
        string titleDesc = LocalizationManager.GetLocalizedValue("A button (except M1 to M6) can’t be assigned more than once, please fix duplicated assignations (highlighted in red) and try again.");
        ShowErrorPopup(callback, title, titleDesc, true, PopupConstants.kErrorInvalidMappingPreview);
    }

    public static void HideInvalidMappingPreviewError()
    {
        HideCustomPopup(PopupConstants.kErrorInvalidMappingPreview);
    }

    /// <summary>
    /// No callback is passed, so this blocking popup stays until HideInvalidGeometryError, which
    /// uses the same id, is called.
    /// </summary>
    public static void ShowInvalidGeographyError()
    {
        string title = LocalizationManager.GetLocalizedValue("Invalid configuration");
        string titleDesc = LocalizationManager.GetLocalizedValue("Please set a valid modules configuration.");
        ShowCustomPopup(new BasePopupModel(
            popupContent: ImagesManager.instance.GetIcon("icon_exclamation_mark"),
            title: title,
            description: titleDesc,
            popupId: PopupConstants.kErrorInvalidGeography
        ), true);
    }

    public static void HideInvalidGeometryError()
    {
        HideCustomPopup(PopupConstants.kErrorInvalidGeography);
    }

    /// <summary>
    /// Blocking and without a callback, so the device-detection code must call HideNoDevicesWarning
    /// to remove it.
    /// </summary>
    public static void ShowNoDevicesWarning()
    {
        string title = LocalizationManager.GetLocalizedValue("No controllers");
        string titleDesc = LocalizationManager.GetLocalizedValue("Please connect your controllers");
        ShowCustomPopup(new BasePopupModel(
            popupContent: null,
            title: title,
            description: titleDesc,
            popupId: PopupConstants.kErrorNoDevices
        ), true);
    }

    public static void HideNoDevicesWarning()
    {
        HideCustomPopup(PopupConstants.kErrorNoDevices);
    }

    /// <summary>
    /// Same pattern as the no-devices warning, under its own id, and closed by
    /// HideMultipleDevicesWarning.
    /// </summary>
    public static void ShowMultipleDevicesWarning()
    {
        string title = LocalizationManager.GetLocalizedValue("Multiple controllers");
        string titleDesc = LocalizationManager.GetLocalizedValue("To start configuration, please only connect one controller at a the time");
        ShowCustomPopup(new BasePopupModel(
            popupContent: null,
            title: title,
            description: titleDesc,
            popupId: PopupConstants.kErrorMultipleDevices
        ), true);
    }

    public static void HideMultipleDevicesWarning()
    {
        HideCustomPopup(PopupConstants.kErrorMultipleDevices);
    }
    /// <summary>
    /// Shown with an empty title and only the localized description. It is closed through
    /// HideReconnectWarning.
    /// </summary>
    public static void ShowReconnectDeviceWarning()
    {
        string title = "";

        string titleDesc = LocalizationManager.GetLocalizedValue("replug device");
        ShowCustomPopup(new BasePopupModel(
            popupContent: null,
            title: title,
            description: titleDesc,
            popupId: PopupConstants.kErrorReconnectDevice
        ), true);
    }
    public static void HideReconnectWarning()
    {
        HideCustomPopup(PopupConstants.kErrorReconnectDevice);
    }

    /// <summary>
    /// Both two-button firmware warnings use kOldFirmwareWarning, so this closes whichever of them
    /// is open.
    /// </summary>
    public static void HideFirmwareUpdateWarning()
    {
        HideCustomPopup(PopupConstants.kOldFirmwareWarning);
    }

    /// <summary>
    /// The description is uppercased. For a button with no case in GetConnectControllerErrorMessage
    /// it is empty.
    /// </summary>
    public static void ShowConnectControllerError(FeatureButtonType button)
    {
        string title = LocalizationManager.GetLocalizedValue("No controllers");
        string description = GetConnectControllerErrorMessage(button).ToUpper();

        ShowErrorPopup(PopupCallback, title, description, true, 1102);
    }

    /// <summary>
    /// Ignores the button type and closes the error popup only when the id is 1102. Any other id
    /// leaves its popup open.
    /// </summary>
    static void PopupCallback(PopupButtonType type, int id)
    {
        if (id == 1102)
        {
            HideErrorPopup(1102);
        }
    }

    /// <summary>
    /// Joins a localized prefix and a localized page name with a space, e.g. Mapping gives
    /// "&lt;prefix&gt; &lt;Mapping page&gt;". Any button without a case returns "" rather than the
    /// bare prefix.
    /// </summary>
    private static string GetConnectControllerErrorMessage(FeatureButtonType button)
    {
        string msg = LocalizationManager.GetLocalizedValue("Please ensure to have your Gamepad connected to the PC before accessing the", false);
        string screenMsg = null;

        switch (button)
        {
            case FeatureButtonType.Mapping:
                screenMsg = LocalizationManager.GetLocalizedValue("Mapping page", false);
                break;
            case FeatureButtonType.Ministicks:
                screenMsg = LocalizationManager.GetLocalizedValue("Ministicks page", false);
                break;
            case FeatureButtonType.Triggers:
                screenMsg = LocalizationManager.GetLocalizedValue("Triggers page", false);
                break;
            case FeatureButtonType.Vibrations:
                screenMsg = LocalizationManager.GetLocalizedValue("Vibrations page", false);
                break;
        }

        if (screenMsg != null)
        {
            return string.Format("{0} {1}", msg, screenMsg);
        }

        return "";
    }

    /// <summary>
    /// The title "firmware" is passed unlocalized. The callback first records that the warning
    /// appeared and closes the popup by the id it receives, then acts only on the right-hand
    /// button.
    /// </summary>
    public static void ShowOutdatedFirmwareWarning()
    {
        string title = "firmware";
        string titleDescr = LocalizationManager.GetLocalizedValue("Updating your controller to the latest firmware is strongly recommended to enjoy fully Thrustmapper software experience.");
        string buttonLeft = LocalizationManager.GetLocalizedValue("ignore");
        string buttonRight = LocalizationManager.GetLocalizedValue("Update firmware");
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
		{
            firmwareWarningAppearedOnce = true;
            HideCustomPopup(popupID);
            if(button == PopupButtonType.Right)
            {
                using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                {
                    // Looks for the updater executable under Program Files on every drive and
                    // launches each copy it finds.
                    foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
                    {
                        // DriveInfo.ToString returns the drive's root name, such as "C:\", so
                        // plain concatenation yields a full path.
                        String firmwarePath = drive + "Program Files\\Galdeno\\tmfwupdater\\TMFirmwareUpdater.exe";

                        if (System.IO.File.Exists(firmwarePath))
                        {
                            // Shell execute lets the OS start the executable as it would from the
                            // desktop. The application then asks Unity to quit, which the editor
                            // ignores.
                            process.StartInfo.UseShellExecute = true;
                            process.StartInfo.FileName = firmwarePath;
                            process.Start();
                            Application.Quit();
                        }
                    }
                }
            }


        };

        ShowCustomPopup(new TwoOptionPopupModel(popupContent: null, title: title, description: titleDescr, popupId: PopupConstants.kOldFirmwareWarning,
        buttonLeftTitle: buttonLeft, buttonRightTitle: buttonRight, autoHide: false, buttonCallback: callback), true);
    }

    /// <summary>
    /// The "Close" label is not localized. The callback ignores its arguments and closes the
    /// literal id 1153, the same id the model is shown with.
    /// </summary>
    public static void FirstTimeOpenInfoFirmware()
    {
        string title = "";
        string titleDescr = LocalizationManager.GetLocalizedValue("Recommended to proceed to FW update");
        string buttonLeft = "Close";
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
        {
            HideCustomPopup(1153);
           
        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: title, description: titleDescr, popupId: 1153,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback), true);
    }

    /// <summary>
    /// Same one-button pattern as FirstTimeOpenInfoFirmware, but keyed by
    /// kOldFirmwareWarningOneButton, which is separate from the two-button warning's id.
    /// </summary>
    public static void OutdatedFirmwareWarningOneButton()
    {
        string title = "";
        string titleDescr = LocalizationManager.GetLocalizedValue("New FW available – refer to App on PC");
        string buttonLeft = "Close";
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
        {
            HideCustomPopup(PopupConstants.kOldFirmwareWarningOneButton);

        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: title, description: titleDescr, popupId: PopupConstants.kOldFirmwareWarningOneButton,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback),true);
    }

    /// <summary>
    /// The title is a single space rather than empty. With no callback, the blocking popup stays
    /// until HideCustomPopup is called with kReconnectController.
    /// </summary>
    public static void ReconnectController()
    {
        string titleDescr = LocalizationManager.GetLocalizedValue("IDS_REPLUG_DEVICE");

        ShowCustomPopup(new BasePopupModel(popupContent: null, title: " ", description: titleDescr, popupId: PopupConstants.kReconnectController)
        , true);
    }

    /// <summary>
    /// Blocking and without a callback, so whatever drives the update must close it with
    /// HideCustomPopup and kUpdatingFirmware.
    /// </summary>
    public static void UpdatingFirmware()
    {
        string title = LocalizationManager.GetLocalizedValue("firmware update");
        string titleDescr = LocalizationManager.GetLocalizedValue("IDS_UPDATE_IN_PROGRESS");

        ShowCustomPopup(new BasePopupModel(popupContent: null, title: title, description: titleDescr, popupId: PopupConstants.kUpdatingFirmware)
        , true);
    }

    /// <summary>
    /// Shares kOldFirmwareWarning with ShowOutdatedFirmwareWarning. If that warning is open, its
    /// handler is reconfigured with this text and callback instead of a second popup appearing.
    /// </summary>
    public static void OutdatedFirmwareNewMessageWarning()
    {
        string title = "firmware";
        string titleDescr = LocalizationManager.GetLocalizedValue("A NEW FIRMWARE VERSION IS AVAILABLE FOR YOUR ESWAP CONTROLLER");
        string buttonLeft = LocalizationManager.GetLocalizedValue("ignore");
        string buttonRight = LocalizationManager.GetLocalizedValue("Update firmware");
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
        {
            firmwareWarningAppearedOnce = true;
            HideCustomPopup(popupID);
            if (button == PopupButtonType.Right)
            {

                ((PersistentPanelController)FindObjectOfType(typeof(PersistentPanelController))).OnSettingsAction();
            }


        };

        ShowCustomPopup(new TwoOptionPopupModel(popupContent: null, title: title, description: titleDescr, popupId: PopupConstants.kOldFirmwareWarning,
        buttonLeftTitle: buttonLeft, buttonRightTitle: buttonRight, autoHide: false, buttonCallback: callback), true);
    }



    /// <summary>
    /// The localized text goes into the description, while the title stays empty.
    /// </summary>
    public static void UnableToCheckForUpdates()
    {
        string title = LocalizationManager.GetLocalizedValue("Unable to check for updates");
        string buttonLeft = "Close";
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
        {
            HideCustomPopup(PopupConstants.kUnableToCheckForUpdates);

        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: "", description: title, popupId: PopupConstants.kUnableToCheckForUpdates,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback), true);
    }

    /// <summary>
    /// Passing false as the second argument to the Close lookup matches the other update-related
    /// popups below.
    /// </summary>
    public static void FirmwareUpdateSuccessful()
    {
        string title = LocalizationManager.GetLocalizedValue("ESWAP FIRMWARE WAS UPDATED SUCCESSFULLY.");
        string buttonLeft = LocalizationManager.GetLocalizedValue("Close", false);
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
        {
            HideCustomPopup(PopupConstants.kSuccessfulFirmwareUpdate);

        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: "", description: title, popupId: PopupConstants.kSuccessfulFirmwareUpdate,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback), true);
    }

    public static void FailedFirmwareUpdate(string errorCode)
    {
        // The error code follows a space and a newline, e.g. code "E5" gives "<localized text>
        // \nE5" in the description.
        string title = LocalizationManager.GetLocalizedValue("The firmware update process has failed with the following error :") + " \n" + errorCode;
        string buttonLeft = "Close";
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate (PopupButtonType button, int popupID)
        {
            HideCustomPopup(PopupConstants.kFailedFirmwareUpdate);

        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: "", description: title, popupId: PopupConstants.kFailedFirmwareUpdate,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback), true);
    }

    /// <summary>
    /// The button callback ignores its arguments and closes kNoInternetConnection.
    /// </summary>
    public static void NoInternetConnection()
    {
        string title = LocalizationManager.GetLocalizedValue("No internet connection, please check you connection to be able to update your app");
        string buttonLeft = LocalizationManager.GetLocalizedValue("Close", false);
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = (PopupButtonType button, int popupID) =>
        {
            HideCustomPopup(PopupConstants.kNoInternetConnection);
        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: "", description: title, popupId: PopupConstants.kNoInternetConnection,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback), true);
    }


    public static void UpdateDriverMessage()
    {
        // The two literals are joined at compile time, and the combined text is the single
        // localization key.
        string title = LocalizationManager.GetLocalizedValue("Installing the package will first uninstall the current version." +
            "At the end of the uninstallation, click the \"\"install\"\" button again to proceed with the installation of the new version.");
        string buttonLeft = LocalizationManager.GetLocalizedValue("Close", false);
        Utils.DelegateUtils.CallbackBlock<PopupButtonType, int> callback = (PopupButtonType button, int popupID) =>
        {
            HideCustomPopup(PopupConstants.kInstallingDriverMessage);
        };

        ShowCustomPopup(new OneOptionPopupModel(popupContent: null, title: "", description: title, popupId: PopupConstants.kInstallingDriverMessage,
       buttonTitle: buttonLeft, autoHide: false, buttonCallback: callback), true);
    }

    /// <summary>
    /// Chooses a support page from Application.systemLanguage and opens it. Every branch, including
    /// default, replaces the initial value.
    /// </summary>
    public static void openLink()
    {
        string learnMoreLink = " https://support.vendor.example/en/product/eswap-pro-en/ ";

        //Fill the string with the URL of the page depending on the language of the computer
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                learnMoreLink = "https://support.vendor.example/fr/product/eswap-pro-fr/";
                break;
            case SystemLanguage.German:
                learnMoreLink = "https://support.vendor.example/de/product/eswap-pro-de/";
                break;
            case SystemLanguage.Korean:
                learnMoreLink = "https://support.vendor.example/ko/product/eswap-pro-ko/";
                break;
            case SystemLanguage.Spanish:
                learnMoreLink = "https://support.vendor.example/es/product/eswap-pro-es/";
                break;
            case SystemLanguage.Russian:
                learnMoreLink = "https://support.vendor.example/ru/product/eswap-pro-ru/";
                break;
            case SystemLanguage.Japanese:
                learnMoreLink = "https://support.vendor.example/ja/product/eswap-pro-ja/";
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                // For the three Chinese variants, the current .NET culture name is checked for the
                // zh-CN or zh-SG region.
                System.Globalization.CultureInfo systemCulture = System.Globalization.CultureInfo.CurrentCulture;
                if (systemCulture.Name == "zh-CN" || systemCulture.Name == "zh-SG")
                {
                    learnMoreLink = "https://support.vendor.example/zh/product/eswap-pro-zh/";
                }
                else
                {
                    learnMoreLink = "https://support.vendor.example/zh/product/eswap-pro-zh/";
                }
                break;
            default:
                learnMoreLink = "https://support.vendor.example/en/product/eswap-pro-en/";
                break;
        }

        // Application.OpenURL hands the address to the operating system's default handler.
        Application.OpenURL(learnMoreLink);
    }



    #region Popup Titles

    /// <summary>
    /// A blocking popup with no callback, shown under kErrorDriverInitFailed.
    /// </summary>
    public static void ShowSDKInitFailed()
    {
        string title = LocalizationManager.GetLocalizedValue("Initialization error");
        string titleDesc = LocalizationManager.GetLocalizedValue("Failed to initialize the driver.");
        ShowCustomPopup(new BasePopupModel(
            popupContent: null,
            title: title,
            description: titleDesc,
            popupId: PopupConstants.kErrorDriverInitFailed
        ), true);
    }

    

    #endregion

    #region Helper

    /// <summary>
    /// The localized format string must keep its {0} placeholder. MappingPanel, for instance,
    /// substitutes the localized "Mapping" there. A translation with stray braces would make
    /// string.Format throw a FormatException.
    /// </summary>
    private static string GetResetPopuptTitle(CanvasMainPanelsEnum screen)
    {
        string resetTarget = GetResetScreenName(screen);

        return string.Format(LocalizationManager.GetLocalizedValue("Are you sure you want to reset {0} settings to default?"), resetTarget);
    }

    /// <summary>
    /// Maps the four feature panels to their localized names, and every other panel value to the
    /// localized "All".
    /// </summary>
    private static string GetResetScreenName(CanvasMainPanelsEnum screen)
    {
        string resetTarget;

        switch (screen)
        {
            case CanvasMainPanelsEnum.MappingPanel:
                resetTarget = LocalizationManager.GetLocalizedValue("Mapping");
                break;
            case CanvasMainPanelsEnum.MinisticksPanel:
                resetTarget = LocalizationManager.GetLocalizedValue("Mini-sticks");
                break;
            case CanvasMainPanelsEnum.TriggersPanel:
                resetTarget = LocalizationManager.GetLocalizedValue("Triggers");
                break;

            case CanvasMainPanelsEnum.VibrationsPanel:
                resetTarget = LocalizationManager.GetLocalizedValue("Vibrations");
                break;
            default:
                resetTarget = LocalizationManager.GetLocalizedValue("All");
                break;
        }

        return resetTarget;
    }

    #endregion
}
