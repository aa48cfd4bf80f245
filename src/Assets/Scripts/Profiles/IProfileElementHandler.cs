/// <summary>
/// Receives the actions of a profile element
/// </summary>
public interface IProfileElementHandler
{
    void OnCustomMainButtonAction(string profileName, bool isSlot);
    void OnCustomSideButtonAction(string profileName, bool isSlot);
}
