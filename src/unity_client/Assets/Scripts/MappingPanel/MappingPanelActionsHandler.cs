/*
 * Relays overlay taps from this component to an assignable panel-actions delegate, so the panel
 * logic stays in that delegate.
 */
using UnityEngine;

//==============================================================================
public class MappingPanelActionsHandler : MonoBehaviour
{
    private IMappingPanelActions _PanelDelegate;
    public IMappingPanelActions PanelDelegate
    {
        get
        {
            return _PanelDelegate;
        }
        set
        {
            _PanelDelegate = value;
        }
    }

    //--------------------------------------------------------------------------
    public void OnOverlayTap()
    {
        // The null-conditional call makes a tap before any delegate is assigned a silent no-op.
        PanelDelegate?.OnForegroundOverlayTap();
    }
}
