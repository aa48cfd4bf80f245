/*
 * Shows one theme as an image and passes pointer click, enter and exit on to the IThemeListActions
 * given in Setup, as select, start preview and end preview. Setup usually runs right after
 * Instantiate, before Start. RefreshUI runs from both and returns until an Image is found, so the
 * call that runs once the image is resolved paints the sprite and color. The list handler calls
 * UpdateUISelectState to show or clear the selection highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(HoverActivator), typeof(ButtonSelectorHandler))]
public class ThemeItemHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    public Image image;

    ThemeModel themeModel;
    IThemeListActions actionsHandler;

    #region MonoBehaviour events

    void Start() {
        Init();
        RefreshUI();
    }

    #endregion

    #region Init

    void Init() {
        if (image == null) {
            image = GetComponent<Image>();
        }
    }

    bool IsProperlyInitialized() {
        if (image == null) {
            return false;
        }

        return true;
    }

    #endregion

    #region Delegate implementation

    public void Setup(ThemeModel themeModel, IThemeListActions actionsHandler) {
        this.themeModel = themeModel;
        this.actionsHandler = actionsHandler;

        RefreshUI();
    }

    /// <summary>
    /// HoverActivator and ButtonSelectorHandler are required components, so both lookups find a
    /// component on this object.
    /// </summary>
    public void UpdateUISelectState(bool select) {
        // Hover activator
        var hoverActivator = GetComponent<HoverActivator>();
        hoverActivator.UpdateLockState(select);
        hoverActivator.ForceUpdateState(select);

        // Button.Selected
        var buttonSelector = GetComponent<ButtonSelectorHandler>();
        if (select) {
            buttonSelector.Select();
        } else {
            buttonSelector.Deselect();
        }
    }

    void RefreshUI() {
        if (!IsProperlyInitialized()) {
            return;
        }

        // The theme color tints the theme sprite.
        image.sprite = ImagesManager.instance.GetThemeSprite(themeModel);
        image.color = themeModel.AppBackgroundColor;
    }

    public ThemeModel ThemeModel {
        get { return themeModel; }
    }

    #endregion

    #region Custom events

    /// <summary>
    /// Until Setup has given a handler, pointer events are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (actionsHandler != null) {
            actionsHandler.OnDidSelectTheme(themeModel);
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (actionsHandler != null) {
            actionsHandler.OnStartPreviewTheme(themeModel);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (actionsHandler != null) {
            actionsHandler.OnEndPreviewTheme();
        }
    }

    #endregion
}
