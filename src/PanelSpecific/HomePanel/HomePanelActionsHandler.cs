/*
 * Relays the home panel's previous, next and controller-side switch button presses to an assigned
 * IHomePanelActions delegate, and does nothing while no delegate is set.
 */
using UnityEngine;

public interface IHomePanelActions
{
    void OnNavigatePreviousAction();
    void OnNavigateNextAction();

    void OnSwitchControllerSideAction();
}

public class HomePanelActionsHandler : MonoBehaviour
{
    IHomePanelActions _panelDelegate;
    /// <summary>
    /// A plain wrapper over the backing field; setting it to null turns every button method into a
    /// no-op.
    /// </summary>
    public IHomePanelActions PanelDelegate
    {
        get { return _panelDelegate; }
        set { _panelDelegate = value; }
    }

    public void OnNavigatePreviousButton()
    {
        if (PanelDelegate != null)
            PanelDelegate.OnNavigatePreviousAction();
    }
    public void OnNavigateNextButton()
    {
        if (PanelDelegate != null)
            PanelDelegate.OnNavigateNextAction();
    }

    public void OnSwitchControllerSideAction()
    {
        if (PanelDelegate != null)
            PanelDelegate.OnSwitchControllerSideAction();
    }
}
