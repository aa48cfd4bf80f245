/*
 * Manages controller mapping profiles of two kinds: two fixed slots read from the opened device's
 * non-volatile memory under localized names, and custom profiles stored as files through
 * ProfileUtils and FilesManager. Selecting a profile sets the static CurrentProfile. For a slot
 * this happens at once; for a custom profile it happens in a background load whose completion is
 * parked in selectCompletion. File work (save, export, load, delete) and slot writes run on
 * BackgroundWorker instances and report through completion callbacks from RunWorkerCompleted.
 * Slots are linked to stored presets through a uint tag kept on the device, and rename and custom
 * reset both go through SaveProfile.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using Utils;


public class ProfilesManager
{
    public enum ProfileError
    {
        None,
        ProfileNameLengthTooBig,
        ProfileNameLengthTooSmall,
        ProfileNameInvalid,
        ProfileNameExists,
        UnknownError
    }

    /// <summary>
    /// Slot names are localized once at type initialization, so name lookups only match the text
    /// current at that moment, while the identifiers below stay fixed.
    /// </summary>
    private static readonly string kDefaultSlot0ProfileName = LocalizationManager.GetLocalizedValue("Profile 1");
    private static readonly string kDefaultSlot1ProfileName = LocalizationManager.GetLocalizedValue("Profile 2");
    /// <summary>
    /// Doubles as slot 0's number: GetSlotProfileNumberFromName and GetSlotProfileNumberFromId
    /// return it for the first slot, and custom profiles are previewed on it.
    /// </summary>
    private const uint kCustomProfilePreviewProfileNumber = 0;
    private const string kDefaultSlot0ProfileIdentifier = "Slot0000";
    private const string kDefaultSlot1ProfileIdentifier = "Slot0001";

    /// <summary>
    /// Tracks only the latest load; LoadProfile replaces it, and completion handlers of replaced
    /// workers return early.
    /// </summary>
    private static BackgroundWorker workerLoad;

    /// <summary>
    /// Single pending completion for LoadAndSelectProfile; a second call before the first load ends
    /// overwrites it, so only the latest caller is notified.
    /// </summary>
    private static DelegateUtils.CallbackBlock<ProfileConfig> selectCompletion;

    public static ProfileConfig CurrentProfile { get; private set; }

    /// <summary>
    /// On the slot path the completion receives CurrentProfile even when the slot read fails, in
    /// which case it is whatever was selected before.
    /// </summary>
    public static void PerformProfileSelection(string profileName, bool isSlot, DelegateUtils.CallbackBlock<ProfileConfig> completion)
    {
        if (isSlot)
        {
            LoadAndSelectSlot(profileName);
            completion?.Invoke(CurrentProfile);
        }
        else
        {
            LoadAndSelectProfile(profileName, completion);
        }
    }

    public static void UpdateCurrentProfile(ProfileConfig profile)
    {
        CurrentProfile = profile;
    }

    public static void DeselectCurrentProfile()
    {
        CurrentProfile = null;
    }

    public static bool SelectDefaultProfile()
    {
        // Selects slot 0 by its localized name; returns false if the device read fails.
        return LoadAndSelectSlot(kDefaultSlot0ProfileName);
    }

    public static bool LoadAndSelectSlot(string profileName)
    {
        uint? profileNumber = GetSlotProfileNumberFromName(profileName);
        // A name that matches neither slot yields false without touching the device.
        return profileNumber != null && LoadAndSelectSlot(profileNumber.Value);
    }

    public static bool LoadAndSelectSlot(uint profileNumber)
    {
        // CurrentProfile is replaced only on success, so a failed read leaves the previous
        // selection in place.
        ProfileConfig profile = GetSlotProfile(profileNumber);
        bool success = profile != null;
        if (success)
        {
            CurrentProfile = profile;
        }
        return success;
    }

    public static void LoadAndSelectProfile(string name, DelegateUtils.CallbackBlock<ProfileConfig> completion)
    {
        // Must be stored before LoadProfile, because a missing file makes LoadProfile call
        // OnSelectedProfileLoaded synchronously.
        selectCompletion = completion;
        LoadProfile(name, OnSelectedProfileLoaded);
    }

    private static void OnSelectedProfileLoaded(ProfileConfig profile)
    {
        // A null profile, from a missing file, also clears CurrentProfile here.
        CurrentProfile = profile;
        selectCompletion?.Invoke(profile);
        // Cleared after the call so a later load cannot re-notify the same caller.
        selectCompletion = null;
    }

    /// <summary>
    /// Both the non-volatile mapping read for this slot and the geography read must succeed, or
    /// null is returned. Numbers above 1 still reach the device, but their name and identifier come
    /// back null.
    /// </summary>
    public static ProfileConfig GetSlotProfile(uint profileNumber)
    {
        GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState = new GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE();
        bool success = false;
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(profileNumber, GarbenixEGMapper.TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_NON_VOLATILE_MEMORY, ref mappingState, out success);
        if (!success)
        {
            return null;
        }

        GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography;
        DALDELIOWrapper.OpenedDeviceGetGeography(out geography, out success);
        if (!success)
        {
            return null;
        }

        string name = GetSlotProfileName(profileNumber);
        string identifier = GetSlotProfileIdentifier(profileNumber);
        return new ProfileConfig(name, identifier, geography, mappingState);
    }

    public static uint? GetSlotProfileNumberFromId(string profileId)
    {
        switch (profileId)
        {
            // For example, "Slot0001" maps to 1 and any other string, including null, maps to
            // null.
            case kDefaultSlot0ProfileIdentifier: return kCustomProfilePreviewProfileNumber;
            case kDefaultSlot1ProfileIdentifier: return 1;
        }

        return null;
    }

    private static uint? GetSlotProfileNumberFromName(string name)
    {
        if (name == kDefaultSlot0ProfileName)
        {
            return kCustomProfilePreviewProfileNumber;
        }

        if (name == kDefaultSlot1ProfileName)
        {
            return 1;
        }

        return null;
    }

    /// <summary>
    /// Compares against the localized slot names, so "Profile 1" in another language is only
    /// reserved in its translated form.
    /// </summary>
    public static bool IsSlotProfileName(string profileName)
    {
        string[] slots = GetSlotNames();
        foreach (string slot in slots)
        {
            if (profileName == slot)
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsSlotProfileName(uint profileNumber, string profileName)
    {
        return profileName == GetSlotProfileName(profileNumber);
    }

    public static string GetSlotProfileName(uint profileNumber)
    {
        if (profileNumber == 0)
        {
            return kDefaultSlot0ProfileName;
        }
        if (profileNumber == 1)
        {
            return kDefaultSlot1ProfileName;
        }

        return null;
    }

    public static string GetSlotProfileIdentifier(uint profileNumber)
    {
        if (profileNumber == 0)
        {
            return kDefaultSlot0ProfileIdentifier;
        }
        if (profileNumber == 1)
        {
            return kDefaultSlot1ProfileIdentifier;
        }

        return null;
    }

    /// <summary>
    /// Checks run in this order and the first failure wins: null or empty gives TooSmall, 13 or
    /// more characters gives TooBig, a slot name gives Exists, then file-name rules, then an
    /// existing file. For example, "Profile 2" localized returns ProfileNameExists before the file
    /// system is consulted.
    /// </summary>
    public static ProfileError IsNewProfileNameValid(string profileName)
    {
        if (profileName == null || profileName.Length == 0)
        {
            return ProfileError.ProfileNameLengthTooSmall;
        }

        if (profileName.Length > 12)
        {
            return ProfileError.ProfileNameLengthTooBig;
        }

        if (IsSlotProfileName(profileName))
        {
            return ProfileError.ProfileNameExists;
        }

        if (!FilesManager.IsNameValidForFile(profileName))
        {
            return ProfileError.ProfileNameInvalid;
        }

        string newPath = ProfileUtils.StorePath(profileName);
        FilesManager.CodeFile checkNewFile = FilesManager.CheckFileAtPath(newPath);
        // Any status other than FileNotFound, not just FileFound, is treated as taken.
        if (!(checkNewFile == FilesManager.CodeFile.FileNotFound))
        {
            return ProfileError.ProfileNameExists;
        }

        return ProfileError.None;
    }

    public static string[] GetSlotNames()
    {
        return new string[] {kDefaultSlot0ProfileName, kDefaultSlot1ProfileName};
    }

    public static string[] GetSlotIdentifieres()
    {
        return new string[] {kDefaultSlot0ProfileIdentifier, kDefaultSlot1ProfileIdentifier};
    }

    /// <summary>
    /// Produces, per slot in GetSlotNames order, the stored preset name whose tag equals the tag
    /// the device holds for that slot, or null where none matches. The whole array stays null when
    /// there are no slot names or no stored profiles.
    /// </summary>
    public static void GetSlotPresetNames(out string[] slotPresetNames)
    {
        slotPresetNames = null;

        // get the 2 default configurations
        string[] slotProfileNames = GetSlotNames();
        if (slotProfileNames == null || slotProfileNames.Length == 0)
        {
            return;
        }

        // query stored preset names
        string[] profileNames;
        GetProfileNames(out profileNames);
        if (profileNames == null || profileNames.Length == 0)
        {
            return;
        }
            
        // store as tag, name
        Dictionary<uint, string> presetTagDictionary = new Dictionary<uint, string>();
        foreach (var profileName in profileNames)
        {
            if (profileName != null)
            {
                // Tags are expected to be distinct; two names converting to the same tag make
                // Dictionary.Add throw.
                uint tag = ProfileConfig.ConvertToTag(profileName);
                presetTagDictionary.Add(tag, profileName);
            }
        }

        slotPresetNames = new string[slotProfileNames.Length];
        uint? profileNumber = null;
        uint tagFromProfile = 0;
        bool success = false;
        string presetNameForTag = null;
        for (int i = 0; i < slotProfileNames.Length; i++)
        {
            // Reset for each slot so a previous slot's success or tag cannot carry over.
            tagFromProfile = 0;
            success = false;
            profileNumber = GetSlotProfileNumberFromName(slotProfileNames[i]);
            if (profileNumber != null)
            {
                DALDELIOWrapper.GetProfileTag(profileNumber.Value, out success, out tagFromProfile);
            }

            if (success)
            {
                // A device tag with no stored preset, such as the value ClearSlotTag writes,
                // leaves that entry null.
                success = presetTagDictionary.TryGetValue(tagFromProfile, out presetNameForTag);
            }

            slotPresetNames[i] = success ? presetNameForTag : null;
        }
    }

    public static void GetProfileNames(out string[] profileNames)
    {
        // Only files with the "txt" extension under the store directory are listed.
        FilesManager.GetDirectoryFileNames(ProfileUtils.StoreDirectory(), out profileNames, "txt");
    }

    /// <summary>
    /// Builds from the device's factory-default mapping and current geography, using the
    /// constructor without an identifier; null if either read fails.
    /// </summary>
    public static ProfileConfig CreateNewProfile(string profileName)
    {
        GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState = new GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE();
        bool success = false;
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(0u, GarbenixEGMapper.TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_FACTORY_DEFAULT,
            ref mappingState, out success);
        if (!success)
        {
            return null;
        }

        GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography;
        DALDELIOWrapper.OpenedDeviceGetGeography(out geography, out success);
        if (!success)
        {
            return null;
        }

        return new ProfileConfig(profileName, geography, mappingState);
    }

    public static void SaveProfile(ProfileConfig profile, DelegateUtils.CallbackBlock<bool> completion)
    {
        if (profile == null)
        {
            completion?.Invoke(false);
            return;
        }

        // Path and deadzones are taken on the calling thread before the worker starts.
        string path = ProfileUtils.StorePath(profile.Name);

        uint left = profile.MappingState.LeftSquareDeadzone;
        uint right = profile.MappingState.RightSquareDeadzone;
        GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE newMap = profile.MappingState;



        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (sender, e) =>
        {

            // The captured deadzone values are written back into the map and applied to the
            // profile before it is serialized.
            newMap.LeftSquareDeadzone = left;
            newMap.RightSquareDeadzone = right;
            Debug.Log("robin left is " + newMap.LeftSquareDeadzone);
            profile.UpdateMappingState(newMap);


            bool success = false;
            byte[] data = ProfileUtils.ToData(profile);
            // Null or empty serialized data counts as failure and nothing is written.
            if (data != null && data.Length > 0)
            {
                FilesManager.WriteFile(path, ref data, out success);
            }

            e.Result = success;
        };
        worker.RunWorkerCompleted += (sender, e) =>
        {
            // Runs in RunWorkerCompleted, so the completion sees only the boolean from DoWork.
            bool success = (bool) e.Result;
            completion?.Invoke(success);
        };

        worker.RunWorkerAsync();
    }

    /// <summary>
    /// Same write path as SaveProfile but to a caller-chosen path, with the profile's mapping state
    /// left as it is.
    /// </summary>
    public static void ExportProfile(ProfileConfig profile, string path, DelegateUtils.CallbackBlock<bool> completion)
    {
        if (profile == null)
        {
            completion?.Invoke(false);
            return;
        }

        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (sender, e) =>
        {
            bool success = false;
            byte[] data = ProfileUtils.ToData(profile);
            if (data != null && data.Length > 0)
            {
                FilesManager.WriteFile(path, ref data, out success);
            }

            e.Result = success;
        };
        worker.RunWorkerCompleted += (sender, e) =>
        {
            bool success = (bool) e.Result;
            completion?.Invoke(success);
        };

        worker.RunWorkerAsync();
    }


    public static void LoadProfile(string name, DelegateUtils.CallbackBlock<ProfileConfig> completion)
    {
        // The previous worker's DoWork does not check for cancellation and may still finish, but
        // its result is dropped by the sender check below.
        CancelProfileLoad();
        string path = ProfileUtils.StorePath(name);

        FilesManager.CodeFile checkFile = FilesManager.CheckFileAtPath(path);
        // A missing file reports null synchronously, before any worker is created.
        if (checkFile == FilesManager.CodeFile.FileNotFound)
        {
            completion?.Invoke(null);
            return;
        }

        workerLoad = new BackgroundWorker();
        workerLoad.WorkerSupportsCancellation = true;
        workerLoad.DoWork += (sender, e) =>
        {
            byte[] data;
            FilesManager.ReadFile(path, out data);
            ProfileConfig profile = ProfileUtils.FromData(ref data);
            e.Result = profile;
        };
        workerLoad.RunWorkerCompleted += (sender, e) =>
        {
            // Ignores results from a worker that a later LoadProfile call has replaced.
            if (sender != workerLoad)
            {
                return;
            }

            var model = (ProfileConfig)e.Result;

            // Syncs the scene's square deadzone toggles with the loaded values: a zero deadzone
            // turns the toggle off, any nonzero value turns it on. A toggle not found by name is
            // skipped.
            if (model.MappingState.RightSquareDeadzone == 0)
            {
                if (GameObject.Find("ToggleSquareRight"))
                {
                    GameObject.Find("ToggleSquareRight").GetComponent<Toggle>().isOn = false;
                }
            }
            else
            {
                if (GameObject.Find("ToggleSquareRight"))
                {
                    GameObject.Find("ToggleSquareRight").GetComponent<Toggle>().isOn = true;
                }
            }
            if (model.MappingState.LeftSquareDeadzone == 0)
            {
                if (GameObject.Find("ToggleSquareLeft"))
                {
                    GameObject.Find("ToggleSquareLeft").GetComponent<Toggle>().isOn = false;
                }
            }
            else {
                if (GameObject.Find("ToggleSquareLeft"))
                {
                    GameObject.Find("ToggleSquareLeft").GetComponent<Toggle>().isOn = true;
                }
            }

            completion?.Invoke(model);
        };

        workerLoad.RunWorkerAsync();
    }

    private static void CancelProfileLoad()
    {
        workerLoad?.CancelAsync();
        workerLoad = null;
    }

    /// <summary>
    /// Leaves the profile untouched when the geography read fails; success reports which happened.
    /// </summary>
    public static void UpdateProfileGeography(ProfileConfig profile, out bool success)
    {
        GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography;
        DALDELIOWrapper.OpenedDeviceGetGeography(out geography, out success);
        if (success)
        {
            profile.UpdateGeography(geography);
        }
    }

    public static bool ClearSlotTag(uint profileNumber)
    {
        // Writes uint.MaxValue as the cleared tag; this is not confirmed via
        // MappingManager.ConfirmChanges.
        return DALDELIOWrapper.SetProfileTag(profileNumber, uint.MaxValue);
    }

    public static bool SetSlotTag(uint profileNumber, uint tag, bool confirmChanges)
    {
        // Changes are confirmed only when the tag write succeeded and confirmChanges is set.
        bool success = DALDELIOWrapper.SetProfileTag(profileNumber, tag);
        if (success && confirmChanges)
        {
            success = MappingManager.ConfirmChanges();
        }
        return success;
    }

    /// <summary>
    /// Runs in the background: preview the profile on the slot, optionally tag the slot, then
    /// confirm or drop. With asPreview set and a successful preview, the mappings are neither
    /// confirmed nor dropped.
    /// </summary>
    public static void LoadCustomProfileOnSlot(ProfileConfig customProfile, uint profileNumber, bool asPreview, bool updateProfileTag, DelegateUtils.CallbackBlock<bool> completion)
    {
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (sender, e) =>
        {
            bool success = false;
            success = MappingManager.PreviewProfileOnSlot(customProfile, profileNumber);
            // The tag is written even if the preview failed, and its result does not affect
            // success; slot profiles are never tagged.
            if (updateProfileTag && !customProfile.IsSlotProfile)
            {
                SetSlotTag(profileNumber, customProfile.Tag, false);
            }

            if (success && !asPreview)
            {
                success = MappingManager.ConfirmChanges();
            }
            else if (!success)
            {
                // A failed preview discards any pending mappings.
                MappingManager.DropMappings();
            }

            e.Result = success;
        };
        worker.RunWorkerCompleted += (sender, e) =>
        {
            bool success = (bool) e.Result;
            completion?.Invoke(success);
        };

        worker.RunWorkerAsync();
    }

    /// <summary>
    /// Slot profiles preview on their own slot, for example identifier "Slot0001" gives 1; custom
    /// profiles and unknown identifiers fall back to 0.
    /// </summary>
    public static uint GetPreviewProfileNumber(ProfileConfig profile)
    {
        if (profile != null && profile.IsSlotProfile)
        {
            uint? profileNumber = GetSlotProfileNumberFromId(profile.Identifier);
            return profileNumber ?? kCustomProfilePreviewProfileNumber;
        }

        // if we are to use a custom profile to preview, generally we use a special hardcoded slot for it
        return kCustomProfilePreviewProfileNumber;
    }

    public static void DeleteProfile(ProfileConfig profile, DelegateUtils.CallbackBlock<bool> completion)
    {
        // profile must not be null, since its name is read on the calling thread.
        string path = ProfileUtils.StorePath(profile.Name);

        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (sender, e) =>
        {
            bool success = false;
            FilesManager.DeleteFile(path, out success);

            e.Result = success;
        };
        worker.RunWorkerCompleted += (sender, e) =>
        {
            bool success = (bool) e.Result;
            completion?.Invoke(success);
        };

        worker.RunWorkerAsync();
    }

    /// <summary>
    /// Dispatches on IsSlotProfile; profile must not be null.
    /// </summary>
    public static void ResetProfile(ProfileConfig profile, bool setAsCurrent, DelegateUtils.CallbackBlock<bool> completion)
    {
        if (profile.IsSlotProfile)
        {
            ResetSlotProfileToDefault(profile, setAsCurrent, completion);
        }
        else
        {
            ResetCustomProfileToDefault(profile, setAsCurrent, completion);
        }
    }

    public static void ResetSlotProfileToDefault(ProfileConfig profile, bool setAsCurrent, DelegateUtils.CallbackBlock<bool> completion)
    {
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (sender, e) =>
        {
            bool success = false;
            // The slot is found by identifier, so a slot profile with an unknown identifier
            // reports failure without touching the device.
            uint? profileNumber = GetSlotProfileNumberFromId(profile.Identifier);
            if (profileNumber != null)
            {
                // When setAsCurrent is set, a successful reset is followed by rereading the slot,
                // so CurrentProfile is replaced on the worker thread before completion runs. The
                // reassignment of profile only changes the captured local.
                success = MappingManager.ResetAll(profileNumber.Value, true);
                if (success && setAsCurrent)
                {
                    success = LoadAndSelectSlot(profileNumber.Value);
                    profile = CurrentProfile;
                }
            }

            e.Result = success;
        };
        worker.RunWorkerCompleted += (sender, e) =>
        {
            bool success = (bool)e.Result;
            completion?.Invoke(success);
        };

        worker.RunWorkerAsync();
    }

    private static void ResetCustomProfileToDefault(ProfileConfig profile, bool setAsCurrent, DelegateUtils.CallbackBlock<bool> completion)
    {
        // Factory defaults are applied under the same name; if that read fails, profile becomes
        // null and SaveProfile reports false.
        profile = CreateNewProfile(profile.Name);
        // change the existing file
        SaveProfile(profile, (bool success) =>
        {
            if (success && setAsCurrent)
            {
                CurrentProfile = profile;
            }

            // completion is invoked without a null check, so callers must pass one.
            completion(success);
        });
    }

    /// <summary>
    /// Completion receives success, the old name and the new name; the new name comes from the
    /// renamed copy, so the original profile object keeps its old name.
    /// </summary>
    public static void RenameProfile(ProfileConfig profile, string newName, DelegateUtils.CallbackBlock<bool, string, string> completion)
    {
        if (profile == null)
        {
            completion(false, null, null);
            return;
        }

        string oldFilePath = ProfileUtils.StorePath(profile.Name);
        FilesManager.CodeFile checkOldFile = FilesManager.CheckFileAtPath(oldFilePath);
        // The old file must be reported exactly as FileFound and the new path exactly as
        // FileNotFound; any other status fails before anything is written.
        bool oldFileExists = checkOldFile == FilesManager.CodeFile.FileFound;

        string newPath = ProfileUtils.StorePath(newName);
        FilesManager.CodeFile checkNewFile = FilesManager.CheckFileAtPath(newPath);
        bool newFileAvailable = checkNewFile == FilesManager.CodeFile.FileNotFound;

        if (!oldFileExists || !newFileAvailable)
        {
            completion(false, profile.Name, newName);
            return;
        }

        ProfileConfig copyProfile = profile.Copy();
        copyProfile.Rename(newName);
        // move the existing file
        SaveProfile(copyProfile, (bool success) =>
        {
            if (success)
            {
                // The old file is deleted only after the new one is written; if the delete fails,
                // success becomes false while the new file remains.
                FilesManager.DeleteFile(oldFilePath, out success);
            }

            completion(success, profile.Name, copyProfile.Name);
        });
    }
}
