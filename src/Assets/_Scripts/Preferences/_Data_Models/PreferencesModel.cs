/// <summary>
/// Holds the chosen language and theme; Theme is a struct, so reading it returns a copy.
/// </summary>
public class PreferencesModel
{
    private LanguageItem _language;
    private ThemeModel _theme;

    public LanguageItem Language
    {
        get { return _language; }
        set { _language = value; }
    }

    public ThemeModel Theme
    {
        get { return _theme; }
        set { _theme = value; }
    }
}
