/// <summary>
/// Receives the theme previews and choice of the theme list
/// </summary>
public interface IThemeListActions {
    void OnDidSelectTheme(ThemeModel theme);
    void OnStartPreviewTheme(ThemeModel theme);
    void OnEndPreviewTheme();
}
