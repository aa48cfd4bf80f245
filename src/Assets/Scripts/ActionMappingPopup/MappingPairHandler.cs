/*
 * Drives one row of a button-mapping list that pairs a physical controller button with a logical
 * one. Setup fills both buttons with an icon or text and starts the row deselected. Tapping the
 * physical button toggles the selection of both buttons and the selection frame together, then
 * reports the tap to the delegate. The frame can also be recoloured to an invalid state, and the
 * clipping helper can clip its horizontal border using the button-to-row width ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class MappingPairHandler : MonoBehaviour
{
    public Image selectionFrameImage = null;
    public ClipAreaInsideHelper clipMaterialHelper = null;

    public MappingPairButton buttonPhysical = null;
    public MappingPairButton buttonLogical = null;

    public Color selectedColor;
    public Color invalidColor;

    public virtual ControllerButtonType logicalButtonType {get; private set;}
    public ControllerButtonType physicalButtonType;

    /// <summary>
    /// Set by Setup and nulled by Clear; every call goes through ?., so after Clear a tap still
    /// updates the row's visuals but notifies nobody.
    /// </summary>
    IMappingPairHandler actionsDelegate;

    public void Setup(MappingPairItem itemPhysical, MappingPairItem itemLogical, ControllerButtonType logicalType, IMappingPairHandler actionsDelegate)
    {
        this.actionsDelegate = actionsDelegate;
        logicalButtonType = logicalType;
        SetupButton(buttonPhysical, itemPhysical);
        SetupButton(buttonLogical, itemLogical);
        // Deselecting here makes a reused row start with both buttons unselected and the frame
        // hidden, whatever state it was left in.
        Deselect();
    }

    public void Clear()
    {
        actionsDelegate = null;
    }

    public void Deselect()
    {
        RefreshButtonsState(false);
    }

    /// <summary>
    /// Reads only the physical button; RefreshButtonsState always sets both buttons to the same
    /// state, so that one button stands for the whole row.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return buttonPhysical.IsSelected;
        }
    }

    /// <summary>
    /// Returns the physical button's width as a fraction of this row's width, read from sizeDelta.
    /// For example, a button of 120 in a row of 480 gives 0.25. It returns 0 when either
    /// RectTransform is missing.
    /// </summary>
    public float GetButtonWidthProportion()
    {
        RectTransform parentRTransf = GetComponent<RectTransform>();
        RectTransform buttonRTransf = buttonPhysical?.GetComponent<RectTransform>();
        if (parentRTransf == null || buttonRTransf == null)
        {
            return 0;
        }

        return buttonRTransf.sizeDelta.x / parentRTransf.sizeDelta.x;
    }

    public void ApplyClipping(SpecificPosition position)
    {
        // compute width proportion of buttons (taking into account popup width)
        float widthProportion = GetButtonWidthProportion();

        // update the popup material
        clipMaterialHelper?.ClipHorizontalBorder(widthProportion, position);
    }

    /// <summary>
    /// Shows the frame even when the row is not selected, because UpdateSelectionFrame is called
    /// with true.
    /// </summary>
    public void UpdateFrameToInvalidState()
    {
        // remove clipping of the selection frame when an error appears
        clipMaterialHelper?.RemoveClipping();

        // change the color of the selection frame to invalid
        UpdateSelectionFrame(true, invalidColor);
    }

    /// <summary>
    /// Hides the frame; selectedColor is not applied, because the colour is only written when the
    /// frame is shown.
    /// </summary>
    public void UpdateFrameStateToNormal()
    {
        UpdateSelectionFrame(false, selectedColor);
    }

    public void OnPhysicalButtonTap()
    {
        // Toggles from the physical button's current state, then notifies the delegate, so the
        // delegate already sees the new IsSelected value.
        RefreshButtonsState(!buttonPhysical.IsSelected);
        actionsDelegate?.OnPhysicalButtonAction(this);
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

    /// <summary>
    /// A null button or null item leaves the button untouched. Otherwise UsesIcon decides between
    /// the icon and the text setup.
    /// </summary>
    protected void SetupButton(MappingPairButton button, MappingPairItem item)
    {
        if (button == null || item == null)
        {
            return;
        }

        if (item.UsesIcon)
        {
            button.SetupWithIcon(item.itemIcon);
        }
        else
        {
            button.SetupWithText(item.itemText);
        }
    }

    protected void RefreshButtonsState(bool selected)
    {
        // Resets the frame to selectedColor on every refresh, so a frame turned invalid goes back
        // to the normal colour the next time the row is selected or deselected.
        UpdateSelectionFrame(selected, selectedColor);
        buttonPhysical.SetSelectionState(selected);
        buttonLogical.SetSelectionState(selected);
    }

    void UpdateSelectionFrame(bool selected, Color color)
    {
        // The frame's visibility follows the selected flag; the colour is written only while the
        // frame is shown.
        selectionFrameImage.gameObject.SetActive(selected);
        if (selected)
        {
            selectionFrameImage.material.color = color;
        }
    }
}
