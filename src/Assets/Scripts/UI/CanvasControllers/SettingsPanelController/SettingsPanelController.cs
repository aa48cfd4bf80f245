/*
 * Screen controller for the settings panel. Setup registers this object as the actions handler's
 * PanelDelegate and then prepares the UI manager. ShowScreen fills the firmware, driver and app
 * version labels from the opened device. Driver, manual and app button presses come back through
 * OnUpdateAction and open a web page; the app page is chosen from the system language each time.
 * Saving, rollback and reset are empty, and no feature options or feature delegate are offered.
 */
using UnityEngine;
using System.Globalization;
using System.Runtime.InteropServices.ComTypes;
using static GarbenixEGMapper;


/// <summary>
/// Both attributes make Unity add the UI manager and actions handler on the same object, which the
/// GetComponent calls here rely on.
/// </summary>
[RequireComponent(typeof(SettingsPanelUIManager))]
[RequireComponent(typeof(SettingsPanelActionsHandler))]


public class SettingsPanelController : BaseScreenController, ISettingsPanelActions {

    public enum SettingsVersionType {
        Firmware = 0,
        Driver,
        App,
        Manual
    }

	private const string kFirmwareLink = "https://www.vendor.example/";
	private const string kDriverLink = "https://www.vendor.example/";
	 /// <summary>
	 /// Not const, because UpdateAppLinkForLanguage overwrites it before each app link is opened.
	 /// </summary>
	 string kAppLink = "https://support.vendor.example/en/product/eswap-pro-en/";
    private string kManualLink = "http://downloads.vendor.example/download/accessories/Manuals/eSwapPro/eSwap_Pro_Controller_QSG.pdf";

	private SettingsPanelUIManager panelManager;

	public override CanvasMainPanelsEnum GetScreenType()
	{
		return CanvasMainPanelsEnum.SettingsPanel;
	}

	public override IFeatureSpecificActions GetFeatureActionsDelegate()
	{
		return null;
	}

	public override FeatureOption[] AvailableFeatureOptions()
	{
		return null;
	}

	public override void Setup() {
		if (panelManager == null) {
			panelManager = GetComponent<SettingsPanelUIManager>();
		}
		InitDelegates();
		panelManager.Setup();
	}

	public override void ShowScreen(Utils.DelegateUtils.CallbackBlock<bool> screenLoadedCallback) {
		base.ShowScreen(screenLoadedCallback);
		SetupVersions();

	}
	
	//MARK: - Storage methods implementation
	
	protected override void PerformMappingsSave(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
	{
	}
	
	protected override void PerformMappingsRollback(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
	{
	}
	
	protected override void PerformMappingsReset(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
	{
	}
	
	//MARK: -
	
	private void InitDelegates()
	{
		// Without this assignment, the handler's driver and manual buttons would do nothing.
		GetComponent<SettingsPanelActionsHandler>().PanelDelegate = this;
	}
	
	private void SetupVersions() {
		//Firmware

		TM_DEVICE_INSTANCE_VERSION_INFORMATION? deviceVersionInfo;
		DALDELIOWrapper.GetOpenedDeviceLocalVersions(out deviceVersionInfo);

		// When no device version info is returned, the labels are left unchanged.
		if (deviceVersionInfo.HasValue) {

			// Firmware minor is padded to two digits (1 and 5 give "1.05"); the driver minor is
			// not (1 and 5 give "1.5").
			string firmwareText = string.Format(@"{0}.{1:00}",
			                                    deviceVersionInfo.Value.DeviceFirmwareVersionMajor, deviceVersionInfo.Value.DeviceFirmwareVersionMinor);

			string driverText = string.Format(@"{0}.{1}",
			                                  deviceVersionInfo.Value.DeviceDriverMajorVersion, deviceVersionInfo.Value.DeviceDriverMinorVersion);

			string appText = UnityEngine.Application.version;

			panelManager.SetupVersions(firmwareText, driverText, appText);
		}
	}
	
	private void OpenLink(SettingsVersionType versionType) {
		switch(versionType) {
			// Firmware has no link to open; its updates go through SettingsPanelActionsHandler
			// instead.
			case SettingsVersionType.Firmware:
			break;
			
		case SettingsVersionType.Driver:
			UnityEngine.Application.OpenURL(kDriverLink);
			break;
			
		case SettingsVersionType.Manual:
			UnityEngine.Application.OpenURL(kManualLink);
			break;
			
		case SettingsVersionType.App:
			UpdateAppLinkForLanguage();
			UnityEngine.Application.OpenURL(kAppLink);
			break;
		}
	}
	
	public void OnUpdateAction (SettingsVersionType type) {
		OpenLink(type);
	}
	
	private void UpdateAppLinkForLanguage () {
		// The default branch restores the English link, so switching language between presses
		// cannot leave an old link behind.
		SystemLanguage language = Application.systemLanguage;
		
		switch (language)
		{
		case SystemLanguage.French:
			kAppLink = "https://support.vendor.example/fr/product/eswap-pro-fr/";
			break;
		case SystemLanguage.German:
			kAppLink = "https://support.vendor.example/de/product/eswap-pro-de/";
			break;
		case SystemLanguage.Korean:
			kAppLink = "https://support.vendor.example/ko/product/eswap-pro-ko/";
			break;
		case SystemLanguage.Spanish:
			kAppLink = "https://support.vendor.example/es/product/eswap-pro-es/";
			break;
		case SystemLanguage.Russian:
			kAppLink = "https://support.vendor.example/ru/product/eswap-pro-ru/";
			break;
		case SystemLanguage.Japanese:
			kAppLink = "https://support.vendor.example/ja/product/eswap-pro-ja/";
			break;
			
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified:
		case SystemLanguage.ChineseTraditional:

			// All three Chinese variants get the same link, whatever the current culture name is.
			CultureInfo info = System.Globalization.CultureInfo.CurrentCulture;
			if (info.Name == "zh-CN" || info.Name == "zh-SG") {

				kAppLink = "https://support.vendor.example/zh/product/eswap-pro-zh/";

			} else {
				kAppLink = "https://support.vendor.example/zh/product/eswap-pro-zh/";
			}
			
			break;
			
		default:
			kAppLink = "https://support.vendor.example/en/product/eswap-pro-en/";
			break;
		}
		
	}

}
