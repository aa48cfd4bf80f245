/*
 * Popup data for a single button: adds the button label, whether the popup hides itself, and a
 * callback taking a PopupButtonType and an int. The rest goes to BasePopupModel. The constructor
 * only stores values, so null arguments are kept as given.
 */
using Utils;
using UnityEngine;

public class OneOptionPopupModel : BasePopupModel
{
    public string OptionText {get; protected set;}
    public DelegateUtils.CallbackBlock<PopupButtonType, int> Callback {get; protected set;}
    public bool AutoHide { get; protected set; }

    public OneOptionPopupModel(Sprite popupContent, 
                                string title, 
                                string description, 
                                int popupId, 
                                string buttonTitle, 
                                bool autoHide, 
                                DelegateUtils.CallbackBlock<PopupButtonType, int> buttonCallback):
                                base(popupContent, title, description, popupId)
    {
        OptionText = buttonTitle;
        Callback = buttonCallback;
        AutoHide = autoHide;
    }
}
