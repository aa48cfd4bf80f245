/*
 * Passes the type of the pressed save button on to the assigned ISavePanelActions delegate, and
 * drops presses made before one is set.
 */
using UnityEngine;

public interface ISavePanelActions
{
    void OnSaveButtonAction(SaveButtonType type);
}

public class SavePanelActionsHandler : MonoBehaviour
{
    public ISavePanelActions PanelDelegate { get; set; }

    public void OnButtonAction(SaveButtonHandler sender)
    {
        if (PanelDelegate != null)
        {
            PanelDelegate.OnSaveButtonAction(sender.type);
        }
    }
}
