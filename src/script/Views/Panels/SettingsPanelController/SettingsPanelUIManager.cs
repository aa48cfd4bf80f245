/*
 * Drives a settings panel that shows the connected device's firmware, driver and app versions,
 * compares them with versions read from a locally stored XML manifest, and downloads update
 * packages. Setup loads sprites, resets the texts and reads the device versions. It then either
 * runs CheckForLatestVersion or, when the device could not be read or no connection was recorded,
 * starts a once-per-second poll that repeats both steps when a matching joystick appears.
 * ExtractVersion runs once per manifest node and also records package names and download links.
 * Downloads run as coroutines whose progress pollers stop when the shared download flags are
 * cleared.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Ookii.Dialogs;
using static GarbenixEGMapper;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;

public class SettingsPanelUIManager : BaseUIManager
{
    public Text firmwareDescriptionText;
    public Text driverDescriptionText;
    public Text appDescriptionText;
    public Text firmwareVersionText;
    public Text driverVersionText;
    public Text appVersionText;
    public Text firmwareButtonText;
    public Text driverButtonText;
    public Text appButtonText;
    public Image fwVerImage;
    public Image driverVerImage;
    public Image bellImageFirmware;
    public Image bellImageDriver;
    public Text firmwareVersionUpdateText;
    public Text driverAppUpdateText;
    public Button updateFWButton;
    public Button updateDriverButton;
    public Button manualButton;
    public string fwVersionNumber;
    public string driverAppVersionNumber;
    public Version currentFWVersion;
    public Version currentDriverVersion;
    public Version currentAppVersion;
    public Version latestFWVersion;
    public Version latestDriverVersion;
    public Version latestAppVersion;
    public Slider FirmwareProgressBar;
    public Slider appDriverProgressBar;

    /// <summary>
    /// Text color for the "new version available" labels; Setup sets it to an opaque orange (228,
    /// 108, 10).
    /// </summary>
    Color32 orangeColor;
    /// <summary>
    /// isFirmwareDownload and isAppDriverDownload keep the Progress and ProgressAppDriver polling
    /// loops alive; DownloadNewVersion sets one before sending its request and clears it on error
    /// or completion, which ends that loop.
    /// </summary>
    bool isFirmwareDownload = false;
    bool isAppDriverDownload = false;


	Sprite newFwImage;
	Sprite newDriverImage;
	Sprite upToDateFw;
	Sprite upToDateDriver;
	Sprite bellImagedr;
	Sprite bellImageFw;

	
    /// <summary>
    /// Chooses between the two manifest files and node paths in Setup, ExtractVersion and
    /// CheckForLatestVersion.
    /// </summary>
    bool isXbox;
    string appDownloadLink;
    string firmwareDownloadLink;
    public string appPackageName;
    public string firmwarePackageName;
    /// <summary>
    /// Static copy of the app package name from the manifest, readable without a panel instance.
    /// </summary>
    public static string updateAppPackageName;
    string driverPackageName;
    bool firmwareUpdating = false;

    /// <summary>
    /// Base location that each package name from the manifest is appended to, forming the download
    /// links; Setup assigns it, so ExtractVersion must run after Setup for the links to have a
    /// prefix.
    /// </summary>
    public string updateFileGeneralLocation;
    public string downloadAppLink;
    public string downloadFirmwareLink;

    public bool isDownloadingFirmware = false;
    public bool isDownloadingApp = false;

    SettingsPanelActionsHandler actionsHandler;
    /// <summary>
    /// This class only ever sets it to 1, in CheckForLatestVersion when the app has a newer
    /// version.
    /// </summary>
    public static int numberOfUpdates = 0;

    public CanvasUIManager canvasUIMan;

    public bool newAppVersionAvailable;
    public bool newFWVersionAvailable;

    /// <summary>
    /// Static, so a failed device read in one instance is seen by all; ExtractVersionNumbers sets
    /// it when no version information comes back, and it makes Setup poll for reconnection instead
    /// of checking for updates.
    /// </summary>
    public static bool cannotReadDevice = false;
    /// <summary>
    /// Keeps MonitorDeviceReconnection looping; cleared once a matching joystick is found.
    /// </summary>
    bool isWaitingReconnection = false;
    public static bool cannotCheckForUpdates = false;
    public bool noInternet;

    private void Awake()
    {
        SetupDefaultTexts();
    }

    /// <summary>
    /// Reports through the callback whether a request to the update server finished without an
    /// error; any error the request reports yields false. The callback runs only after the request
    /// completes, frames after the caller started the coroutine.
    /// </summary>
    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://updates.example/");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
        www.Dispose();
    }

    public void Setup()
    {
        // The coroutine runs up to its first yield and returns, so the callback sets noInternet
        // only after Setup has moved on; the check further down reads whatever value noInternet
        // held before this call.
        StartCoroutine(checkInternetConnection((isConnected) =>
        {
          if(isConnected)
            {
                noInternet = false;
            }
            else
            {
                noInternet = true;
                
            }
           
        }));
        // Components are looked up once and kept across later Setup calls.
        if (actionsHandler == null)
        {
            actionsHandler = GetComponent<SettingsPanelActionsHandler>();
        }

        if(canvasUIMan==null)
        {
               canvasUIMan = GetComponent<CanvasUIManager>();
        }
        
       // Sprites are loaded by name from a Resources folder; Resources.Load returns null when no
       // asset has that name.
       newFwImage = Resources.Load<Sprite>("update_firmware");
       newDriverImage = Resources.Load<Sprite>("update_software");
       upToDateFw = Resources.Load<Sprite>("up2date_firmware");
       upToDateDriver = Resources.Load<Sprite> ("up2date_software");
       bellImagedr = Resources.Load<Sprite>("alert-new-fw-icon-thrustmapper");
       // Both bell sprites come from the same resource.
       bellImageFw = Resources.Load<Sprite>("alert-new-fw-icon-thrustmapper");
       orangeColor = new Color32(228, 108, 10, 255);

        bellImageDriver.sprite = bellImagedr;
        bellImageFirmware.sprite = bellImageFw;
        

        updateFileGeneralLocation = "http://updates.example/download/pub/webupdate/eSwap/";

        
        // Only the path field for the current platform is filled; ExtractVersion rebuilds the
        // other platform's path itself rather than reading localXMLpathPS4.
        if (isXbox)
        {
            localXMLPathXbox = string.Format("{0}/{1}.xml", Application.persistentDataPath, "eSwapXBox");
        }
        else
        {
            localXMLpathPS4 = string.Format("{0}/{1}.xml", Application.persistentDataPath, "eSwapPS4");
        }
        // Resets the version labels to 0.0 before ExtractVersionNumbers overwrites them with the
        // device's values, so a failed read leaves 0.0 visible.
        SetupDefaultTexts();
        ExtractVersionNumbers(true);

        // Both conditions must hold; a device read failure or a recorded lack of connection defers
        // the update check to MonitorDeviceReconnection.
        if (!cannotReadDevice && !noInternet)
        {
            CheckForLatestVersion();
            Debug.Log("checking for latest version");
        }
        else
        {
            isWaitingReconnection = true;
            cannotCheckForUpdates = true;
            StartCoroutine(MonitorDeviceReconnection());
        }
        
    }

    /// <summary>
    /// Polls the joystick list once per second while isWaitingReconnection is true. When a name of
    /// exactly 33 characters appears, it rereads the device versions and runs the update check. The
    /// flag is cleared, so the loop ends after the current pass, but each matching name in that
    /// pass triggers its own check.
    /// </summary>
    IEnumerator MonitorDeviceReconnection()
    {
        while (isWaitingReconnection)
        {
            string[] joysticks = Input.GetJoystickNames();
            foreach (var joystickVal in joysticks)
            {
                if (joystickVal.Length == 33)
                {
                    isWaitingReconnection = false;                                   
                    ExtractVersionNumbers(true);
                    CheckForLatestVersion();                                   
                    isWaitingReconnection = false;
                }
               
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Reads the opened device's firmware and driver versions through the wrapper and takes the app
    /// version from Application.version. updateGui only decides whether the three labels are also
    /// rewritten; both branches store the same Version objects. The firmware minor is padded to two
    /// digits, so major 1 and minor 5 become "1.05", which System.Version parses back as 1.5.
    /// </summary>
    public void ExtractVersionNumbers(bool updateGui)
    {
        TM_DEVICE_INSTANCE_VERSION_INFORMATION? deviceVersionInformation;

        DALDELIOWrapper.GetOpenedDeviceLocalVersions(out deviceVersionInformation);

        if (deviceVersionInformation != null)
        {
            string firmware = string.Format("{0}.{1:00}", deviceVersionInformation.Value.DeviceFirmwareVersionMajor,
                deviceVersionInformation.Value.DeviceFirmwareVersionMinor);
            string driver = string.Format("{0}.{1}", deviceVersionInformation.Value.DeviceDriverMajorVersion,
                deviceVersionInformation.Value.DeviceDriverMinorVersion);
            string app = Application.version;
            if (updateGui)
            {
                currentFWVersion = new Version(firmware);
                currentDriverVersion = new Version(driver);
                // new Version throws if Application.version is not a dotted numeric string with at
                // least two parts, such as 1.2 or 1.2.3.
                currentAppVersion = new Version(app);

                firmwareVersionText.text = firmware;
                driverVersionText.text = driver;
                appVersionText.text = app;
            }
            else
            {
                currentFWVersion = new Version(firmware);
                currentDriverVersion = new Version(driver);
                currentAppVersion = new Version(app);
            }
        }      
        else
        {
            // On failure the stored current versions keep their previous values.
            Debug.Log("Could not get device info");
            cannotReadDevice = true;
        }
          
    }

    string localXMLpathPS4;
    string localXMLPathXbox;
    /// <summary>
    /// Reads the local manifest for the platform and returns the version under nodePath, or 0.0.0
    /// when the file is missing or no node matches. Each matched node's first child holds the
    /// version text and its second child the package name. For the two known node names, the
    /// package name is stored and appended to updateFileGeneralLocation to form a download link.
    /// With several matches, the last node's version is returned.
    /// </summary>
    public Version ExtractVersion(string nodePath)
    {
        WWW manifestRequest;

        if (isXbox)
        {
            manifestRequest = new WWW(localXMLPathXbox);
            // The request is created before the existence check, so it is disposed on the early
            // return as well.
            if (!File.Exists(localXMLPathXbox))
            {
                Debug.Log("Missing XML file");
                manifestRequest.Dispose();
                return new Version("0.0.0");
            }
        }
        else
        {
            manifestRequest = new WWW(string.Format("{0}/{1}.xml", Application.persistentDataPath, "eSwapPS4"));
            if (!File.Exists(string.Format("{0}/{1}.xml", Application.persistentDataPath, "eSwapPS4")))
            {
                Debug.Log("Missing XML file");
                manifestRequest.Dispose();
                return new Version("0.0.0");
            }
        }


        string manifestText = manifestRequest.text;
        manifestRequest.Dispose();
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, LoadXml does not fetch external resources such as DTDs that the
        // manifest references.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(manifestText);
        XmlNodeList filesList = xmlDoc.SelectNodes(nodePath);
        string versionString = "";
        foreach (XmlNode xNode in filesList)
        {
            XmlNode firstNode = xNode.FirstChild;
            XmlNode secondNode = firstNode.NextSibling;
            Debug.Log("Local name " + xNode.LocalName);

            if(secondNode!=null)
            Debug.Log("NAMe "+secondNode.InnerText);

            switch (xNode.LocalName)
            {
                case "ThrustmapperPS4":
                    appPackageName = secondNode.InnerText;
                    updateAppPackageName = secondNode.InnerText;
                    appDownloadLink = updateFileGeneralLocation + appPackageName;
                    Debug.Log("App download link is : " + appDownloadLink);
                    break;
                case "eSwapPS4Firmware":
                    firmwarePackageName = secondNode.InnerText;
                    firmwareDownloadLink = updateFileGeneralLocation + firmwarePackageName;
                    Debug.Log("Firmware download link is : " + firmwareDownloadLink);
                    break;
                default:
                    break;
            }
            versionString = firstNode.InnerText;

        }

        // An empty string would make new Version throw, hence the 0.0.0 fallback; non-numeric
        // version text still throws.
        if (versionString.Length > 0)
        {
            return new Version(versionString);
        }
        else
        {
            return new Version("0.0.0");
        }
        
    }

    /// <summary>
    /// Narrower check that uses the node paths CheckForLatestVersion takes when isXbox is false,
    /// whatever isXbox holds. It only raises flags, shows the firmware popup and syncs the bell,
    /// leaving the labels untouched. Flags are only set to true here, so an earlier true value
    /// survives a later equal version.
    /// </summary>
    public void ForceUpdateCheckFW()
    {
        string appPath = "Apps/Garbenix/eSwap/ThrustmapperPS4";
        string firmwarePath = "Apps/Garbenix/eSwap/eSwapPS4Firmware";

        latestAppVersion = ExtractVersion(appPath);
        latestFWVersion = ExtractVersion(firmwarePath);

        if (latestFWVersion > currentFWVersion)
        {
            Debug.Log("Fw has update");
            newFWVersionAvailable = true;
            if (isXbox)
            {
                PopupsPanelController.OutdatedFirmwareWarningOneButton();

            }
            else
            {
                // The static displayedUpdateFWWarning flag limits this popup to one showing while
                // it stays true, whereas the other branch shows its popup on every check.
                if (!PersistentPanelController.displayedUpdateFWWarning)
                {
                    PopupsPanelController.OutdatedFirmwareNewMessageWarning();
                    PersistentPanelController.displayedUpdateFWWarning = true;
                }

            }
        }
        if (latestAppVersion > currentAppVersion)
        {
            Debug.Log("App has update");
            newAppVersionAvailable = true;
        }
        SetupUpdateBubble();
    }

    /// <summary>
    /// Full check that also refreshes the panel. A newer-than-current result switches its row to
    /// the update sprite, orange text, visible bell and update button. Otherwise the row is reset
    /// to up to date and its progress bar is hidden. The app result drives the row built from the
    /// driver widgets, and the method ends by syncing the canvas bell.
    /// </summary>
    public void CheckForLatestVersion()
    {
        string appPath = "Apps/Garbenix/eSwap/ThrustmapperPS4";
        string driverPath = "Apps/Garbenix/eSwap/eSwapPS4Driver";
        string firmwarePath = "Apps/Garbenix/eSwap/eSwapPS4Firmware";

        string xboxAppPath = "Apps/Garbenix/eSwap/Thrustmapper";
        string xboxFw = "Apps/Garbenix/eSwap/eSwapFirmware";

        if (isXbox)
        {
            latestAppVersion = ExtractVersion(xboxAppPath);
            latestFWVersion = ExtractVersion(xboxFw);
        }
        else
        {
            // Each lookup reopens and parses the whole manifest file.
            latestAppVersion = ExtractVersion(appPath);
            latestFWVersion = ExtractVersion(firmwarePath);
            latestDriverVersion = ExtractVersion(driverPath);
        }
        Debug.Log("Checking for updates");

        // System.Version compares field by field, so 1.10 is newer than 1.9, and a missing
        // manifest's 0.0.0 is never newer than a current version with a nonzero major or minor.
        if (latestAppVersion > currentAppVersion)
        {
            Debug.Log("App has update");
            driverVerImage.sprite = newDriverImage;
            bellImageDriver.gameObject.SetActive(true);
            driverAppUpdateText.text = LocalizationManager.GetLocalizedValue("NEW VERSION AVAILABLE:") + " " + latestAppVersion;
            driverAppUpdateText.color = orangeColor;
            updateDriverButton.gameObject.SetActive(true);
            numberOfUpdates = 1;
            newAppVersionAvailable = true;

        }
        else
        {
            bellImageDriver.gameObject.SetActive(false);
            Debug.Log("App is up-to-date");
            driverVerImage.sprite = upToDateDriver;
            driverAppUpdateText.text = LocalizationManager.GetLocalizedValue("Up to date");
            updateDriverButton.gameObject.SetActive(false);
            appDriverProgressBar.gameObject.SetActive(false);   
            newAppVersionAvailable = false;
        }
        if (latestFWVersion > currentFWVersion)
        {
            Debug.Log("Fw has update");
            fwVerImage.sprite = newFwImage;
            // Uses a two-digit minor to match the device label, so a manifest version of 2.3 is
            // shown as 2.03.
            string fwVersion=string.Format("{0}.{1:00}",
                latestFWVersion.Major, latestFWVersion.Minor);
            firmwareVersionUpdateText.text = LocalizationManager.GetLocalizedValue("NEW VERSION AVAILABLE:") + " " + fwVersion;
            updateFWButton.gameObject.SetActive(true);
            newFWVersionAvailable = true;
            firmwareVersionUpdateText.color = orangeColor;
            bellImageFirmware.gameObject.SetActive(true);
            if (isXbox)
            {
                PopupsPanelController.OutdatedFirmwareWarningOneButton();
            }
            else
            {
                if (!PersistentPanelController.displayedUpdateFWWarning)
                {
                    PopupsPanelController.OutdatedFirmwareNewMessageWarning();
                    PersistentPanelController.displayedUpdateFWWarning = true;
                }

            }
            
        }
        else
        {
            Debug.Log("FW  is up-to-date");
            fwVerImage.sprite = upToDateFw;
            firmwareVersionUpdateText.text = LocalizationManager.GetLocalizedValue("Up to date");
            firmwareVersionUpdateText.color = Color.white;
            updateFWButton.gameObject.SetActive(false);
            FirmwareProgressBar.gameObject.SetActive(false);
            newFWVersionAvailable = false;
            bellImageFirmware.gameObject.SetActive(false);
        }
        SetupUpdateBubble();
    }

    /// <summary>
    /// Turns the canvas bell on when either flag is true and off only when both are false. The
    /// canvas is found with FindObjectOfType on every call rather than taken from canvasUIMan, and
    /// a scene without one makes the calls below throw.
    /// </summary>
    void SetupUpdateBubble()
    {
        CanvasUIManager canvasObj = FindObjectOfType(typeof(CanvasUIManager)) as CanvasUIManager;
        if (newAppVersionAvailable && newFWVersionAvailable)
        {
            canvasObj.ActivateUpdateBell(true);
        }
        else if (newAppVersionAvailable && !newFWVersionAvailable)
        {
            canvasObj.ActivateUpdateBell(true);
        }else if (newFWVersionAvailable && !newAppVersionAvailable)
        {
            canvasObj.ActivateUpdateBell(true);
        }
        else
        {
            canvasObj.ActivateUpdateBell(false);
        }

    }

    /// <summary>
    /// Writes the three labels directly without touching the stored Version fields.
    /// </summary>
    public void SetupVersions(string firmwareVersion, string driverVersion, string appVersion)
    {
        firmwareVersionText.text = firmwareVersion;
        driverVersionText.text = driverVersion;
        appVersionText.text = appVersion;
    }

    /// <summary>
    /// Rebuilds the localized captions and resets the three version labels to 0.0.
    /// </summary>
    void SetupDefaultTexts()
    {
        firmwareDescriptionText.text = string.Format("{0}:", LocalizationManager.GetLocalizedValue("Firmware version"));
        driverDescriptionText.text = string.Format("{0}:", LocalizationManager.GetLocalizedValue("Driver version"));
        appDescriptionText.text = string.Format("{0}:", LocalizationManager.GetLocalizedValue("Thrustmapper version"));

        firmwareVersionText.text = "0.0";
        driverVersionText.text = "0.0";
        appVersionText.text = "0.0";

        string updateButtString = LocalizationManager.GetLocalizedValue("Check for updates");

        appButtonText.text = updateButtString;
    }

    /// <summary>
    /// Downloads url and writes the body to persistentDataPath under name, replacing any existing
    /// file. A progress coroutine for the chosen kind starts before the request is sent and polls
    /// until its flag is cleared below. On failure the flags are cleared and the matching button is
    /// re-enabled. On success the firmware path shows a wait label, pauses three seconds and calls
    /// AfterDownload, while the app path marks isAppDownloadFinished and relabels its button.
    /// </summary>
    public IEnumerator DownloadNewVersion(string url, string name, bool isFirmware)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            Debug.Log("MYPLAY - Starting the donwload");
            if (isFirmware)
            {
                isFirmwareDownload = true;
                isDownloadingFirmware = true;
                StartCoroutine(Progress(www));
            }
            else
            {
                isAppDriverDownload = true;
                StartCoroutine(ProgressAppDriver(www));
            }          

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                if (isFirmware)
                {
                    isFirmwareDownload = false;
                    isDownloadingFirmware = false;
                    updateFWButton.interactable = true;
                    SettingsPanelActionsHandler.isUpdatingFirmware = false;
                }
                else
                {
                    isAppDriverDownload = false;
                    updateDriverButton.interactable = true;
                }
            }
            else
            {
                byte[] results = www.downloadHandler.data;
                string path = string.Format("{0}/{1}", Application.persistentDataPath, name);
                // An existing file is only logged; WriteAllBytes below replaces it.
                if (File.Exists(path))
                {
                    Debug.Log("Already there");
                }

                File.WriteAllBytes(path, results);
                Debug.Log("MYPLAY - " + path);

                if (isFirmware)
                {
                    isFirmwareDownload = false;
                    FirmwareProgressBar.gameObject.SetActive(false);
                    updateFWButton.GetComponentInChildren<Text>().text=LocalizationManager.GetLocalizedValue("IDS_PLEASE_WAIT");
                    updateFWButton.interactable = false;
                    isDownloadingFirmware = false;
                    // The pause runs with the firmware button disabled and showing the localized
                    // wait text.
                    yield return new WaitForSeconds(3.0f);
                    actionsHandler.AfterDownload();
                }
                else
                {
                    isAppDriverDownload = false;                   
                    appDriverProgressBar.gameObject.SetActive(false);
                    updateDriverButton.interactable = true;
                    actionsHandler.isAppDownloadFinished = true;
                    updateDriverButton.GetComponentInChildren<Text>().text = LocalizationManager.GetLocalizedValue("install");

                }
                Debug.Log("MYPLAY - Download finished");
                if (isFirmwareDownload)
                {
                    isDownloadingFirmware = false;
                }

            }
        }
    }

    /// <summary>
    /// Copies the request's progress, from 0 to 1, into the firmware bar every 0.1 seconds while
    /// isFirmwareDownload is true, and stops once DownloadNewVersion clears the flag.
    /// </summary>
    IEnumerator Progress(UnityWebRequest req)
    {
        while (isFirmwareDownload)
        {
            Debug.Log("Downloading : " + req.downloadProgress * 100 + "% " + req.downloadProgress);
            FirmwareProgressBar.value = req.downloadProgress;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Same polling for the app bar, tied to isAppDriverDownload.
    /// </summary>
    IEnumerator ProgressAppDriver(UnityWebRequest req)
    {
        while (isAppDriverDownload)
        {
            Debug.Log("Downloading : " + req.downloadProgress * 100 + "% " + req.downloadProgress);
            appDriverProgressBar.value = req.downloadProgress;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Maps timePassed onto the 0 to 1 bar by dividing by 2000, so 1000 gives 0.5, repeating every
    /// 0.1 seconds while firmwareUpdating is true. timePassed is fixed for the call, so each pass
    /// writes the same value.
    /// </summary>
    public IEnumerator ProgressFirmwareUpdate(float timePassed)
    {
        while (firmwareUpdating)
        {
            Debug.Log("Time passed "+timePassed);
            FirmwareProgressBar.value = timePassed/20/100;
            Debug.Log("Result "+(timePassed / 20 / 100));
            yield return new WaitForSeconds(0.1f);
        }
    }
}
