/*
 * Forwards slope-change events from the two ministick settings views to whatever object is
 * assigned as the panel delegate, passing along each handler's current response curve.
 */
using UnityEngine;

public class MinisticksPanActionsHandler : MonoBehaviour
{
    public IMinisticksPanActions PanelDelegate;

    public void OnLeftMinistickDidChangeSlope(MinistickSettingsHandler handler)
    {
        PanelDelegate?.DidChangeLeftMinistickSlope(handler.ResponseCurve);
    }

    public void OnRightMinistickDidChangeSlope(MinistickSettingsHandler handler)
    {
        PanelDelegate?.DidChangeRightMinistickSlope(handler.ResponseCurve);
    }
}
