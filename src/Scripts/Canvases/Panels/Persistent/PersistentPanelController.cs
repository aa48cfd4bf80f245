/*
 * Drives the persistent navigation panel that stays on screen across feature panels. PreparePanel
 * wires the actions handler and the device-watcher event, then each watcher update, focus gain or
 * button-driven panel lookup re-evaluates device state in GetCurrentState and shows or clears the
 * matching warning popups. Button taps go through RequestTransition, where the transition delegate
 * may veto the change before PerformTransition switches panels and refreshes which features are
 * available. On Awake it also starts a coroutine that downloads an update XML into the persistent
 * data folder.
 */
using TMUtils = GarbenixEGMapper.TMUtils;

using System.Collections;
using System.Globalization;
using UnityEngine;
using static Utils.DelegateUtils;

/// <summary>
/// Coordinates the action of the buttons in the peristent panel.
/// </summary>
[RequireComponent(typeof(PersistentPanelUIManager))]
[RequireComponent(typeof(PersistentPanelActionsHandler))]
public class PersistentPanelController : MonoBehaviour, IPersistentPanelActions, IGeneralScreenOptions
{
    /// <summary>
    /// Supplied by PreparePanel; RefreshAvailableFunctions and the transition methods dereference
    /// it, so PreparePanel must run before any button action.
    /// </summary>
    public ITransitionController transitionableDelegate;

    private PersistentPanelUIManager uiManager;

    public FeatureSpecificPanelController featureSpecificController;

    /// <summary>
    /// Static, so the outdated-firmware state is reported at most once per application run, across
    /// all instances.
    /// </summary>
    public static bool firmwareWarningAppearedOnce = false;

    private string ps4XMLURL = "http://updates.example/download/pub/webupdate/eSwap/eSwapPS4.xml";
    private string xboxXMLURL = "http://updates.example/download/pub/webupdate/eSwap/eSwapXBox.xml";
    public BasePopupController pop;
    /// <summary>
    /// Chooses which of the two XML URLs Awake downloads; it is false unless changed before Awake
    /// runs.
    /// </summary>
    bool isXbox = false;

    /// <summary>
    /// Set when clearing popups triggers a forced firmware update check because the device could
    /// not be read.
    /// </summary>
    public static bool displayedUpdateFWWarning = false;

    public static bool controllerNotDetected = false;

    /// <summary>
    /// Set on every no-devices evaluation and never cleared here, unlike controllerNotDetected.
    /// </summary>
    public static bool controllerWasDisconnected = false;

    private void Awake()
    {
        uiManager = GetComponent<PersistentPanelUIManager>();
        
        if (isXbox)
            StartCoroutine(DownloadXML(xboxXMLURL));
        else
            StartCoroutine(DownloadXML(ps4XMLURL));

    }

    public void Setup()
    {
        // Keeps the application running while unfocused; OnApplicationFocus re-checks device state
        // when focus returns.
        Application.runInBackground = true;
    }

    private void InitDelegates()
    {
        GetComponent<PersistentPanelActionsHandler>().PersistentPanelDelegate = this;

        // Each call adds another handler, so calling PreparePanel more than once makes
        // WatcherDidUpdate run several times per watcher update.
        MasterController.DevicesWatcher.onWatcherUpdateEvent += WatcherDidUpdate;
    }

    public void PreparePanel(ITransitionController transitionableDelegate)
    {
        this.transitionableDelegate = transitionableDelegate;

        InitDelegates();

        featureSpecificController.Setup();

        uiManager.OnPanelSelected(CanvasMainPanelsEnum.HomePanel);

        RefreshAvailableFunctions();

        // Evaluates device state immediately instead of waiting for the first watcher event.
        WatcherDidUpdate();
    }

    protected virtual void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
            WatcherDidUpdate();
    }

    void WatcherDidUpdate()
    {
        switch (GetCurrentState())
        {
            case PersistentState.IncompatibleLibraryError:
                PersistentPanPopupUtils.ShowIncompatibleLibraryError();
                break;

            case PersistentState.MultipleControllersError:
                PopupsPanelController.ShowMultipleDevicesWarning();
                break;

            case PersistentState.NoDevicesError:
                // While a firmware update is running, the no-devices popup and the
                // controllerNotDetected flag are suppressed, since the device may briefly
                // disappear during flashing.
                controllerWasDisconnected = true;
                if (!SettingsPanelActionsHandler.isUpdatingFirmware)
                {
                    PopupsPanelController.ShowNoDevicesWarning();
                    controllerNotDetected = true;
                }
                break;

            case PersistentState.OutdatedFirmware:
                // Watcher popups are cleared first so the firmware warning is not shown on top of
                // a stale connection warning.
                ClearAllWatcherWarningPopups();
                PopupsPanelController.ShowOutdatedFirmwareWarning();
                break;

            case PersistentState.NoError:
            default:
                ClearAllWatcherWarningPopups();
                controllerNotDetected = false;
                break;
        }

    }

    private void ClearAllWatcherWarningPopups()
    {
        PopupsPanelController.HideNoDevicesWarning();
        PopupsPanelController.HideMultipleDevicesWarning();
        PopupsPanelController.HideReconnectWarning();
        PopupsPanelController.HideErrorPopup((int)TMUtils.ERROR_POPUP_TEXT.POPUP_CONNECT_APPROPRIATE);

        // When the device could not be read earlier, clearing the popups also re-reads the version
        // numbers and forces a firmware update check.
        if (SettingsPanelUIManager.cannotReadDevice)
        {
            var settingsPanelUIManager = new SettingsPanelUIManager();
            settingsPanelUIManager.ExtractVersionNumbers(false);
            settingsPanelUIManager.ForceUpdateCheckFW();
            displayedUpdateFWWarning = true;
        }
    }

    private enum PersistentState
    {
        NoError,
        IncompatibleLibraryError,
        MultipleControllersError,
        ReconnectControllerError,
        OutdatedFirmware,
        NoDevicesError
    }

    private PersistentState GetCurrentState()
    {
        // Version information is fetched up front, but it is only used if none of the earlier
        // error states applies.
        DALDELIOWrapper.GetOpenedDeviceLocalVersions(out GarbenixEGMapper.TM_DEVICE_INSTANCE_VERSION_INFORMATION? deviceVersionInformation);

        // The checks run in priority order: library incompatibility, then more than one
        // controller, then no controller, then firmware version.
        if (DALDELIOWrapper.IsInLibraryIncompatibilityError)
        {
            return PersistentState.IncompatibleLibraryError;
        }
        else if (this.ShouldShowTooManyControllers())
        {
            return PersistentState.MultipleControllersError;
        }
        else if (!MasterController.DevicesWatcher.HasConnectedDevices)
        {
            return PersistentState.NoDevicesError;
        }
        else if (deviceVersionInformation != null)
        {
            double firmwareVersion = 0;

            // Major and minor are joined with the minor zero-padded to three digits, so major 7
            // with minor 41 gives "7.041" and minor 5 gives "7.005"; if parsing fails, TryParse
            // leaves the value at 0, which counts as outdated.
            double.TryParse(string.Format("{0}.{1:000}", deviceVersionInformation.Value.DeviceFirmwareVersionMajor, deviceVersionInformation.Value.DeviceFirmwareVersionMinor), NumberStyles.Any, CultureInfo.InvariantCulture, out firmwareVersion);

            if (firmwareVersion < 7.041)
            {
                // After the first report, later evaluations of an old firmware fall through to
                // NoError, which clears the watcher popups.
                if (!firmwareWarningAppearedOnce)
                {
                    firmwareWarningAppearedOnce = true;
                    return PersistentState.OutdatedFirmware;
                }
            }
        }

        return PersistentState.NoError;
    }

    private bool ShouldShowTooManyControllers()
    {
        // True only when more than one device is connected at the same time.
        return MasterController.DevicesWatcher.HasConnectedDevices && MasterController.DevicesWatcher.ConnectedDevices.Length > 1;
    }

    private CanvasMainPanelsEnum PanelForButton(FeatureButtonType senderType)
    {
        // Re-evaluating device state here refreshes the warning popups before every panel switch.
        WatcherDidUpdate();

        switch (senderType)
        {
            case FeatureButtonType.Mapping:
                return CanvasMainPanelsEnum.MappingPanel;

            case FeatureButtonType.Ministicks:
                return CanvasMainPanelsEnum.MinisticksPanel;

            case FeatureButtonType.Triggers:
                return CanvasMainPanelsEnum.TriggersPanel;

            case FeatureButtonType.Vibrations:
                return CanvasMainPanelsEnum.VibrationsPanel;

            case FeatureButtonType.Settings:
                return CanvasMainPanelsEnum.SettingsPanel;

            case FeatureButtonType.Home:
            default:
                return CanvasMainPanelsEnum.HomePanel;
        }
    }

    public void RefreshAvailableFunctions()
    {
        // Panel buttons are not interactable while the transition delegate reports that it is
        // loading.
        uiManager.UpdateInteraction(!transitionableDelegate.IsLoading());

        featureSpecificController.RefreshAvailableFunctions(transitionableDelegate.ActivePanelIsFeature(), true, transitionableDelegate.AvailableOptions(), transitionableDelegate.ShouldHideUnavailableOptions());
    }

    private void RequestTransition(FeatureButtonType button)
    {
        // The delegate decides whether the transition may go ahead and reports back through the
        // callback; only a true result switches panels.
        transitionableDelegate.RequestTransition(new CallbackBlock<bool>(continueTransition =>
        {
            if (continueTransition)
                PerformTransition(button);
        }));
    }

    private void PerformTransition(FeatureButtonType button)
    {
        var panelToActivate = PanelForButton(button);

        // Selecting the panel that is already active does nothing.
        if (panelToActivate == transitionableDelegate.ActivePanel())
            return;

        // Feature panels need a connected device, but Home is reachable without one; otherwise a
        // connect-controller error naming the tapped button is shown.
        if (MasterController.DevicesWatcher.HasConnectedDevices || panelToActivate == CanvasMainPanelsEnum.HomePanel)
        {
            transitionableDelegate.TransitionTriggered(panelToActivate);

            uiManager.OnPanelSelected(panelToActivate);

            RefreshAvailableFunctions();
        }
        else
        {
            if (button != FeatureButtonType.Home)
            {
                PopupsPanelController.ShowConnectControllerError(button);
            }
        }
    }

    /// <summary>
    /// Called when the user taps on the home button.
    /// </summary>
    public void OnHomeAction()
    {
        RequestTransition(FeatureButtonType.Home);
    }

    /// <summary>
    /// Called when the user taps on the buttons mapping button.
    /// </summary>
    public void OnButtonsMappingAction()
    {
        RequestTransition(FeatureButtonType.Mapping);
    }

    /// <summary>
    /// Called when the user taps on the ministicks button.
    /// </summary>
    public void OnMiniSticksAction()
    {
        RequestTransition(FeatureButtonType.Ministicks);
    }

    /// <summary>
    /// Called when the user taps on the triggers button.
    /// </summary>
    public void OnTriggersAction()
    {
        RequestTransition(FeatureButtonType.Triggers);
    }

    /// <summary>
    /// Called when the user taps on the vibrations button.
    /// </summary>
    public void OnVibrationsAction()
    {
        RequestTransition(FeatureButtonType.Vibrations);
    }

    /// <summary>
    /// Called when the user taps on the settings button.
    /// </summary>
    public void OnSettingsAction()
    {
        RequestTransition(FeatureButtonType.Settings);
    }

    public void ReturnHome()
    {
        // Unlike the button actions, this goes straight to PerformTransition and skips the
        // delegate's transition request.
        PerformTransition(FeatureButtonType.Home);
    }

    public IEnumerator DownloadXML(string url)
    {
        // Create a download object  
        using (var www = UnityEngine.Networking.UnityWebRequest.Get(url))  {
            Debug.Log("MYPLAY - Starting the donwload");
            // Wait until we get the text. This will not lock the game as it is in a Coroutine.
            yield return  www.SendWebRequest();
            Debug.Log("MYPLAY - Download finished");
            // On a network or HTTP error, the no-internet popup is shown and any previously cached
            // copy of the XML is deleted, so no earlier download remains.
            if(www.isNetworkError || www.isHttpError) {
                Debug.Log(www.error);
                PopupsPanelController.NoInternetConnection();
                if(System.IO.File.Exists(string.Format("{0}/{1}.xml", Application.persistentDataPath,"eSwapPS4")))
                {
                    System.IO.File.Delete(string.Format("{0}/{1}.xml", Application.persistentDataPath,"eSwapPS4"));
                }
                
            }
            else {

                // Get downloaded bytes  
                byte[] results = www.downloadHandler.data;

                // Write the downloaded file to the persistent data folder
                string path =  string.Format("{0}/{1}.xml", Application.persistentDataPath,"eSwapPS4");
                // Both branches use the same fixed file name in the persistent data folder,
                // whichever URL was fetched, and a successful download overwrites any existing
                // file.
                System.IO.File.WriteAllBytes(path, results); 
                UnityEngine.Debug.Log("MYPLAY - " + path);
            }
        }
    }
}
