/*
 * Popup data for two buttons: adds left and right labels, an auto-hide flag and one callback
 * taking a PopupButtonType and an int, which both buttons share. The base fields go to
 * BasePopupModel. The constructor stores every argument unchanged, without checking for null, so a
 * missing label or callback stays null.
 */
using Utils;
using UnityEngine;

public class TwoOptionPopupModel : BasePopupModel
{
    public string LeftOptionText {get; protected set;}
    public string RightOptionText {get; protected set;}
    public DelegateUtils.CallbackBlock<PopupButtonType, int> Callback {get; protected set;}
    public bool AutoHide { get; protected set; }

    public TwoOptionPopupModel(Sprite popupContent, 
                                string title, 
                                string description, 
                                int popupId, 
                                string buttonLeftTitle, 
                                string buttonRightTitle, 
                                bool autoHide, 
                                DelegateUtils.CallbackBlock<PopupButtonType, int> buttonCallback):
                                base(popupContent, title, description, popupId)
    {
        LeftOptionText = buttonLeftTitle;
        RightOptionText = buttonRightTitle;
        Callback = buttonCallback;
        AutoHide = autoHide;
    }
}
