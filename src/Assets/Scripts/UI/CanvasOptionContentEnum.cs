/// <summary>
/// Created on 2019-02-08
/// 
/// Enumerations used to define which option is being visualized
/// </summary>

public enum OptionType {
        /// <summary>
        /// Being first, Unassigned is the default value of an OptionType field.
        /// </summary>
        Unassigned,         // Plain screen message*

        LoadProfile,    // Standard
        CreateProfile,

        ChangeBackground,       // View/Option
        ChangeLanguage,         // View/Option
        Help,

        SettingsHome,
        SettingsStatistics,
        SettingsDevice
}
