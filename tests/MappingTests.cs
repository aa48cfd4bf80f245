/*
 * Acts as the user on the Mapping screen: the side bar switches screens, pair taps and the
 * function list remap buttons, and the bottom bar saves, rolls back or resets. Every click goes
 * through Go, which lets 30 frames pass so that the screen and the controller catch up. Results
 * are read back from the controller with DALDELIOWrapper and DALDELIOUtils as physical-to-logical
 * pairs. Mapped compares them in the preview state, which holds edits made on the screen, or in
 * the saved state of a slot. The screen must be opened from the side bar before Pair or Option can
 * find anything.
 */
using System.Linq;
using Xunit;
using static GarbenixEGMapper;

public class MappingTests
{
    const ControllerButtonType Cross = ControllerButtonType.Cross, Circle = ControllerButtonType.Circle;
    /// <summary>
    /// After a discard the preview falls back to the saved mapping, and after a save both agree, as
    /// the tests below check.
    /// </summary>
    const TM_MAPPING_PROFILE_TYPE Preview = TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW;
    const TM_MAPPING_PROFILE_TYPE Saved = TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_NON_VOLATILE_MEMORY;

    static MappingPanelController Mapping => (MappingPanelController)App.Get<CanvasUIManager>().mainScreenControllers[1];
    static PersistentPanelActionsHandler SideBar => App.Get<PersistentPanelActionsHandler>();
    static FeatureSpecificActionsHandler BottomBar => App.Get<PersistentPanelController>().featureSpecificController.GetComponent<FeatureSpecificActionsHandler>();

    /// <summary>
    /// Looks only in the first buttons parent, including inactive pairs. First throws when no pair
    /// has that physical button.
    /// </summary>
    static MappingPairHandler Pair(ControllerButtonType physical) =>
        Mapping.buttonsHandler.buttonsParentTransf[0].GetComponentsInChildren<MappingPairHandler>(true).First(p => p.physicalButtonType == physical);

    static CustomPopupHandler Popup(int id) =>
        PopupsPanelController.instance.GetComponentsInChildren<CustomPopupHandler>().FirstOrDefault(p => p.Identifier == id);

    static void Go(System.Action click)
    {
        click();
        App.Frames(30);
    }

    /// <summary>
    /// Includes inactive options, so tests can check that an option is hidden.
    /// </summary>
    static MappableButton Option(ControllerButtonType logical) =>
        Mapping.buttonsList.GetComponentsInChildren<MappableButton>(true).First(b => b.buttonType == logical);

    // The user taps a physical button's pair, then a function in the list that opens.
    static void Remap(ControllerButtonType physical, ControllerButtonType logical)
    {
        // Tapping the pair opens the functions list; choosing an option maps the pair and closes
        // the list.
        Go(Pair(physical).OnPhysicalButtonTap);
        Go(() => Mapping.buttonsList.OnButtonAction(Option(logical)));
    }

    // A custom profile "Mine" created, picked in the Mapping screen's dropdown, Cross and Circle swapped.
    static void SwapCrossAndCircleOnACustomProfile()
    {
        bool written = false;
        // The save runs with a callback, so the wait spins until it reports success.
        ProfilesManager.SaveProfile(ProfilesManager.CreateNewProfile("Mine"), ok => written = ok);
        Assert.True(App.Until(() => written));
        Go(SideBar.OnButtonsMappingButton);
        // The dropdown's value is set as well as the selection handler called, so the shown choice
        // and the loaded profile match. Option 2 is Mine.
        Go(() => Mapping.profileDropdown.dropdown.value = 2);
        Go(() => Mapping.profileDropdown.OnDidSelectOption(2));
        Assert.True(App.Until(() => Mapping.Profile.Name == "Mine"));
        App.Frames(30);
        Remap(Cross, Circle);
        Remap(Circle, Cross);
    }

    // What the physical button gives in the controller's profile (0: Profile 1) of that type.
    static ControllerButtonType Mapped(ControllerButtonType physical, TM_MAPPING_PROFILE_TYPE type, uint profile = 0)
    {
        var state = new TM_DEVICE_CONTROL_MAPPING_STATE();
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(profile, type, ref state, out bool success);
        Assert.True(success);
        // Goes through the same conversion the app uses, so the result is a ControllerButtonType
        // rather than a raw id.
        return Mapped(physical, state);
    }

    static ControllerButtonType Mapped(ControllerButtonType physical, TM_DEVICE_CONTROL_MAPPING_STATE state)
    {
        DALDELIOUtils.GetRelevantButtonMappings(ref state, out var buttons);
        DALDELIOUtils.ConvertButtonMappings(ref buttons, out ControlPair[] pairs);
        return pairs.First(p => p.physicalType == physical).logicalType;
    }

    static bool InPreview()
    {
        DALDELIOWrapper.OpenedDeviceQueryStatus(out bool success, out uint profile, out bool locked, out bool preview);
        return success && preview;
    }

    [Fact]
    public void SideBarMovesBetweenScreensAndGuardsPendingChanges()
    {
        using (var app = new App())
        {
            app.Started();
            Go(SideBar.OnButtonsMappingButton);
            Assert.True(Mapping.gameObject.activeSelf);
            Assert.False(App.Get<CanvasUIManager>().mainScreenControllers[0].gameObject.activeSelf);
            // Entering the Mapping screen puts the controller into preview.
            Assert.True(InPreview());
            var options = App.Get<PersistentPanelController>().featureSpecificController.uiManager.position1Handler;
            Assert.True(options.saveButton.gameObject.activeSelf && options.resetButton.gameObject.activeSelf && options.rollbackButton.gameObject.activeSelf);
            Assert.False(options.duplicateButton.gameObject.activeSelf);

            Remap(Cross, Circle);
            Go(SideBar.OnHomeButton);
            Assert.True(Mapping.gameObject.activeSelf);
            // Button 0 of the pending-changes popup discards. The Home screen then opens, preview
            // ends and Cross is back on Cross.
            Go(() => Popup(1002).OnButtonAction(0)); // Discard
            Assert.True(App.Get<HomePanelController>().gameObject.activeSelf);
            Assert.False(Mapping.gameObject.activeSelf || InPreview());
            Assert.Equal(Cross, Mapped(Cross, Preview));

            Go(SideBar.OnButtonsMappingButton);
            Remap(Cross, Circle);
            Remap(Circle, Cross);
            Go(SideBar.OnSettingsButton);
            // Right saves, so the swap reaches the saved slot before Settings opens.
            Go(() => Popup(1002).OnButtonAction((int)PopupButtonType.Right)); // Save
            Assert.True(App.Get<SettingsPanelController>().gameObject.activeSelf);
            Assert.Equal(Circle, Mapped(Cross, Saved));
        }
    }

    [Fact]
    public void PendingChangesWhoseSaveFailsKeepTheScreenAndSayIt()
    {
        using (var app = new App())
        {
            app.Started();
            SwapCrossAndCircleOnACustomProfile();
            // Removing the profiles folder makes writing Mine's file fail.
            System.IO.Directory.Delete(System.IO.Path.Combine(App.DataPath, "Profiles"), true);
            Go(SideBar.OnHomeButton);
            Go(() => Popup(1002).OnButtonAction((int)PopupButtonType.Right)); // Save
            Assert.True(App.Until(() => Popup(1102) != null));
            Assert.True(Mapping.gameObject.activeSelf);
            // The failed save keeps the Mapping screen and the unsaved swap in preview.
            Assert.Equal(Circle, Mapped(Cross, Preview));
        }
    }

    [Fact]
    public void FeatureScreenIsRefusedWithoutController()
    {
        using (var app = new App(controllers: 0))
        {
            app.Started();
            Go(SideBar.OnButtonsMappingButton);
            // With no controller, opening the screen shows a failure popup instead.
            Assert.NotNull(Popup(1102));
            Assert.False(Mapping.gameObject.activeSelf);
        }
    }

    [Fact]
    public void RemapAButtonAndThePaddles()
    {
        using (var app = new App())
        {
            app.Started();
            Go(SideBar.OnButtonsMappingButton);
            Go(Pair(Cross).OnPhysicalButtonTap);
            Assert.True(Option(Circle).gameObject.activeInHierarchy);
            // The list hides the function the button already has and the paddle entry.
            Assert.False(Option(Cross).gameObject.activeSelf || Option(ControllerButtonType.M1).gameObject.activeSelf);
            Go(() => Mapping.buttonsList.OnButtonAction(Option(Circle)));
            Assert.False(Mapping.buttonsList.gameObject.activeSelf);
            Assert.Equal(Circle, Mapped(Cross, Preview));
            Assert.Equal(Circle, Pair(Cross).logicalButtonType);

            var m1 = (OptionalMappingPairHandler)Pair(ControllerButtonType.M1);
            Assert.False(m1.optionalToggle.isOn);
            Go(() => m1.optionalToggle.isOn = true);
            Go(m1.OnToggleValueChange);
            // Turning on the M1 paddle on Profile 1 maps it to Cross; turning it off leaves it
            // Unknown.
            Assert.Equal(Cross, Mapped(ControllerButtonType.M1, Preview));
            Go(() => m1.optionalToggle.isOn = false);
            Go(m1.OnToggleValueChange);
            Assert.Equal(ControllerButtonType.Unknown, Mapped(ControllerButtonType.M1, Preview));

            // On Profile 2 (chosen in the screen's dropdown) the paddles start on the shoulder buttons.
            Go(() => Mapping.profileDropdown.dropdown.value = 1);
            Go(() => Mapping.profileDropdown.OnDidSelectOption(1));
            // Changing profile with the earlier edits still pending brings up the popup;
            // discarding lets Profile 2 load.
            Go(() => Popup(1002).OnButtonAction(0)); // Discard
            Go(() => m1.optionalToggle.isOn = true);
            Go(m1.OnToggleValueChange);
            Assert.Equal(ControllerButtonType.L1, Mapped(ControllerButtonType.M1, Preview, 1));
        }
    }

    [Fact]
    public void AFunctionsLabelThatGrowsOnHoverGetsItsSizeBack()
    {
        using (var app = new App())
        {
            app.Started();
            Go(SideBar.OnButtonsMappingButton);
            Go(Pair(Cross).OnPhysicalButtonTap);
            MappableButton option = Option(Circle);
            var label = new UnityEngine.GameObject("Label").AddComponent<UnityEngine.UI.Text>();
            label.transform.SetParent(option.transform);
            // Gives the option a Text label to scale, laid out as the scene lays one out.
            option.targetGraphics = new UnityEngine.UI.Graphic[] { label };   // as the scene sets the label up
            option.hoveredBehaviour = new[] { GraphicStateBehaviour.Scale };
            option.hoveredScaleFactor = 1.5f;
            int size = label.fontSize;
            option.OnPointerEnter(null);
            // Hovering scales the font size and truncates it. For example, size 15 × 1.5 = 22.5
            // becomes 22. Leaving hover must restore the exact size.
            Assert.Equal((int)(size * 1.5f), label.fontSize);
            option.OnPointerExit(null);
            Assert.Equal(size, label.fontSize);
        }
    }

    [Fact]
    public void InvalidMappingIsHighlightedAndRefusedAtSave()
    {
        using (var app = new App())
        {
            app.Started();
            Go(SideBar.OnButtonsMappingButton);
            // With only Cross mapped to Circle, Circle is used twice and Cross by nothing.
            Remap(Cross, Circle);
            Go(BottomBar.OnSaveButton);
            // Saving is refused with a popup, the offending Cross pair is framed, and the saved
            // slot keeps Cross.
            Assert.NotNull(Popup(1152));
            Assert.True(Pair(Cross).selectionFrameImage.gameObject.activeSelf);
            Assert.Equal(Cross, Mapped(Cross, Saved));
        }
    }

    [Fact]
    public void BottomBarSavesRollsBackAndResets()
    {
        using (var app = new App())
        {
            app.Started();
            Go(SideBar.OnButtonsMappingButton);
            Remap(Cross, Circle);
            Remap(Circle, Cross);
            Go(BottomBar.OnSaveButton);
            Assert.NotNull(Popup(1202));
            // Button 0 closes the saved popup; the swap is now in the saved slot.
            Go(() => Popup(1202).OnButtonAction(0));
            Assert.Equal(Circle, Mapped(Cross, Saved));

            Remap(ControllerButtonType.Square, ControllerButtonType.Triangle);
            // Rollback undoes the unsaved Square-to-Triangle edit but keeps the saved swap.
            Go(BottomBar.OnRollbackButton);
            Assert.Equal(ControllerButtonType.Square, Mapped(ControllerButtonType.Square, Preview));
            Assert.Equal(Circle, Mapped(Cross, Preview));

            Go(BottomBar.OnResetButton);
            // Confirming reset puts the saved slot and the shown pair back to Cross.
            Go(() => Popup(1302).OnButtonAction((int)PopupButtonType.Right));
            Assert.Equal(Cross, Mapped(Cross, Saved));
            Assert.Equal(Cross, Pair(Cross).logicalButtonType);
        }
    }

    [Fact]
    public void SaveOnACustomProfileWritesItsFile()
    {
        using (var app = new App())
        {
            app.Started();
            SwapCrossAndCircleOnACustomProfile();
            Go(BottomBar.OnSaveButton);
            Assert.True(App.Until(() => Popup(1202) != null));

            ProfileConfig saved = null;
            // Loading goes through a callback, hence the wait for saved to be set.
            ProfilesManager.LoadProfile("Mine", p => saved = p);
            Assert.True(App.Until(() => saved != null));
            Assert.Equal(Circle, Mapped(Cross, saved.MappingState));
            // Saving a custom profile writes only its file, so the controller's slot keeps Cross.
            Assert.Equal(Cross, Mapped(Cross, Saved)); // the controller's slot is left as it was
        }
    }
}
