// The Home screen's jobs: the controller shown and its captions, and every profile
// job, acting as the user on the example's scene and the controller stand-in.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GarbenixEGMapper;

public class HomeTests
{
    /// <summary>
    /// Popup identifiers that Popup and Press look for in CustomPopupHandler.Identifier. Each name
    /// says which step of a Home screen profile flow a test waits on.
    /// </summary>
    const int Created = 1003, Renamed = 1004, Deleted = 1005, LoadedInSlot = 1006, DeleteConfirm = 1007;
    const int GenericFail = 1101, ResetConfirm = 1302;
    /// <summary>
    /// Controller control ids. Logical compares them with both ControlId and LogicalOutMappingId,
    /// so Logical(buttons, Square) == Cross means the physical Square button outputs Cross.
    /// </summary>
    const uint Square = DALDELIOConstants.CONTROL_ID_BUTTON_SQUARE, Cross = DALDELIOConstants.CONTROL_ID_BUTTON_CROSS;

    /// <summary>
    /// Home is resolved again on every access, so Menu and List always reach through whichever
    /// HomePanelController App.Get returns at that moment.
    /// </summary>
    static HomePanelController Home => App.Get<HomePanelController>();
    static ProfileMenuPanController Menu => Home.profileMenuController;
    static ProfilesPanUIManager List => Home.profilesController.uiManager;
    /// <summary>
    /// Path of a custom profile's store file. For example, "Mine" gives DataPath/Profiles/Mine.txt.
    /// Tests check it exists to know a profile was written, renamed or deleted.
    /// </summary>
    static string StoreFile(string name) => Path.Combine(App.DataPath, "Profiles", name + ".txt");

    /// <summary>
    /// Returns null while no popup with that id is under the popups panel, which is why callers
    /// poll it inside App.Until.
    /// </summary>
    static CustomPopupHandler Popup(int id) =>
        PopupsPanelController.instance.GetComponentsInChildren<CustomPopupHandler>().FirstOrDefault(p => p.Identifier == id);

    // Waits for the popup, then presses its button (1: the right / only one); answers the popup's text.
    static string Press(int id, int button = 1)
    {
        Assert.True(App.Until(() => Popup(id) != null), "popup " + id);
        CustomPopupHandler popup = Popup(id);
        // Read before the button is pressed, so the caller gets the caption as it was shown.
        string text = popup.titleText.text + " " + popup.descriptionTextWithButtons.text;
        popup.OnButtonAction(button);
        // Two frames let the button's action run before the caller checks its outcome.
        App.Frames(2);
        return text;
    }

    /// <summary>
    /// Searches the fixed slot entries first, then the custom profiles in the scroll list. First
    /// throws when no entry has that label, so a missing profile fails the test here.
    /// </summary>
    static ProfileElementHandler Item(string name) =>
        List.slots.Concat(List.scroll.content.GetComponentsInChildren<ProfileElementHandler>()).First(h => h.MainLabelString == name);

    /// <summary>
    /// The null-conditional keeps the wait going while no profile is loaded yet, instead of
    /// throwing.
    /// </summary>
    static void Select(string name)
    {
        Item(name).OnMainButton();
        Assert.True(App.Until(() => Home.Profile?.Name == name));
    }

    /// <summary>
    /// The side button both selects the profile and opens its options menu, so the wait needs both
    /// to hold.
    /// </summary>
    static void OpenOptions(string name)
    {
        Item(name).OnSideButton();
        Assert.True(App.Until(() => Home.Profile?.Name == name && Menu.IsMenuOpened()));
    }

    /// <summary>
    /// Fills the name field and confirms without waiting. Callers then wait for the Created popup
    /// through Press.
    /// </summary>
    static void Create(string name)
    {
        Home.profilesController.CreateNewProfileButtonAction();
        Menu.uiManager.createNewProfileNameField.text = name;
        Menu.actionsHandler.CreateProfileAction();
    }

    /// <summary>
    /// Reads a mapping from the opened controller, by default the saved (non-volatile) one for that
    /// slot. Take(NumButtonsMappings) drops the unused tail of the fixed-size array.
    /// </summary>
    static TM_DEVICE_CONTROL_MAPPING_BUTTON[] Buttons(uint profileNumber, TM_MAPPING_PROFILE_TYPE type = TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_NON_VOLATILE_MEMORY)
    {
        var state = new TM_DEVICE_CONTROL_MAPPING_STATE();
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(profileNumber, type, ref state, out bool ok);
        Assert.True(ok);
        return state.ButtonMappingStates.Take((int)state.NumButtonsMappings).ToArray();
    }

    /// <summary>
    /// Profile 0 of the factory-default type, used as the baseline that created and reset profiles
    /// are compared to.
    /// </summary>
    static TM_DEVICE_CONTROL_MAPPING_BUTTON[] Factory => Buttons(0, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_FACTORY_DEFAULT);

    /// <summary>
    /// Output id of the first entry for that control; throws when the control is absent from the
    /// array.
    /// </summary>
    static uint Logical(TM_DEVICE_CONTROL_MAPPING_BUTTON[] buttons, uint controlId) => buttons.First(b => b.ControlId == controlId).LogicalOutMappingId;

    /// <summary>
    /// Tests expect ProfileConfig.ConvertToTag(name) after a custom profile is loaded into the
    /// slot, and uint.MaxValue once that profile is deleted.
    /// </summary>
    static uint Tag(uint profileNumber)
    {
        DALDELIOWrapper.GetProfileTag(profileNumber, out bool ok, out uint tag);
        Assert.True(ok);
        return tag;
    }

    // Stands for a mapping saved on the controller from the Mapping screen: Square and Cross swapped.
    static void RemapSquareOnSlot(uint profileNumber)
    {
        // The manager is refreshed for the target slot before mapping, so the swap and
        // ConfirmChanges apply to that slot.
        Assert.True(MappingManager.RefreshOpenedDeviceStates(profileNumber, true, true));
        Assert.True(MappingManager.MapButtons(ControllerButtonType.Square, ControllerButtonType.Cross));
        Assert.True(MappingManager.MapButtons(ControllerButtonType.Cross, ControllerButtonType.Square));
        Assert.True(MappingManager.ConfirmChanges());
        // Points the manager back at profile 0 afterwards, whichever slot was changed. The next
        // line then reads the controller's saved slot directly.
        MappingManager.RefreshOpenedDeviceStates(0, true, false);
        Assert.Equal(Cross, Logical(Buttons(profileNumber), Square));
    }

    // Memory slot 1 remapped, then duplicated from its options menu into a custom profile.
    static void DuplicateRemappedSlot1(string name)
    {
        RemapSquareOnSlot(0);
        OpenOptions("Profile 1");
        Menu.actionsHandler.DuplicateProfileOpenAction();
        // The slot's options menu uses slotOptionsHandler; a custom profile's menu uses
        // profileOptionsHandler.
        Menu.uiManager.slotOptionsHandler.nameField.text = name;
        Menu.actionsHandler.DuplicateProfileCreateAction();
        // Duplicating selects the copy, writes its file and keeps the menu open; all three are
        // waited for, so later menu actions act on the copy.
        Assert.True(App.Until(() => Home.Profile?.Name == name && File.Exists(StoreFile(name)) && Menu.IsMenuOpened()));
    }

    /// <summary>
    /// Captions are found by GameObject name. After Square and Cross are swapped, the tests expect
    /// "Square-Cross" and "Cross-Square" but no "Circle-Circle", so an unchanged button shows no
    /// caption.
    /// </summary>
    static bool Caption(MapCaptionsManager captions, string name) =>
        captions.captionsParent.GetComponentsInChildren<MapElementCaptionHandler>().Any(c => c.name == name);

    [Fact]
    public void HomeShowsThePictureSwitchesSidesCyclesControllersAndCaptionsRemaps()
    {
        // Two controllers, so the next/previous navigation has another controller to move to.
        using (var app = new App(controllers: 2))
        {
            app.Started();
            var ui = Home.GetComponent<HomePanelUIManager>();
            Assert.Equal("1_front_big", ui.mainControllerImage.sprite.name);
            Assert.Equal("1_back", ui.thumbnailControllerImage.sprite.name);

            RemapSquareOnSlot(0);
            Select("Profile 1");
            // Captions appear only after the selected profile has loaded, hence the wait.
            Assert.True(App.Until(() => Caption(Home.inFrontMapCaptionsManager, "Square-Cross")));
            Assert.True(Caption(Home.inFrontMapCaptionsManager, "Cross-Square"));
            Assert.False(Caption(Home.inFrontMapCaptionsManager, "Circle-Circle"));
            // Highlighting Cross lights the "Square-Cross" caption, the one whose output is Cross.
            Home.inFrontMapCaptionsManager.HighlightControls(new[] { ControllerButtonType.Cross });
            Assert.True(Home.inFrontMapCaptionsManager.captionsParent.GetComponentsInChildren<MapElementCaptionHandler>().First(c => c.name == "Square-Cross").highlightGO.activeSelf);

            // Switching sides swaps the big and thumbnail pictures, and the captions move to
            // behindMapCaptionsManager.
            Home.GetComponent<HomePanelActionsHandler>().OnSwitchControllerSideAction();
            Assert.Equal("1_back_big", ui.mainControllerImage.sprite.name);
            Assert.Equal("1_front", ui.thumbnailControllerImage.sprite.name);
            Assert.True(App.Until(() => Home.inFrontMappedImageComposer.Side == ImageSide.Back && Caption(Home.behindMapCaptionsManager, "Square-Cross")));

            ulong first = Home.Controller.SerialNumber;
            // Next then previous must come back to the same serial number.
            Home.GetComponent<HomePanelActionsHandler>().OnNavigateNextButton();
            Assert.NotEqual(first, Home.Controller.SerialNumber);
            Home.GetComponent<HomePanelActionsHandler>().OnNavigatePreviousButton();
            Assert.Equal(first, Home.Controller.SerialNumber);
        }
    }

    // A module swapped in whose picture map can't be read: the picture is finished without it, and
    // the module that was there before is no longer shown.
    [Fact]
    public void AModuleWithAnUnreadableMapLeavesNoStalePicture()
    {
        string map = Path.Combine(Application.streamingAssetsPath, "ImageMaps", "module_3_map.json");
        // A cut-off JSON array, so the map can't be parsed. The finally block deletes it so later
        // tests are not affected.
        File.WriteAllText(map, "{\"elements\": [");
        try
        {
            using (var app = new App())
            {
                app.Started();
                MappedImageComposer front = Home.inFrontMappedImageComposer;
                // Three module images before the swap.
                Assert.Equal(3, front.modulesParent.GetComponentsInChildren<MappedImage>().Length);
                App.TMStub_SwapModule(2, DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS);
                // Waits until loading has finished and the right side's sub-image is empty, rather
                // than still holding the previous module's picture.
                Assert.True(App.Until(() => !front.IsLoading() && front.SubMappedImages[(int)TM_ESWAP_PRO_SIDE.ESWAPPRO_SIDE_RIGHT] == null));
                Assert.Equal(2, front.modulesParent.GetComponentsInChildren<MappedImage>().Length);
            }
        }
        finally
        {
            File.Delete(map);
        }
    }

    [Fact]
    public void SelectingASlotOrACustomProfileLoadsIt()
    {
        using (var app = new App())
        {
            app.Started();
            // Slot numbers start at 0, so slot 1 is "Profile 2".
            RemapSquareOnSlot(1);
            Select("Profile 2");
            Assert.True(Home.Profile.IsSlotProfile);
            Assert.Equal(Cross, Logical(Home.Profile.MappingState.ButtonMappingStates, Square));
            Assert.True(List.IsSelected("Profile 2"));

            Create("Mine");
            Press(Created);
            // Profile 2 is selected first so that picking Mine really switches from a slot to a
            // custom profile.
            Select("Profile 2");
            Select("Mine");
            Assert.False(Home.Profile.IsSlotProfile);
            Assert.True(List.IsSelected("Mine"));
            // Mine was created from the factory default, so Square still outputs Square.
            Assert.Equal(Square, Logical(Home.Profile.MappingState.ButtonMappingStates, Square));

            App.Get<PersistentPanelActionsHandler>().OnVibrationsButton();
            Assert.True(App.Until(() => App.Get<VibrationsPanController>() != null));
            VibrationsPanController vibrations = App.Get<VibrationsPanController>();
            Assert.Equal("Mine", vibrations.Profile.Name);
            // Option 1 of the vibrations dropdown is Profile 2. Picking it must also change
            // ProfilesManager.CurrentProfile, not only the vibrations screen.
            vibrations.panelManager.profileDropdown.OnDidSelectOption(1);
            Assert.True(App.Until(() => vibrations.Profile?.Name == "Profile 2" && ProfilesManager.CurrentProfile.IsSlotProfile));
        }
    }

    [Fact]
    public void OfTwoQuickSelectionsTheLastIsShown()
    {
        using (var app = new App())
        {
            app.Started();
            Create("First");
            Press(Created);
            Create("Second");
            Press(Created);
            // Both clicks come before any wait, so the second selection starts while the first may
            // still be loading.
            Item("First").OnMainButton();
            Item("Second").OnMainButton();
            // Sleep plus frames gives both loads time to finish. Both Home and ProfilesManager
            // must end on Second.
            System.Threading.Thread.Sleep(500);
            App.Frames(5);
            Assert.Equal("Second", Home.Profile?.Name);
            Assert.Equal("Second", ProfilesManager.CurrentProfile?.Name);
        }
    }

    [Fact]
    public void CreatingAProfileWritesTheFactoryDefaultAndSelectsIt()
    {
        using (var app = new App())
        {
            app.Started();
            // Slot 0 is remapped first, so a new profile that matches the factory default shows it
            // was not copied from the slot.
            RemapSquareOnSlot(0);
            Create("Mine");
            Assert.True(App.Until(() => Popup(Created) != null));
            // The popup shows the name in capitals.
            Assert.Contains("MINE", Popup(Created).descriptionTextWithButtons.text);
            Assert.True(File.Exists(StoreFile("Mine")));
            ProfileConfig saved = ProfileUtils.FromJSON(File.ReadAllText(StoreFile("Mine")));
            Assert.Equal("Mine", saved.Name);
            // Only the first Factory.Length entries are compared, since the saved array can be
            // longer.
            Assert.Equal(Factory.Select(b => b.LogicalOutMappingId), saved.MappingState.ButtonMappingStates.Take(Factory.Length).Select(b => b.LogicalOutMappingId));
            Assert.Equal("Mine", Home.Profile.Name);
            Press(Created);
            Assert.True(List.IsSelected("Mine"));
        }
    }

    [Fact]
    public void NewProfileNamesAreRefusedByTheNameRules()
    {
        using (var app = new App())
        {
            app.Started();
            Create("Mine");
            Press(Created);
            // Handed on past the name field, which keeps only 12 characters.
            foreach (string bad in new[] { "", "ThirteenChars", "Profile 1", "a/b", "Mine" })
            {
                Home.CreateNewProfileAction(bad);
                Assert.True(App.Until(() => Popup(GenericFail) != null), bad);
                // "Profile 1" clashes with a slot name and "Mine" with the profile made above. The
                // others (empty, thirteen characters, a slash) are invalid.
                Assert.Equal(bad == "Profile 1" || bad == "Mine" ? "Name already used" : "Invalid name", Popup(GenericFail).titleText.text);
                Press(GenericFail);
            }
            // None of the refused names leaves a file behind.
            Assert.Equal(new[] { "Mine.txt" }, Directory.GetFiles(Path.Combine(App.DataPath, "Profiles")).Select(Path.GetFileName));
        }
    }

    [Fact]
    public void DuplicateRenameAndDeleteACustomProfile()
    {
        using (var app = new App())
        {
            app.Started();
            Create("Mine");
            Press(Created);
            OpenOptions("Mine");
            Menu.actionsHandler.LoadProfileOnSlot(1);
            Press(LoadedInSlot);
            Assert.Equal(ProfileConfig.ConvertToTag("Mine"), Tag(1));

            // Kept to prove that the duplicate gets its own identifier.
            string mineId = Home.Profile.Identifier;
            Menu.actionsHandler.DuplicateProfileOpenAction();
            Menu.uiManager.profileOptionsHandler.nameField.text = "Copy";
            Menu.actionsHandler.DuplicateProfileCreateAction();
            Assert.True(App.Until(() => Home.Profile?.Name == "Copy" && File.Exists(StoreFile("Copy"))));
            Assert.NotEqual(mineId, Home.Profile.Identifier);

            Menu.actionsHandler.RenameProfileOpenAction();
            Menu.uiManager.profileOptionsHandler.nameField.text = "Other";
            Menu.actionsHandler.RenameProfilePerformAction();
            Press(Renamed);
            Assert.True(App.Until(() => Home.Profile?.Name == "Other"));
            // Renaming moves the store file rather than copying it.
            Assert.False(File.Exists(StoreFile("Copy")));
            Assert.True(File.Exists(StoreFile("Other")));

            // Deletes the original Mine, which was loaded into slot 1 earlier. That slot's tag is
            // then cleared to uint.MaxValue.
            OpenOptions("Mine");
            Menu.actionsHandler.DeleteProfileAction();
            Press(DeleteConfirm);
            Press(Deleted);
            Assert.False(File.Exists(StoreFile("Mine")));
            Assert.Equal(uint.MaxValue, Tag(1));
            Assert.DoesNotContain(List.scroll.content.GetComponentsInChildren<ProfileElementHandler>(), h => h.MainLabelString == "Mine");
        }
    }

    [Fact]
    public void ResetRestoresTheFactoryDefaultOnASlotAndInACustomProfile()
    {
        using (var app = new App())
        {
            app.Started();
            DuplicateRemappedSlot1("Mine");

            // Home.Profile is compared by reference, so a new ProfileConfig object marks that the
            // reset finished.
            ProfileConfig before = Home.Profile;
            Menu.actionsHandler.ResetProfileAction();
            Press(ResetConfirm);
            Assert.True(App.Until(() => Home.Profile != before));
            Assert.Equal(Square, Logical(ProfileUtils.FromJSON(File.ReadAllText(StoreFile("Mine"))).MappingState.ButtonMappingStates, Square));

            OpenOptions("Profile 1");
            before = Home.Profile;
            Menu.actionsHandler.ResetProfileAction();
            Press(ResetConfirm);
            Assert.True(App.Until(() => Home.Profile != before));
            // Resetting the slot writes the factory default back to the controller's saved slot 0.
            Assert.Equal(Factory.Select(b => b.LogicalOutMappingId), Buttons(0).Select(b => b.LogicalOutMappingId));
            Assert.Equal(Square, Logical(Home.Profile.MappingState.ButtonMappingStates, Square));
        }
    }

    [Fact]
    public void LoadingACustomProfileOnSlot2WritesItAndTagsTheSlot()
    {
        using (var app = new App())
        {
            app.Started();
            DuplicateRemappedSlot1("Mine");

            Menu.actionsHandler.LoadProfileOnSlot(1);
            Assert.Contains("MINE has been successfully loaded into PROFILE 2", Press(LoadedInSlot));
            Assert.Equal(Cross, Logical(Buttons(1), Square));
            Assert.Equal(ProfileConfig.ConvertToTag("Mine"), Tag(1));
            // The slot entry shows the loaded profile's name in capitals in brackets. Slot 0 has
            // nothing loaded, so its label stays hidden.
            Assert.Equal("(MINE)", List.slots[1].additionalLabel.text);
            Assert.False(List.slots[0].additionalLabel.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ExportedAndImportedProfileIsFoundAfterRestart()
    {
        string exported = Path.Combine(Path.GetTempPath(), "thrustmapper-export", "Shared.txt");
        string notAProfile = Path.Combine(Path.GetDirectoryName(exported), "Notes.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(exported));
        // A JSON file holding only a name, imported below and expected to stay out of the store.
        File.WriteAllText(notAProfile, "{\"Name\":\"Notes\"}");
        File.Delete(exported);
        using (var app = new App())
        {
            app.Started();
            Create("Mine");
            Press(Created);
            SFB.StandaloneFileBrowser.SetNextAnswer(exported);
            // The exported file takes its name from the chosen file, "Shared", not from the
            // profile Mine.
            Home.profilesController.ExportProfileButtonAction();
            Assert.Equal("Shared", ProfileUtils.FromJSON(File.ReadAllText(exported)).Name);

            // Three imports: the exported file, then Notes.txt, then the exported file again,
            // whose name is now taken.
            SFB.StandaloneFileBrowser.SetNextAnswer(exported);
            Home.profilesController.ImportProfileButtonAction();
            SFB.StandaloneFileBrowser.SetNextAnswer(notAProfile);
            Home.profilesController.ImportProfileButtonAction();
            SFB.StandaloneFileBrowser.SetNextAnswer(exported);
            Home.profilesController.ImportProfileButtonAction();
            Assert.Contains("Name already used", Press(GenericFail));
            Assert.True(File.Exists(StoreFile("Shared")));
            Assert.False(File.Exists(StoreFile("Notes")));
        }
        // keepData keeps the profiles folder, so the restart must list both profiles from disk.
        using (var app = new App(keepData: true))
        {
            app.Started();
            Select("Shared");
            Select("Mine");
            Assert.Equal(new[] { "Mine", "Shared" }, List.scroll.content.GetComponentsInChildren<ProfileElementHandler>().Select(h => h.MainLabelString).OrderBy(n => n));
        }
    }
}
