/// <summary>
/// Receives the actions of a MappingPairHandler
/// </summary>
public interface IMappingPairHandler
{
    /// <summary>
    /// This is called after the tap has toggled the pair's selection.
    /// </summary>
    void OnPhysicalButtonAction(MappingPairHandler sender);
}
