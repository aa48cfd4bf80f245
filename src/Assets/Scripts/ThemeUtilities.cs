/*
 * Builds the app's built-in themes: five solid colour themes and six image themes whose background
 * is a named sprite. DefaultThemes assembles the two lists shown for selection from
 * GetThemeForType.
 */
using UnityEngine;

public class ThemeUtilities
{
    public static void DefaultThemes(out ThemeModel[] colorThemes, out ThemeModel[] imageThemes)
    {
        // Colour themes Color0 to Color4 are listed in enum order.
        colorThemes = new ThemeModel[5]
        {
            GetThemeForType(ThemeTypeEnum.Color0),
            GetThemeForType(ThemeTypeEnum.Color1),
            GetThemeForType(ThemeTypeEnum.Color2),
            GetThemeForType(ThemeTypeEnum.Color3),
            GetThemeForType(ThemeTypeEnum.Color4)
        };

        // The first entry of the image list is GetDefaultTheme, which is the Color0 colour theme,
        // so Image0 appears in neither list.
        imageThemes = new ThemeModel[6]
        {
            GetDefaultTheme(),
            GetThemeForType(ThemeTypeEnum.Image1),
            GetThemeForType(ThemeTypeEnum.Image2),
            GetThemeForType(ThemeTypeEnum.Image3),
            GetThemeForType(ThemeTypeEnum.Image4),
            GetThemeForType(ThemeTypeEnum.Image5)
        };
    }

    // PROJECT SPECIFIC
    public static ThemeModel GetDefaultTheme()
    {
        return GetThemeForType(ThemeTypeEnum.Color0);
    }

    // PROJECT SPECIFIC
    public static ThemeModel GetThemeForType(ThemeTypeEnum themeType)
    {
		switch (themeType)
		{
            case ThemeTypeEnum.Color0:
                // Every theme passes Color.clear as its second colour; only the first argument, a
                // colour or a sprite name, and the type differ.
                return new ThemeModel(new Color(0.145f, 0.141f, 0.145f), Color.clear, ThemeTypeEnum.Color0);
            case ThemeTypeEnum.Color1:
                return new ThemeModel(Color.green, Color.clear, ThemeTypeEnum.Color1);
            case ThemeTypeEnum.Color2:
                return new ThemeModel(Color.yellow, Color.clear, ThemeTypeEnum.Color2);
            case ThemeTypeEnum.Color3:
                return new ThemeModel(Color.red, Color.clear, ThemeTypeEnum.Color3);
            case ThemeTypeEnum.Color4:
                return new ThemeModel(Color.magenta, Color.clear, ThemeTypeEnum.Color4);

            case ThemeTypeEnum.Image0:
                // Image themes give a lowercase sprite name instead of a colour.
                return new ThemeModel("theme_bg_0", Color.clear, ThemeTypeEnum.Image0);
            case ThemeTypeEnum.Image1:
                return new ThemeModel("theme_bg_1", Color.clear, ThemeTypeEnum.Image1);
            case ThemeTypeEnum.Image2:
                return new ThemeModel("theme_bg_2", Color.clear, ThemeTypeEnum.Image2);
            case ThemeTypeEnum.Image3:
                return new ThemeModel("theme_bg_3", Color.clear, ThemeTypeEnum.Image3);
            case ThemeTypeEnum.Image4:
                return new ThemeModel("theme_bg_4", Color.clear, ThemeTypeEnum.Image4);
            case ThemeTypeEnum.Image5:
                return new ThemeModel("theme_bg_5", Color.clear, ThemeTypeEnum.Image5);
        }
		
		// Any type without a case returns default(ThemeModel).
		return default(ThemeModel);
    }
}
