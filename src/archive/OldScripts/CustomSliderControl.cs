using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom slider control for IBV analysis purpose. 
/// Holds slider buttons, and text related
/// </summary>
public class CustomSliderControl : MonoBehaviour {
	
	public int identifier;
	public Slider slider;
	public Button increaseButton, decreaseButton;
	public Text valueText, descriptionText;

	public ICustomSliderControl actionsDelegate;

	private float minValue, maxValue;

	/// <summary>
	/// Setup the slider with min/max values
	/// </summary>
	public void Setup(ICustomSliderControl actionsDelegate, float minimumValue, float maximumValue, float currentValue, bool wholeNumbers = false)
	{
		// The delegate is stored before the values are set, so any change callbacks raised by
		// those assignments reach the new delegate.
		this.actionsDelegate = actionsDelegate;

		// Min and max are set before the value, so currentValue is clamped to the new range.
		slider.minValue = minimumValue;
		slider.maxValue = maximumValue;
		slider.value = currentValue;
		slider.wholeNumbers = wholeNumbers;
		// Needed because assigning an unchanged value raises no change event.
		RefreshText ();
	}

	/// <summary>
	/// Current value of the slider
	/// </summary>
	public float CurrentValue {
		get {
			return slider.value;
		}
	}
		
	/// <summary>
	/// Callback for when slider or buttons values have been changed
	/// *Should be called "OnValueChange" in Unity
	/// </summary>
	public void OnSliderValueChange()
	{
		OnUserChangedValue ();
	}

	/// <summary>
	/// Callback for increasing values with button.
	/// </summary>
	public void OnButtonIncreaseAction()
	{
		// The step is always 1, and the slider clamps it at maxValue. If OnSliderValueChange is
		// wired to the slider's change event, the delegate is notified twice per press.
		slider.value = slider.value + 1f;
		OnUserChangedValue ();
	}

	/// <summary>
	/// Callback for decreasing values with button.
	/// </summary>
	public void OnButtonDecreaseAction()
	{
		slider.value = slider.value - 1f;
		OnUserChangedValue ();
	}

	/// <summary>
	/// Refreshs the UI to reflects latest change.
	/// </summary>
	void RefreshText()
	{
		// Always shows two decimals, even with wholeNumbers, so 3 appears as "3.00".
		this.valueText.text = string.Format ("{0:F2}", slider.value);
	}

	/// <summary>
	/// Common callback for user updating values.
	/// </summary>
	void OnUserChangedValue()
	{
		RefreshText ();
		// With no delegate set, only the label updates.
		if (this.actionsDelegate != null)
		{
			this.actionsDelegate.CustomSliderControlDidChangeValues (this);
		}
	}
}
