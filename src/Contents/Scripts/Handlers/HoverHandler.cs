using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Overrides the <see cref="IPointerEnterHandler"/> and <see cref="IPointerExitHandler"/> interfaces
/// to relay those events to any class with targets for the <see cref="OnHoverEnter"/> and <see cref="OnHoverExit"/> events.
/// Note that the component this is attached to must provide a collider to detect enter/exit events.
/// </summary>
public class HoverHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region Public Events

    public UnityEvent OnHoverEnter = new UnityEvent();
    public UnityEvent OnHoverExit;

    #endregion

    #region Overrides

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHoverEnter.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnHoverExit.Invoke();
    }

    #endregion
}
