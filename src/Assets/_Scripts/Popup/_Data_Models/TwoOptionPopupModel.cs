using Utils;
using UnityEngine;

public class TwoOptionPopupModel : BasePopupModel
{
    public string LeftOptionText {get; protected set;}
    public string RightOptionText {get; protected set;}
    public DelegateUtils.CallbackBlock<PopupButtonType, int> Callback {get; protected set;}
    public bool AutoHide { get; protected set; }

    public TwoOptionPopupModel(Sprite icon, 
                                string title, 
                                string description, 
                                int popupID, 
                                string leftOptionText, 
                                string rightOptionText, 
                                bool autoHide, 
                                DelegateUtils.CallbackBlock<PopupButtonType, int> callback):
                                base(icon, title, description, popupID)
    {
        LeftOptionText = leftOptionText;
        RightOptionText = rightOptionText;
        Callback = callback;
        AutoHide = autoHide;
    }
}
