/*
 * Holds a popup's icon, title, description and integer id. The second constructor takes the id as
 * a DISPLAY_POPUP_TEXT value, stores it cast to int, and leaves Icon null.
 */
using UnityEngine;

public class BasePopupModel
{
    public Sprite Icon { get; protected set; }
    public string Title { get; protected set; }
    public string Description { get; protected set; }
    public int PopupID { get; protected set; }

    public BasePopupModel(Sprite popupContent, string title, string description, int popupId)
    {
        Icon = popupContent;
        Title = title;
        Description = description;
        PopupID = popupId;
    }

    public BasePopupModel(string titleText, string descriptionText, GarbenixEGMapper.TMUtils.DISPLAY_POPUP_TEXT popupId) : this(null, titleText, descriptionText, (int)popupId) { }
}
