using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Manage a trigger's behavior while editing its dadzone
/// </summary>
public class TriggerSettingsHandler : MonoBehaviour, IPointerDownHandler
{
    public SpriteSwitcher  triggerImage;
    public RangeSliderHandler rangeSlider;

    public GameObject deselectedStateOverlay;

    private static TriggerSettingsHandler activeHandler = null;

    public bool IsSelected {get; private set;}

    /// <summary>
    /// Setup the trigger's handler, also specifying the default position of the range slider
    /// </summary>
    public void Setup(float minValue, float maxValue, float initalStart, float initialEnd,  float minimumSelection)
    {
        activeHandler = null; // Reset the selection, otherwise multiple selected trigger may remain, trigger ... glitch
        UpdateSelectedState(false);
        rangeSlider.Initialize(minValue, maxValue, initalStart, initialEnd, minimumSelection);
    }

    /// <summary>
    /// Current active zone for the trigger, range 0.0 -> 1.0
    /// </summary>
    public Vector2 ActiveZone
    {
        get { return rangeSlider.GetSelectedRange(); }
    }

    /// <summary>
    /// Manage state when trigger is selected on touch
    /// </summary>
    public void Select()
    {
        OnSelect(this);
    }

    /// <summary>
    /// Handle both state and visual when selection state changes.
    /// </summary>
    void UpdateSelectedState(bool selected)
    {
        IsSelected = selected;
        triggerImage.SwitchToSpriteAtIndex(selected?1:0);
        deselectedStateOverlay.SetActive(!selected);
    }

    /// <summary>
    /// This function globally manages unselecting previous selected trigger when selecting a new one
    /// </summary>
    static void OnSelect(TriggerSettingsHandler handler)
    {
        if (activeHandler != null)
        {
            activeHandler.UpdateSelectedState(false);
        }

        activeHandler = handler;

        if (activeHandler != null)
        {
            activeHandler.UpdateSelectedState(true);
        }
    }

    /// <summary>
    /// Handle interaction on trigger visual: select current trigger when click on it
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        OnSelect(this);
    }
}
