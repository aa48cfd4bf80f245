/*
 * Starts the program through App under varied stub conditions and checks what the start and the
 * device watcher show: home with its controller, driver popups, warnings as controllers are
 * plugged, focus handling and the loading panel. Stub state is set through App.TMStub_* calls,
 * through an environment variable, or by moving the driver library away. Tests that change
 * process-wide state restore it in finally. Popups returns the open popup ids without the
 * no-internet popup, and Popup here throws when the id is absent.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsHomeWithTheConnectedController()
    {
        using (var app = new App())
        {
            app.Started();
            HomePanelController home = App.Get<HomePanelController>();
            // The single stubbed controller reports product code 1; the serial and name only need
            // to be set.
            Assert.Equal(1u, home.Controller.ProductCode);
            Assert.NotEqual(0ul, home.Controller.SerialNumber);
            Assert.False(string.IsNullOrEmpty(home.Controller.FriendlyName));
            Assert.False(App.Get<CanvasUIManager>().loadingPanelController.gameObject.activeSelf);
            Assert.True(App.Get<PersistentPanelController>().gameObject.activeSelf);
        }
    }

    // Started without the driver library, the no-driver panel shows its driver-not-found popup.
    [Fact]
    public void WithoutTheDriverLibraryTheDriverNotFoundPopupShows()
    {
        string lib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libTmEGThrustmapper.so");
        // Renaming the library hides it for this run; finally puts it back so that later tests
        // find it.
        File.Move(lib, lib + ".away");
        try
        {
            using (new App())
            {
                App.Frames(5);
                Assert.False(GarbenixEGMapper.LibraryExists());
                NoDriverPanController noDriver = App.Get<NoDriverPanController>();
                Assert.Equal((int)GarbenixEGMapper.TMUtils.DISPLAY_POPUP_TEXT.POPUP_INSTALL_DRIVER, noDriver.popupHandler.Identifier);
                Assert.Equal(LocalizationManager.GetLocalizedValue("Driver not found", true), noDriver.popupHandler.titleText.text);
            }
        }
        finally { File.Move(lib + ".away", lib); }
    }

    // A driver that answers its init with the incompatible-version status gives the incompatible-library popup.
    [Fact]
    public void AnIncompatibleDriverGivesTheIncompatibleLibraryPopup()
    {
        // Cleared in finally so that later runs in the same process initialise normally.
        Environment.SetEnvironmentVariable("TM_STUB_INIT_STATUS", "8204");
        try
        {
            using (new App().Started())
                Assert.Contains((int)GarbenixEGMapper.TMUtils.DISPLAY_POPUP_TEXT.POPUP_CONTINUE_NO_KEYBOARD, Popups());
        }
        finally { Environment.SetEnvironmentVariable("TM_STUB_INIT_STATUS", null); }
    }

    // None at start, two controllers, outdated firmware (once), unplug, the controller back, module swaps (invalid, valid).
    [Fact]
    public void PluggingControllersShowsAndClearsTheWatcherWarnings()
    {
        using (new App(controllers: 0).Started())
        {
            // With no controllers, only the no-devices warning is open.
            Assert.Equal(new[] { PopupConstants.kErrorNoDevices }, Popups());
            App.TMStub_SetConnectedCount(2);
            Assert.True(App.Until(() => Popups().Contains(PopupConstants.kErrorMultipleDevices)));
            // Old firmware is set before the count drops to one, so the remaining controller is
            // found outdated.
            App.TMStub_SetFirmwareVersion(7, 30);
            App.TMStub_SetConnectedCount(1);
            Assert.True(App.Until(() => Popups().Contains(PopupConstants.kOldFirmwareWarning)));
            // Exactly one popup is open, so the multiple-devices warning has cleared.
            Assert.Equal(new[] { PopupConstants.kOldFirmwareWarning }, Popups());
            Assert.Equal(1u, App.Get<HomePanelController>().Controller.ProductCode);
            Popup(PopupConstants.kOldFirmwareWarning).OnButtonAction(0);
            App.TMStub_SetConnectedCount(0);
            Assert.True(App.Until(() => Popups().Contains(PopupConstants.kErrorNoDevices)));
            App.TMStub_SetConnectedCount(1);
            // After the replug all watcher popups clear, and five more frames confirm the
            // old-firmware warning is not shown again.
            Assert.True(App.Until(() => Popups().Length == 0));
            App.Frames(5);
            Assert.Empty(Popups());

            // Slot 2 gets a four-way pad, which is flagged as invalid geography; fight buttons are
            // then accepted and written to the current profile.
            App.TMStub_SwapModule(2, DALDELIOConstants.MODULE_TYPE_DPAD_4_WAY);
            Assert.True(App.Until(() => Popups().Contains(PopupConstants.kErrorInvalidGeography)));
            App.TMStub_SwapModule(2, DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS);
            Assert.True(App.Until(() => ProfilesManager.CurrentProfile.Geography.RightModuleType == DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS));
            Assert.Empty(Popups());
        }
    }

    // A controller counted but whose caps query fails is left out of the list, not listed empty.
    [Fact]
    public void AControllerWhoseCapsQueryFailsIsNotListed()
    {
        using (var app = new App(controllers: 2, start: false))
        {
            // The failure is set before Start so the first enumeration sees it; the dropped
            // controller opens no popup.
            App.TMStub_FailCapsQuery(1);
            app.Start();
            app.Started();
            Assert.Single(ControllersManager.ConnectedControllers);
            Assert.Empty(Popups());
        }
    }

    // Losing focus releases the device, regaining it prepares it again; quitting stops the listener.
    [Fact]
    public void FocusReleasesAndRetakesTheDeviceAndQuitStopsTheListener()
    {
        using (new App().Started())
        {
            Assert.True(MappingManager.IsInitialized && DALDELIOWrapper.IsDeviceOpened());
            PlayerLoopHost.SetFocus(false);
            App.Frames(2);
            // Losing focus closes both the device and the mapping; regaining focus reopens both
            // after two frames.
            Assert.False(MappingManager.IsInitialized || DALDELIOWrapper.IsDeviceOpened());
            PlayerLoopHost.SetFocus(true);
            App.Frames(2);
            Assert.True(MappingManager.IsInitialized && DALDELIOWrapper.IsDeviceOpened());
        }
        // After disposal the stubbed count query must fail while the controller list stays
        // non-null.
        App.TMStub_SetConnectedCount(0);
        Assert.NotNull(ControllersManager.ConnectedControllers);
        uint count = 0;
        Assert.NotEqual(DALDELIOConstants.TM_EG_TMAPI_STATUS_SUCCESS, GarbenixEGMapper.TM_EG_API_GetNumberOfConnectedSupportedDevices(ref count, UIntPtr.Zero, UIntPtr.Zero));
    }

    // The loading panel is active, and the side bar hidden, from init start to init finish.
    [Fact]
    public void TheLoadingPanelShowsFromInitStartToInitFinish()
    {
        using (var app = new App(start: false))
        {
            app.Start();
            CanvasUIManager canvas = App.Get<CanvasUIManager>();
            bool Loading() => canvas.loadingPanelController.gameObject.activeSelf && !canvas.persistentPanelController.gameObject.activeSelf;
            bool atStart = false, atFinish = false;
            MasterController.onInitStartedEvent += () => atStart = Loading();
            // The handler is placed before the existing ones, so it samples the panels before they
            // react to init finishing.
            MasterController.onInitFinishedEvent = (MasterController.InitFinishedDel)(() => atFinish = Loading()) + MasterController.onInitFinishedEvent;
            app.Started();
            Assert.True(atStart && atFinish);
            // Once start completes, the loading state is gone.
            Assert.False(Loading());
        }
    }

    /// <summary>
    /// GetComponentsInChildren leaves out inactive objects by default, so only shown popups are
    /// returned.
    /// </summary>
    static CustomPopupHandler[] ActivePopups() => App.Get<PopupsPanelController>().GetComponentsInChildren<CustomPopupHandler>();

    // The watcher's popups; the no-internet popup (1161) of the update check is not one.
    static int[] Popups() => ActivePopups().Select(p => p.Identifier).Where(id => id != PopupConstants.kNoInternetConnection).ToArray();

    /// <summary>
    /// First throws when no popup with that id is open.
    /// </summary>
    static CustomPopupHandler Popup(int id) => ActivePopups().First(p => p.Identifier == id);
}
