/// <summary>
/// Popups shown by the home panel; the values are the popup identifiers
/// </summary>
public enum PopupType
{
    /// <summary>
    /// Cast to int, these are the popup ids used both to show popups and to hide them again, so
    /// each must match its PopupConstants entry.
    /// </summary>
    GenericFail = PopupConstants.kErrorGeneric,
    ResetConfirmation = PopupConstants.kResetSettings,

    ProfileCreatedSuccess = PopupConstants.kCustomCreateProfileSuccess,
    ProfileRenamedSuccess = PopupConstants.kCustomRenameProfileSuccess,
    ProfileDeletedSuccess = PopupConstants.kCustomDeleteProfileSuccess,
    ProfileLoadedInSlotSuccess = PopupConstants.kCustomLoadProfileSuccess,
    ProfileDeleteConfirmation = PopupConstants.kCustomDeleteProfileConfirmation
}
