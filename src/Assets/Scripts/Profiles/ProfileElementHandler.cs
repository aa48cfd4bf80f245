/*
 * Fills an entry's labels and slot flag and refreshes its UI. Main and side button presses are
 * forwarded with the entry's main label and slot flag to the stored delegate, and are ignored when
 * no delegate was given.
 */
using UnityEngine;

public class ProfileElementHandler : BaseProfileElementHandler
{
    IProfileElementHandler actionsDelegate;

    public void Load(string mainString,
        string additionalString,
        IProfileElementHandler actionsDel,
        bool isSlot)
    {

        MainLabelString = mainString;
        AdditionalLabelString = additionalString;
        IsSlot = isSlot;
        actionsDelegate = actionsDel;

        RefreshUI();

    }

    public void OnMainButton()
    {
        actionsDelegate?.OnCustomMainButtonAction(MainLabelString, IsSlot);
    }

    public void OnSideButton()
    {
        actionsDelegate?.OnCustomSideButtonAction(MainLabelString, IsSlot);
    }
}
