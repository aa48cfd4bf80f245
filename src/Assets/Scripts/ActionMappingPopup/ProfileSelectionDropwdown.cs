using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProfileSelectionDropwdown : MonoBehaviour
{
    public Dropdown dropdown;

    string[] profileOptions;

    IProfileSelectionDropwdown actionDelegate;

    bool currentArea = false;
    GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE ministicks;
    bool notSelected = true;
    string currentTab = " ";

    public void Setup(string[] profileNames, IProfileSelectionDropwdown actionDelegate, int initialSelection = 0)
    {
        //reset every ministick coordinate
        ministicks.wLeftStickX = ministicks.wLeftStickY = ministicks.wRightStickX = ministicks.wRightStickY = 0;

        // The dropdown shows upper-case copies, so OnDidSelectOption matches by index and reports
        // the name as passed in.
        profileOptions = profileNames;

        // reset cached options
        dropdown.ClearOptions();
        var options = new System.Collections.Generic.List<Dropdown.OptionData>();

        for (int i = 0; i < profileNames.Length; i++)
        {
            // create the new option
            Dropdown.OptionData newOption = new Dropdown.OptionData(profileNames[i].ToUpper());

            // and register it
            options.Add(newOption);
        }

        // safely register the new options
        if (options.Count > 0)
        {
            dropdown.AddOptions(options);

            // setup initial selection
            dropdown.value = initialSelection;
        }

        // hide dropdown if there are no options
        dropdown.gameObject.SetActive(options.Count > 0);

        this.actionDelegate = actionDelegate;
    }

    /// <summary>
    /// Later selections reach no delegate. The stored names and the dropdown's active state are
    /// kept.
    /// </summary>
    public void Clear()
    {
        dropdown.ClearOptions();
        actionDelegate = null;
    }

    public void OnDidSelectOption(int optionIndex)
    {
        actionDelegate?.ProfileDropdownDidSelectOption(this, profileOptions[optionIndex]);
    }

    /// <summary>
    /// Only entering the area resets the sticks, stores the tab and moves focus to the dropdown.
    /// Leaving it just clears the flag.
    /// </summary>
    public void CurrentArea(bool current, string tab)
    {
        this.currentArea = current;

        if(currentArea)
        {
            //reset every ministick coordinate
            ministicks.wLeftStickX = ministicks.wLeftStickY = ministicks.wRightStickX = ministicks.wRightStickY = 0;

            this.currentTab = tab;
            notSelected = true;
            //select the dropdown when its area becomes the current one
            dropdown.OnSelect(null);
            dropdown.Select();
        }
    }
}
