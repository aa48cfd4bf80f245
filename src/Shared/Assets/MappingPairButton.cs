/*
 * Implements a Unity UI button that shows either an icon or a text label and tints its background
 * to mark selection. Each setup method picks which child is visible and then clears selection.
 * SetSelectionState stores the flag and recolors the background from normalColor or selectedColor.
 * Pointer clicks are passed on to the onClick event.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;
using Events = UnityEngine.Events;

public class MappingPairButton : MonoBehaviour, EventSystems.IPointerClickHandler {

    public Image backgroundImage;
    public Image iconImage;
    public Text labelText;

    public Events.UnityEvent onClick;

    public Color normalColor;
    public Color selectedColor;

    public bool IsSelected {
        get; private set;
    }

    public void SetupWithIcon(Sprite icon)
    {
        this.iconImage.sprite = icon;
        SetupUI (true);
    }
    public void SetupWithText (string text)
    {
        this.labelText.text = text;
        SetupUI (false);
    }

    public void SetSelectionState (bool selected)
    {
        this.IsSelected = selected;
        RefreshUI ();
    }

	#region IPointerClickHandler implementation
	public void OnPointerClick (EventSystems.PointerEventData eventData)
    {
        if (this.onClick != null)
        {
            this.onClick.Invoke ();
        }
    }
	#endregion

    void SetupUI (bool usesIcon)
    {
        this.iconImage.gameObject.SetActive (usesIcon);
        this.labelText.gameObject.SetActive (!usesIcon);
        // Every setup clears selection, so reconfiguring a selected button returns it to
        // normalColor.
        SetSelectionState (false);
    }

    void RefreshUI()
    {
        this.backgroundImage.color = this.IsSelected ? this.selectedColor : this.normalColor;
    }
}
