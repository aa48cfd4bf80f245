using UnityEngine;

public class BasePopupModel
{
    public Sprite Icon { get; protected set; }
    public string Title { get; protected set; }
    public string Description { get; protected set; }
    public int PopupID { get; protected set; }

    public BasePopupModel(Sprite icon, string title, string description, int popupID)
    {
        Icon = icon;
        Title = title;
        Description = description;
        PopupID = popupID;
    }
}
