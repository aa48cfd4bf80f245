/*
 * Drives the settings panel's update buttons: firmware, app and manual. A firmware update
 * downloads a package, launches an external updater process, and polls a "temp" file in
 * Application.persistentDataPath to move a progress bar. When that file never appears, it falls
 * back to a timed countdown. It then waits for the controller to reappear among the joysticks
 * before checking the same file for success. The static flags isUpdatingFirmware and
 * isWaitingReconnection carry that state, and the temp file is deleted once the outcome is known.
 */
using static GarbenixEGMapper;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System;
 

using System.Threading;

public class SettingsPanelActionsHandler : MonoBehaviour {
	/// <summary>
	/// Set by SettingsPanelController.InitDelegates; the driver and manual buttons route through
	/// it, and the null-conditional calls skip silently while it is unset.
	/// </summary>
	public ISettingsPanelActions PanelDelegate;

	private SettingsPanelUIManager panelManager;
	private SettingsPanelController panelController;
	private BaseScreenController baseController;

	/// <summary>
	/// Static, so the flag is shared across instances; it is set when a firmware download starts
	/// and cleared by CleanupTempFile.
	/// </summary>
	public static bool isUpdatingFirmware = false;
	public static bool isWaitingReconnection;
	
	private float currCountdownValue = 0f;

	private float manualButtonDelay = 2f;

	public bool isAppDownloadFinished = false;
	private float manualButtonLastPressedTime = 0f;

	public float fwSuccessTimer = 5f;

	public bool xboxControllerDetected = false;

	
	// Use this for initialization
	public void Start () {
		// Components are fetched lazily, and panelManager.Setup runs only when the UI manager is
		// fetched for the first time here.
		if (panelManager == null) {
			panelManager = GetComponent<SettingsPanelUIManager>();
			panelManager.Setup();
		}
		if (panelController == null) {
			panelController = GetComponent<SettingsPanelController>();
		}
		if (baseController == null) {
			baseController = GetComponent<BaseScreenController>();
		}
	}

	//MARK: - Action button delegate implementation
	public void FirmwareButtonAction() {
		isUpdatingFirmware = true;
		// The download URL is the general update location joined with the package name; the button
		// stays disabled so a second update cannot start alongside it.
		StartCoroutine(panelManager.DownloadNewVersion(panelManager.updateFileGeneralLocation+panelManager.firmwarePackageName, panelManager.firmwarePackageName, true));
		panelManager.updateFWButton.interactable = false;
	}

	

	public void AfterDownload(){

		// The progress monitor starts before the updater is launched so it is already polling when
		// the updater begins its work.
		StartProgress();
		PerformFirmwareUpdate();

	}

	public void StartProgress(){

		StartCoroutine(StartCountdown(1f));
		panelManager.FirmwareProgressBar.gameObject.SetActive(true);

	}

	public void PerformFirmwareUpdate(){

		Process proc = new Process ();
		var exePath = string.Format("{0}/{1}.exe", AppDomain.CurrentDomain.BaseDirectory, "TMFirmwareUpdater");
		proc.StartInfo.FileName = exePath;
		// The updater receives the persistent data folder, the same folder where StartCountdown
		// and ConfirmFWWriteOK look for the "temp" file.
		proc.StartInfo.Arguments = "path:" + Application.persistentDataPath;
		proc.StartInfo.UseShellExecute = false;
		proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
		
		// Process.Start runs on a separate thread, so launching the updater does not block the
		// Unity main thread.
		ThreadStart ts = delegate {
			proc.Start ();
		};
		Thread aThread = new Thread (ts);
		aThread.Start ();

		PopupsPanelController.UpdatingFirmware();
	}

	

	public void OpenUpdateFile(){

		Application.Quit();
		
		Process process = new Process();

		// Opens the downloaded app package through the shell with a "WebUpdate:" argument pointing
		// at the persistent data folder.
		process.StartInfo.FileName = Application.persistentDataPath + "/" + panelManager.appPackageName;
		process.StartInfo.Arguments = "WebUpdate:" + Application.persistentDataPath;
		UnityEngine.Debug.Log("Arguments are " + process.StartInfo.Arguments);
		process.StartInfo.UseShellExecute = true;
		
		ThreadStart ts = delegate{
			process.Start();
		};
		Thread aThread = new Thread (ts);
		aThread.Start ();

	}

	public static void UpdateDriverStartup(){
		
		Application.Quit();

		UnityEngine.Debug.Log("Xml exists at this point");

		Process process = new Process();

		// The file to launch is resolved from the local XML manifest; if that lookup yields an
		// empty string, only the folder path remains.
		process.StartInfo.FileName = Application.persistentDataPath + "/" + ExtractAppPackageName ();
		process.StartInfo.UseShellExecute = true;
		
		
		
		ThreadStart ts = delegate{
			process.Start();
		};
		Thread aThread = new Thread (ts);
		aThread.Start ();
		
	}

	public static IEnumerator TerminateApplication(){
		
		yield return new WaitForSeconds(2f);
		Application.Quit();
		
	}


	public static string  ExtractAppPackageName(){

		string package_name = "";

		WWW _www;
		// The XML is read from a local file path under persistentDataPath, and the request is
		// disposed before returning.
		_www = new WWW(string.Format("{0}/{1}.xml", Application.persistentDataPath, "eSwapPS4"));

		if (!File.Exists(string.Format("{0}/{1}.xml", Application.persistentDataPath, "eSwapPS4"))) {
			UnityEngine.Debug.Log("XML files does not exist at this point");
		} else {

			string manifestText = _www.text;

			XmlDocument doc = new XmlDocument();
			// A null resolver keeps XmlDocument from fetching external DTDs or entities while
			// loading.
			doc.XmlResolver = null;
			doc.LoadXml(manifestText);

			// For each matching node the second child's inner text is taken, so the last match
			// wins; the result is an empty string if the file is missing or no node has a second
			// child.
			foreach (XmlNode appNode in doc.SelectNodes("Apps/Garbenix/eSwap/ThrustmapperPS4"))
			{
				XmlNode node = appNode.FirstChild.NextSibling;
				UnityEngine.Debug.Log("Local name " + appNode.LocalName);

				if(node != null) {
					UnityEngine.Debug.Log("NAMe " + node.InnerText);

					package_name = node.InnerText;
				}
				
			}
		}
		_www.Dispose();
		UnityEngine.Debug.Log("Returning package name to " + package_name);
		return package_name;
	}


	public bool ConfirmFWWriteOK()
	{

		bool result = false;
		// Returns false without reading anything when the updater has not written its temp file.
		if (!File.Exists(string.Format(@"{0}/{1}", Application.persistentDataPath, "temp")))
			return result;
		StreamReader reader = new StreamReader(string.Format(@"{0}/{1}", Application.persistentDataPath, "temp"));
		// Every line is checked, so a file holding several matching lines can raise more than one
		// popup; any success line makes the result true.
		while (!reader.EndOfStream) {

			var line = reader.ReadLine ();

			if (line == "This eSwap PRO Controller has been successfully updated.") {
				
				UnityEngine.Debug.Log ("Firmware write successfull");
				PopupsPanelController.FirmwareUpdateSuccessful();

				result = true;
			} else if(line.Contains("error"))
			{
				PopupsPanelController.FailedFirmwareUpdate(line);

			} else if(line.Contains("1.000000") && xboxControllerDetected){ //100% on progress but no success or error

				PopupsPanelController.FirmwareUpdateSuccessful();
				result = true;
			}


		}
		reader.Close();

		return result;
	}

	






	private IEnumerator StartCountdown(float countdownValue = 0)
	{

		// The 3 s pause gives the updater time to start; after it, the file is polled once per
		// second for up to 30 attempts.
		yield return new WaitForSeconds(3f);

		string file_path = string.Format("{0}/{1}", Application.persistentDataPath, "temp");

		float progress = 0;
		double percentage = 0;

		int time = 0;

		while (!File.Exists (file_path)) {

			panelManager.FirmwareProgressBar.value = progress;

			time = time + 1;

			UnityEngine.Debug.Log ("MYPLAY - FILE NOT CREATED YET!");

			yield return new WaitForSeconds(1f);

			if (time >= 30) {

				break;
			}
		}

		UnityEngine.Debug.Log ("MYPLAY - PATH TO TEMP: " + file_path);

		UnityEngine.Debug.Log ("MYPLAY - FILE EXISTS?: " + File.Exists (file_path).ToString ());

		if (File.Exists (file_path)) {
			
			panelManager.FirmwareProgressBar.value = 0;
			
			UnityEngine.Debug.Log ("MYPLAY - LOOPING THROUGH THE DATA");
			// Each 0.2 s tick rereads the whole file and acts only on its last line.
			while (panelManager.FirmwareProgressBar.value < 1) {
				yield return new WaitForSeconds (0.2f);
				
				
				string lastLineEvaluated = " ";
				StreamReader reader = null;

				try {
					reader = new StreamReader (file_path);
					while (!reader.EndOfStream) {

						lastLineEvaluated = reader.ReadLine ();

					}
					reader.Close ();
					

					UnityEngine.Debug.Log ("MYPLAY - TEST:" + lastLineEvaluated);
					
					if (lastLineEvaluated.Contains ("dProgress")) {
						
						// The third space-separated token is split at '.'; a token of "0.450000"
						// gives 450000 / 1000000 = 0.45, and the bar only moves forward.
						string[] split = lastLineEvaluated.Split (new Char[] {' '}) [2].Split (new Char[] {'.'});
						
						percentage = int.Parse (split [1]) / 1000000d;
						progress = (float)percentage;
						
						if (panelManager.FirmwareProgressBar.value < progress)
							panelManager.FirmwareProgressBar.value = progress;
						
						// An integer part containing '1' (as in "1.000000") means finished, so the
						// bar is set full and the loop ends.
						if (split [0].Contains ("1")) {					
							panelManager.FirmwareProgressBar.value = 1;
						}
						
						
					} else if (lastLineEvaluated.Contains ("successfully") || lastLineEvaluated.Contains ("error")) {
						panelManager.FirmwareProgressBar.value = 1;
						
						break;
						
					} 

				} catch (IOException) {

				} catch (IndexOutOfRangeException) {

				} catch (FormatException) {

				} finally {
					if (reader != null)
						reader.Close ();
				}
				
			}
		} else {
			
			UnityEngine.Debug.Log ("MYPLAY - Couldn't read the file, default 40Sec countdown beggins");
			
			currCountdownValue = countdownValue;
			
			// With the value 1 passed from StartProgress, the count rises by one each second and
			// the bar shows n/40; the loop ends once the count passes 40, about 40 seconds later.
			while (currCountdownValue > 0 && currCountdownValue <= 40) {
				
				yield return new WaitForSeconds (1f);
				
				
				currCountdownValue = currCountdownValue + 1;

				StartCoroutine(panelManager.ProgressFirmwareUpdate(countdownValue));

				float percentValue = currCountdownValue / (40); //The duration of the countdown will always be 40s

				panelManager.FirmwareProgressBar.value = percentValue;

			}
		}
		PopupsPanelController.HideCustomPopup (PopupConstants.kUpdatingFirmware);
		
		UnityEngine.Debug.Log ("MYPLAY - Countdown complete");
		
		panelManager.FirmwareProgressBar.gameObject.SetActive (false);

		PopupsPanelController.ReconnectController ();
		
		// This must be set before the monitor starts, because MonitorDeviceReconnection loops only
		// while it is true.
		isWaitingReconnection = true;
		
		StartCoroutine (MonitorDeviceReconnection ());
		
	}




	IEnumerator MonitorDeviceReconnection()
	{

		while(isWaitingReconnection)
		{

			// Polls the joystick names once per second until the updated controller's name shows
			// up.
			string[] names = Input.GetJoystickNames();

			for (int x = 0; x < names.Length; x++)
			{
				if (names [x] == "Controller (Xbox One For Windows)") {
					xboxControllerDetected = true;
				}
			}


			for (int x = 0; x < names.Length; x++)
			{

				if (names [x] == "Controller (eSwap PRO Controller)")
				{

					PopupsPanelController.HideCustomPopup(PopupConstants.kReconnectController); //Hide custom popup or 'pull' out the plug (if still appear due to slow device reconnection time)
					// Clearing the flag ends the outer loop after its one-second wait; the 5 s
					// delay below gives the updater time to finish writing the temp file.
					isWaitingReconnection = false;

					yield return new WaitForSeconds(5f);
					if(ConfirmFWWriteOK())
					{
						UnityEngine.Debug.Log ("Firmware was updated successfully");

						// On success the shown version jumps straight to latestFWVersion instead
						// of being reread from the device.
						panelManager.currentFWVersion = panelManager.latestFWVersion;
						panelManager.firmwareVersionText.text = string.Format("{0}.{1:00}", panelManager.latestFWVersion.Major, panelManager.latestFWVersion.Minor);

						panelManager.CheckForLatestVersion();
						CleanupTempFile();

						isUpdatingFirmware = false;


					}
					else
					{
						// The temp file is removed on failure too, so a later update does not read
						// stale results.
						CleanupTempFile();
					}
				   

				}
			}

			

			

			yield return new WaitForSeconds(1f);

		}
	}


	public void CleanupTempFile()
	{
		var file_path = string.Format(@"{0}/{1}", Application.persistentDataPath, "temp");

		FileInfo file = new FileInfo(file_path);

		if (file.Exists)
		{
			File.Delete(file_path);
			UnityEngine.Debug.Log("File was deleted");
		}




		// Resets the shared update flag even when no file existed.
		isUpdatingFirmware = false;
	}

	public void UpdateFirmwareVersionNumber() {
		TM_DEVICE_INSTANCE_VERSION_INFORMATION? deviceVersionInfo;
		DALDELIOWrapper.GetOpenedDeviceLocalVersions(out deviceVersionInfo);
		if(deviceVersionInfo.HasValue) {

			// Minor is not zero-padded here: major 1, minor 5 gives "1.5", parsed as Version 1.5,
			// while SetupVersions shows "1.05".
			var versionNumberString = string.Format(@"{0}.{1}",
			                                        deviceVersionInfo.Value.DeviceFirmwareVersionMajor, deviceVersionInfo.Value.DeviceFirmwareVersionMinor);

            panelManager.currentFWVersion = new System.Version(versionNumberString);
		}
	}

	public void DriverButtonAction() {

		PanelDelegate?.OnUpdateAction(SettingsPanelController.SettingsVersionType.Driver);
		}
	
	public void AppButtonAction() {

		if(!isAppDownloadFinished){


			panelManager.appDriverProgressBar.gameObject.SetActive(true);

			panelManager.updateDriverButton.interactable = false;

			StartCoroutine(panelManager.DownloadNewVersion(panelManager.updateFileGeneralLocation+panelManager.appPackageName, panelManager.appPackageName, false));

		}else{

			OpenUpdateFile();
		}
	}

	public void ManualButtonAction() {
		// Debounces over 2 s of unscaled time: after a press at 10.0, a press at 11.5 is ignored
		// (12.0 > 11.5), while one at 12.1 goes through.
		if (manualButtonLastPressedTime + manualButtonDelay > Time.unscaledTime)
			return;

		manualButtonLastPressedTime = Time.unscaledTime;

		PanelDelegate?.OnUpdateAction(SettingsPanelController.SettingsVersionType.Manual);
	}

	public IEnumerator StartFWConfirmationTimer(){

		// Counts fwSuccessTimer down from its current value once per second until it reaches zero
		// or below; nothing here resets it.
		while(fwSuccessTimer > 0){

			yield return new WaitForSeconds(1);
			fwSuccessTimer--;

		}

	}


}
