/*
 * Extends CustomGraphic with UnityEvents for click, hover start, hover end and entering the
 * Disabled state. Each pointer handler first lets the base class update the visual state, then
 * fires its own event only when the state is not Disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;
using Events = UnityEngine.Events;

public class CustomButton : CustomGraphic, EventSystems.IPointerClickHandler, EventSystems.IPointerEnterHandler, EventSystems.IPointerExitHandler
{

    public Events.UnityEvent onClick;
    public Events.UnityEvent onStartHover;
    public Events.UnityEvent onEndHover;
    public Events.UnityEvent onStateDisabled;

    public override void UpdateButtonState(GraphicState newState)
    {
        // onStateDisabled fires after the visuals refresh, each time Disabled is set, even if the
        // state was already Disabled.
        base.UpdateButtonState(newState);
        if (newState == GraphicState.Disabled)
        {
            this.onStateDisabled.Invoke();
        }
    }

    #region IPointerClickHandler implementation
    /// <summary>
    /// The state check runs after OnCustomClick's toggle, which only switches between Selected and
    /// Normal. A disabled button therefore still skips onClick.
    /// </summary>
    public void OnPointerClick (EventSystems.PointerEventData eventData)
    {
        // base class handles automatic state change
        OnCustomClick();

        // click only when enabled
        if (this.state == GraphicState.Disabled)
        {
            return;
        }

        if (this.onClick != null)
        {
            this.onClick.Invoke();
        }
    }
    #endregion

    #region IPointerEnterHandler implementation
    /// <summary>
    /// Hover changes the visuals first; onStartHover fires only when not disabled.
    /// </summary>
    public void OnPointerEnter (EventSystems.PointerEventData eventData)
    {
        OnCustomHoverEnter();
        if (this.state == GraphicState.Disabled)
        {
            return;
        }
        if (this.onStartHover != null)
        {
            this.onStartHover.Invoke ();
        }
    }
    #endregion

    #region IPointerExitHandler implementation
    public void OnPointerExit (EventSystems.PointerEventData eventData)
    {
        OnCustomHoverExit();
        if (this.state == GraphicState.Disabled)
        {
            return;
        }
        if (this.onEndHover != null)
        {
            this.onEndHover.Invoke ();
        }
    }
    #endregion
}
