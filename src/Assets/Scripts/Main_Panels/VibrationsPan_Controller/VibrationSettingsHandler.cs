/*
 * One vibration motor's widget: Setup wires the owning delegate, clears the selection and
 * configures the intensity slider. A pointer press or Select asks the delegate to choose this
 * widget, and the delegate answers through UpdateSelectedState.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VibrationSettingsHandler : MonoBehaviour, IPointerDownHandler
{
    private IVibrationSettingsHandler handlerDelegate;

    public SpriteSwitcher wingImage;

    public Slider intensitySlider;

    public bool IsSelected { get; private set; }
				// Optional UI element to display over widget when not selected

    public GameObject deselectedStateOverlay;

    #region
    public void Setup(float minimumValue, float maximumValue, float initialValue, IVibrationSettingsHandler handlerDelegate)
    {
        this.handlerDelegate = handlerDelegate;

        this.UpdateSelectedState(false);

        this.intensitySlider.minValue = minimumValue;
        this.intensitySlider.maxValue = maximumValue;
        this.intensitySlider.value = initialValue;
    }

    /// <summary>
    /// Does not change IsSelected itself; the delegate decides and calls UpdateSelectedState, so
    /// Setup must have run first to set the delegate.
    /// </summary>
    public void Select()
    {
        this.handlerDelegate.OnSelect(this);
    }
    #endregion


    #region
    public float VibrationIntensity
    {
        get
        {
            return this.intensitySlider.value;
        }
    }

    public void UpdateSelectedState(bool selected)
    {
        this.IsSelected = selected;

        // Sprite 1 marks the selected state and sprite 0 the deselected one; the overlay shows
        // only when deselected.
        this.wingImage.SwitchToSpriteAtIndex(selected ? 1 : 0);
        this.deselectedStateOverlay.SetActive(!selected);
    }
    #endregion


    #region IPointerDownHandler

    public void OnPointerDown(PointerEventData eventData)
    {
        this.Select();
    }
    #endregion
}
