/*
 * Extends the mapping row with a toggle that marks the pair as optional, and reports to a delegate
 * type that also receives toggle changes. Setup fills both buttons and sets the toggle without
 * changing the selection state. Unchecking the toggle while the row is selected first deselects
 * the row, and then the new toggle value is reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionalMappingPairHandler : MappingPairHandler
{
    public Toggle optionalToggle = null;

    /// <summary>
    /// Setup writes this class's own property, not the one declared on MappingPairHandler.
    /// </summary>
    public ControllerButtonType logicalButtonType { get; private set; }

    IOptionalMappingPairHandler actionsDelegate;

    public void Setup(MappingPairItem itemPhysical, MappingPairItem itemLogical, ControllerButtonType logicalType, bool selectedOption, IOptionalMappingPairHandler actionsDelegate)
    {
        // The delegate is stored before isOn is assigned below. Assigning isOn raises the Toggle's
        // onValueChanged event when the value differs, and any handler reached that way already
        // sees the new delegate.
        this.actionsDelegate = actionsDelegate;
        logicalButtonType = logicalType;
        SetupButton(buttonPhysical, itemPhysical);
        SetupButton(buttonLogical, itemLogical);
        optionalToggle.isOn = selectedOption;
    }

    /// <summary>
    /// Rebuilds only the logical button's content; the physical button and the selection state are
    /// left as they are.
    /// </summary>
    public void ReloadLogicalButtonUI(MappingPairItem itemLogical)
    {
        SetupButton(buttonLogical, itemLogical);
    }

    public void OnPhysicalButtonTap()
    {
        RefreshButtonsState(!buttonPhysical.IsSelected);
        actionsDelegate?.OnPhysicalButtonAction(this);
    }

    public void OnToggleValueChange()
    {
        // Clears the selection when the option is switched off, so a disabled pair is not left
        // selected. Switching it on does not select the row.
        if(!optionalToggle.isOn && buttonPhysical.IsSelected)
        {
            RefreshButtonsState(false);
        }
        // Runs for every toggle change and passes the toggle's current value.
        actionsDelegate?.OnOptionButtonAction(this, optionalToggle.isOn);
    }

    // PRIVATES

    MappingPairItem ItemForButtonType(ControllerButtonType buttonType)
    {
        if (ButtonTypeIsRepresentedByIcon(buttonType))
        {
            return ItemWithIcon(buttonType);
        }
        return ItemWithText(buttonType);
    }

    bool ButtonTypeIsRepresentedByIcon(ControllerButtonType buttonType)
    {
        return (buttonType == ControllerButtonType.Square ||
            buttonType == ControllerButtonType.Cross ||
            buttonType == ControllerButtonType.Circle ||
            buttonType == ControllerButtonType.Triangle ||
            buttonType == ControllerButtonType.DPad_Up ||
            buttonType == ControllerButtonType.DPad_Down ||
            buttonType == ControllerButtonType.DPad_Left ||
            buttonType == ControllerButtonType.DPad_Right ||
            buttonType == ControllerButtonType.Unknown);
    }

    MappingPairItem ItemWithIcon(ControllerButtonType buttonType)
    {
        return new MappingPairItem(ImagesManager.instance.GetControlIcon(buttonType));
    }

    MappingPairItem ItemWithText(ControllerButtonType buttonType)
    {
        return new MappingPairItem(ControllerUtilities.GetDisplayString(buttonType));
    }
}
