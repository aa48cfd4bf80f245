/*
 * Switches a profile options panel between its main buttons and a shared name-entry form, titled
 * and buttoned for either rename or duplicate. Each show method clears nameField and calls
 * UpdateGOStates, so exactly one of the three button sets ends up active. The form modes also
 * select the field. The IsShowing properties read those active flags, which the UI manager uses to
 * decide what Enter submits.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileOptionsHandler : MonoBehaviour
{
    public GameObject menuButtons;
    public GameObject createMenu;
    public InputField nameField;

    public GameObject renameTitleText;
    public GameObject duplicateTitleText;
    public GameObject renameProfileButtons;
    public GameObject duplicateProfileButtons;

    public Text loadOnSlot1Text;
    public Text loadOnSlot2Text;

    // Start is called before the first frame update
    void Start()
    {
        // Uses the same 12-character cap as the create-name field.
        this.nameField.characterLimit = 12;
    }

    public void RefreshRenameInputField()
    {
        if (this.renameProfileButtons.activeSelf || this.duplicateProfileButtons.activeSelf)
        {
            this.FocusRenameInputField();
        }
    }

    public bool IsShowingProfileOptions()
    {
        return this.menuButtons.activeSelf;
    }

    public void ShowProfileOptions()
    {
        this.nameField.text = null;
        this.UpdateGOStates(true, false, false);
    }

    public void ShowRenameProfileOptions()
    {
        this.nameField.text = null;
        this.UpdateGOStates(false, true, false);
        this.FocusRenameInputField();
    }

    public void ShowDuplicateProfileOptions()
    {
        this.nameField.text = null;
        this.UpdateGOStates(false, false, true);
        this.FocusRenameInputField();
    }


    public bool IsShowingRenameProfileOptions
    {
        get
        {
            return this.renameProfileButtons.activeSelf;
        }
    }

    public bool IsShowingDuplicateProfileOptions
    {
        get
        {
            return this.duplicateProfileButtons.activeSelf;
        }
    }

    private void UpdateGOStates(bool optionsEnabled, bool renameEnabled, bool duplicateEnabled)
    {
        this.menuButtons.SetActive(optionsEnabled);
        // createMenu holds the name form and is shown whenever the main option buttons are hidden.
        this.createMenu.SetActive(!optionsEnabled);

        this.renameTitleText.SetActive(renameEnabled);
        this.duplicateTitleText.SetActive(duplicateEnabled);
        this.renameProfileButtons.SetActive(renameEnabled);
        this.duplicateProfileButtons.SetActive(duplicateEnabled);
    }

    private void FocusRenameInputField()
    {
        this.nameField.Select();
        // Puts the caret at the end without selecting text; because the text was just cleared, it
        // starts at position zero.
        this.nameField.MoveTextEnd(false);
    }
}
