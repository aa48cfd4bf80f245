/*
 * Static helpers that build localized popups for the home panel's profile actions and send button
 * presses back to the callers. Each error helper opens a GenericFail popup that ErrorPopupCallback
 * closes. The success helpers open custom one-button popups whose Ok press runs a single stored
 * confirmation block. The reset and delete confirmations turn a right-button press into true and
 * pass that boolean to the caller's block.
 */
using UnityEngine;
using Utils;

public class HomePanelPopupUtils
{
    #region Errors
    /// <summary>
    /// Only ProfileNameExists gets the name-already-used text; any other error value falls through
    /// to the generic invalid-name text.
    /// </summary>
    public static void ShowProfileNameError(ProfilesManager.ProfileError error)
    {
        string errorMsg = null;
        string helpMsg = null;
        if(error == ProfilesManager.ProfileError.ProfileNameExists)
        {
            errorMsg = LocalizationManager.GetLocalizedValue("Name already used");
            helpMsg = LocalizationManager.GetLocalizedValue("Please enter another name");
        }
        else
        {
            errorMsg = LocalizationManager.GetLocalizedValue("Invalid name");
            helpMsg = LocalizationManager.GetLocalizedValue("Please insert a valid name");
        }

        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    public static void ShowCreateProfileError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Create profile failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    public static void ShowResetProfileError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Reset failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    public static void ShowRenameProfileError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Rename profile failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);        
    }

    public static void ShowDuplicateProfileError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Duplicate profile failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    public static void ShowDeleteProfileError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Delete profile failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    public static void ShowSelectProfileError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Select profile failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    public static void ShowLoadProfileOnSlotError()
    {
        string errorMsg = LocalizationManager.GetLocalizedValue("Load profile failed");
        string helpMsg = LocalizationManager.GetLocalizedValue("Please try again.");
        PopupsPanelController.ShowErrorPopup(ErrorPopupCallback, errorMsg, helpMsg, true, (int)PopupType.GenericFail);
    }

    /// <summary>
    /// Ignores the pressed button and the popup id and always hides the GenericFail popup, the type
    /// that every error helper here opens.
    /// </summary>
    public static void ErrorPopupCallback(PopupButtonType button, int popupID)
    {
        PopupsPanelController.HideErrorPopup((int)PopupType.GenericFail);
    }
    
    /// <summary>
    /// The reset popup is hidden before the block runs. A right-button press means confirm and
    /// anything else passes false. A null block is tolerated.
    /// </summary>
    public static void ShowResetConfirmation(DelegateUtils.CallbackBlock<bool> confirmationBlock)
    {
        PopupsPanelController.ShowResetPopup(CanvasMainPanelsEnum.HomePanel, delegate(PopupButtonType button, int popupID) {
            PopupsPanelController.HideResetPopup((int)PopupType.ResetConfirmation);
            if(confirmationBlock != null)
            {
                confirmationBlock(button == PopupButtonType.Right);
            }
        });
    }
    #endregion // Errors

    #region Success
    // Custom popups are used for success cases to include some nice images. Not all requested by the client were included
    private static DelegateUtils.CallbackBlock customConfirmationBlock;
    /// <summary>
    /// Each success helper that takes a block overwrites the shared static customConfirmationBlock.
    /// If two such popups open before Ok is pressed, only the latest block survives.
    /// </summary>
    public static void ShowCreateProfileSuccess(string profileName, DelegateUtils.CallbackBlock confirmationBlock)
    {
        customConfirmationBlock = confirmationBlock;
        string title = LocalizationManager.GetLocalizedValue("Profile created");
        string successMsg = LocalizationManager.GetLocalizedValue("has been successfully created");
        // The name is upper-cased and followed by the localized text; with untranslated text,
        // profile race reads RACE has been successfully created.
        string msg = string.Format("{0} {1}.", profileName.ToUpper(), successMsg);
        string button = LocalizationManager.GetLocalizedValue("Ok");
        OneOptionPopupModel popupModel = new OneOptionPopupModel(null, title, msg, (int)PopupType.ProfileCreatedSuccess, button, false, CustomPopupCallback);
        PopupsPanelController.ShowCustomPopup(popupModel);
    }

    public static void ShowRenameProfileSuccess(string oldProfileName, string newProfileName, DelegateUtils.CallbackBlock confirmationBlock)
    {
        customConfirmationBlock = confirmationBlock;
        string title = LocalizationManager.GetLocalizedValue("Profile renamed");
        string successMsg = LocalizationManager.GetLocalizedValue("has been successfully renamed to");
        string msg = string.Format("{0} {1} {2}.", oldProfileName.ToUpper(), successMsg, newProfileName.ToUpper());
        string button = LocalizationManager.GetLocalizedValue("Ok");
        OneOptionPopupModel popupModel = new OneOptionPopupModel(null, title, msg, (int)PopupType.ProfileRenamedSuccess, button, false, CustomPopupCallback);
        PopupsPanelController.ShowCustomPopup(popupModel);
    }

    public static void ShowDeleteProfileSuccess(string profileName, DelegateUtils.CallbackBlock confirmationBlock)
    {
        customConfirmationBlock = confirmationBlock;
        string title = LocalizationManager.GetLocalizedValue("Preset deleted");
        string successMsg = LocalizationManager.GetLocalizedValue("has been successfully deleted");
        string msg = string.Format("{0} {1}.", profileName.ToUpper(), successMsg);
        string button = LocalizationManager.GetLocalizedValue("Ok");
        OneOptionPopupModel popupModel = new OneOptionPopupModel(null, title, msg, (int)PopupType.ProfileDeletedSuccess, button, false, CustomPopupCallback);
        PopupsPanelController.ShowCustomPopup(popupModel);
    }

    /// <summary>
    /// Takes no block, so customConfirmationBlock is left unchanged; its Ok press only hides the
    /// popup when no block is pending.
    /// </summary>
    public static void ShowLoadProfileOnSlotSuccess(string profileName, string slotProfileName)
    {
        string title = LocalizationManager.GetLocalizedValue("Profile loaded");
        string successMsg = LocalizationManager.GetLocalizedValue("has been successfully loaded into");
        string msg = string.Format("{0} {1} {2}.", profileName.ToUpper(), successMsg, slotProfileName.ToUpper());
        string button = LocalizationManager.GetLocalizedValue("Ok");
        OneOptionPopupModel popupModel = new OneOptionPopupModel(null, title, msg, (int)PopupType.ProfileLoadedInSlotSuccess, button, false, CustomPopupCallback);
        PopupsPanelController.ShowCustomPopup(popupModel);
    }

    /// <summary>
    /// Hides the popup by the id it reports, then runs the stored block once and clears it so a
    /// later popup cannot run it again.
    /// </summary>
    public static void CustomPopupCallback(PopupButtonType button, int popupID)
    {
        PopupsPanelController.HideCustomPopup(popupID);
        if(customConfirmationBlock != null)
        {
            customConfirmationBlock();
            customConfirmationBlock = null;
        }
    }
    
    /// <summary>
    /// Unlike ShowResetConfirmation, confirmationBlock is called without a null check, so callers
    /// must pass one. The No and Yes labels are passed in that order, and a right-button press
    /// counts as confirmation.
    /// </summary>
    public static void ShowDeleteProfileConfirmation(string profileName, DelegateUtils.CallbackBlock<bool> confirmationBlock)
    {
        string questionMsg = LocalizationManager.GetLocalizedValue("Are you sure you want to delete");
        string msg = string.Format("{0} {1}?", questionMsg, profileName.ToUpper());
        string warning = LocalizationManager.GetLocalizedValue("This action is irreversible.");
        string no = LocalizationManager.GetLocalizedValue("No");
        string yes = LocalizationManager.GetLocalizedValue("Yes");
        DelegateUtils.CallbackBlock<PopupButtonType, int> callback = delegate(PopupButtonType button, int popupID) {
            PopupsPanelController.HideCustomPopup(popupID);
            confirmationBlock(button == PopupButtonType.Right);
        };
        
        PopupsPanelController.ShowCustomPopup(new TwoOptionPopupModel(null, msg, warning, (int)PopupType.ProfileDeleteConfirmation, no, yes, false, callback));
    }
    #endregion // Success
}
