/*
 * Forwards pointer click, enter and exit on this object to several CustomGraphic targets. Start
 * adds each target's OnCustom methods as listeners, and the pointer handlers then invoke the
 * UnityEvents, so listeners set in the inspector fire as well.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;
using Events = UnityEngine.Events;

public class CustomGraphicEvents : MonoBehaviour, EventSystems.IPointerClickHandler, EventSystems.IPointerEnterHandler, EventSystems.IPointerExitHandler {

    public Events.UnityEvent onClick;
    public Events.UnityEvent onHoverEnter;
    public Events.UnityEvent onHoverExit;

    public CustomGraphic[] targetGraphics;

    public void Start()
    {
        // Listeners are added in Start, so the events must already exist and targetGraphics must
        // be set by then.
        for (int i = 0; i < targetGraphics.Length; i++)
        {
            var graphic = targetGraphics [i];
            onClick.AddListener(graphic.OnCustomClick);
            onHoverEnter.AddListener(graphic.OnCustomHoverEnter);
            onHoverExit.AddListener(graphic.OnCustomHoverExit);
        }
    }

    /// <summary>
    /// Virtual so subclasses can change or extend the forwarding.
    /// </summary>
    public virtual void OnPointerClick (EventSystems.PointerEventData eventData)
    {
        this.onClick.Invoke();
    }

    public virtual void OnPointerEnter (EventSystems.PointerEventData eventData)
    {
        this.onHoverEnter.Invoke();
    }

    public virtual void OnPointerExit (EventSystems.PointerEventData eventData)
    {
        this.onHoverExit.Invoke();
    }
}
