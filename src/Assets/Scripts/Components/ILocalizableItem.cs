/// <summary>
/// An item whose text follows the current language
/// </summary>
public interface ILocalizableItem
{
}
