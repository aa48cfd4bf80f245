/// <summary>
/// Receives the value changes of a CustomSliderControl
/// </summary>
public interface ICustomSliderControl {
	void CustomSliderControlDidChangeValues(CustomSliderControl slider);
}
