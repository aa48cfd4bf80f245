/// <summary>
/// Receives the actions of an OptionalMappingPairHandler
/// </summary>
public interface IOptionalMappingPairHandler
{
    /// <summary>
    /// Option button calls carry its selection state; physical taps don't.
    /// </summary>
    void OnOptionButtonAction(OptionalMappingPairHandler sender, bool isSelected);
    void OnPhysicalButtonAction(OptionalMappingPairHandler sender);
}
