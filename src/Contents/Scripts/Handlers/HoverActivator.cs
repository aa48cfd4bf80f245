using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Enables or disable a MonoBehaviour component when the pointer enters or exits any component on the game object this is attached to.
/// Note that the component this is attached to must provide a collider to detect enter/exit events.
/// </summary>
public class HoverActivator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region UI Fields


    public MonoBehaviour targetComp;

    #endregion

    #region Fields

    private bool stateLocked = false;

    #endregion

    #region MonoBehaviour

    public void Start()
    {
        RefreshState(false);
    }

    #endregion
    #region Overrides

    public void OnPointerEnter(PointerEventData eventData)
    {
        RefreshState(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        RefreshState(false);
    }

    #endregion

    #region Public Methods

    public void ForceUpdateState(bool enabled)
    {
        RefreshState(enabled, true);
    }

    public void UpdateLockState(bool locked)
    {
        this.stateLocked = locked;
    }

    #endregion

    #region Private Methods

    private void RefreshState(bool enabled, bool ignoreLock = false)
    {
        if (this.stateLocked && !ignoreLock)
        {
            return;
        }
        this.targetComp.enabled = enabled;
    }

    #endregion
}
