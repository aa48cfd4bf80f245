/*
 * Sets the text shown by one UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescriptionPanelHandler : MonoBehaviour {

    public Text textComp;

    public void SetText(string text)
    {
        this.textComp.text = text;
    }
}
