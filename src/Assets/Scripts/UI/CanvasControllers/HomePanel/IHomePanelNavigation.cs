/// <summary>
/// Navigation between the connected controllers and the controller sides on the home panel
/// </summary>
public interface IHomePanelNavigation
{
}
