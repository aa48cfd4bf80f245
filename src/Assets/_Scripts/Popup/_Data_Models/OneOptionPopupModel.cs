using Utils;
using UnityEngine;

public class OneOptionPopupModel : BasePopupModel
{
    public string OptionText {get; protected set;}
    public DelegateUtils.CallbackBlock<PopupButtonType, int> Callback {get; protected set;}
    public bool AutoHide { get; protected set; }

    public OneOptionPopupModel(Sprite icon, 
                                string title, 
                                string description, 
                                int popupID, 
                                string optionText, 
                                bool autoHide, 
                                DelegateUtils.CallbackBlock<PopupButtonType, int> callback):
                                base(icon, title, description, popupID)
    {
        OptionText = optionText;
        Callback = callback;
        AutoHide = autoHide;
    }
}
