/*
 * Forwards the feature panel's save, reset, duplicate and rollback button presses to the assigned
 * IFeatureSpecificActions implementer. While none is assigned, each press is ignored.
 */
using UnityEngine;
#pragma warning disable 0067

public interface IFeatureSpecificActions
{
    void OnRollbackAction();
    void OnSaveAction();
    void OnResetAction();
    void OnDuplicateAction();
}

public class FeatureSpecificActionsHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned through FeatureSpecificPanelController.UpdateActionsDelegate.
    /// </summary>
    public IFeatureSpecificActions PanelActionsDelegate;

    public void OnSaveButton()
    {
        PanelActionsDelegate?.OnSaveAction();
    }

    public void OnResetButton()
    {
        PanelActionsDelegate?.OnResetAction();
    }

    public void OnDuplicateAction()
    {
        PanelActionsDelegate?.OnDuplicateAction();
    }

    public void OnRollbackButton()
    {
        PanelActionsDelegate?.OnRollbackAction();
    }
}
