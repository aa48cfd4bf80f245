/// <summary>
/// A class which contains the constants used for popups
/// </summary>
public class PopupConstants
{
    /// <summary>
    /// Popup ids are grouped in blocks of 100, each with Min and Max bounds; custom popups use 1000
    /// to 1099.
    /// </summary>
    public const int kCustomMin = 1000;
    public const int kCustomGeneric = 1001;
    public const int kCustomPendingChanges = 1002;

    public const int kCustomCreateProfileSuccess = 1003;
    public const int kCustomRenameProfileSuccess = 1004;
    public const int kCustomDeleteProfileSuccess = 1005;
    public const int kCustomLoadProfileSuccess = 1006;

    public const int kCustomDeleteProfileConfirmation = 1007;

    public const int kCustomReconnectDeviceOrGoHome = 1008;

    public const int kCustomMax = 1099;


    /// <summary>
    /// Error block, 1100 to 1199. Besides errors, it also holds firmware, connectivity and
    /// driver-install messages.
    /// </summary>
    public const int kErrorMin = 1100;
    public const int kErrorGeneric = 1101;
    public const int kErrorSettings = 1102;
    public const int kErrorSave = 1103;

    /// <summary>
    /// Ids jump from 1103 to 1144 here; the values in between are not assigned in this class.
    /// </summary>
    public const int kErrorDriverNotFound = 1144;
    public const int kErrorDriverInitFailed = 1145;
    public const int kErrorIncompatibleDriver = 1146;
    public const int kErrorReconnectDevice = 1147;
    public const int kErrorNoDevices = 1148;
    public const int kErrorMultipleDevices = 1149;
    public const int kErrorInvalidGeography = 1150;
    public const int kErrorDifferentGeography = 1151;

    public const int kErrorInvalidMappingPreview = 1152;

    public const int kOldFirmwareWarning = 1153;
    public const int kRecommendFirmwareUpdate = 1154;
    public const int kOldFirmwareWarningOneButton = 1155;
    public const int kReconnectController = 1156;

    public const int kUpdatingFirmware = 1157;
    public const int kUnableToCheckForUpdates = 1158;
    public const int kSuccessfulFirmwareUpdate = 1159;
    public const int kFailedFirmwareUpdate = 1160;
    public const int kNoInternetConnection = 1161;

    public const int kInstallingDriverMessage = 1162;
    /// <summary>
    /// Upper bound of the error block; the last assigned error id is 1162.
    /// </summary>
    public const int kErrorMax = 1199;


    /// <summary>
    /// Save block, 1200 to 1299; kSaveSettings is the id the save manager uses for its success
    /// popup.
    /// </summary>
    public const int kSaveMin = 1200;
    public const int kSaveGeneric = 1201;
    public const int kSaveSettings = 1202;
    public const int kSaveMax = 1299;


    /// <summary>
    /// Reset block, 1300 to 1399.
    /// </summary>
    public const int kResetMin = 1300;
    public const int kResetGeneric = 1301;
    public const int kResetSettings = 1302;
    public const int kResetMax = 1399;
}
