/*
 * Holds the display state of one profile list entry and paints it onto UI images and texts. That
 * state is a main label, an optional additional label, a slot flag and two selection flags.
 * Subclasses set the label properties and then call RefreshUI, which uppercases the labels, shows
 * the additional label only when it is non-empty, and resets the entry to the unselected look.
 * Selection recolors both backgrounds, while the side-button flag is only stored.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class BaseProfileElementHandler : MonoBehaviour
{
   
    public Image sideButtonIconImage;
    public Text mainLabel;
    public Text additionalLabel;
    public Image bgImage;
    public Image sideButtonBGImage;

    public Color normalColor = Color.gray;
    public Color selectedColor = Color.blue;

    public string MainLabelString { get; protected set; }

    public string AdditionalLabelString { get; protected set; }

    public bool IsSlot { get; protected set; }

    public bool MainSelected { get; protected set; }

    public bool SecondaryActive { get; protected set; }

    protected void RefreshUI()
    {

        mainLabel.text = MainLabelString?.ToUpper();

        // A null string gives a null length and an empty one gives zero, so both compare as not
        // greater than 0 and hide the label.
        additionalLabel.gameObject.SetActive(AdditionalLabelString?.Length > 0);

        if (additionalLabel.gameObject.activeSelf)
        {

            additionalLabel.text = AdditionalLabelString?.ToUpper();

        }

        UpdateSelectState(false);

    }

    public void UpdateSelectState(bool selected)
    {

        MainSelected = selected;

        bgImage.color = selected ? selectedColor : normalColor;
        sideButtonBGImage.color = bgImage.color;

        if (additionalLabel.gameObject.activeSelf)
        {
            // Contrast is inverted: white text on the selected background, selectedColor text on
            // the normal one.
            additionalLabel.color = selected ? Color.white : selectedColor;
        }

    }

    public void UpdateSideButtonIcon(bool selected)
    {
        SecondaryActive = selected;
    }
}
