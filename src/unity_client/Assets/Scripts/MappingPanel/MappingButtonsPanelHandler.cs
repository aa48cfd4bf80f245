/*
 * Drives the grid of physical-to-logical button pair widgets on the mapping screen. On Awake it
 * collects MappingPairHandler components from the children of the configured parent transforms and
 * sorts them into a simple set and an optional set. Setup or ReloadButtonHandlers then reads the
 * current mapping pairs from MappingManager and shows or hides module-dependent buttons from the
 * profile geography. It then fills each handler with icon or text items for its physical button
 * and its mapped logical button. Child handlers call back through OnPhysicalButtonAction and
 * OnOptionButtonAction; the class keeps one selected handler in a single field and forwards
 * selection changes to the IMappingButtonsActions delegate, which opens or closes the options
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

//==============================================================================
public class MappingButtonsPanelHandler : MonoBehaviour, IMappingPairHandler, IOptionalMappingPairHandler
{
    /// <summary>
    /// Parents whose direct children carry the pair handlers; several layouts can be listed, and
    /// all their children end up in the same two sets.
    /// </summary>
    public Transform[] buttonsParentTransf;
    /// <summary>
    /// Receives selection and optional-toggle notifications; it is null until Setup and again after
    /// Clear, so every call to it is null-conditional.
    /// </summary>
    private IMappingButtonsActions actionsHandler;

    /// <summary>
    /// Filled once in Awake; optional handlers are kept apart because their Setup takes an extra
    /// selected flag and they report an on/off option through OnOptionButtonAction.
    /// </summary>
    private HashSet<MappingPairHandler> simpleButtonHandlers;
    private HashSet<OptionalMappingPairHandler> optionalButtonHandlers;
    /// <summary>
    /// The one pair whose options list is open, or null when nothing is selected; HasSelectedItem
    /// and GetSelectedType read it.
    /// </summary>
    private MappingPairHandler selectedPairHandler;

    //--------------------------------------------------------------------------
    private void Awake()
    {
        // Handlers are collected only here; later Setup and ReloadButtonHandlers calls reuse the
        // same sets and only refresh what each handler shows.
        PopulateButtonHandlers();
    }

    //--------------------------------------------------------------------------
    public void Setup(IMappingButtonsActions actionsHandler, ProfileConfig profile)
    {
        this.actionsHandler = actionsHandler;
        // The delegate is stored first so it is in place for any later button action from the
        // handlers set up here.
        ReloadButtonHandlers(profile);
    }

    //--------------------------------------------------------------------------
    public void Clear()
    {
        // Drops the selection and the delegate without notifying anyone, then clears each handler;
        // the sets themselves stay filled for the next Setup.
        selectedPairHandler = null;
        actionsHandler = null;
        if (simpleButtonHandlers != null)
        {
            foreach (var button in simpleButtonHandlers)
            {
                button.Clear();
            }
        }
        if (optionalButtonHandlers != null)
        {
            foreach (var button in optionalButtonHandlers)
            {
                button.Clear();
            }
        }
    }

    //--------------------------------------------------------------------------
    public void ReloadButtonHandlers(ProfileConfig profile)
    {
        ControlPair[] mappings;
        MappingManager.GetCurrentMappingPairs(out mappings);
        // Module visibility is applied before the pairs are filled; hidden handlers are still set
        // up with their current mapping.
        RefreshButtonAvailability(profile.Geography);

        SetupSimplePairs(ref mappings);
        SetupOptionalPairs(ref mappings);
    }

    //--------------------------------------------------------------------------
    public void HideButtons(ControllerButtonType[] physicalButtonTypes)
    {
        // A null array makes the comparison against a null length false, so nothing is hidden; a
        // type with no handler is skipped by the null-conditional.
        for (int i = 0; i < physicalButtonTypes?.Length; i++)
        {
            ControllerButtonType physicalButtonType = physicalButtonTypes[i];
            GetHandler(physicalButtonType)?.gameObject.SetActive(false);
        }
    }

    //==========================================================================
    #region Getters/Setter
    public bool HasSelectedItem
    {
        get
        {
            return (selectedPairHandler != null);
        }
    }

    //--------------------------------------------------------------------------
    public ControllerButtonType GetSelectedType()
    {
        if (selectedPairHandler != null)
        {
            return selectedPairHandler.physicalButtonType;
        }
        // Unknown stands for no selection; MapFromControllerPressIfNeeded checks HasSelectedItem
        // before relying on this value.
        return ControllerButtonType.Unknown;
    }
    #endregion // end Getters/Setter

    //==========================================================================
    public void DeselectCurrent()
    {
        if (selectedPairHandler != null)
        {
            UIUtils.RemoveFromForegroundFocus(selectedPairHandler.gameObject);

            // Both types are read before Deselect and the reset so the delegate learns which pair
            // closed; passing false with no RectTransform makes the controller hide the options
            // list.
            var physicalButtonType = selectedPairHandler.physicalButtonType;
            var logicalButtonType = selectedPairHandler.logicalButtonType;
            selectedPairHandler.Deselect();
            selectedPairHandler = null;

            actionsHandler?.OnDidChangeButtonState(physicalButtonType, logicalButtonType, false, null);
        }
    }

    //--------------------------------------------------------------------------
    public float GetButtonElementProportion()
    {
        // Returns 0 when there are no simple handlers; otherwise one handler's value, whichever
        // the HashSet enumerates first, stands for all of them.
        if (simpleButtonHandlers == null || simpleButtonHandlers.Count == 0)
        {
            return 0;
        }
        return simpleButtonHandlers.First().GetButtonWidthProportion();
    }

    //--------------------------------------------------------------------------
    public void ApplyClipping(SpecificPosition position)
    {
        // Only the selected pair is clipped; with no selection this does nothing.
        selectedPairHandler?.ApplyClipping(position);
    }

    //--------------------------------------------------------------------------
    public void HighlightInvalid(ref HashSet<ControlPair> invalidPairs)
    {
        // Each simple handler is marked invalid if any invalid pair shares its physical type and
        // is reset to normal otherwise, so a null set leaves every simple handler normal; optional
        // handlers are not touched.
        foreach (var handler in simpleButtonHandlers)
        {
            var invalidMatch = invalidPairs?.Where(x => x.physicalType == handler.physicalButtonType);
            if (invalidMatch != null && invalidMatch.Count() > 0)
            {
                handler.UpdateFrameToInvalidState();
            }
            else
            {
                handler.UpdateFrameStateToNormal();
            }
        }
    }

    //==========================================================================
    #region Private Functions
    private MappingPairHandler GetHandler(ControllerButtonType physicalButtonType)
    {
        // Simple handlers are searched before optional ones; the result is null when neither set
        // holds the type.
        var handler = GetSimpleHandler(physicalButtonType);
        if (handler != null)
        {
            return handler;
        }

        return GetOptionalHandler(physicalButtonType);
    }

    //--------------------------------------------------------------------------
    private MappingPairHandler GetSimpleHandler(ControllerButtonType physicalButtonType)
    {
        foreach (var handler in simpleButtonHandlers)
        {
            if (physicalButtonType == handler.physicalButtonType)
            {
                return handler;
            }
        }
        return null;
    }

    //--------------------------------------------------------------------------
    private MappingPairHandler GetOptionalHandler(ControllerButtonType physicalButtonType)
    {
        foreach (var handler in optionalButtonHandlers)
        {
            if (physicalButtonType == handler.physicalButtonType)
            {
                return handler;
            }
        }
        return null;
    }

    //--------------------------------------------------------------------------
    private void PopulateButtonHandlers()
    {
        // A repeated call starts from empty sets, so no handler is collected twice.
        simpleButtonHandlers?.Clear();
        optionalButtonHandlers?.Clear();

        simpleButtonHandlers = new HashSet<MappingPairHandler>();
        optionalButtonHandlers = new HashSet<OptionalMappingPairHandler>();

        // A null array stops the outer loop, and a null parent entry skips the inner one, because
        // comparing an int with a null length yields false.
        for (int layoutIndex = 0; layoutIndex < buttonsParentTransf?.Length; layoutIndex++)
        {
            var layout = buttonsParentTransf[layoutIndex];
            for (int i = 0; i < layout?.childCount; i++)
            {
                // Only direct children are inspected; a child without a MappingPairHandler is
                // skipped.
                var handler = layout.GetChild(i).GetComponent<MappingPairHandler>();
                if (handler == null)
                {
                    continue;
                }

                // Exact runtime type comparison: only components whose type is exactly
                // OptionalMappingPairHandler go to the optional set, and any other
                // MappingPairHandler type lands in the simple set.
                if (handler.GetType() == typeof(OptionalMappingPairHandler))
                {
                    optionalButtonHandlers.Add(handler as OptionalMappingPairHandler);
                }
                else
                {
                    simpleButtonHandlers.Add(handler);
                }
            }
        }
    }

    //--------------------------------------------------------------------------
    private void RefreshButtonAvailability(GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        // Each check both enables and disables, so a module absent from a later geography hides
        // buttons an earlier call showed: M5 and M6 follow the fighting module, L3 and R3 each
        // ministick side, and the four D-pad directions the D-pad module.
        bool hasFightingModuleConnected = DALDELIOUtils.HasFightingModuleConnected(ref geography);
        GetHandler(ControllerButtonType.M5).gameObject.SetActive(hasFightingModuleConnected);
        GetHandler(ControllerButtonType.M6).gameObject.SetActive(hasFightingModuleConnected);

        var hasLeftMinistickModuleConnected = DALDELIOUtils.HasLeftMinistickModuleConnected(ref geography);
        var hasRightMinistickModuleConnected = DALDELIOUtils.HasRightMinistickModuleConnected(ref geography);
        GetHandler(ControllerButtonType.L3).gameObject.SetActive(hasLeftMinistickModuleConnected);
        GetHandler(ControllerButtonType.R3).gameObject.SetActive(hasRightMinistickModuleConnected);

        bool hasDpadModuleConnected = DALDELIOUtils.HasDpadModuleConnected(ref geography);
        GetHandler(ControllerButtonType.DPad_Up).gameObject.SetActive(hasDpadModuleConnected);
        GetHandler(ControllerButtonType.DPad_Left).gameObject.SetActive(hasDpadModuleConnected);
        GetHandler(ControllerButtonType.DPad_Right).gameObject.SetActive(hasDpadModuleConnected);
        GetHandler(ControllerButtonType.DPad_Down).gameObject.SetActive(hasDpadModuleConnected);
    }

    //--------------------------------------------------------------------------
    private void SetupSimplePairs(ref ControlPair[] mappings)
    {
        if (simpleButtonHandlers == null)
        {
            return;
        }

        foreach (var handler in simpleButtonHandlers)
        {
            // Get current logical mapping
            ControllerButtonType currentLogicalButtonType = ControllerButtonType.Unknown;
            // Every pair is scanned with no early exit, so if two pairs share the physical type
            // the later one wins; with no match or null mappings the logical side stays Unknown,
            // which is drawn as an icon.
            for (var i = 0; i < mappings?.Length; i++)
            {
                if (mappings[i].physicalType == handler.physicalButtonType)
                {
                    currentLogicalButtonType = mappings[i].logicalType;
                }
            }

            // Build MappingPairItems for Icons and Text
            MappingPairItem physicalItem = ItemForButtonType(handler.physicalButtonType);
            MappingPairItem logicalItem = ItemForButtonType(currentLogicalButtonType);

            // Setup current pair handler UI
            handler.Setup(physicalItem, logicalItem, currentLogicalButtonType, this);

            // Every simple button is taken out of foreground focus, undoing the focus a previous
            // selection gave it.
            UIUtils.RemoveFromForegroundFocus(handler.gameObject);
        }
    }

    //--------------------------------------------------------------------------
    private void SetupOptionalPairs(ref ControlPair[] mappings)
    {
        if (optionalButtonHandlers == null)
        {
            return;
        }

        foreach (var handler in optionalButtonHandlers)
        {
            // Get current logical mapping
            ControllerButtonType currentLogicalButtonType = ControllerButtonType.Unknown;
            // Same lookup as for simple pairs: the last matching pair wins, and Unknown means no
            // pair names this physical button.
            for (var i = 0; i < mappings?.Length; i++)
            {
                if (mappings[i].physicalType == handler.physicalButtonType)
                {
                    currentLogicalButtonType = mappings[i].logicalType;
                }
            }

            // Build MappingPairItem for Icon
            MappingPairItem physicalItem = ItemForButtonType(handler.physicalButtonType);
            // Passing true for isForSetup gives an unmapped optional button the Unknown control
            // icon as its logical item.
            MappingPairItem logicalItem = ItemForOptionalButtonType(currentLogicalButtonType, true);

            // Setup current pair handler UI
            bool isSelected = currentLogicalButtonType != ControllerButtonType.Unknown;
            handler.Setup(physicalItem, logicalItem, currentLogicalButtonType, isSelected, this);
        }
    }

    //--------------------------------------------------------------------------
    private void ReloadOptionalUI(OptionalMappingPairHandler handler, bool optionSelected)
    {
        // Only the logical side is rebuilt after a toggle: the item is requested for Unknown with
        // isForSetup set to the opposite of optionSelected, and the handler redraws with it.
        MappingPairItem item = ItemForOptionalButtonType(ControllerButtonType.Unknown, !optionSelected);
        handler.ReloadLogicalButtonUI(item);
    }

    //--------------------------------------------------------------------------
    private MappingPairItem ItemForOptionalButtonType(ControllerButtonType buttonType, bool isForSetup)
    {
        // 'isForSetup' discerns which action (setup/reload) triggered the item request
        if (buttonType == ControllerButtonType.Unknown && isForSetup)
        {
            // Assumes the "DISABLED" image is input for Optional Buttons
            return new MappingPairItem(ImagesManager.instance.GetControlIcon(buttonType));
        }
        // Every other case, including Unknown outside setup, goes through the shared icon-or-text
        // choice.
        return ItemForButtonType(buttonType);
    }

    //--------------------------------------------------------------------------
    private MappingPairItem ItemForButtonType(ControllerButtonType buttonType)
    {
        // The four face buttons, the four D-pad directions and Unknown get icons from
        // ImagesManager; every other type is shown as its display string from ControllerUtilities.
        if (ButtonTypeIsRepresentedByIcon(buttonType))
        {
            return ItemWithIcon(buttonType);
        }

        return ItemWithText(buttonType);
    }

    //--------------------------------------------------------------------------
    private MappingPairItem ItemWithIcon(ControllerButtonType buttonType)
    {
        return new MappingPairItem(ImagesManager.instance.GetControlIcon(buttonType));
    }

    //--------------------------------------------------------------------------
    private MappingPairItem ItemWithText(ControllerButtonType buttonType)
    {
        return new MappingPairItem(ControllerUtilities.GetDisplayString(buttonType));
    }

    //--------------------------------------------------------------------------
    private bool ButtonTypeIsRepresentedByIcon(ControllerButtonType buttonType)
    {
        return buttonType == ControllerButtonType.Square ||
            buttonType == ControllerButtonType.Cross ||
            buttonType == ControllerButtonType.Circle ||
            buttonType == ControllerButtonType.Triangle ||
            buttonType == ControllerButtonType.DPad_Up ||
            buttonType == ControllerButtonType.DPad_Down ||
            buttonType == ControllerButtonType.DPad_Left ||
            buttonType == ControllerButtonType.DPad_Right ||
            buttonType == ControllerButtonType.Unknown; // Represented by image in Optional Buttons
    }

    //--------------------------------------------------------------------------
    private void UpdateSelectedHandler(MappingPairHandler sender)
    {
        // A newly selected sender first closes the previous selection through DeselectCurrent,
        // whose delegate call hides the open list, and then takes foreground focus; a sender
        // reporting itself not selected just loses focus and clears the field.
        if (sender.IsSelected)
        {
            DeselectCurrent();
            selectedPairHandler = sender;
            UIUtils.BringToForegroundFocus(selectedPairHandler.gameObject, 2, true);
        }
        else
        {
            UIUtils.RemoveFromForegroundFocus(sender.gameObject);
            selectedPairHandler = null;
        }
    }

    //--------------------------------------------------------------------------
    #endregion // end Private Functions

    //==========================================================================
    #region Mapping Pair Handler Actions
    public void OnPhysicalButtonAction(MappingPairHandler sender)
    {
        // Selection bookkeeping runs before the notification, so a previous pair's close reaches
        // the delegate ahead of this pair's open.
        UpdateSelectedHandler(sender);

        // Notify delegate of state change
        actionsHandler?.OnDidChangeButtonState(
            sender.physicalButtonType,
            sender.logicalButtonType,
            sender.IsSelected,
            sender.GetComponent<RectTransform>() // caller can decide where to position the options list
            );
    }

    //--------------------------------------------------------------------------
    public void OnPhysicalButtonAction(OptionalMappingPairHandler sender)
    {
        // Selection runs first here as well, and the logical type is read from the sender only
        // afterwards.
        UpdateSelectedHandler(sender);

        // Notify delegate of state change (logical button type may have been updated)
        actionsHandler?.OnDidChangeButtonState(
            sender.physicalButtonType,
            sender.logicalButtonType,
            sender.IsSelected,
            sender.GetComponent<RectTransform>() // caller can decide where to position the options list
        );
    }

    //--------------------------------------------------------------------------
    public void OnOptionButtonAction(OptionalMappingPairHandler sender, bool isSelected)
    {
        // The logical icon is refreshed before the delegate is told; the controller then maps or
        // unmaps the button, which reloads all handlers on success.
        ReloadOptionalUI(sender, isSelected);

        // Notify delegate of state change
        actionsHandler?.OnDidChangeOptionalState(sender.physicalButtonType, isSelected);
    }
    #endregion // end Mapping Pair Handler Actions
}
