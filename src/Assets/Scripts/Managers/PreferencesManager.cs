/*
 * Keeps the app's language and theme in one static PreferencesModel, filled by Load and changed
 * through UpdateLanguage and UpdateTheme, which also write the choice to PlayerPrefs. Load must
 * run first, because the update methods use the model without a null check, while the getters
 * return default values until it runs. An unknown key, a language without localization resources
 * or an invalid theme falls back to the first available language or the default theme.
 */
using UnityEngine;

/// <summary>
/// Manages the preferences of this application (language, theme).
/// </summary>
public class PreferencesManager
{
    private const string PP_LANGUAGE_KEY = "PP_LANGUAGE_KEY";

    private const string PP_THEME_KEY = "PP_THEME_KEY";

    private static bool _finishedLoading;

    private static PreferencesModel preferences;

    public static void Load()
    {
        // False while Load rebuilds the model, so anything polling IsLoadFinished waits for the
        // full set.
        _finishedLoading = false;

        preferences = new PreferencesModel();

        LoadLanguagePreference();
        // Loads the fixed type Color0, not the PP_THEME_KEY value; if that model is invalid, the
        // default theme is used.
        LoadThemeWithType(ThemeTypeEnum.Color0);

        _finishedLoading = true;
    }

    public static bool IsLoadFinished
    {
        get { return _finishedLoading; }
    }

    #region Language

    private static void LoadLanguagePreference()
    {
        if (LanguageManager.languageSelectionType == LanguageConfig.LanguageSelectionTypeEnum.System)
        {
            LoadSystemLanguage();
        }
        else
        {
            LoadPersistedLanguagePreference();
        }
    }

    private static void LoadSystemLanguage()
    {
        SystemLanguage systemLanguage = Application.systemLanguage;
        LoadLanguageForKey(LanguageManager.GetLanguageKey(systemLanguage));
    }

    private static void LoadPersistedLanguagePreference()
    {
        string storedLanguageKey = PlayerPrefs.GetString(PP_LANGUAGE_KEY);

        if (string.IsNullOrEmpty(storedLanguageKey))
        {
            LoadDefaultLanguage();
            // With no stored key, the first available language is passed through UpdateLanguage so
            // that it is saved for the next launch.
            UpdateLanguage(preferences.Language);
        }
        else
        {
            LoadLanguageForKey(storedLanguageKey);
        }
    }

    private static void LoadDefaultLanguage()
    {
        if (LanguageManager.IsInInvalidState())
        {
            Debug.LogError("NO AVAILABLE LANGUAGES!!! Returning.");
            // Leaves an invalid item, so a following UpdateLanguage logs an error and saves
            // nothing.
            preferences.Language = default(LanguageItem);
            return;
        }

        LanguageItem defaultLanguage = LanguageManager.AvailableLanguages[0];
        preferences.Language = defaultLanguage;
    }

    private static void LoadLanguageForKey(string languageKey)
    {
        LanguageItem keyLanguage = LanguageManager.GetItemForKey(languageKey);

        // For example, a stored key for a language that has no localization resources resolves to
        // AvailableLanguages[0].
        if (keyLanguage.IsInvalid() || !LocalizationManager.HasResourcesForLanguage(keyLanguage))
        {
            LoadDefaultLanguage();
            return;
        }

        preferences.Language = keyLanguage;
    }

    public static void UpdateLanguage(LanguageItem languageItem)
    {
        // The item is resolved by its key, so the saved language may be the default rather than
        // the one passed in.
        LoadLanguageForKey(languageItem.key);

        if (preferences.Language.IsInvalid())
        {
            Debug.LogError("FAILED TO UPDATE LANGUAGE!!!");
            return;
        }

        PlayerPrefs.SetString(PP_LANGUAGE_KEY, preferences.Language.key);
        PlayerPrefs.Save();
    }

    public static LanguageItem GetLanguage()
    {
        if (preferences != null)
        {
            return preferences.Language;
        }
        return default(LanguageItem);
    }

    #endregion

    #region Theme

    private static void LoadThemePreference()
    {
        int defaultInteger = 0;
        // A missing key reads as 0, which is cast directly to the enum.
        ThemeTypeEnum themeType = (ThemeTypeEnum)PlayerPrefs.GetInt(PP_THEME_KEY, defaultInteger);

        if (themeType == ThemeTypeEnum.Unknown)
        {
            preferences.Theme = ThemeUtilities.GetDefaultTheme();
            UpdateTheme(preferences.Theme);
        }
        else
        {
            LoadThemeWithType(themeType);
        }
    }

    private static void LoadThemeWithType(ThemeTypeEnum themeType)
    {
        ThemeModel modelForType = ThemeUtilities.GetThemeForType(themeType);

        if (modelForType.IsInvalid())
        {
            preferences.Theme = ThemeUtilities.GetDefaultTheme();
        }
        else
        {
            preferences.Theme = modelForType;
        }
    }

    public static void UpdateTheme(ThemeModel theme)
    {
        // The model is set before validation, so an invalid theme still replaces the current one
        // in memory and is only kept out of PlayerPrefs.
        preferences.Theme = theme;

        if (preferences.Theme.IsInvalid())
        {
            Debug.LogError("FAILED TO UPDATE THEME!!!");
            return;
        }

        PlayerPrefs.SetInt(PP_THEME_KEY, (int)preferences.Theme.ThemeType);
        PlayerPrefs.Save();
    }

    public static ThemeModel GetTheme()
    {
        if (preferences != null)
        {
            return preferences.Theme;
        }
        return default(ThemeModel);
    }

    #endregion
}
