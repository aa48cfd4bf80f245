using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A simple event responder for graphic elements that must detect entering and exiting the pointer, used
/// so that radio buttons remain active when the user exits the button to interact with the other elements of a custom control.
/// </summary>
public class GraphicEvent : MonoBehaviour, IPointerEnterHandler
{
    #region Public Fields

    public UnityEvent onPointerEnter;

    #endregion

    #region Overrides

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter?.Invoke();
    }

    #endregion
}
