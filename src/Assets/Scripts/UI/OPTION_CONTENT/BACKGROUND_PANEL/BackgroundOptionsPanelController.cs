/// <summary>
/// Created on 2019-02-11
/// 
/// Control of background option panel
/// </summary>

using UnityEngine;

/// <summary>
/// Fills the color and image theme lists while its option is current and tracks the selected theme
/// to move the highlight. It forwards item clicks and hovers to the theme manager.
/// </summary>
[RequireComponent(typeof(BackgroundOptionsPanelUIManager))]
public class BackgroundOptionsPanelController : BaseOptionContent, IThemeListActions {
    public ThemeListHandler colorsThemeHandler;
    public ThemeListHandler imagesThemeHandler;

    BackgroundOptionsPanelUIManager uiManager;
    ThemeModel selectedTheme;

    void Awake() {
        uiManager = GetComponent<BackgroundOptionsPanelUIManager>();
    }

    protected override OptionType GetOptionType() {
        return OptionType.ChangeBackground;
    }

    protected override void ShowContent() {
        Setup();
    }

    protected override void HideContent() {
        Clear();
    }

    /// <summary>
    /// Both lists are rebuilt from the default themes on every show, and then the theme stored in
    /// preferences is highlighted.
    /// </summary>
    void Setup() {
        // Fill items
        var prefab = PrefabReferenceManager.instance.prefabThemeItem;
        ThemeUtilities.DefaultThemes(out ThemeModel[] colorThemes, out ThemeModel[] imageThemes);
        colorsThemeHandler.Setup(colorThemes, prefab, this);
        imagesThemeHandler.Setup(imageThemes, prefab, this);

        // Update item state
        UpdateSelectedThemeUI(PreferencesManager.GetTheme());
    }

    void Clear() {
        // Clear items
        colorsThemeHandler.Clear();
        imagesThemeHandler.Clear();
        // Resetting the selection means the next Setup does not carry over a highlight from the
        // last time the panel was shown.
        selectedTheme = default;

        // On hide, the preview ends without animation, so the alpha is back to full at once and
        // the previewed theme is reverted in the same call. The null check skips this when Awake
        // has not yet fetched the manager.
        if (uiManager != null) {
            uiManager.OnEndPreview(false, () => {
                ThemeManager.instance.RevertPreview();
            });
        }
    }

    /// <summary>
    /// AppBackgroundIsImage picks which list holds a theme. The old theme is unhighlighted in its
    /// own list before the new one is highlighted in its list.
    /// </summary>
    void UpdateSelectedThemeUI(ThemeModel newTheme) {
        // Remove highlight of old selection
        var oldSelectedHandler = selectedTheme.AppBackgroundIsImage ? imagesThemeHandler : colorsThemeHandler;
        oldSelectedHandler.UpdateThemeSelectionState(selectedTheme, false);

        // Highlight new selection
        selectedTheme = newTheme;
        var newSelectedHandler = selectedTheme.AppBackgroundIsImage ? imagesThemeHandler : colorsThemeHandler;
        newSelectedHandler.UpdateThemeSelectionState(selectedTheme, true);
    }

    #region IThemeListActions delegate implementation

    public void OnDidSelectTheme(ThemeModel theme) {
        // Clicking the theme that is already selected returns early, so preferences and highlight
        // stay as they are.
        if (theme.ThemeType == selectedTheme.ThemeType) {
            return;
        }

        PreferencesManager.UpdateTheme(theme);
        // The theme is read back from preferences before it is applied.
        ThemeManager.instance.ApplyTheme(PreferencesManager.GetTheme());

        UpdateSelectedThemeUI(theme);
    }

    public void OnStartPreviewTheme(ThemeModel theme) {
        ThemeManager.instance.PreviewTheme(theme);
        uiManager.OnStartPreview();
    }

    /// <summary>
    /// The alpha fades back first, and the preview is reverted only in the completion callback once
    /// the fade ends.
    /// </summary>
    public void OnEndPreviewTheme() {
        uiManager.OnEndPreview(completion: () => {
            ThemeManager.instance.RevertPreview();
        });
    }

    #endregion
}
