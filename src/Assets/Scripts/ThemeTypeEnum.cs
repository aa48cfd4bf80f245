// PROJECT SPECIFIC
/// <summary>
/// Themes of the app background. Stored as an int in the preferences (0 = Unknown).
/// Color0..Color4 and Image0..Image5 (used by ThemeUtilities) are the named themes
/// that the ThemeModel constructors accept.
/// </summary>
public enum ThemeTypeEnum
{
    Unknown = 0,

    // Color themes
    Green,
    Blue,
    Purple,
    PaleBlue,
    DarkGrey,

    // Image themes
    Abstract,
    Galaxy,
    Blobs,
    Fur,
    Ocean,

    Custom,

    /// <summary>
    /// Each alias shares its value with a named theme, so Color0 == DarkGrey. Reordering the
    /// members above changes both the stored ints and the aliases.
    /// </summary>
    Color0 = DarkGrey,
    Color1 = Green,
    Color2 = Blue,
    Color3 = PaleBlue,
    Color4 = Purple,

    Image0 = Custom,
    Image1 = Abstract,
    Image2 = Galaxy,
    Image3 = Blobs,
    Image4 = Fur,
    Image5 = Ocean
}
