/// <summary>
/// Receives the button chosen in a MapButtonsList
/// </summary>
public interface IMapButtonsList
{
    /// <summary>
    /// The chosen button type is the only data passed to the receiver.
    /// </summary>
    void DidSelectButton(ControllerButtonType buttonType);
}
