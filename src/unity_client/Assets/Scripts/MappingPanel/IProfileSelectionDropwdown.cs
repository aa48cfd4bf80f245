/// <summary>
/// Receives the profile chosen in a ProfileSelectionDropwdown
/// </summary>
public interface IProfileSelectionDropwdown
{
    /// <summary>
    /// The dropdown is passed in so one receiver can tell several dropdowns apart.
    /// </summary>
    void ProfileDropdownDidSelectOption(ProfileSelectionDropwdown dropdown, string selectedProfileName);
}
