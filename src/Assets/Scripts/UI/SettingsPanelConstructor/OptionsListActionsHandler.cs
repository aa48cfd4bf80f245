/// <summary>
/// Created on 2019-07-17
/// 
/// Provides actions for attached Options List button(s)
/// </summary>

using UnityEngine;

public class OptionsListActionsHandler : MonoBehaviour {

    IOptionsListActions _panelDelegate;
    public IOptionsListActions PanelDelegate
    {
        set { _panelDelegate = value; }
        get { return _panelDelegate; }
    }

    public void OnButtonAction(OptionButtontHandler sender) {
            
        if (PanelDelegate != null) {
            PanelDelegate.OnButtonAction(sender.type);
        }
    }
}
