/*
 * Screen controller for button remapping: it wires the button grid, the options list, two image
 * composers for the front and back of the controller, and the Save, Reset and Rollback actions to
 * MappingManager. Selecting a grid pair arrives as OnDidChangeButtonState and opens the options
 * list. Choosing an entry there comes back through DidSelectButton and becomes a
 * MappingManager.MapButtons call from the selected physical button to the chosen logical one.
 * After a successful change the grid is reloaded from the current mapping pairs, both images are
 * redrawn, and pairs that MappingManager reports as invalid are highlighted again. Optional
 * buttons are toggled through OnDidChangeOptionalState, which maps them to Disabled or to a
 * default button picked from the profile dropdown's caption.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Setup reads the actions handler through GetComponent and may fill the UI manager the same way,
/// so both components must sit on this GameObject.
/// </summary>
[RequireComponent(typeof(MappingPanelUIManager))]
[RequireComponent(typeof(MappingPanelActionsHandler))]

//==============================================================================
public class MappingPanelController : BaseScreenController, IMappingPanelActions,
    IMappingButtonsActions, IMappingManager,
    IFeatureSpecificActions, IProfileSelectionDropwdown,IMapButtonsList
{
    public MappingPanelUIManager panelManager;
    public MappingButtonsPanelHandler buttonsHandler;
    public MappedImageComposer frontMappedImageComposer;
    public MappedImageComposer backMappedImageComposer;
    public MapButtonsList buttonsList;
    /// <summary>
    /// Shown while the options list is open and switched off only in the hide-completion callback.
    /// </summary>
    public GameObject selectionOverlay;
    /// <summary>
    /// Its caption text picks the default target when an optional button is switched on; dropdown
    /// selection events are matched against panelManager.profileDropdown instead.
    /// </summary>
    public ProfileSelectionDropwdown profileDropdown;
    //==========================================================================
    #region BaseScreenController Overrides
    public override CanvasMainPanelsEnum GetScreenType()
    {
        return CanvasMainPanelsEnum.MappingPanel;
    }

    //--------------------------------------------------------------------------
    public override IFeatureSpecificActions GetFeatureActionsDelegate()
    {
        return this;
    }

    //--------------------------------------------------------------------------
    public override FeatureOption[] AvailableFeatureOptions()
    {
        return new FeatureOption[]{
            FeatureOption.Reset,
            FeatureOption.Rollback,
            FeatureOption.Save
        };
    }

    //--------------------------------------------------------------------------
    public override void Setup()
    {
        GetComponent<MappingPanelActionsHandler>().PanelDelegate = this;
        // A reference set in the inspector is kept; GetComponent fills it only when it is unset.
        if (panelManager == null)
        {
            panelManager = GetComponent<MappingPanelUIManager>();
        }

        buttonsList.Setup(this);
    }

    //--------------------------------------------------------------------------
    public override void ShowScreen(Utils.DelegateUtils.CallbackBlock<bool> screenLoadedCallback)
    {
        base.ShowScreen(screenLoadedCallback);
        // Any list left open from an earlier visit is closed without animation before the panel
        // and the mapping manager are prepared.
        HideMapOptions(false);
        PreparePanelManager(panelManager, this);
        PrepareMappingManager();
    }

    //--------------------------------------------------------------------------
    public override void HideScreen()
    {
        // An already inactive screen returns early, so Clear does not run on a panel that is not
        // showing.
        if (!gameObject.activeSelf)
        {
            return;
        }

        base.HideScreen();
        Clear();
    }

    //--------------------------------------------------------------------------
    public override bool ShouldHideUnavailableOptions()
    {
        return true;
    }

    //--------------------------------------------------------------------------
    protected override void PerformMappingsSave(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        // The open selection is closed first; an invalid preview shows the error popup and
        // highlights the offending pairs, and the callback is handed on only when the preview is
        // valid.
        buttonsHandler.DeselectCurrent();
        if (MappingManager.IsPreviewValid() == false)
        {
            OnInvalidMappingConfiguration();
        }
        else
        {
            FeatureScreensSaveManager.SaveMappings(
                ProfilesManager.GetPreviewProfileNumber(Profile),
                Profile,
                showPopup,
                callback);
        }
    }

    //--------------------------------------------------------------------------
    protected override void PerformMappingsRollback(bool showPopup, Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        buttonsHandler.DeselectCurrent();

        // The callback reports the result of DropMappings, and the profile is previewed on its
        // slot again whatever that result is.
        bool success = MappingManager.DropMappings();
        MappingManager.PreviewProfileOnSlot(Profile,
            ProfilesManager.GetPreviewProfileNumber(Profile));

        if (callback != null)
        {
            callback(success, FeatureOption.Rollback);
        }
    }

    //--------------------------------------------------------------------------
    protected override void PerformMappingsReset(bool showPopup,
        Utils.DelegateUtils.CallbackBlock<bool, FeatureOption> callback = null)
    {
        // The open selection is closed before the reset manager takes over, and the callback goes
        // straight to it.
        buttonsHandler.DeselectCurrent();

        FeatureScreensResetManager.ResetMappingsMappingScreen(
            ProfilesManager.GetPreviewProfileNumber(Profile),
            Profile,
            callback);
    }

    //--------------------------------------------------------------------------
    protected override void WatcherDidUpdate()
    {
        base.WatcherDidUpdate();

        // After a reconnect the mapping manager is prepared again, just as in ShowScreen.
        if (deviceState == DeviceState.Reconnected)
        {
            PrepareMappingManager();
        }
    }

    //--------------------------------------------------------------------------
    protected override void Load()
    {
        buttonsHandler.Setup(this, Profile);
        // screenLoadedCallback is invoked right after the image loads are started, not from
        // ImageMapperLoaded.
        RefreshMap();

        screenLoadedCallback?.Invoke(true);
    }

    //--------------------------------------------------------------------------
    protected override void OnGeographyRefreshSuccess()
    {
        base.OnGeographyRefreshSuccess();
        // A fresh geography can add or remove modules, so both images are redrawn, and
        // ImageMapperLoaded then reloads the grid.
        RefreshMap();
    }

    //--------------------------------------------------------------------------
    protected override void OnGeographyRefreshFail()
    {
        base.OnGeographyRefreshFail();
        // A failed geography refresh closes the options list with the default animation.
        HideMapOptions();
    }

    //--------------------------------------------------------------------------
    #endregion // end BaseScreenController Overrides

    //==========================================================================
    #region Private Functions
    private void Clear()
    {
        // Leaves the grid with no selection and no delegate, empties the panel manager and hides
        // the modules on both images.
        buttonsHandler.Clear();
        panelManager.Setup(null, null, 0, null);
        frontMappedImageComposer.ShowModules(false);
        backMappedImageComposer.ShowModules(false);
    }

    //--------------------------------------------------------------------------
    private void MapFromControllerPressIfNeeded(ControllerButtonType toButton)
    {
        // Acts only while a grid pair is selected and the list choice is known; the selected
        // physical button is the source and the list choice becomes its logical target.
        if (buttonsHandler.HasSelectedItem && toButton != ControllerButtonType.Unknown)
        {
            var fromButton = buttonsHandler.GetSelectedType();
            PerformMapping(fromButton, toButton);
        }
    }

    //--------------------------------------------------------------------------
    private void PerformMapping(ControllerButtonType physicalType, ControllerButtonType logicalType)
    {
        // Deselecting first closes the options list whatever the outcome of the mapping.
        buttonsHandler.DeselectCurrent();

        // On failure the grid and images keep their old state and an error popup appears; on
        // success both are rebuilt from MappingManager, and invalid highlights are recomputed in
        // both cases.
        if (!MappingManager.MapButtons(physicalType, logicalType))
        {
            BaseScreenPopupUtils.ShowMappingError();
        }
        else
        {
            buttonsHandler.ReloadButtonHandlers(Profile);
            RefreshMap();
        }

        RefreshInvalidMappingConfiguration();
    }

    //--------------------------------------------------------------------------
    private void OnFeatureActionCompletion(bool success, FeatureOption featureOption)
    {
        // Save, Reset and Rollback all report here; only a successful result reloads the grid and
        // redraws the images.
        if (success)
        {
            buttonsHandler.ReloadButtonHandlers(Profile);
            RefreshMap();
        }
    }

    //--------------------------------------------------------------------------
    private void OnInvalidMappingConfiguration()
    {
        // Show Invalid Popup
        PopupsPanelController.ShowInvalidMappingPreviewError(new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>((button, popupID) =>
        {
            // Only the invalid-preview popup's own ID closes it.
            if (popupID == PopupConstants.kErrorInvalidMappingPreview)
            {
                PopupsPanelController.HideInvalidMappingPreviewError();
            }
        }));

        RefreshInvalidMappingConfiguration();
    }

    //--------------------------------------------------------------------------
    private void RefreshInvalidMappingConfiguration()
    {
        HashSet<ControlPair> invalidMappingPairs;
        // The set is handed on as returned; a null set leaves every simple button in its normal
        // state.
        MappingManager.GetInvalidMappingPairs(out invalidMappingPairs);
        buttonsHandler.HighlightInvalid(ref invalidMappingPairs);
    }

    //--------------------------------------------------------------------------
    private void ShowMapOptions(ControllerButtonType currentLogicalButtonType, RectTransform senderRTransf)
    {
        selectionOverlay.SetActive(true);

        // The current logical target is removed so the list does not offer it again; Remove does
        // nothing when it is absent.
        List<ControllerButtonType> validOptions = ControllerUtilities.GetMappableTypes();
        validOptions.Remove(currentLogicalButtonType);

        buttonsList.ShowOptions(validOptions?.ToArray(), senderRTransf, null);

        // Apply clipping if needed
        SpecificPosition buttonListClipping = ConvertClipPosition(buttonsList.CurrentClipPosition);
        if (buttonListClipping != SpecificPosition.Unspecified)
        {
            buttonsHandler.ApplyClipping(buttonListClipping);
        }
    }

    //--------------------------------------------------------------------------
    private void HideMapOptions(bool animated = true)
    {
        // Overlay and highlight cleanup wait for the hide callback, DidHideMapOptions.
        buttonsList.HideOptions(animated, new Utils.DelegateUtils.CallbackBlock(DidHideMapOptions));
    }

    //--------------------------------------------------------------------------
    private void DidHideMapOptions()
    {
        // Doing this on callback to preventing tap trigger events (ghosting)
        RefreshInvalidMappingConfiguration();
        selectionOverlay.SetActive(false);
    }

    //--------------------------------------------------------------------------
    private SpecificPosition ConvertClipPosition(SpecificPosition optionsListClipPosition)
    {
        // Maps the list's clip corner to the corner the selected pair clips: TopLeft or TopRight
        // gives BottomRight, BottomLeft or BottomRight gives TopRight, and anything else gives
        // Unspecified, which ShowMapOptions treats as no clipping.
        switch (optionsListClipPosition)
        {
            case SpecificPosition.TopRight:
            case SpecificPosition.TopLeft:
                return SpecificPosition.BottomRight;
            case SpecificPosition.BottomRight:
            case SpecificPosition.BottomLeft:
                return SpecificPosition.TopRight;
            default:
                return SpecificPosition.Unspecified;
        }
    }

    //--------------------------------------------------------------------------
    private void RefreshMap()
    {
        ControllerGeometryModel geometryModel;
        // Both composers draw from the same geometry model and product code, and each calls
        // ImageMapperLoaded when it finishes.
        ControllerUtilities.ConvertToGeometry(Profile.Geography, out geometryModel);

        frontMappedImageComposer.Load(
            Profile.MappingState.ProductCode, geometryModel,
            ImageSide.Front, MappedImageType.Full,
            ImageMapperLoaded, false, false);

        backMappedImageComposer.Load(
            Profile.MappingState.ProductCode, geometryModel,
            ImageSide.Back, MappedImageType.Full,
            ImageMapperLoaded, false, false);
    }

    //--------------------------------------------------------------------------
    private void ImageMapperLoaded()
    {
        // Each composer calls back on its own; the grid and highlights are reloaded only from a
        // call made when neither composer is still loading.
        if (frontMappedImageComposer.IsLoading() || backMappedImageComposer.IsLoading())
        {
            return;
        }

        buttonsHandler.ReloadButtonHandlers(Profile);
        RefreshInvalidMappingConfiguration();
    }

    //--------------------------------------------------------------------------
    private void ShowButtonMappingNotPossiblePopup()
    {
        string title = LocalizationManager.GetLocalizedValue("Mapping not possible", false);
        string message = LocalizationManager.GetLocalizedValue("", false);

        // The popup is shown under the settings error ID that PopupCallback closes.
        PopupsPanelController.ShowErrorPopup(new Utils.DelegateUtils.CallbackBlock<PopupButtonType, int>(PopupCallback),
           title, message, true, PopupConstants.kErrorSettings);
    }

    //--------------------------------------------------------------------------
    private void PopupCallback(PopupButtonType type, int id)
    {
        // Any error ID closes the popup shown under kErrorSettings.
        if (PopupUtils.IsErrorID(id))
        {
            PopupsPanelController.HideErrorPopup(PopupConstants.kErrorSettings);
        }
    }
    #endregion // end Private Functions

    //==========================================================================
    #region IMappingPanelActions
    public void OnForegroundOverlayTap()
    {
        // A tap outside closes the current selection, which in turn hides the options list through
        // OnDidChangeButtonState.
        buttonsHandler.DeselectCurrent();
    }
    #endregion // end IMappingPanelActions

    //==========================================================================
    #region IMappingButtonsActions
    public void OnDidChangeButtonState(
        ControllerButtonType physicalButtonType,
        ControllerButtonType currentLogicalButtonType,
        bool selectionState,
        RectTransform senderRTransf)
    {
        // true comes from a pair becoming selected through OnPhysicalButtonAction; false comes
        // from DeselectCurrent.
        if (selectionState)
        {
            ShowMapOptions(currentLogicalButtonType, senderRTransf);
        }
        else
        {
            HideMapOptions();
        }
    }

    //--------------------------------------------------------------------------
    public void OnDidChangeOptionalState(ControllerButtonType optionalType, bool selectionState)
    {
        // Unmap logical button
        string selection = profileDropdown.dropdown.captionText.text;
        // Switching off maps the button to Disabled; switching on picks a target by enum name and
        // dropdown caption: with caption "PROFILE 2", M1 to M4 go to L1, R1, L2, R2, and otherwise
        // to Cross, Circle, Square, Triangle, so switching on M3 under another caption maps it to
        // Square.
        if (selectionState == false)
        {
            PerformMapping(optionalType, ControllerButtonType.Disabled);
        }
        else
        {
            switch (optionalType.ToString())
            {
                case "M1":
                    if (selection == "PROFILE 2")
                    {
                        PerformMapping(optionalType, ControllerButtonType.L1);
                    }
                    else
                    {
                        PerformMapping(optionalType, ControllerButtonType.Cross);
                    }
                    break;
                case "M2":
                    if (selection == "PROFILE 2")
                    {
                        PerformMapping(optionalType, ControllerButtonType.R1);
                    }
                    else
                    {
                        PerformMapping(optionalType, ControllerButtonType.Circle);
                    }
                    break;
                case "M3":
                    if (selection == "PROFILE 2")
                    {
                        PerformMapping(optionalType, ControllerButtonType.L2);
                    }
                    else
                    {
                        PerformMapping(optionalType, ControllerButtonType.Square);
                    }
                    break;
                case "M4":
                    if (selection == "PROFILE 2")
                    {
                        PerformMapping(optionalType, ControllerButtonType.R2);
                    }
                    else
                    {
                        PerformMapping(optionalType, ControllerButtonType.Triangle);
                    }
                    break;
                // Any other optional type switched on keeps its mapping unchanged.
                default:
                    break;

            }
        }
    }
    #endregion // end IMappingButtonsActions

    //==========================================================================
    #region BaseScreenController Overrides
    public override void OnControlDidChange(GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE notification)
    {
        //Skip notifications that are meant for other screens
    }
    #endregion // end BaseScreenController Overrides
    //==========================================================================
    #region IFeatureSpecificActions
    public void OnSaveAction()
    {
        // Each feature action routes its result to OnFeatureActionCompletion, which reloads the
        // grid and images on success.
        PerformMappingsSave(true, OnFeatureActionCompletion);
    }

    //--------------------------------------------------------------------------
    public void OnResetAction()
    {
        PerformMappingsReset(true, OnFeatureActionCompletion);
    }

    //--------------------------------------------------------------------------
    public void OnDuplicateAction()
    {
    }

    //--------------------------------------------------------------------------
    public void OnRollbackAction()
    {
        PerformMappingsRollback(true, OnFeatureActionCompletion);
    }
    #endregion // end IFeatureSpecificActions

    //==========================================================================
    #region IProfileSelectionDropwdown
    public void ProfileDropdownDidSelectOption(ProfileSelectionDropwdown dropdown, string selectedProfileName)
    {
        // Events from any other dropdown are ignored.
        if (dropdown != panelManager.profileDropdown)
        {
            return;
        }

        OnProfileSelectedFromDropdown(selectedProfileName);
    }
    #endregion // IProfileSelectionDropwdown

    //==========================================================================
    #region IMapButtonsList
    public void DidSelectButton(ControllerButtonType buttonType)
    {
        // A list selection maps only while a grid pair is selected.
        MapFromControllerPressIfNeeded(buttonType);
    }
    #endregion // IMapButtonsList
}
