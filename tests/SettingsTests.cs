/*
 * Drives the running program through the App harness to check settings behaviour. Each test starts
 * a run with Start, optionally sending requests to an UpdateServer, then acts through the handler
 * methods the UI buttons call. It waits by polling with App.Until or by stepping fixed frame
 * counts. With keepData, a second Start sees the language or downloaded manifest that the first
 * run stored. The firmware tests share StartFirmwareUpdate, which needs the manifest on disk
 * before it opens Settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Settings and options: language, theme, help, versions and update checks, updates, popups.
// The update server is the stand-in stubs/UpdateServer, reached through the http_proxy setting.
public class SettingsTests
{
    /// <summary>
    /// Path where the run's update check stores the downloaded manifest; tests wait for this file
    /// to exist before reading any update state.
    /// </summary>
    static readonly string Manifest = Path.Combine(App.DataPath, "eSwapPS4.xml");
    /// <summary>
    /// Files the update server hands out; downloaded copies are compared byte for byte against
    /// these.
    /// </summary>
    static readonly string Served = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServerFiles/download/pub/webupdate/eSwap");

    [Fact]
    public void ChosenLanguageShowsOnTheLocalizedTextsAndIsKeptAfterRestart()
    {
        using (Start(null))
        {
            // The default label is checked first, so the later French label proves the switch took
            // place.
            Assert.Equal("Home", HomeLabel().text);
            ShowOption(OptionType.ChangeLanguage);
            var languages = App.Get<LanguagesPanelController>();
            // Picks the language item by its displayed name; Single throws if there is no French
            // entry or more than one.
            languages.OnLanguageAction(languages.GetComponentsInChildren<LanguageItemDisplayHandler>().Single(i => i.textComp.text == "Français"));
            // The relabel is polled rather than asserted at once, so the label may change in a
            // later frame.
            Assert.True(App.Until(() => HomeLabel().text == "Accueil"));
        }
        // keepData reuses the first run's stored data, so the French label here can only come from
        // what that run saved.
        using (Start(null, keepData: true))
            Assert.Equal("Accueil", HomeLabel().text);
    }

    [Fact]
    public void HoveringAThemePreviewsItLeavingRevertsAndClickingAppliesAndSavesIt()
    {
        using (Start(null))
        {
            ShowOption(OptionType.ChangeBackground);
            Image background = ThemeManager.instance.appBackgroundImage;
            Color start = background.color;
            // Chooses a theme whose colour differs from the current one; otherwise the preview and
            // the revert would look alike and prove nothing.
            ThemeItemHandler item = App.Get<BackgroundOptionsPanelController>().colorsThemeHandler.parentTransf
                .GetComponentsInChildren<ThemeItemHandler>().First(i => !i.ThemeModel.AppBackgroundColor.Equals(start));
            // Null event data is passed, and the test passes only if these handlers work without
            // reading it.
            item.OnPointerEnter(null);
            Assert.Equal(item.ThemeModel.AppBackgroundColor, background.color);
            item.OnPointerExit(null);
            // The revert is polled while the preview is asserted at once, so the return to the
            // start colour may take frames.
            Assert.True(App.Until(() => background.color.Equals(start)));
            item.OnPointerClick(null);
            Assert.Equal(item.ThemeModel.AppBackgroundColor, background.color);
            // Applying a theme stores its enum value as an int under PP_THEME_KEY.
            Assert.Equal((int)item.ThemeModel.ThemeType, PlayerPrefs.GetInt("PP_THEME_KEY"));
        }
    }

    [Fact]
    public void ManualButtonOpensTheManualAndHelpShowsAsAnOption()
    {
        using (Start(null))
        {
            ShowOption(OptionType.Help);
            Assert.NotNull(App.Get<HelpOptController>());
            OpenSettings();
            App.Frames(120); // the manual button answers 2 s after its last press
            // The press goes through the button's handler, and the URL it opens is read back from
            // Application.LastOpenedUrl.
            App.Get<SettingsPanelActionsHandler>().ManualButtonAction();
            Assert.Equal("http://downloads.vendor.example/download/accessories/Manuals/eSwapPro/eSwap_Pro_Controller_QSG.pdf", Application.LastOpenedUrl);
        }
    }

    [Fact]
    public void SettingsShowTheControllersVersionsAgainstTheManifestsWithTheUpdateBell()
    {
        // The using blocks dispose the run first and the server after it.
        using (var server = new UpdateServer())
        using (Start(server))
        {
            // Waits for the manifest so that the update fields below are filled from it.
            Assert.True(App.Until(() => File.Exists(Manifest)));
            OpenSettings();
            var ui = App.Get<SettingsPanelUIManager>();
            // The driver version is read from the device wrapper, so the expected text follows
            // whatever the device reports; the firmware text is fixed.
            DALDELIOWrapper.GetOpenedDeviceLocalVersions(out GarbenixEGMapper.TM_DEVICE_INSTANCE_VERSION_INFORMATION? versions);
            Assert.Equal("7.41", ui.firmwareVersionText.text);
            Assert.Equal(versions.Value.DeviceDriverMajorVersion + "." + versions.Value.DeviceDriverMinorVersion, ui.driverVersionText.text);
            Assert.Equal("NEW VERSION AVAILABLE: 7.50", ui.firmwareVersionUpdateText.text);
            Assert.Equal("NEW VERSION AVAILABLE: 1.1.0", ui.driverAppUpdateText.text);
            Assert.True(ui.updateDriverButton.gameObject.activeSelf);
            Assert.True(ui.bellImageFirmware.gameObject.activeSelf && ui.updateFWButton.gameObject.activeSelf);
            Assert.True(App.Get<CanvasUIManager>().updateBubble.gameObject.activeSelf);
            // With the server up, the new-firmware popup is open and the no-internet popup is not.
            Assert.NotNull(Popup(1153));
            Assert.Null(Popup(1161));
        }
    }

    [Fact]
    public void WithoutTheUpdateServerTheNoInternetPopupShowsAndSettingsSayUpToDate()
    {
        using (Start(null))
        {
            // Without a server the failed check opens popup 1161; button 0 closes it, and two
            // frames let the close take effect.
            Assert.True(App.Until(() => Popup(1161) != null));
            Popup(1161).OnButtonAction(0);
            App.Frames(2);
            Assert.Null(Popup(1161));
            OpenSettings();
            var ui = App.Get<SettingsPanelUIManager>();
            // The local version still shows; with no manifest the update line reads Up to date and
            // the bubble stays hidden.
            Assert.Equal("7.41", ui.firmwareVersionText.text);
            Assert.Equal("Up to date", ui.firmwareVersionUpdateText.text);
            Assert.False(App.Get<CanvasUIManager>().updateBubble.gameObject.activeSelf);
        }
    }

    [Fact]
    public void FirmwareButtonDownloadsThePackageRunsTheUpdaterAndReportsSuccessAfterReplug()
    {
        using (var server = new UpdateServer())
        using (Start(server))
        {
            // Longer limits are passed to Until here, giving the download and the updater more
            // time than the default.
            StartFirmwareUpdate();
            Assert.True(App.Until(() => Popup(1157) != null, 30));
            // Once popup 1157 shows, the downloaded package must match the served one byte for
            // byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Served, "eSwapPS4_Firmware_7.50.bin")), File.ReadAllBytes(FirmwarePackage));
            App.TMStub_SetConnectedCount(0); // the controller leaves while it is updated
            // With the controller gone, popup 1156 must replace 1157.
            Assert.True(App.Until(() => Popup(1156) != null, 60));
            Assert.Null(Popup(1157));
            // 600 frames without a controller must not bring popup 1159; it waits for the replug.
            App.Frames(600);
            Assert.Null(Popup(1159));
            App.TMStub_SetConnectedCount(1); // the user plugs it back
            Assert.True(App.Until(() => Popup(1159) != null, 30));
            Assert.Equal("7.50", App.Get<SettingsPanelUIManager>().firmwareVersionText.text);
            // After success, the updater's temp output file is removed and the updating flag is
            // cleared.
            Assert.False(File.Exists(Path.Combine(App.DataPath, "temp")));
            Assert.False(SettingsPanelActionsHandler.isUpdatingFirmware);
        }
    }

    [Fact]
    public void FirmwareUpdateWithoutItsPackageReportsTheFailure()
    {
        using (var server = new UpdateServer())
        using (Start(server))
        {
            StartFirmwareUpdate();
            Assert.True(App.Until(() => File.Exists(FirmwarePackage), 30));
            File.Delete(FirmwarePackage); // before the updater runs, 3 s after the download
            // With the package gone, the run ends on popup 1160 rather than 1159.
            Assert.True(App.Until(() => Popup(1160) != null, 60));
            Assert.Null(Popup(1159));
            Assert.False(SettingsPanelActionsHandler.isUpdatingFirmware);
        }
    }

    [Fact]
    public void FirmwareUpdateGoesOnToSuccessPastAProgressLineStillBeingWritten()
    {
        using (var server = new UpdateServer())
        using (Start(server))
        {
            StartFirmwareUpdate();
            string temp = Path.Combine(App.DataPath, "temp");
            // Waits until the updater has written output to temp, so the partial line lands after
            // real content.
            Assert.True(App.Until(() => File.Exists(temp) && new FileInfo(temp).Length > 0, 30));
            File.AppendAllText(temp, "TMFirmwareUpdater: dProgress"); // a line the updater has only begun
            // Success must still be reached, so an unfinished trailing line does not stall the
            // reading of progress.
            Assert.True(App.Until(() => Popup(1159) != null, 30));
        }
    }

    [Fact]
    public void FirmwareDownloadThatFailsFreesTheUpdateButtonAndTheNavigation()
    {
        using (var server = new UpdateServer())
        using (Start(server))
        {
            Assert.True(App.Until(() => File.Exists(Manifest)));
            server.Dispose(); // the download fails: no server
            StartFirmwareUpdate();
            // The button becoming interactable again shows that the failed download released it;
            // Home must then open.
            Assert.True(App.Until(() => App.Get<SettingsPanelUIManager>().updateFWButton.interactable));
            App.Get<PersistentPanelActionsHandler>().OnHomeButton();
            App.Frames(5);
            Assert.NotNull(App.Get<HomePanelController>());
        }
    }

    [Fact]
    public void AppButtonDownloadsThePackageToInstallAndDriverButtonOpensTheDriverPage()
    {
        using (var server = new UpdateServer())
        {
            // The app's update button shows when the manifest is there as the Settings screen sets up at start.
            using (Start(server))
                Assert.True(App.Until(() => File.Exists(Manifest)));
            using (Start(server, keepData: true))
            {
                // Button 0 closes the new-firmware popup before Settings is opened.
                Popup(1153).OnButtonAction(0);
                OpenSettings();
                var actions = App.Get<SettingsPanelActionsHandler>();
                actions.AppButtonAction();
                // The download ends when isAppDownloadFinished is set; the installer is saved
                // under the data path and the button turns to Install.
                Assert.True(App.Until(() => actions.isAppDownloadFinished));
                Assert.Equal(File.ReadAllBytes(Path.Combine(Served, "ThrustmapperPS4_Setup_1.1.0.exe")), File.ReadAllBytes(Path.Combine(App.DataPath, "ThrustmapperPS4_Setup_1.1.0.exe")));
                Assert.Equal("Install", App.Get<SettingsPanelUIManager>().appButtonText.text);
                actions.DriverButtonAction();
                Assert.Equal("https://www.vendor.example/", Application.LastOpenedUrl);
                actions.AppButtonAction(); // Install: the program quits and starts the installer
                Assert.True(PlayerLoopHost.QuitRequested);
                // AppInstaller.log is polled because it appears only after the quit request.
                Assert.True(App.Until(() => File.Exists(Path.Combine(App.DataPath, "AppInstaller.log"))));
            }
        }
    }

    [Fact]
    public void NewFirmwarePopupAtStartIsAnsweredWithItsRightButtonAndOpensSettings()
    {
        using (var server = new UpdateServer())
        {
            using (Start(server))
                Assert.True(App.Until(() => File.Exists(Manifest)));
            // This run starts with the manifest already stored, so the new-firmware popup shows at
            // start.
            using (Start(server, keepData: true))
            {
                CustomPopupHandler popup = Popup(1153);
                Assert.Equal("A NEW FIRMWARE VERSION IS AVAILABLE FOR YOUR ESWAP CONTROLLER", popup.descriptionTextWithButtons.text);
                Assert.Equal("Update firmware", popup.rightButtonText.text);
                // The right button closes the popup and opens Settings.
                popup.OnButtonAction((int)PopupButtonType.Right);
                App.Frames(2);
                Assert.Null(Popup(1153));
                Assert.NotNull(App.Get<SettingsPanelController>());
            }
        }
    }

    /// <summary>
    /// Declared after the tests, but as a static readonly it is set in the type initializer before
    /// any test runs.
    /// </summary>
    static readonly string FirmwarePackage = Path.Combine(App.DataPath, "eSwapPS4_Firmware_7.50.bin");

    // On Settings, the new-firmware popup closed, the user clicks the firmware's update button.
    static void StartFirmwareUpdate()
    {
        // Order matters: the manifest must exist, Settings must be open, and the new-firmware
        // popup must be closed before the firmware button is pressed.
        Assert.True(App.Until(() => File.Exists(Manifest)));
        OpenSettings();
        Popup(1153).OnButtonAction(0);
        App.Get<SettingsPanelActionsHandler>().FirmwareButtonAction();
    }

    // A new run of the program, its requests sent to the server (none: to a closed loopback port).
    static App Start(UpdateServer server, bool keepData = false) => new App(keepData: keepData, proxy: server?.Proxy).Started();

    /// <summary>
    /// Takes the first LocalizedText in the persistent panel as the label that shows which language
    /// is active.
    /// </summary>
    static Text HomeLabel() => App.Get<PersistentPanelController>().GetComponentInChildren<LocalizedText>().GetComponent<Text>();

    // The user opens the options list, then clicks the option's button.
    static void ShowOption(OptionType type)
    {
        // Passing true includes inactive objects, so the list is found even while hidden.
        var options = App.Get<CanvasUIManager>().GetComponentsInChildren<OptionsListController>(true).Single();
        options.SwitchOptionsViewState(false);
        // The button is chosen by option type; Single throws if that type has no button or more
        // than one.
        options.GetComponent<OptionsListActionsHandler>().OnButtonAction(options.GetComponentsInChildren<OptionButtontHandler>().Single(b => b.type == type));
        App.Frames(2);
    }

    static void OpenSettings()
    {
        App.Get<PersistentPanelController>().OnSettingsAction();
        // Five frames let the Settings panel build before the tests read it.
        App.Frames(5);
    }

    /// <summary>
    /// FirstOrDefault returns null when no popup with that id is open, which the Assert.Null checks
    /// rely on.
    /// </summary>
    static CustomPopupHandler Popup(int id) =>
        PopupsPanelController.instance.GetComponentsInChildren<CustomPopupHandler>().FirstOrDefault(p => p.Identifier == id);
}
