/*
 * Runs the home screen. It tracks the selected connected device and the active profile, and draws
 * the two sides of the device with mapping captions. It also sends profile actions (select,
 * create, duplicate, rename, reset, delete, load on slot, export, import) to ProfilesManager.
 * Setup makes this object the delegate of the UI manager, the actions handler and both profile
 * panels, then refreshes. Profile operations run through callbacks: an action checks its input and
 * calls ProfilesManager with a callback, and that callback updates Profile, reloads the profile
 * lists and shows a HomePanelPopupUtils popup. RefreshPanel re-syncs everything and runs on show,
 * on device watcher updates, on regaining focus, after device navigation and after an import.
 */
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Actions;
using SFB;

[RequireComponent(typeof(HomePanelUIManager))]
[RequireComponent(typeof(HomePanelActionsHandler))]
public class HomePanelController : BaseScreenController, IHomePanelActions, IHomePanelNavigation, IMappingManager, IProfilesPanController, IProfileMenuPanController
{    
    /// <summary>
    /// Profile list panel. InitDelegates sets this object as its pDelegate, and RefreshPanel
    /// reloads both its preset and custom lists.
    /// </summary>
    public ProfilesPanController profilesController;
    public ProfileMenuPanController profileMenuController;

    /// <summary>
    /// Composer for the side shown large (currentMainSide); behindMappedImageComposer draws the
    /// opposite side. Captions are only laid out once neither composer is loading.
    /// </summary>
    public MappedImageComposer inFrontMappedImageComposer;
    public MappedImageComposer behindMappedImageComposer;
    /// <summary>
    /// Caption managers paired with the composers above. The behind manager is given the active
    /// caption positions of the in-front manager.
    /// </summary>
    public MapCaptionsManager inFrontMapCaptionsManager;
    public MapCaptionsManager behindMapCaptionsManager;

    // Navigation
    private HomePanelUIManager panelManager;
    /// <summary>
    /// Side drawn by the in-front composer. RefreshPanel resets it to Front, and
    /// OnSwitchControllerSideAction toggles it.
    /// </summary>
    private ImageSide currentMainSide;
    private System.Windows.Forms.OpenFileDialog picker;
    /// <summary>
    /// Losing focus deinitializes MappingManager. Regaining focus runs RefreshPanel, which reloads
    /// the mapping manager before the profile is resolved again.
    /// </summary>
    protected override void OnApplicationFocus(bool hasFocus)
    {
        if(hasFocus)
        {
            RefreshPanel();
        }
        else
        {
            MappingManager.Deinitialize();
        }
    }

    //---------- Base Methods ----------//
    public override CanvasMainPanelsEnum GetScreenType() 
    {
        return CanvasMainPanelsEnum.HomePanel;
    }

    /// <summary>
    /// The home panel has no feature-specific actions or feature options, so this and
    /// AvailableFeatureOptions return null.
    /// </summary>
    public override IFeatureSpecificActions GetFeatureActionsDelegate()
    {
        return null;
    }

    public override FeatureOption[] AvailableFeatureOptions()
    {
        return null;
    }

    /// <summary>
    /// Order matters here. panelManager must be fetched before InitDelegates assigns its navigation
    /// delegate, and before the refresh in WatcherDidUpdate, which returns early while it is null.
    /// The profile menu is set up last.
    /// </summary>
    public override void Setup()
    {
        if(panelManager == null)
        {
            panelManager = GetComponent<HomePanelUIManager>();
        }

        InitDelegates();
        WatcherDidUpdate();
        SetupProfilesManagement();
    }

    /// <summary>
    /// After the base show, reads the selected device again and rebuilds the panel.
    /// </summary>
    public override void ShowScreen(DelegateUtils.CallbackBlock<bool> screenLoadedCallback)
    {
        base.ShowScreen(screenLoadedCallback);

        string selectedProfileName;
        bool isSelectedProfileSlot;
        profilesController.GetSelectedProfileInfo(out selectedProfileName, out isSelectedProfileSlot);

        RefreshSelectedDevice();
        RefreshPanel();
    }

    public override void HideScreen()
    {
        base.HideScreen();

        // Setup with no arguments passes a null device, so the UI manager hides controllerParent
        // before the menu, module images and captions are hidden.
        panelManager.Setup();
        
        if(profileMenuController.IsMenuOpened())
        {
            profileMenuController.HideMenu();
        }

        inFrontMappedImageComposer.ShowModules(false);
        behindMappedImageComposer.ShowModules(false);
        inFrontMapCaptionsManager.ShowCaptions(false);
        behindMapCaptionsManager.ShowCaptions(false);
    }

    //---------- Mapping Base Methods----------//
    protected override void PerformMappingsSave(bool showPopup, DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
    }

    /// <summary>
    /// Like the save override above and Load below, this does nothing on this screen; profile edits
    /// go through ProfilesManager calls instead.
    /// </summary>
    protected override void PerformMappingsRollback(bool showPopup, DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
    }

    protected override void PerformMappingsReset(bool showPopup, DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
    }

    protected override void Load() {}
    //---------- End Base Methods ---------//

    private void InitDelegates()
    {
        // Makes this controller the delegate of the UI manager, the required actions handler and
        // both profile panels, so their callbacks reach it. Setup calls this before any refresh.
        panelManager.HomePanelNavigationDelegate = this;
        GetComponent<HomePanelActionsHandler>().PanelDelegate = this;
        profilesController.pDelegate = this;
        profileMenuController.actionsDelegate = this;
    }

    /// <summary>
    /// After a successful geography refresh, the base class work runs first and then both mapped
    /// images are rebuilt from the current Profile.
    /// </summary>
    protected override void OnGeographyRefreshSuccess()
    {
        base.OnGeographyRefreshSuccess();

        ReloadControllerMaps();
    }

    /// <summary>
    /// Runs on device watcher changes and from Setup. It reads the selected device again, then
    /// refreshes the panel.
    /// </summary>
    protected override void WatcherDidUpdate()
    {
        base.WatcherDidUpdate();
        
        RefreshSelectedDevice();
        RefreshPanel();
    }

    /// <summary>
    /// Returns early until Setup has fetched panelManager. Otherwise it redraws the device images,
    /// reloads the mapping manager and both profile lists, resets the main side to Front, resolves
    /// Profile again and requests a geography refresh for it.
    /// </summary>
    private void RefreshPanel()
    {
        if(panelManager == null)
        {
            return;
        }

        // A null Controller hides the controller area in the UI manager.
        panelManager.Setup(Controller);

        ReloadMappingManager();

        profilesController.ReloadPresets();
        profilesController.ReloadCustomProfiles();

        // The UI manager's Setup has just put the front sprite in the main image, so resetting to
        // Front keeps the two in step.
        currentMainSide = ImageSide.Front;

        // Captions are not rebuilt here. ControllerMapLoaded rebuilds them once both map images
        // finish loading.
        RefreshProfileAndCaptions(false);
        RefreshGeography(Profile);
    }

    //---------- Profiles Management ----------//
    private void SetupProfilesManagement()
    {
        // Used both by Setup and after a successful reset to reload presets and reinitialize the
        // profile menu.
        profilesController.ReloadPresets();
        profileMenuController.Setup();
    }

    //---------- Profiles Management (Delegate callbacks)----------//
    private void OnShowProfileOptionsProfileLoaded(ProfileConfig profile)
    {
        // Selection callback from OnProfileOptionsAction. It applies the loaded profile, then
        // opens the options menu in its slot or custom form. On null, OnSelectedProfileLoaded has
        // already shown the error.
        OnSelectedProfileLoaded(profile);
        if(profile != null)
        {
            profileMenuController.ShowProfileOptionsMenu(profile.IsSlotProfile);
        }
    }

    private void OnNewProfileLoaded(ProfileConfig profile)
    {
        // Selection callback after creating a profile. The list reload and selection wait until
        // the user dismisses the success popup, and with showOptions false the options menu is
        // hidden.
        OnSelectedProfileLoaded(profile);

        if(profile != null)
        {
            HomePanelPopupUtils.ShowCreateProfileSuccess(profile.Name, delegate {
                RefreshLoadedProfile(profile, true, false);
            });
        }
    }

    private void OnDuplicatedProfileLoaded(ProfileConfig profile)
    {
        // Duplicates are selected with the options menu open straight away, with no success popup.
        OnSelectedProfileLoaded(profile);

        RefreshLoadedProfile(profile, true, true);
    }

    private void OnRenamedProfileLoaded(ProfileConfig profile)
    {
        // Unlike the create and duplicate paths, presets are reloaded before the renamed profile
        // is applied and selected with its options open.
        profilesController.ReloadPresets();
        OnSelectedProfileLoaded(profile);
        RefreshLoadedProfile(profile, true, true);
    }

    private void OnProfileDeleted(bool success, string profileName)
    {
        // Slot tags are cleared only when the current profile is not a slot profile. If the
        // deleted name matches the current profile, the selection is dropped and Profile takes
        // whatever ProfilesManager.CurrentProfile now holds. The list reloads wait for the success
        // popup to be dismissed (OnDeleteProfileSuccess).
        if(success)
        {
            if(!Profile.IsSlotProfile)
            {
                MappingManager.ClearSlotTagsIfNeeded(Profile);
            }

            // Deselect profile in case it was the deleted one
            if(Profile.Name == profileName)
            {
                ProfilesManager.DeselectCurrentProfile();
                Profile = ProfilesManager.CurrentProfile;
            }

            HomePanelPopupUtils.ShowDeleteProfileSuccess(profileName, OnDeleteProfileSuccess);
        }
        else
        {
            HomePanelPopupUtils.ShowDeleteProfileError();
        }
    }

    /// <summary>
    /// Shared end of every selection callback. Profile is overwritten even with null and captions
    /// are rebuilt. A null result also reloads the custom list, clears the list selection and shows
    /// the select error.
    /// </summary>
    private void OnSelectedProfileLoaded(ProfileConfig profile)
    {
        Profile = profile;
        ReloadCaptions(Profile);

        if(profile == null)
        {
            profilesController.ReloadCustomProfiles();
            profilesController.DeselectProfile(false);
            HomePanelPopupUtils.ShowSelectProfileError();
        }
    }

    /// <summary>
    /// A null profile does nothing. The options menu opens only when select and showOptions are
    /// both true; every other combination hides it. Create passes (true, false), so the profile is
    /// selected with the menu hidden; duplicate and rename pass (true, true).
    /// </summary>
    private void RefreshLoadedProfile(ProfileConfig profile, bool select, bool showOptions)
    {
        if(profile != null)
        {
            profilesController.ReloadCustomProfiles();

            if(select)
            {
                profilesController.SelectProfile(profile.Name, profile.IsSlotProfile, showOptions);
            }
            else
            {
                profilesController.DeselectProfile(false);
            }
            
            if(showOptions && select)
            {
                profileMenuController.ShowProfileOptionsMenu(profile.IsSlotProfile);
            }
            else
            {
                profileMenuController.HideMenu();
            }
        }
    }

    /// <summary>
    /// CreateNewProfileAction passes null when SaveProfile reported failure. On success, the
    /// profile is made current through ProfilesManager before the UI is updated.
    /// </summary>
    private void OnNewProfileSaveCompletion(ProfileConfig profile)
    {
        if(profile != null)
        {
            ProfilesManager.PerformProfileSelection(profile.Name, profile.IsSlotProfile, OnNewProfileLoaded);
        }
        else
        {
            HomePanelPopupUtils.ShowCreateProfileError();
        }
    }

    private void OnDuplicateProfileSaveCompletion(ProfileConfig profile)
    {
        if(profile != null)
        {
            ProfilesManager.PerformProfileSelection(profile.Name, profile.IsSlotProfile, OnDuplicatedProfileLoaded);
        }
        else
        {
            HomePanelPopupUtils.ShowDuplicateProfileError();
        }
    }

    private void OnRenameProfileCompletion(bool success, string oldProfileName, string newProfileName)
    {
        // Selecting the new name waits for the Ok on the success popup. isSlot is passed as false,
        // so the renamed profile is looked up as a custom profile.
        if(success)
        {
            HomePanelPopupUtils.ShowRenameProfileSuccess(oldProfileName, newProfileName, delegate {
                ProfilesManager.PerformProfileSelection(newProfileName, false, OnRenamedProfileLoaded);
            });
        }
        else
        {
            HomePanelPopupUtils.ShowRenameProfileError();
        }
    }

    /// <summary>
    /// Runs when the delete success popup is dismissed. If Profile became null and a device is
    /// connected, RefreshProfileAndCaptions selects the default profile.
    /// </summary>
    private void OnDeleteProfileSuccess()
    {
        profilesController.ReloadPresets();
        profilesController.ReloadCustomProfiles();
        profileMenuController.HideMenu();
        RefreshProfileAndCaptions(true);
    }

    /// <summary>
    /// resetConfirmed is true only when the right button of the reset popup was pressed (see
    /// ShowResetConfirmation).
    /// </summary>
    private void ResetToDefaultConfirmationCallback(bool resetConfirmed)
    {
        if(resetConfirmed)
        {
            ProfilesManager.ResetProfile(Profile, true, OnResetToDefaultCompletion);
        }
    }

    private void OnResetToDefaultCompletion(bool success)
    {
        if(success)
        {
            MappingManager.ClearSlotTagsIfNeeded(Profile);

            // SetupProfilesManagement reloads presets and the profile menu so they reflect the
            // reset profile.
            SetupProfilesManagement();
            RefreshProfileAndCaptions(true); 
        }
        else
        {
            HomePanelPopupUtils.ShowResetProfileError();
        }
    }
    //---------- End Profiles Management (Delegate callbacks)----------//

    private void RefreshProfileAndCaptions(bool reloadCaptions)
    {
        RefreshProfileIfNeeded();

        if(reloadCaptions)
        {
            ReloadCaptions(Profile);
        }
    }

    /// <summary>
    /// Three cases: with no device or an uninitialized MappingManager, the selection is dropped;
    /// with a device but no Profile, the default is selected; otherwise the current selection is
    /// kept. Profile is then always read back from ProfilesManager.CurrentProfile and, if not null,
    /// highlighted in the list.
    /// </summary>
    private void RefreshProfileIfNeeded()
    {
        if(Controller == null || !MappingManager.IsInitialized)
        {
            ProfilesManager.DeselectCurrentProfile();
        }
        else if(Controller != null && Profile == null)
        {
            ProfilesManager.SelectDefaultProfile();
        }

        Profile = ProfilesManager.CurrentProfile;

        if(Profile != null)
        {
            profilesController.SelectProfile(Profile.Name, Profile.IsSlotProfile);
        }
    }

    private void CloseProfileMenu()
    {
        // Closes the menu only if it is open, after clearing the list selection.
        profilesController.DeselectProfile(true);
        if(profileMenuController.IsMenuOpened())
        {
            profileMenuController.HideMenu();
        }
    }
    //---------- End Profiles Management ----------//

    //---------- Maps ----------//
    private void ReloadControllerMaps()
    {
        // Pending loads are cancelled first so earlier loads no longer run against the new side or
        // profile. With no Profile, both images stay cancelled and nothing is reloaded.
        inFrontMappedImageComposer.CancelLoad();
        behindMappedImageComposer.CancelLoad();

        if(Profile == null)
        {
            return;
        }

        ControllerGeometryModel geometry = null;
        ControllerUtilities.ConvertToGeometry(Profile.Geography, out geometry);

        // The behind composer always shows the side opposite currentMainSide; for example, main
        // Back gives Front behind.
        ImageSide oppositeSide = currentMainSide == ImageSide.Front ? ImageSide.Back : ImageSide.Front;
        // Both loads report to ControllerMapLoaded, which acts only once the second one has
        // finished.
        inFrontMappedImageComposer.Load(Profile.MappingState.ProductCode, geometry, currentMainSide, MappedImageType.Full, ControllerMapLoaded);
        behindMappedImageComposer.Load(Profile.MappingState.ProductCode, geometry, oppositeSide, MappedImageType.Full, ControllerMapLoaded, true, true); // Force Background because always Small
    }

    private void ControllerMapLoaded()
    {
        // Called once per composer. Only the call that finds both composers idle rebuilds the
        // captions, so they are laid out once, over complete images.
        if(!inFrontMappedImageComposer.IsLoading() && !behindMappedImageComposer.IsLoading())
        {
            ReloadCaptions(Profile);
        }
    }

    private void ReloadCaptions(ProfileConfig profile)
    {
        if(inFrontMappedImageComposer.IsLoading() || behindMappedImageComposer.IsLoading())
        {
            // Into ControllerMapLoaded it will be called again and captions ill be loaded
            return;
        }

        ControlPair[] geographyPairs;
        // The button mapping pairs are computed once and shared by both caption managers.
        ProfileUtils.GetButtonMappingPairs(profile, out geographyPairs);

        // Which rule set each manager uses swaps with currentMainSide, so the in-front and behind
        // managers always get different sets.
        CaptionsDisplayRules captionsDisplayRulesFront = new CaptionsDisplayRules(DisplayArea.PositionRight, DisplayArea.PositionRight, DisplayArea.PositionLeft, DisplayArea.PositionLeft);
        CaptionsDisplayRules captionsDisplayRulesBack =  new CaptionsDisplayRules(DisplayArea.PositionAbove, DisplayArea.PositionBellow, DisplayArea.PositionBellow, DisplayArea.PositionAbove);

        Vector2 displacement = UnityEngine.Vector2.zero;

        inFrontMapCaptionsManager.Setup(inFrontMappedImageComposer,
            geographyPairs,
            currentMainSide == ImageSide.Front ? captionsDisplayRulesFront : captionsDisplayRulesBack,
            displacement, 
            CaptionLineStyle.Regular,
            CaptionsDisplayType.OnlyChanged,
            null);

        // The in-front captions are laid out first so their active positions can be passed to the
        // behind manager as its last argument.
        Vector2[] activeCaptionPositions;
        inFrontMapCaptionsManager.GetActiveCaptionsPositions(out activeCaptionPositions);

        behindMapCaptionsManager.Setup(behindMappedImageComposer,
            geographyPairs,
            currentMainSide == ImageSide.Front ? captionsDisplayRulesBack : captionsDisplayRulesFront,
            displacement, 
            CaptionLineStyle.Faded,
            CaptionsDisplayType.OnlyChanged,
            activeCaptionPositions);
    }
    //---------- End Maps ----------//

    //---------- Panel Navigation ---------//
    private void RefreshToNextController()
    {
        // Wraps around. With 3 devices and the current one at index 2, idx becomes 3, which is
        // greater than Length - 1 = 2, so it resets to 0.
        uint idx = MasterController.DevicesWatcher.GetDeviceIndex(Controller.SerialNumber);
        idx++;

        //Checking next index
        idx = (idx > (MasterController.DevicesWatcher.ConnectedDevices.Length - 1)) ? 0
                                                                                   : idx;

        Controller = MasterController.DevicesWatcher.ConnectedDevices[idx];
        RefreshPanel();
    }
    
    private void RefreshToPreviousController()
    {
        // Index 0 wraps to the last device (with 3 devices it becomes 2), uint.MaxValue maps to 0,
        // and any other index steps back by one.
        uint idx = MasterController.DevicesWatcher.GetDeviceIndex(Controller.SerialNumber);

        //Checking previous index
        idx = (idx == 0) ? (uint)(MasterController.DevicesWatcher.ConnectedDevices.Length - 1)
                         : (idx == uint.MaxValue ? 0 : idx - 1);
        
        Controller = MasterController.DevicesWatcher.ConnectedDevices[idx];
        RefreshPanel();
    }
    //------- End Panel Navigation --------//


    #region Actions

    #region Navigation Actions

    public void OnNavigateNextAction()
    {
        RefreshToNextController();
    }

    public void OnNavigatePreviousAction()
    {
        RefreshToPreviousController();
    }

    public bool HasPreviousNavigation()
    {
        // Because navigation wraps around, both directions are offered only when at least two
        // devices are connected.
        return MasterController.DevicesWatcher.HasConnectedDevices && 
            MasterController.DevicesWatcher.ConnectedDevices.Length > 1;
    }

    public bool HasNextNavigation()
    {
        return MasterController.DevicesWatcher.HasConnectedDevices && 
            MasterController.DevicesWatcher.ConnectedDevices.Length > 1;
    }

    public void OnSwitchControllerSideAction()
    {
        // Toggles the main side, swaps the sprites in the UI manager and reloads both composers
        // with the sides exchanged. Captions follow once loading ends.
        currentMainSide = currentMainSide == ImageSide.Front ? ImageSide.Back : ImageSide.Front;
        panelManager.SwitchSides(currentMainSide);
        ReloadControllerMaps();
    }

    #endregion // Navigation Actions

    #region Profiles Action
    public void OnProfileSelected(string profileName, bool isSlot)
    {
        profileMenuController.HideMenu();

        // The list highlights the choice before ProfilesManager confirms it;
        // OnSelectedProfileLoaded clears the highlight if loading returns null.
        profilesController.SelectProfile(profileName, isSlot);
        ProfilesManager.PerformProfileSelection(profileName, isSlot, OnSelectedProfileLoaded);
    }

    public void OnProfileOptionsAction(string profileName, bool isSlot)
    {
        // Works as a toggle. If the profile's secondary item is already active, the menu closes;
        // otherwise the profile is selected with options and the menu opens once it has loaded.
        if(profilesController.IsSecondaryActive(profileName))
        {
            CloseProfileMenu();
        }
        else
        {
            profilesController.SelectProfile(profileName, isSlot, true);
            ProfilesManager.PerformProfileSelection(profileName, isSlot, OnShowProfileOptionsProfileLoaded);
        }
    }

    public void OnCreateNewProfileAction()
    {
        profilesController.DeselectProfile(true);
        profileMenuController.ShowOrHideCreateProfileMenu();
    }

    public void CloseProfileMenuAction()
    {
        CloseProfileMenu();
    }

    public void CreateNewProfileAction(string profileName)
    {
        // The name is checked first, and the profile is selected only after SaveProfile succeeds.
        // A failed save reaches OnNewProfileSaveCompletion as null.
        ProfilesManager.ProfileError error = ProfilesManager.IsNewProfileNameValid(profileName);

        if(error == ProfilesManager.ProfileError.None) // No error
        {
            ProfileConfig newProfile = ProfilesManager.CreateNewProfile(profileName);
            ProfilesManager.SaveProfile(newProfile, delegate (bool success) {
                OnNewProfileSaveCompletion(success ? newProfile : null);
            });
        }
        else
        {
            HomePanelPopupUtils.ShowProfileNameError(error);
        }
    }

    public void DuplicateProfileAction(string profileName)
    {
        ProfilesManager.ProfileError error = ProfilesManager.IsNewProfileNameValid(profileName);
        
        if(error == ProfilesManager.ProfileError.None) // No error
        {
            // Copies the current Profile and renames the copy before saving, then selects it with
            // options once the save succeeds.
            ProfileConfig newProfile = Profile.Copy();
            newProfile.Rename(profileName);
            ProfilesManager.SaveProfile(newProfile, delegate (bool success) {
                OnDuplicateProfileSaveCompletion(success ? newProfile : null);
            });
        }
        else
        {
            HomePanelPopupUtils.ShowProfileNameError(error);
        }
    }

    public void LoadProfileOnSlotAction(int slotNumber)
    {
        uint profileNumber = (uint)slotNumber;
        // Device states are refreshed for the slot whether or not the load succeeded. On success,
        // the popup names the slot by the name GetSlotProfileName returns.
        ProfilesManager.LoadCustomProfileOnSlot(Profile, profileNumber, false, true, delegate (bool success) {
            MappingManager.RefreshOpenedDeviceStates(profileNumber, true, false);
            if(success)
            {
                ReloadCaptions(Profile);
                profilesController.ReloadPresets();
                HomePanelPopupUtils.ShowLoadProfileOnSlotSuccess(Profile.Name, ProfilesManager.GetSlotProfileName(profileNumber));
            }
            else
            {
                HomePanelPopupUtils.ShowLoadProfileOnSlotError();
            }
        });
    }

    public void RenameProfileAction(string newProfileName)
    {
        ProfilesManager.ProfileError error = ProfilesManager.IsNewProfileNameValid(newProfileName);
        if(error == ProfilesManager.ProfileError.None) // No error
        {
            // ProfilesManager supplies both the old and the new name, which are passed on
            // unchanged to the completion.
            ProfilesManager.RenameProfile(Profile, newProfileName, delegate (bool success, string oldPofileName, string currentProfileName) {
                OnRenameProfileCompletion(success, oldPofileName, currentProfileName); // No error, proceed
            });
        }
        else
        {
            HomePanelPopupUtils.ShowProfileNameError(error);
        }
    }

    public void ResetProfileAction()
    {
        string profileName = Profile.Name;

        // The confirmation is shown only when the list selection matches Profile; a mismatch logs
        // a warning and shows the reset error without asking.
        if(profilesController.IsSelected(profileName))
        {
            HomePanelPopupUtils.ShowResetConfirmation(ResetToDefaultConfirmationCallback);
        }
        else
        {
            Debug.LogWarning("WARNING : profiles not matching, this should not happen");
            HomePanelPopupUtils.ShowResetProfileError();
        }
    }

    public void DeleteProfileAction()
    {
        // The name is captured before confirming so OnProfileDeleted can compare it with Profile
        // after the deletion.
        string profileName = Profile.Name;

        HomePanelPopupUtils.ShowDeleteProfileConfirmation(profileName, delegate(bool deleteConfirmed) {
            if(deleteConfirmed)
            {
                ProfilesManager.DeleteProfile(Profile, delegate (bool success) {
                    OnProfileDeleted(success, profileName);
                });
            }
        });
    }

    /// <summary>
    /// Makes sure the export directory exists, serializes the current Profile and asks the user for
    /// a destination; cancelling gives an empty path and writes nothing.
    /// </summary>
    public void OnExportPresetAction()
    {
        string persistentPath = ProfileUtils.ExportStoreDirectory();
        if (!Directory.Exists(persistentPath))
        {
            Directory.CreateDirectory(ProfileUtils.ExportStoreDirectory());
        }

        ProfileConfig profileToExport = Profile;
        string info = ProfileUtils.ToJSON(profileToExport);

        StandaloneFileBrowser.SaveFilePanelAsync("Select profile destination", persistentPath, Profile.Name, "txt", (string path) =>
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            string cleanedInfo = "";
            string fileName = Path.GetFileName(path);
            //Store the filename correctly
            string cleanedFileName = Path.GetFileNameWithoutExtension(path);
            if (fileName != null)
            {
                // The JSON Name value is replaced with the chosen file name without its extension.
                // For example, profile Race saved as Drive.txt is written with "Name":"Drive".
                // Only that exact literal sequence is matched.
                cleanedInfo = info.Replace("\"Name\":\"" + profileToExport.Name + "\"", "\"Name\":\"" + cleanedFileName + "\"");
            }

            if (cleanedInfo != null)
            {
                File.WriteAllText(path, cleanedInfo);
            }
        });
    }

    /// <summary>
    /// The user picks one .txt file, starting on the Desktop. It is copied into the profile store
    /// under its own file name unless that name already exists there (name error popup) or
    /// CheckFileValid rejects it. RefreshPanel runs in every case that is not cancelled.
    /// </summary>
    public void OnImportPresetAction()
    {
        string fileName = "";
        ExtensionFilter[] extensions = new ExtensionFilter[] { new ExtensionFilter("Text Files", new string[] { "txt" }) };

        StandaloneFileBrowser.OpenFilePanelAsync("Select your preset file", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), extensions, false, (string[] paths) =>
        {
            if (paths == null || paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
            {
                return;
            }

            fileName = Path.GetFileName(paths[0]);
            if (File.Exists(Path.Combine(ProfileUtils.StoreDirectory(), fileName)))
            {
                HomePanelPopupUtils.ShowProfileNameError(ProfilesManager.ProfileError.ProfileNameExists);
            }
            else if (CheckFileValid(paths[0]))
            {
                File.Copy(paths[0], Path.Combine(ProfileUtils.StoreDirectory(), fileName));
            }
            else
            {
                Debug.Log("Invalid profile");
            }
            RefreshPanel();
        });
    }

    /// <summary>
    /// A text check only: the content must contain every listed key as a substring, and the first
    /// missing key stops the loop and rejects the file. The content is not parsed.
    /// </summary>
    private bool CheckFileValid(string fullFilePath)
    {
        StreamReader fileReader = new StreamReader(fullFilePath);
        string jsonContent = fileReader.ReadToEnd();
        fileReader.Close();
        string[] substringsToFind = {"Geography","LeftModuleType","Identifier","ControlId","NumAxisMappingStates", "LogicalOutMappingId", "PhysicalInButtonControlId"};
        bool isValidFile = true;
        for (int i = 0; i < substringsToFind.Length; i++)
        {
            if (!jsonContent.Contains(substringsToFind[i]))
            {
                isValidFile = false;
                break;
            }
        }
        if (!isValidFile)
        {
            Debug.Log("Invalid preset detected");
        }
        return isValidFile;
    }
    #endregion // Profiles Action

    #endregion // Panel Actions
}
