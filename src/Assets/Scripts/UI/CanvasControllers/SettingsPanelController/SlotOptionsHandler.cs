/*
 * Switches between two mutually exclusive panels, a slot options menu and a duplicate-slot menu,
 * which share one name field that is cleared on each switch and focused only when the duplicate
 * menu shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotOptionsHandler : MonoBehaviour {
    private void Start() {
        nameField.characterLimit = 12;
    }

    /// <summary>
    /// Does nothing while the options menu is showing.
    /// </summary>
    public void RefreshNameInputField() {
        if(duplicateSlotCreateMenu.activeSelf) {
            FocusNameInputField();
        }
    }

    public bool IsShowingSlotOptions() {
        return optionsMenu.activeSelf;
    }

    public bool IsShowingSlotDuplicateOptions
    {
        get { return duplicateSlotCreateMenu.activeSelf; }
    }

    public void ShowSlotOptions() {
        nameField.text = null;
        UpdateGOStates(true);
    }

    public void ShowDuplicateOptions() {
        nameField.text = null;
        UpdateGOStates(false);
        FocusNameInputField();
    }

    /// <summary>
    /// One flag sets both menus, so exactly one is active.
    /// </summary>
    private void UpdateGOStates(bool optionsEnabled) {
        optionsMenu.SetActive(optionsEnabled);
        duplicateSlotCreateMenu.SetActive(!optionsEnabled);
    }
	
	private void FocusNameInputField() {
		nameField.Select();
		// Passing false places the caret at the end without selecting text.
		nameField.MoveTextEnd(false);
	}

    //MARK: - Serialized members
    public InputField nameField;
    public GameObject optionsMenu;
    public GameObject duplicateSlotCreateMenu;
}
