/*
 * Tints a set of UI graphics with a selected or normal color through Select and Deselect. When
 * autoHandleState is set, each pointer click toggles between the two.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSelectorHandler : MonoBehaviour, IPointerClickHandler
{
    public Graphic[] targetComponents;
    public Color normalColor;
    public Color selectedColor;

    public bool autoHandleState;

    /// <summary>
    /// This starts false, but the graphics keep their own colors until Select or Deselect is first
    /// called.
    /// </summary>
    public bool IsSelected { get; private set; }

    public void Select()
    {
        IsSelected = true;
        RefreshColor(selectedColor);
    }
    public void Deselect()
    {
        IsSelected = false;
        RefreshColor(normalColor);
    }

    private void RefreshColor(Color newColor)
    {
        for (int i = 0; i < targetComponents.Length; i++)
        {
            targetComponents[i].color = newColor;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (autoHandleState)
        {
            if (IsSelected)
            {
                Deselect();
            }
            else
            {
                Select();
            }
        }
    }
}
