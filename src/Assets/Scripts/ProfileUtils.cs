using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

/// <summary>
/// ProfileUtils contains functions which serialize and deserialize a profile to and from a file
/// </summary>
public class ProfileUtils
{
    /// <summary>
    /// Folder inside Application.persistentDataPath where profiles are stored
    /// </summary>
    public const string kFolderName = "/Profiles/";
    /// <summary>
    /// Extension for files
    /// </summary>
    public const string kFileExtension = "txt";


    public const string kExportsFolderName = "/Exports/";

    /// <summary>
    /// Profile directory where profiles are stored
    /// </summary>
    public static string StoreDirectory()
    {
        return string.Format("{0}{1}", UnityEngine.Application.persistentDataPath, kFolderName);
    }

    /// <summary>
    /// Complete path of the file used to store this profile.
    /// </summary>
    public static string StorePath(string fileName)
    {
        return string.Format("{0}{1}.{2}", StoreDirectory(), fileName, kFileExtension);
    }

    /// <summary>
    /// Returns the Byte[] data of a profile file
    /// </summary>
    public static byte[] ToData(ProfileConfig profile)
    {
        string profileJSONString = ToJSON(profile);
        if (string.IsNullOrEmpty(profileJSONString))
        {
            return null;
        }
        return Encoding.UTF8.GetBytes(profileJSONString);
    }

    /// <summary>
    /// Creates a ProfileConfig from a given file.
    /// </summary>
    public static ProfileConfig FromData(ref byte[] data)
    {
        if ((data == null) || (data.Length == 0))
        {
            return null;
        }
        return FromJSON(System.Text.Encoding.UTF8.GetString(data));
    }

    /// <summary>
    /// Serializes a profile as a JSON String.
    /// </summary>
    public static string ToJSON(ProfileConfig profile)
    {
        // Init DataContractJsonSerializer
        DataContractJsonSerializer profileSerializer = new DataContractJsonSerializer(typeof(ProfileConfig));
        string jsonString = string.Empty;

        // Serialize class Profile to a JSON string
        using (MemoryStream profileStream = new MemoryStream())
        {
            profileSerializer.WriteObject(profileStream, profile);
            jsonString = Encoding.UTF8.GetString(profileStream.ToArray());
        }
        return jsonString;
    }

    /// <summary>
    /// Unserializes a profile from a given JSON String.
    /// </summary>
    public static ProfileConfig FromJSON(string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString))
        {
            return null;
        }

        // Init DataContractJsonSerializer
        DataContractJsonSerializer profileSerializer = new DataContractJsonSerializer(typeof(ProfileConfig));
        ProfileConfig deserializedProfile = null;

        // Deserialize JSON file contents into a class Profile object
        using (MemoryStream profileStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
        {
            deserializedProfile = (ProfileConfig)profileSerializer.ReadObject(profileStream);
        }
        return deserializedProfile;
    }

    /// <summary>
    /// Reads from a mappingState structure the subset of values that refer to controls.
    /// </summary>
    public static void GetControlsMapping(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState, out GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappings)
    {
        Int32 numButtonsMappings = (Int32)mappingState.NumButtonsMappings;
        mappings = mappingState.ButtonMappingStates
                    .Take(numButtonsMappings)
                    .ToArray();
    }

    /// <summary>
    /// Given a profile object, extracts a list of ControlPair objects.
    /// </summary>
    public static void GetButtonMappingPairs(ProfileConfig profile, out ControlPair[] pairs)
    {
        pairs = null;
        if (profile != null)
        {
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState = profile.MappingState;
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappings;
            GetControlsMapping(ref mappingState, out mappings);
            DALDELIOUtils.ConvertButtonMappings(ref mappings, out pairs);
        }
    }

    /// <summary>
    /// Creates the directory for storing profiles if it doesn't exist and initializes needed variables
    /// </summary>
    public static bool CreateDirectoryIfNeeded()
    {
        bool created = true;
        string profileFolder = StoreDirectory();
        if (!Directory.Exists(profileFolder))
        {
            FilesManager.CreateDirectory(profileFolder, out created);
        }
        return created;
    }

    /// <summary>
    /// Comparing the profile's mapping state with the preview mapping we have.
    /// </summary>
    public static bool ProfileHasChangesFromPreview(uint previewProfileNumber, ProfileConfig profile)
    {
        bool success = false;
        GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE previewMappingState;
        MappingManager.GetPreviewMappingState(previewProfileNumber, out success, out previewMappingState);

        if (!success)
            return true;

        GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState = profile.MappingState;

        UnityEngine.Debug.Log(string.Format("preview: left: {0}, right: {1}, mapping: left: {2}, right: {3}",
            previewMappingState.LeftSquareDeadzone,
            previewMappingState.RightSquareDeadzone,
            mappingState.LeftSquareDeadzone,
            mappingState.RightSquareDeadzone));

        return !DALDELIOUtils.MappingEqual(ref mappingState, ref previewMappingState);
    }

    public static string ExportStoreDirectory()
    {
        return string.Format("{0}{1}", UnityEngine.Application.persistentDataPath, kExportsFolderName);
    }
}
