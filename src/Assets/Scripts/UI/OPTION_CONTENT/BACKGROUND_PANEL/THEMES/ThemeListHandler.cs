/*
 * Creates one ThemeItemHandler per theme under parentTransf, all sharing one actions delegate.
 * Clear destroys the items, and items are found by ThemeType to set their selection highlight. If
 * parentTransf is not assigned, Start sets it to this object's transform.
 */
using UnityEngine;

public class ThemeListHandler : MonoBehaviour {
    public Transform parentTransf;

    ThemeModel[] themes;
    ThemeItemHandler prefab;
    IThemeListActions actionsDelegate;

    #region MonoBehaviour Events

    void Start() {
        Init();
    }

    #endregion

    #region Initialization

    public void Setup(ThemeModel[] themeModels, ThemeItemHandler prefab, IThemeListActions actionsDelegate) {
        themes = themeModels;
        this.prefab = prefab;
        this.actionsDelegate = actionsDelegate;

        InitializeItems();
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount does not shrink during the loop
    /// and every index stays valid.
    /// </summary>
    public void Clear() {
        // Delete all items
        for (int i = 0; i < parentTransf.childCount; i++) {
            Destroy(parentTransf.GetChild(i).gameObject);
        }
    }

    public void UpdateThemeSelectionState(ThemeModel selectedTheme, bool selected) {
        ThemeItemHandler[] itemHandlers = parentTransf.GetComponentsInChildren<ThemeItemHandler>();
        for (int i = 0; i < itemHandlers.Length; i++) {
            // Items are matched by ThemeType, so every item with that type gets the new state.
            if (itemHandlers[i].ThemeModel.ThemeType == selectedTheme.ThemeType) {
                itemHandlers[i].UpdateUISelectState(selected);
            }
        }
    }

    void Init() {
        if (parentTransf == null) {
            parentTransf = transform;
        }
    }

    void InitializeItems() {
        for (int i = 0; i < themes.Length; i++) {
            var themeItemHandler = Instantiate<ThemeItemHandler>(prefab);
            // SetParent keeps the world scale, which changes the local scale under a scaled
            // canvas, so the local scale is reset to one.
            themeItemHandler.transform.SetParent(parentTransf);
            themeItemHandler.transform.localScale = Vector3.one;
            themeItemHandler.Setup(themes[i], actionsDelegate);
        }
    }

    #endregion
}
