/// <summary>
/// Receives the moves of a range slider handle
/// </summary>
public interface IRangeSliderHandle
{
    void DidChangeValue();
}
