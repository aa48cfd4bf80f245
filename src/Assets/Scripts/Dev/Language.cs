/// <summary>
/// Languages of the localization test scene (index in LanguageManager.AvailableLanguages)
/// </summary>
public enum Language
{
    ENGLISH,
    ROMANIAN
}
