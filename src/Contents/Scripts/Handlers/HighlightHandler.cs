/*
 * Swaps an Image between a normal and a highlighted sprite as the pointer enters and leaves,
 * starting in the normal state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Overrides the <see cref="IPointerEnterHandler"/>, <see cref="IPointerExitHandler"/> interfaces 
/// to refresh the given Image component to the highlighted or normal state, respectively.
/// </summary>
public class HighlightHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region UI Fields

    public Image imageComp;
    public Sprite normalSprite;
    public Sprite highlightSprite;

    #endregion

    #region MonoBehaviours 

    private void Start()
    {
        RefreshToNormal();
    }

    #endregion

    #region IPointerEnterHandler

    public void OnPointerEnter(PointerEventData eventData)
    {
        RefreshToHighlight();
    }

    #endregion

    #region IPointerExitHandler

    public void OnPointerExit(PointerEventData eventData)
    {
        RefreshToNormal();
    }

    #endregion

    #region Private Methods

    private void RefreshToNormal()
    {
        // With no normal sprite the image is made fully transparent, because an Image without a
        // sprite still draws a solid rectangle.
        imageComp.color = normalSprite == null ? Color.clear : Color.white;
        imageComp.sprite = normalSprite;
    }

    private void RefreshToHighlight()
    {
        // The color is reset to white because the normal state may have left it clear.
        imageComp.color = Color.white;
        imageComp.sprite = highlightSprite;
    }

    #endregion
}
