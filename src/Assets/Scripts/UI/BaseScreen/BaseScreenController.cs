/// <summary>
/// Created on 2019-02-07
/// 
/// Defines basic model/entry point of the app
/// </summary>

using static GarbenixEGMapper;
using UnityEngine;
using System;
using System.Linq;
using Utils;

/// <summary>
/// Abstract base for feature screens that holds the selected device (Controller) and profile,
/// tracks the device's connection state from the devices watcher, and drives the mapping manager.
/// Subclasses supply their screen type, options, setup and the save, rollback and reset actions.
/// Init must supply the delegate used to return home, and Prepare must set Controller and Profile
/// before the screen is shown, because most paths read them. ShowScreen subscribes to watcher
/// updates and activates the object, focus gain rebuilds the mapping manager, and HideScreen
/// unsubscribes and detaches. Leaving a feature screen goes through RequestScreenStateChangeAction,
/// which holds one pending answer callback and may ask the user to save or discard changes first.
/// </summary>
public abstract class BaseScreenController : MonoBehaviour, IMappingManager, ITransitionableItem {
        #region Abstract Delegate Methods declarations

        /// <summary>
        /// Each class must be able to declare its screen type
        /// </summary>
        /// <returns>CanvasMainPanelsEnum</returns>
        public abstract CanvasMainPanelsEnum GetScreenType();

        /// <summary>
        /// Actions to perform on SELECT button of "controller" OR "off-board" panel
        /// </summary>
        /// <returns>Feature Actions</returns>
        public abstract IFeatureSpecificActions GetFeatureActionsDelegate();

        /// <summary>
        /// Options available at the bottom of the screen
        /// </summary>
        /// <returns>Feature Options</returns>
        public abstract FeatureOption[] AvailableFeatureOptions();

        /// <summary>
        /// Specific setup for each controller screen
        /// </summary>
        public abstract void Setup();

        /// <summary>
        /// Makes [ChangingProperty] SAVE action, each feature will implement this method with its behavior
        /// </summary>
        /// <param name="showPopup">If true, action performer may show popup to notify user task has been performed</param>
        /// <param name="callback">Sends back action result (success or not) and the feature option performed</param>
        protected abstract void PerformMappingsSave(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback);

        /// <summary>
        /// Makes [ChangingProperty] ROLLBACK action, each feature will implement this method with its behavior
        /// </summary>
        /// <param name="showPopup">If true, action performer may show popup to notify user task has been performed</param>
        /// <param name="callback">Sends back action result (success or not) and the feature option performed</param>
        protected abstract void PerformMappingsRollback(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback);

        /// <summary>
        /// Makes [ChangingProperty] RESET action, each feature will implement this method with its behavior
        /// </summary>
        /// <param name="showPopup">If true, action performer may show popup to notify user task has been performed</param>
        /// <param name="callback">Sends back action result (success or not) and the feature option performed</param>
        protected abstract void PerformMappingsReset(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback);

        #endregion

        #region Sys Events

        /// <summary>
        /// Regaining focus rebuilds the mapping manager for the current Controller and Profile, and
        /// losing focus tears it down. PrepareMappingManager reads Controller.SerialNumber, so
        /// Prepare must have run before focus returns.
        /// </summary>
        protected virtual void OnApplicationFocus(bool hasFocus) {
                if (hasFocus) {
                        PrepareMappingManager();
                } else {
                        MappingManager.Deinitialize();
                }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Controller that should be in every feature screen setup
        /// </summary>
        /// <value>Controller data</value>
        public BaseDeviceModel Controller { get; protected set; }

        /// <summary>
        /// Profile navigated from HOME
        /// </summary>
        /// <value>Profile data</value>
        public ProfileConfig Profile { get; protected set; }


        /// <summary>
        /// Prepares initial data needed by the class for controller setup
        /// </summary>
        /// <param name="controllerParam">Data preparated in HomeController</param>
        /// <param name="profileParam">Data preparated in HomeController</param>
        public virtual void Prepare(BaseDeviceModel controllerParam, ProfileConfig profileParam) {
                Controller = controllerParam;
                Profile = profileParam;

                // With reset true the state comes straight from the current connection, so a
                // freshly prepared screen starts as Connected or Disconnected, not Reconnected.
                UpdateDeviceState(true);
        }

        /// <summary>
        /// Is called when it needs to turn on the screen
        /// </summary>
        /// <param name="screenLoadedCallback">Callback kept for the screen loading</param>
        public virtual void ShowScreen(Utils.DelegateUtils.CallbackBlock<bool> screenLoadedCallback) {
                // HideScreen removes this same handler, so the screen only hears watcher updates
                // while it is shown.
                if (MasterController.DevicesWatcher != null) {
                        MasterController.DevicesWatcher.onWatcherUpdateEvent += WatcherDidUpdate;
                }

                // This class only stores the callback and does not call it. Subclasses reach it
                // through the protected field.
                this.screenLoadedCallback = screenLoadedCallback;

                // The private ReloadMappingManager and WatcherDidUpdate both check
                // gameObject.activeSelf, so they only act once this activation has happened.
                gameObject.SetActive(true);
        }

        /// <summary>
        /// Performs tasks to leave the screen
        /// </summary>
        public virtual void HideScreen() {
                if (MasterController.DevicesWatcher != null) {
                        MasterController.DevicesWatcher.onWatcherUpdateEvent -= WatcherDidUpdate;
                }

                // This runs before deactivation because the private overload does nothing on an
                // inactive object. Passing false, false leaves the manager out of preview with no
                // listener.
                ReloadMappingManager(false, false);
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Each watcher update advances deviceState. For example, from Disconnected a returning
        /// device gives Reconnected, and the next update with it still present gives Connected.
        /// </summary>
        protected virtual void WatcherDidUpdate() {
                UpdateDeviceState(false);

                // Only a visible screen reacts to a disconnect: it clears manager state and
                // decides whether to offer reconnect-or-home. Every other case hides that popup.
                if (deviceState == DeviceState.Disconnected && gameObject.activeSelf) {
                        MappingManager.DeinitializeManagerState();

                        PerformReconnectCheck();
                } else {
                        PopupsPanelController.HideCustomPopup(PopupConstants.kCustomReconnectDeviceOrGoHome);
                }
        }

        /// <summary>
        /// This hook runs from OnMappingManagerReady after geography has been refreshed into
        /// Profile. It is empty here.
        /// </summary>
        protected virtual void Load() {
                // Load specific controller options
        }

        #endregion

        #region Override-able Methods

        /// <summary>
        /// Should hide options in bottom bar when there's not assigned devices
        /// </summary>
        public virtual bool ShouldHideUnavailableOptions() {
                // By default every bottom-bar option stays visible.
                return false;
        }

        /// <summary>
        /// Called whenever geography refreshed successfully
        /// </summary>
        protected virtual void OnGeographyRefreshSuccess() {
                PopupsPanelController.HideInvalidGeometryError();
        }

        /// <summary>
        /// Called whenever geography refreshed unsuccessfully
        /// </summary>
        protected virtual void OnGeographyRefreshFail() {
                // With no Controller no popup is shown. Otherwise the popup depends on whether the
                // watcher reports any connected device: a no-devices warning if none, an
                // invalid-geography error if some.
                bool hasDevice = MasterController.DevicesWatcher.HasConnectedDevices;

                if (Controller != null) {
                        if (!hasDevice) {
                                PopupsPanelController.ShowNoDevicesWarning();
                        } else {
                                PopupsPanelController.ShowInvalidGeographyError();
                        }
                }
        }

        #endregion

        #region Utils

        /// <summary>
        /// The delegate is used by OnScreenFatalError and OnGoHomeAction, so it must be set before
        /// any error popup or home action can fire.
        /// </summary>
        public void Init(IGeneralScreenOptions generalDelegate) {
                generalOptionsDelegate = generalDelegate;
        }

        protected void PreparePanelManager(BaseUIManager uiManager, IProfileSelectionDropwdown profileSelectionDropdownDelegate) {
                // The dropdown gets the combined slot and user profile names, with the current
                // profile's index selected (see GetProfileInfo).
                GetProfileInfo(out string[] profiles, out int selected);

                uiManager.Setup(Controller, profiles, selected, profileSelectionDropdownDelegate);
        }

        protected void PrepareMappingManager() {
                // The code treats uint.MaxValue as "device not found", as HasBeenUnplugged also
                // does.
                uint deviceIndex = MasterController.DevicesWatcher.GetDeviceIndex(Controller.SerialNumber);

                // On a failed lookup the method logs. It stays silent during a firmware update or
                // when the persistent panel already flags the controller as not detected.
                // Otherwise it shows an error whose button returns home.
                if (deviceIndex >= uint.MaxValue) {
                        Debug.LogWarning("BaseScreenController Warning ShowScreen controller index invalid");

                        if (SettingsPanelActionsHandler.isUpdatingFirmware == true) {
                                return;
                        }

                        if (!PersistentPanelController.controllerNotDetected) {
                                BaseScreenPopupUtils.ShowPrepareMappingManagerError(OnScreenFatalError);
                        }
                } else {
                        // The manager is rebound with this screen as listener, in preview mode for
                        // feature screens. OnMappingManagerReady runs only if previewing the
                        // profile on its slot succeeds.
                        ReloadMappingManager(LoadMappingManagerInPreview(), true);

                        uint preview_profile_number = ProfilesManager.GetPreviewProfileNumber(Profile);

                        if (MappingManager.PreviewProfileOnSlot(Profile, preview_profile_number)) {
                                OnMappingManagerReady();
                        } else {
                                // A failed preview follows the same suppression rules as a failed
                                // device lookup.
                                if (SettingsPanelActionsHandler.isUpdatingFirmware == true) {
                                        return;
                                }

                                if (!PersistentPanelController.controllerNotDetected) {
                                        BaseScreenPopupUtils.ShowPrepareMappingManagerError(OnScreenFatalError);
                                }
                        }
                }
        }

        protected void OnMappingManagerReady() {
                // Geography is written into Profile before the subclass Load runs, so Load sees
                // the current layout.
                RefreshGeography(Profile);
                Load();
        }

        /// <summary>
        /// With no Controller this overload clears manager state. Otherwise it binds to the device
        /// with the default preview number 0, preview off and this as listener. It skips the
        /// activeSelf check and DropMappings of the private overload.
        /// </summary>
        protected void ReloadMappingManager() {
                if (Controller == null) {
                        MappingManager.DeinitializeManagerState();
                        return;
                }
                MappingManager.UpdateManagerState(MasterController.DevicesWatcher.GetDeviceIndex(Controller.SerialNumber), defaultPreviewProfileNumber, false, this);
        }

        /// <summary>
        /// With reset false the transitions are as follows. Not connected now gives Disconnected.
        /// Connected now after Disconnected gives Reconnected. Connected now after Connected or
        /// Reconnected gives Connected.
        /// </summary>
        public void UpdateDeviceState(bool reset) {
                // Update state for device check
                bool connected = MasterController.DevicesWatcher.IsDeviceConnected(Controller);

                if (reset) {
                        deviceState = connected ? DeviceState.Connected : DeviceState.Disconnected;
                } else {
                        deviceState = connected ? (deviceState == DeviceState.Disconnected ? DeviceState.Reconnected : DeviceState.Connected) : DeviceState.Disconnected;
                }
        }

        protected void OnLoadFailed() {
                // Dismissing the load error returns home through OnScreenFatalError.
                BaseScreenPopupUtils.ShowLoadError(OnScreenFatalError);
        }

        /// <summary>
        /// Slot names come first, then user profile names, and either source may be null. The
        /// selected index is -1 with no names, 0 if nothing matches, and otherwise the first match.
        /// For example, slots ["A","B"] and user ["C"] with Profile.Name "C" give ["A","B","C"] and
        /// index 2.
        /// </summary>
        protected void GetProfileInfo(out string[] profileNames, out int selectedIndex) {
                var slotNames = ProfilesManager.GetSlotNames();
                ProfilesManager.GetProfileNames(out string[] userProfileNames);

                if (slotNames != null && userProfileNames != null) {
                        profileNames = slotNames.Concat(userProfileNames).ToArray();
                } else if (slotNames != null) {
                        profileNames = slotNames;
                } else if (userProfileNames != null) {
                        profileNames = userProfileNames;
                } else {
                        profileNames = null;
                }

                selectedIndex = profileNames != null ? 0 : -1;
                // The ?? 0 bound skips the loop when the list is null. Profile must be non-null
                // whenever there are names.
                for (int x = 0; x < (profileNames?.Length ?? 0); x++) {
                        if (profileNames[x] == Profile.Name) {
                                selectedIndex = x;
                                break;
                        }
                }
        }

        protected void RefreshGeography(ProfileConfig profile) {
                // The geography is read from the currently opened device. On success it is copied
                // into profile when one is given, and the success hook runs even when profile is
                // null.
                DALDELIOUtils.GetOpenedDeviceGeography(out bool success, out TM_ESWAP_PRO_MODULE_GEOGRAPHY apiGeography);

                if (success) {
                        if (profile != null) {
                                profile.UpdateGeography(apiGeography);
                        }

                        OnGeographyRefreshSuccess();
                } else {
                        OnGeographyRefreshFail();
                }
        }

        protected void RefreshSelectedDevice() {
                // With devices present, the current Controller is kept unless none is selected or
                // it is no longer indexed; in that case the first connected device is taken. With
                // no devices, Controller is cleared and a custom popup is hidden.
                bool hasDevices = MasterController.DevicesWatcher != null && MasterController.DevicesWatcher.HasConnectedDevices;

                if (hasDevices) {
                        if (!HasSelectedDevice || HasBeenUnplugged) {
                                Controller = MasterController.DevicesWatcher.ConnectedDevices[0];
                        }
                } else {
                        if (!hasDevices) {
                                Controller = null;
                                PopupsPanelController.HideCustomPopup(1007);
                        }
                }
        }

        protected bool HasSelectedDevice {
                get {
                        return Controller != null;
                }
        }

        protected bool HasBeenUnplugged {
                get {
                        // The device counts as unplugged when one is selected but the watcher no
                        // longer returns an index for its serial.
                        return HasSelectedDevice && MasterController.DevicesWatcher.GetDeviceIndex(Controller.SerialNumber) == uint.MaxValue;
                }
        }

        protected void OnProfileSelectedFromDropdown(string selectedProfileName) {
                // Mappings are dropped and the new profile loaded only when the pending-changes
                // gate answers true. A false answer changes nothing.
                RequestScreenStateChangeAction((continueTransition) => {
                        if (continueTransition) {
                                MappingManager.DropMappings();

                                OnProfileSelected(selectedProfileName);
                        }
                });
        }

        protected void OnProfileSelected(string selectedProfileName) {
                // The name decides whether a slot profile or a user profile is selected.
                // OnProfileLoaded receives the result.
                bool isSlotName = ProfilesManager.IsSlotProfileName(selectedProfileName);

                ProfilesManager.PerformProfileSelection(selectedProfileName, isSlotName, OnProfileLoaded);
        }

        protected void OnProfileLoaded(ProfileConfig loadedProfile) {
                // Geography is refreshed here and again in OnMappingManagerReady if the preview
                // succeeds.
                Profile = loadedProfile;
                RefreshGeography(Profile);
                PrepareMappingManager();
        }

        private void ReloadMappingManager(bool preview, bool setAsListener) {
                // Nothing happens on an inactive screen or with no Controller. A device that is
                // not found clears manager state. Otherwise pending mappings are dropped and the
                // manager is rebound to the device index and the profile's preview slot.
                if (gameObject.activeSelf) {
                        if (Controller == null) {
                                return;
                        }

                        uint deviceIndex = MasterController.DevicesWatcher.GetDeviceIndex(Controller.SerialNumber);
                        if (deviceIndex >= uint.MaxValue) {
                                MappingManager.DeinitializeManagerState();
                                return;
                        }

                        MappingManager.DropMappings();
                        uint preview_profile_number = ProfilesManager.GetPreviewProfileNumber(Profile);
                        // When setAsListener is false the manager gets null, so this screen stops
                        // receiving its callbacks.
                        MappingManager.UpdateManagerState(deviceIndex, preview_profile_number, preview, setAsListener ? this : null);
                }
        }

        void OnScreenFatalError() {
                // Every error popup that returns home ends here.
                generalOptionsDelegate.ReturnHome();
        }

        bool LoadMappingManagerInPreview() {
                // None, Home and Settings load the manager outside preview, and every other screen
                // type loads it in preview.
                switch (GetScreenType()) {
                        case CanvasMainPanelsEnum.None:
                        case CanvasMainPanelsEnum.HomePanel:
                        case CanvasMainPanelsEnum.SettingsPanel:
                                return false;
                }

                return true;
        }

        #endregion

        #region General Events

        private void PerformReconnectCheck() {
                // The reconnect-or-home popup appears only when ShouldShowReconnect holds.
                // Otherwise any copy of it is hidden.
                if (ShouldShowReconnect()) {
                        BaseScreenPopupUtils.ShowReconnectOrGoHomeWarning(OnGoHomeAction);
                } else {
                        PopupsPanelController.HideCustomPopup(PopupConstants.kCustomReconnectDeviceOrGoHome);
                }
        }

        bool ShouldShowReconnect() {
                // All three conditions must hold: the screen is a feature panel, some device is
                // connected, and the watcher reports that Controller changed.
                return CanvasUIManager.PanelIsFeature(GetScreenType())
                        && MasterController.DevicesWatcher.HasConnectedDevices
                        && MasterController.DevicesWatcher.DidControllerChange(Controller);
        }

        private void OnGoHomeAction() {
                // Unsaved mappings are discarded and a device is reselected (possibly the first
                // connected one) before returning home.
                MappingManager.DropMappings();
                RefreshSelectedDevice();
                generalOptionsDelegate.ReturnHome();
        }

        #endregion

        #region Screen Transition

        public void OnTransitionRequest(Utils.DelegateUtils.CallbackBlock<bool> callback) {
                // Outside transitions go through the same pending-changes gate as the profile
                // dropdown.
                RequestScreenStateChangeAction(callback);
        }

        protected void RequestScreenStateChangeAction(Utils.DelegateUtils.CallbackBlock<bool> callback) {
                // The callback is held in a single field, so a new request before the answer
                // replaces the earlier one.
                actionRequestResponseCallback = callback;

                bool shouldRequestAction = CanvasUIManager.PanelIsFeature(GetScreenType());
                bool hasChanges = ProfileUtils.ProfileHasChangesFromPreview(ProfilesManager.GetPreviewProfileNumber(Profile), Profile);

                // If controllers sides were changed, force a save to update preview
                if (Profile.left || Profile.right) {
                        // The side flags are cleared at once, before the user answers, so a side
                        // change counts as a pending change only for this request.
                        Profile.left = Profile.right = false;
                        hasChanges = true;
                }

                // The user is asked only on a feature panel with changes. Every other case answers
                // true at once.
                if (shouldRequestAction && hasChanges) {
                        BaseScreenPopupUtils.ShowPendingChangesPopup(OnPendingChangesResponse);
                } else {
                        ReturnActionRequestResponse(true);
                }
        }

        protected void ReturnActionRequestResponse(bool continueTransition) {
                if (actionRequestResponseCallback != null) {
                        // The callback is invoked once and then cleared, so later responses do
                        // nothing until a new request is made.
                        actionRequestResponseCallback(continueTransition);
                        actionRequestResponseCallback = null;
                }
        }

        private void OnPendingChangesResponse(bool saveChanges) {
                // The popup reports true for its Save button. Either action runs without its own
                // popup and reports to DidPerformAction.
                if (saveChanges) {
                        PerformMappingsSave(false, DidPerformAction);
                } else {
                        PerformMappingsRollback(false, DidPerformAction);
                }
        }

        private void DidPerformAction(bool success, FeatureOption featureOption) {
                Profile.left = Profile.right = false;
                if (!success && featureOption == FeatureOption.Save) {
                        BaseScreenPopupUtils.ShowMappingError();
                }
                // A successful action continues. A failed Save shows an error and answers false,
                // so the screen stays. A failed rollback still answers true. For example, (false,
                // Save) gives false and (false, other) gives true.
                ReturnActionRequestResponse(success || featureOption != FeatureOption.Save);
        }

        #endregion

        #region Interface Callbacks

        public virtual void OnMappingManagerInitFailed() {
                // Init failures are not reported while a firmware update is in progress.
                if (SettingsPanelActionsHandler.isUpdatingFirmware == true) {
                        return;
                }

                PopupsPanelController.ShowSDKInitFailed();
        }

        public virtual void OnControlDidChange(TM_NOTIFICATION_CONTROL_CHANGE notification) {
                // Optional override-able
        }

        public virtual void OnGeographyDidChange() {
                // Geography changes reported by the manager are copied into the current Profile.
                RefreshGeography(Profile);
        }
        #endregion

        #region Protected/private properties/methods

        // Device Connection State
        protected enum DeviceState {
                Connected,
                Disconnected,
                Reconnected
        }

        /// <summary>
        /// This is written only by UpdateDeviceState and read by WatcherDidUpdate.
        /// </summary>
        protected DeviceState deviceState;
        IGeneralScreenOptions generalOptionsDelegate;
        Utils.DelegateUtils.CallbackBlock<bool> actionRequestResponseCallback;
        protected Utils.DelegateUtils.CallbackBlock<bool> screenLoadedCallback;

        /// <summary>
        /// This slot number is used only by the parameterless ReloadMappingManager.
        /// </summary>
        const uint defaultPreviewProfileNumber = 0;

        public static SettingsPanelActionsHandler panelActionsHandler;
        #endregion
}
