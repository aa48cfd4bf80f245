/// <summary>
/// Buttons of the persistent panel that open a screen
/// </summary>
public enum FeatureButtonType
{
    Home,
    Mapping,
    Ministicks,
    Triggers,
    Vibrations,
    Settings
}
