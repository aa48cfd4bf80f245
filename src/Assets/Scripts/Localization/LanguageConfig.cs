/// <summary>
/// Language configuration of the app
/// </summary>
public static class LanguageConfig
{
    /// <summary>
    /// How the language is chosen at start: the stored preference (automatic) or the system language
    /// </summary>
    public enum LanguageSelectionTypeEnum
    {
        automatic,
        System
    }
}
