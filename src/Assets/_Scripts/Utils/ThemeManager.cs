/*
 * Applies app themes to one background Image and keeps a temporary preview that can be rolled
 * back. The first instance becomes the static instance, and any later one removes itself in Awake.
 * ApplyTheme commits a theme and replaces the preview, PreviewTheme changes only the display and
 * the stored preview, and RevertPreview redraws the committed theme while a differing preview is
 * showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeManager : MonoBehaviour
{
    public static ThemeManager instance;

    [Header("Established references:")] 
    public Image appBackgroundImage;

    private ThemeModel currentTheme;
    private ThemeModel previewTheme;

    private void Awake()
    {
        if (instance != null)
        {
            // Only this component is destroyed; its GameObject stays.
            Destroy(this);
            Debug.LogWarning("WARNING : Multiple ThemeManager, destroying this");
            return;
        }

        instance = this;
    }

    private void SetTheme(ThemeModel theme, bool preview)
    {
        if (preview)
        {
            previewTheme = theme;
        }
        else
        {
            previewTheme = new ThemeModel();
            currentTheme = theme;
        }

        // Image themes get their sprite from ImagesManager with a white tint, and color themes get
        // no sprite, with their color as the tint.
        appBackgroundImage.sprite = theme.AppBackgroundIsImage ? ImagesManager.instance.GetThemeSprite(theme) : null;
        appBackgroundImage.color = theme.AppBackgroundIsImage ? Color.white : theme.AppBackgroundColor;
    }

    public void ApplyTheme(ThemeModel theme)
    {
        SetTheme(theme, false);
    }

    public bool ActiveThemeIsPreview
    {
        // A preview of the same type as the committed theme does not count, so RevertPreview then
        // leaves the display unchanged.
        get { return !previewTheme.IsInvalid() && previewTheme.ThemeType != currentTheme.ThemeType; }
    }

    public void PreviewTheme(ThemeModel previewTheme)
    {
        SetTheme(previewTheme, true);
    }

    public void RevertPreview()
    {
        if (!ActiveThemeIsPreview)
        {
            return;
        }

        SetTheme(currentTheme, false);
    }
}
