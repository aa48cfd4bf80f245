/*
 * Shows or hides the save, duplicate, reset and rollback buttons from a list of available options,
 * and highlights a selected button when this area becomes current. RefreshState works out for each
 * button whether it is visible and whether it is usable, and UpdateOptionState applies both
 * results to that button.
 */
using UnityEngine;
using System.Linq; // Import the LINQ namespace

public class FeatureOptionsHandler : MonoBehaviour
{
    public FeatureOptionButton saveButton;
    public FeatureOptionButton duplicateButton;
    public FeatureOptionButton resetButton;
    public FeatureOptionButton rollbackButton;

    // cursor controll over structure
    bool currentArea;
    bool stopMovement;
    FeatureOptionButton currentSelectedButton;

    
    public void RefreshState(bool active, FeatureOption[] availableOptions, bool hideUnavailable)
    {

        if (availableOptions != null) 
        {

            bool isSaveAvailable = availableOptions.Contains(FeatureOption.Save);
            // A button is visible only while active, and with hideUnavailable set it must also be
            // in the list. Example: active true, hideUnavailable false, Save missing gives a
            // visible button with its overlay shown and its events off.
            UpdateOptionState(saveButton, active && (hideUnavailable ? isSaveAvailable : true), isSaveAvailable);

            bool isDuplicateAvailable = availableOptions.Contains(FeatureOption.Duplicate);
            UpdateOptionState(duplicateButton, active && (hideUnavailable ? isDuplicateAvailable : true), isDuplicateAvailable);

            bool isResetAvailable = availableOptions.Contains(FeatureOption.Reset);
            UpdateOptionState(resetButton, active && (hideUnavailable ? isResetAvailable : true), isResetAvailable);

            bool isRollbackAvailable = availableOptions.Contains(FeatureOption.Rollback);
            UpdateOptionState(rollbackButton, active && (hideUnavailable ? isRollbackAvailable : true), isRollbackAvailable);
        }
        else {
            UpdateOptionState(saveButton, false, false);
            UpdateOptionState(duplicateButton, false, false);
            UpdateOptionState(resetButton, false, false);
            UpdateOptionState(rollbackButton, false, false);
        }

    }

    void UpdateOptionState(FeatureOptionButton option, bool active, bool available)
    {
        // Unassigned button slots are skipped, so any of the four can be left empty.
        if (option == null)
            return;

        option.gameObject.SetActive(active);
        option.UpdateAvailableState(available);
    }

    // Current Area impacts user input management and user experience
    public void CurrentArea(bool current)
    {
        currentArea = current;
        if (currentArea)
        {
            stopMovement = true;
            // The first time this area becomes current, selection starts on the rollback button,
            // and later calls keep that choice.
            if (currentSelectedButton == null)
            {
                currentSelectedButton = rollbackButton;
            }
            currentSelectedButton.selectedBorder.SetActive(true);
        }
    }

}
