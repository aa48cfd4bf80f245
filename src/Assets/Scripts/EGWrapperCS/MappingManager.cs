using System;
using System.Collections.Generic;
using static GarbenixEGMapper;
using UnityEngine;

/// <summary>
/// Main class that provides methods for achieving already known mapping scenarios.
/// Scenarios: initialize mapping mode and profiles, preview buttons mapping,
/// confirming a preview and making it an actual mapping, exiting mapping mode etc.
/// </summary>
public class MappingManager
{
    #region Members

    /// <summary>
    /// uint.MaxValue means no device is selected. UpdateManagerState and the deinit paths rely on
    /// this value.
    /// </summary>
    private static uint deviceIndex = uint.MaxValue;
    private static bool _isInitialized = false;

    private static IMappingManager mappingDelegate;
    private static uint productCode;
    private static bool previewMode;

    /// <summary>
    /// These are init steps in execution order. kAllInit is one past the last step and bounds the
    /// chain.
    /// </summary>
    private const int kOpenDevice = 0;
    private const int kLockProfile = 1;
    private const int kPreviewProfile = 2;
    private const int kAllInit = 3;

    /// <summary>
    /// These are deinit steps in execution order: drop pending preview changes, exit preview,
    /// release the lock, close the device. kAllDeinit bounds the chain.
    /// </summary>
    private const int kDropMappings = 0;
    private const int kExitPreviewMode = 1;
    private const int kUnlockProfile = 2;
    private const int kCloseOpenedDevice = 3;
    private const int kAllDeinit = 4;

    #endregion


    #region Properties

    /// <summary>
    /// Minimum value for ministick's positive axis.
    /// </summary>
    public const int kMinMinistickPositiveHalfValue = 0;

    /// <summary>
    /// Maximum value for ministick's positive axis.
    /// </summary>
    public const int kMaxMinistickPositiveHalfValue = 32767;

    /// <summary>
    /// Minimum value for ministick's negative axis.
    /// </summary>
    public const int kMinMinistickNegativeHalfValue = 32768;

    /// <summary>
    /// Maximum value for ministick's negative axis.
    /// </summary>
    public const int kMaxMinistickNegativeHalfValue = 65535;

    /// <summary>
    /// Minimum value for ministick's full axis.
    /// </summary>
    public const int kMinMinistickFullValue = -32768;

    /// <summary>
    /// Maximum value for ministick's full axis.
    /// </summary>
    public const int kMaxMinistickFullValue = 32767;

    /// <summary>
    /// Currently opened profile's number.
    /// </summary>
    public static uint ProfileNumber { get; private set; }

    /// <summary>
    /// Check if the mapping manager's state is already initialized.
    /// </summary>
    public static bool IsInitialized { get { return _isInitialized && DALDELIOWrapper.IsInitialized; } }

    #endregion

    /// <summary>
    /// Mode of relation between buttons' control IDs when checking mapping matches.
    /// </summary>
    private enum MappingRelationship
    {
        /// <summary>
        /// Mapping relationship is not allowed.
        /// </summary>
        NotAllowed = 0,

        /// <summary>
        /// Mapping relationship is a duplicate.
        /// </summary>
        Duplicate = 1,

        /// <summary>
        /// Mapping relationship is an inverse.
        /// </summary>
        Inverse = 2,

        /// <summary>
        /// Mapping relationship is a direct.
        /// </summary>
        Direct = 3
    };

    #region Init/Deinit

    /// <summary>
    /// Intialize the mapping profiles functionality by opening the device, locking the profiles and eventually starting the preview mode.
    /// Use the mapping delegate to receive callbacks.
    /// </summary>
    /// <param name="deviceIndex">A zero based index of an open device to check for profiles for.</param>
    /// <param name="profileNumber">Profile number to check for.</param>
    /// <param name="previewMode">Set if you also wish to start the preview mode for the said profile (lock will be done as well).</param>
    /// <param name="mappingDelegate">The IMappingManager interface instance from where callbacks will be sent.</param>
    /// <param name="productCode">A product code used to check for additional device capabilities. This is needed only when connecting to a Racing Wheel Ferrari Edition.</param>
    public static void InitializeMapping(uint deviceIndex, uint profileNumber, bool previewMode, IMappingManager mappingDelegate, uint productCode = DALDELIOConstants.PRODUCT_CODE_ESWAP_PRO)
    {
        //Initialize only if there's something to initialize
        if (!DALDELIOWrapper.IsInitialized || _isInitialized)
            return;

        // These are stored before the open step because PerformInitStep reads deviceIndex,
        // ProfileNumber and previewMode.
        MappingManager.deviceIndex = deviceIndex;
        MappingManager.previewMode = previewMode;
        MappingManager.ProfileNumber = profileNumber;
        MappingManager.mappingDelegate = mappingDelegate;

        MappingManager.productCode = productCode;

        // Any device already opened through the wrapper is closed first, so the open step starts
        // from a closed device.
        DALDELIOWrapper.CloseOpenedDevice(true);

        _isInitialized = PerformInitStep(kOpenDevice);

        if (!_isInitialized)
        {
            // On failure the stored index, profile and delegate stay as assigned above while
            // IsInitialized stays false.
            MappingManager.mappingDelegate?.OnMappingManagerInitFailed();
        }
    }

    /// <summary>
    /// The state is static, so collecting any instance deinitializes the manager shared by every
    /// caller.
    /// </summary>
    ~MappingManager()
    {
        Deinitialize();
    }

    /// <summary>
    /// Deinitialize the mapping profiles functionality by exiting the preview mode if previously set and eventually closing the device.
    /// </summary>
    public static void Deinitialize()
    {
        if (!_isInitialized)
            return;

        // The delegate is cleared before the device is released, so a listener callback that runs
        // after this point finds no delegate to call.
        deviceIndex = uint.MaxValue;
        mappingDelegate = null;

        //Exit only if required
        if (DALDELIOWrapper.IsInitialized)
        {
            PerformDeinitStep(kDropMappings);
        }

        // This is cleared only after the deinit steps, because kDropMappings calls DropMappings,
        // which does nothing and returns false while IsInitialized is false.
        _isInitialized = false;
    }

    /// <summary>
    /// Forced deinitialization of internal state.
    /// </summary>
    public static void DeinitializeManagerState()
    {
        // This resets the manager without running the deinit steps, so no preview is dropped and
        // no lock is released here.
        DALDELIOWrapper.ResetOpenedDevice();

        deviceIndex = uint.MaxValue;
        _isInitialized = false;
        mappingDelegate = null;
    }

    /// <summary>
    /// Initializes, forces a new initialization, or deinitializes the manager depending on arguments.
    /// </summary>
    public static bool UpdateManagerState(uint deviceIndex, uint profileNumber, bool previewProfile, IMappingManager mappingDelegate)
    {
        MappingManager.mappingDelegate = mappingDelegate;

        //State is the same but remember to assign the new mappingDelegate.

        if (MappingManager.deviceIndex == uint.MaxValue && MappingManager.deviceIndex == deviceIndex)
        {
            return true;
        }

        //Changing states or deinitializing

        if (MappingManager.deviceIndex != deviceIndex)
        {
            // A different device index always tears down the current state first.
            if (IsInitialized)
            {
                Deinitialize();
            }

            // The caller asked for no device, so the manager stays deinitialized.
            if (deviceIndex == uint.MaxValue)
            {
                return true;
            }

            // No productCode is passed, so the default product code is stored.
            InitializeMapping(deviceIndex, profileNumber, previewProfile, mappingDelegate);

            return IsInitialized;
        }

        //Equal index so force new state except for the same state as pre-validated before invocation

        if (ProfileNumber != profileNumber || !previewProfile)
        {
            DropMappings();
        }

        return RefreshOpenedDeviceStates(profileNumber, true, previewProfile);
    }

    /// <summary>
    /// Called to safely exit and preview mode while saving the changes to the current profile.
    /// </summary>
    public static bool ConfirmChanges()
    {
        if (!IsInitialized)
            return false;

        // This commits ProfileNumber. It returns false on an invalid preview or an unassigned
        // button, and true without committing when nothing is pending.
        return CommitPreview(ProfileNumber);
    }

    /// <summary>
    /// Drop any preview changes and exit preview mode without actually performing any save.
    /// </summary>
    public static bool DropMappings()
    {
        if (!IsInitialized)
            return false;

        return RollbackPreview();
    }

    /// <summary>
    /// Reset to default mapping for the specified control group.
    /// </summary>
    public static bool ResetGroupToDefault(ulong controlGroup, bool commit)
    {
        if (!IsInitialized)
            return false;

        // This resets on the current ProfileNumber, and commit is passed through unchanged.
        return DALDELIOWrapper.ResetGroupToDefault(ProfileNumber, controlGroup, commit);
    }

    /// <summary>
    /// Reset the whole profile by resetting all groups to default. Optionally commit the changes.
    /// The profile won't be loaded or unloaded onto the device.
    /// </summary>
    public static bool ResetAll(uint profileNumber, bool commit = false)
    {
        if (!IsInitialized)
            return false;

        bool status = false;

        uint lastProfileNumber = ProfileNumber;

        // previewMode is the flag given at initialization, not the live device state. In this
        // branch the target profile is locked and put in preview only for the reset. The last
        // profile is then restored, locked without preview, whatever the reset returned.
        if (!previewMode)
        {
            status = RefreshOpenedDeviceStates(profileNumber, true, true);

            if (status)
            {
                status = DALDELIOWrapper.ResetAllToDefault(profileNumber, commit);

                //We have to revert back to the profile's original state
                RefreshOpenedDeviceStates(lastProfileNumber, true, false);
            }
        }
        else
        {
            // The reset runs on profileNumber directly. Lock and preview are re-established on the
            // last profile only when the two numbers differ.
            status = DALDELIOWrapper.ResetAllToDefault(profileNumber, commit);

            if (lastProfileNumber != profileNumber)
            {
                RefreshOpenedDeviceStates(lastProfileNumber, true, true);
            }
        }

        return status;
    }

    public static bool RefreshOpenedDeviceStates(uint profileNumber, bool locked, bool preview)
    {
        // Preview needs a lock, so an unlocked preview request is rejected before the device is
        // queried.
        if (!locked && preview)
            return false;

        uint currentProfileNumber = 0;

        bool isProfileLocked = false;
        bool isPreviewOn = false;
        bool querySuccess = false;

        DALDELIOWrapper.OpenedDeviceQueryStatus(out querySuccess, out currentProfileNumber, out isProfileLocked, out isPreviewOn);

        //Check error states
        if (!querySuccess)
            return false;

        //Exit conditions
        if (profileNumber == currentProfileNumber && profileNumber == ProfileNumber && locked == isProfileLocked && preview == isPreviewOn)
            return true;

        //This should be handled by opened device wrapper methods, but we keep it here for another edge layer.
        if (profileNumber != currentProfileNumber)
        {
            // Another profile holds the device. Its preview is exited and its lock released first.
            // The local flags are then reset because they described that profile, not the target.
            if (!OpenedDeviceDisableStates(currentProfileNumber, isProfileLocked, isPreviewOn))
                return false;

            //Reset the satate
            isProfileLocked = false;
            isPreviewOn = false;
        }
        // This is updated before the requested states are applied, so ProfileNumber names the
        // target profile even when the changes below fail.
        MappingManager.ProfileNumber = profileNumber;

        // The starting values are true for states that are already as requested, so each branch
        // below only acts on what differs. The unlocked-with-preview combination never gets here
        // because it was rejected at the top.
        bool success = ((locked && isProfileLocked) || (!locked && !isProfileLocked));
        bool successPreview = ((preview && isPreviewOn) || (!preview && !isPreviewOn));

        if (locked && preview)
        {
            success = OpenedDeviceEnableStates(profileNumber, !isProfileLocked, !isPreviewOn);
            successPreview = success;
        }
        else if (locked && !preview)
        {
            if (!isProfileLocked)
            {
                success = OpenedDeviceUpdateLockState(profileNumber, true);
            }

            if (isPreviewOn)
                successPreview = OpenedDeviceUpdateMappingPreviewState(profileNumber, false);
        }
        else if (!locked && !preview)
        {
            success = OpenedDeviceDisableStates(profileNumber, isProfileLocked, isPreviewOn);
            successPreview = success;
        }

        return success && successPreview;
    }

    private static bool OpenedDeviceEnableStates(uint profileNumber, bool enableLock, bool enablePreview)
    {
        bool success = !enableLock;
        bool previewSuccess = !enablePreview;

        // The lock is taken before preview is entered. Passing false for a state counts as success
        // for it.
        if (enableLock)
        {
            success = OpenedDeviceUpdateLockState(profileNumber, true);
        }

        // Preview is not attempted if locking failed.
        if (success && enablePreview)
        {
            previewSuccess = OpenedDeviceUpdateMappingPreviewState(profileNumber, true);
        }

        return success && previewSuccess;
    }

    private static bool OpenedDeviceDisableStates(uint profileNumber, bool disableLock, bool disablePreview)
    {
        bool success = !disableLock;
        bool previewSuccess = !disablePreview;

        // This is the reverse order of enabling: preview is exited before the lock is released,
        // and unlocking is skipped if exiting preview failed.
        if (disablePreview)
        {
            previewSuccess = OpenedDeviceUpdateMappingPreviewState(profileNumber, false);
        }

        if (disableLock && previewSuccess)
        {
            success = OpenedDeviceUpdateLockState(profileNumber, false);
        }

        return success && previewSuccess;
    }

    private static bool OpenedDeviceUpdateLockState(uint profileNumber, bool status)
    {
        if (status)
        {
            return DALDELIOWrapper.OpenedDeviceLockProfile(profileNumber);
        }
        else
        {
            return DALDELIOWrapper.OpenedDeviceUnlockProfile(profileNumber);
        }
    }

    private static bool OpenedDeviceUpdateMappingPreviewState(uint profileNumber, bool status)
    {
        if (status)
        {
            return DALDELIOWrapper.OpenedDeviceEnterMappingPreview(profileNumber);
        }
        else
        {
            return DALDELIOWrapper.OpenedDeviceExitMappingPreview(profileNumber);
        }
    }

    private static void ControlListener(ref TM_NOTIFICATION_CONTROL_CHANGE notification)
    {
        //Thread unsafe so copy
        TM_NOTIFICATION_CONTROL_CHANGE fullNotification = notification;

        // A ref parameter cannot be captured by a lambda, so the copy above is needed for that
        // too. mappingDelegate is read when the dispatched call runs, so a delegate replaced or
        // cleared in the meantime is the one that gets called, or none is.
        MainThreadDispatcher.Instance.InvokeOnMainIfFocused(() =>
        {
            mappingDelegate?.OnControlDidChange(fullNotification);
        });
    }

    private static void GeographyListener()
    {
        MainThreadDispatcher.Instance.InvokeOnMainIfFocused(() =>
        {
            mappingDelegate?.OnGeographyDidChange();
        });
    }

    private static bool PerformInitStep(int step)
    {
        bool success = false;

        switch (step)
        {
            case kOpenDevice:
                success = DALDELIOWrapper.OpenDeviceByIndex(deviceIndex, ControlListener);
                // The geography listener is registered whatever the open returned.
                DALDELIOWrapper.UpdateDeviceGeographyListener(GeographyListener);
                break;
            case kLockProfile:
                success = DALDELIOWrapper.OpenedDeviceLockProfile(ProfileNumber);
                break;
            case kPreviewProfile:
                if (previewMode)
                    success = DALDELIOWrapper.OpenedDeviceEnterMappingPreview(ProfileNumber);
                break;
        }

        int nextStep = step + 1;
        // Steps run in the order open, lock, preview and stop at the first failure. With
        // previewMode the chain ends after kPreviewProfile (finalStep 3). Without it the chain
        // ends after kLockProfile (finalStep 2), so the kPreviewProfile case, which would report
        // false without previewMode, is never reached.
        int finalStep = previewMode ? kAllInit : kAllInit - 1;

        if (success && nextStep < finalStep)
        {
            return PerformInitStep(nextStep);
        }

        return success;
    }

    private static void PerformDeinitStep(int step)
    {
        bool success = false;

        if (!DALDELIOWrapper.IsDeviceOpened())
        {
            return;
        }

        bool isLocked;
        bool previewMode;

        // Status is queried again on every step, so the next step sees what the previous one
        // changed. When the profile is neither locked nor in preview, the remaining steps are
        // skipped and the device is closed directly. The local previewMode hides the static field
        // of the same name.
        DALDELIOWrapper.OpenedDeviceQueryStatus(ProfileNumber, out success, out isLocked, out previewMode); 

        if (!isLocked && !previewMode)
        {
            step = kCloseOpenedDevice;
        }

        switch (step)
        {
            //First lock is established and then preview
            case kDropMappings:
                success = DropMappings();
                break;
            case kExitPreviewMode:
                if (previewMode)
                {
                    success = DALDELIOWrapper.OpenedDeviceExitMappingPreview(ProfileNumber);
                }
                else
                {
                    success = true;
                }
                break;
            //Exit preview must always be called first before removing profile lock
            case kUnlockProfile:
                if (isLocked)
                {
                    success = DALDELIOWrapper.OpenedDeviceUnlockProfile(ProfileNumber);
                }
                else
                {
                    success = true;
                }
                break;
            case kCloseOpenedDevice:
                success = DALDELIOWrapper.CloseOpenedDevice(true);
                break;
        }

        // The chain continues whatever each step returned, so closing is attempted as long as the
        // device is still open when that step is reached.
        int nextStep = step + 1;

        if (nextStep < kAllDeinit)
        {
            PerformDeinitStep(nextStep);
        }
    }

    #endregion

    #region Preview buttons

    //DALDELIOWrapper's set preview mapping is not working as expected. Mitigate the
    //functionality by manually determine if mapping is allowed and generate the necessary mappings.
    public static bool MapButtons(ControllerButtonType fromButton, ControllerButtonType toButton)
    {
        // Only the source must be known. An Unknown target is passed on to the conversion.
        if (fromButton == ControllerButtonType.Unknown)
        {
            return false;
        }

        // The requested pair comes first, possibly followed by a self-mapping for a button on a
        // disconnected module. Both are sent in one preview request.
        List<TM_DEVICE_CONTROL_MAPPING_BUTTON> mappings = GetNecessaryMappings(fromButton, toButton);
        if (mappings == null || mappings.Count == 0)
            return false;

        return DALDELIOWrapper.OpenedDeviceButtonMappingPreview(ProfileNumber, mappings.ToArray());
    }

    private static bool CommitPreview(uint profileNumber, bool ignorePendingCheck = false)
    {
        //First module may not have a mapping set -> invalid mapping from unassigned to physical modifier buttons -> skip validation.
        if (!DALDELIOWrapper.OpenedDeviceMappingPreviewIsValid(profileNumber))
            return false;

        //Early break if some button are unassigned (profile merging limitation)
        if (IsAnyPreviewUnassigned())
            return false;

        //Early break for pointless commits
        if (!DALDELIOWrapper.OpenedDevicePreviewHasPendingChanges(profileNumber) && !ignorePendingCheck)
            return true;

        // The checks run in order: the preview must be valid, no physical button may be
        // unassigned, and only then are pending changes considered. With ignorePendingCheck the
        // commit happens even when no pending changes are reported. ClearProfilePresetTag passes
        // true after clearing a tag.
        return DALDELIOWrapper.OpenedDeviceCommitMappingPreview(profileNumber);
    }

    private static bool RollbackPreview()
    {
        bool success = false;
        bool isLocked;
        bool previewMode;

        DALDELIOWrapper.OpenedDeviceQueryStatus(ProfileNumber, out success, out isLocked, out previewMode);

        if (!success)
            return false;

        // A profile not in preview, or one in preview with nothing pending, counts as rolled back.
        // Only a failed status query returns false.
        if (!previewMode)
            return true;

        if (previewMode && !DALDELIOWrapper.OpenedDevicePreviewHasPendingChanges(ProfileNumber))
            return true;

        return DALDELIOWrapper.OpenedDeviceRollbackMappingPreview(ProfileNumber);
    }

    /// <summary>
    /// Gets the current preview mapping state of buttons.
    /// </summary>
    /// <param name="success">True if the state was actually queried.</param>
    /// <param name="mappingState">The actual state queried.</param>
    public static void GetPreviewMappingState(uint profileNumber, out bool success, out TM_DEVICE_CONTROL_MAPPING_STATE mappingState)
    {
        mappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();

        DALDELIOWrapper.OpenedDeviceGetControlsMapping(profileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref mappingState, out success);
    }

    /// <summary>
    /// Gets the pairs of mapped buttons for the current profile in a linear buffer.
    /// Each pair is represented in a natural order --> physical device control -> logical out control.
    /// </summary>
    /// <param name="pairs">The control mapping pairs populated. Can be null if there are no pairs to output,
    /// so null-check before use.</param>
    public static void GetCurrentMappingPairs(out ControlPair[] pairs)
    {
        pairs = null;

        TM_DEVICE_CONTROL_MAPPING_STATE currentMappingState;
        bool success;
        GetPreviewMappingState(ProfileNumber, out success, out currentMappingState);

        // pairs stays null when the preview query fails.
        if (success)
        {
            TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappedButtonStates;
            DALDELIOUtils.GetRelevantButtonMappings(ref currentMappingState, out mappedButtonStates);

            DALDELIOUtils.ConvertButtonMappings(ref mappedButtonStates, out pairs);
        }
    }

    /// <summary>
    /// Convenience method to check if the current preview mapping configuration is valid.
    /// </summary>
    /// <returns>True of valid.</returns>
    public static bool IsPreviewValid()
    {
        return DALDELIOWrapper.OpenedDeviceMappingPreviewIsValid(ProfileNumber);
    }

    public static void GetInvalidMappingPairs(out HashSet<ControlPair> pairs)
    {
        pairs = null;

        ControlPair[] allPairs;
        GetCurrentMappingPairs(out allPairs);

        if (allPairs == null || allPairs.Length == 0)
            return;

        HashSet<ControlPair> invalidPairs = new HashSet<ControlPair>();
        // Duplicate pairs are collapsed here according to ControlPair's own equality.
        HashSet<ControlPair> allPairsSet = new HashSet<ControlPair>(allPairs);

        foreach (ControlPair pairOuter in allPairsSet)
        {
            bool isValid = false;

            foreach (ControlPair pairInner in allPairsSet)
            {
                // A pair is flagged when another pair uses a different physical control, neither
                // control is assignable, and both drive the same logical output. isValid is set
                // when such a partner is found. For physical X and Y both mapped to output A, both
                // pairs are reported.
                if (pairOuter.physicalType != pairInner.physicalType &&
                    !ControllerUtilities.IsAssignable(pairOuter.physicalType) &&
                    !ControllerUtilities.IsAssignable(pairInner.physicalType) &&
                    pairOuter.logicalType == pairInner.logicalType)
                {
                    isValid = true;

                    invalidPairs.Add(pairInner);
                }
            }

            if (isValid)
            {
                invalidPairs.Add(pairOuter);
            }
        }

        // pairs stays null when nothing conflicts, just as it does when there are no pairs at all.
        if (invalidPairs.Count > 0)
        {
            pairs = invalidPairs;
        }
    }

    //DALDELIOWrapper's automatic mapping algorithm is not working as expected. Mitigate the
    //functionality by manually determining if mapping is allowed and generating the necessary mappings.
    private static List<TM_DEVICE_CONTROL_MAPPING_BUTTON> GetNecessaryMappings(ControllerButtonType fromButton, ControllerButtonType toButton)
    {
        List<ControllerButtonType[]> mappingPairs = new List<ControllerButtonType[]>();

        ControllerButtonType[] pair = { fromButton, toButton };
        mappingPairs.Add(pair);

        //Add any pairs to be blocked by already blocked modules if needed
        AddDisconnectedModuleBlockedPairs(fromButton, toButton, ref mappingPairs);

        List<TM_DEVICE_CONTROL_MAPPING_BUTTON> necessaryMappings = new List<TM_DEVICE_CONTROL_MAPPING_BUTTON>();

        for (int i=0; i<mappingPairs.Count; i++)
        {
            pair = mappingPairs[i];
            TM_DEVICE_CONTROL_MAPPING_BUTTON mapping = DALDELIOUtils.ConvertToButtonMapping(pair[0], pair[1]);

            necessaryMappings.Add(mapping);
        }

        if (necessaryMappings.Count <= 0)
            return null;

        return necessaryMappings;
    }

    //There may be a case when there was a disonnection of a module but the preview states remember the last connection.
    //New connections need have priority and this is enforced with regular mappings, but if a disconnected module
    //is above a currently connected module, the block can not be created because preview does not allow blocks
    //on non-esistent objects. Example is Y -> A on right module and F -> Y on left disconnected module.
    //The left mapping must be connected to stop the right old block module from mapping F -> A.
    private static void AddDisconnectedModuleBlockedPairs(ControllerButtonType fromButton, ControllerButtonType toButton,
        ref List<ControllerButtonType[]> mappingPairs)
    {
        // Sources that can only be assigned never get the extra pair.
        if (DALDELIOUtils.IsControlOnlyAssignable(ControllerUtilities.GetControlIDForButtonType(fromButton)))
            return;

        TM_DEVICE_CONTROL_MAPPING_STATE aCurrentMappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();
        TM_ESWAP_PRO_MODULE_GEOGRAPHY aCurrentGeography = TM_ESWAP_PRO_MODULE_GEOGRAPHY.ESWAP_PRO_MODULE_GEOGRAPHY_FULL_CONNECTION;

        bool success = false;
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(ProfileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref aCurrentMappingState, out success);

        bool successGeography = false;
        DALDELIOWrapper.OpenedDeviceGetGeography(out aCurrentGeography, out successGeography);

        if (success && successGeography)
        {
            uint targetControlId = ControllerUtilities.GetControlIDForButtonType(toButton);

            for (int i = 0; i < aCurrentMappingState.NumButtonsMappings; ++i)
            {
                TM_DEVICE_CONTROL_MAPPING_BUTTON mapping = aCurrentMappingState.ButtonMappingStates[i];

                // Only the first mapping that outputs the target from a mappable button on a
                // disconnected module is handled. For that button a pair mapping it to itself is
                // added, as in the Y/F example above.
                if (mapping.LogicalOutMappingId == targetControlId &&
                    DALDELIOUtils.IsControlMappable(mapping.PhysicalInButtonControlId) &&
                    DALDELIOUtils.IsModuleOfPhysicalIDDisconnected(mapping.PhysicalInButtonControlId, ref aCurrentGeography))
                {
                    ControllerButtonType disonnectedModuleButton =
                        ControllerUtilities.GetButtonTypeForControlID(mapping.PhysicalInButtonControlId);

                    ControllerButtonType[] disconnectedModulePair = { disonnectedModuleButton, disonnectedModuleButton };

                    mappingPairs.Add(disconnectedModulePair);

                    break;
                }
            }
        }
    }
      
    //Two cases:
    //1) If the target button is already assigned to anything, the source and its corresponding source's
    //target button becomes unassigned if they are non-equal.
    //2) If the target button is not already assigned to anything, the source's target button becomes
    //unassigned.
    private static ControllerButtonType[] WillBecomeUnassigned(ControllerButtonType sourceButton, ControllerButtonType targetButton)
    {
        TM_DEVICE_CONTROL_MAPPING_STATE aCurrentMappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();

        bool success = false;
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(ProfileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref aCurrentMappingState, out success);

        if (success)
        {
            bool sameSourceTarget = (sourceButton == targetButton);
            ControllerButtonType sourceTargetButton = ControllerButtonType.Unknown;
            ControllerButtonType targetTargetButton = ControllerButtonType.Unknown;

            uint sourceControlId = ControllerUtilities.GetControlIDForButtonType(sourceButton);
            uint targetControlId = ControllerUtilities.GetControlIDForButtonType(targetButton);

            for (int i = 0; i < aCurrentMappingState.NumButtonsMappings; ++i)
            {
                TM_DEVICE_CONTROL_MAPPING_BUTTON mapping = aCurrentMappingState.ButtonMappingStates[i];

                if (mapping.PhysicalInButtonControlId == sourceControlId)
                {
                    sourceTargetButton = ControllerUtilities.GetButtonTypeForControlID(mapping.LogicalOutMappingId);
                }
                else if (!sameSourceTarget && mapping.PhysicalInButtonControlId == targetControlId)
                {
                    targetTargetButton = ControllerUtilities.GetButtonTypeForControlID(mapping.LogicalOutMappingId);
                }

                // The loop stops once every needed lookup has been found. When source and target
                // are the same, only the source lookup is needed. A button with no mapping stays
                // Unknown.
                if (sourceTargetButton != ControllerButtonType.Unknown &&
                    (sameSourceTarget || targetTargetButton != ControllerButtonType.Unknown))
                {
                    break;
                }
            }

            //We may have sourceX : X or sourceX : sourceX if sameSourceTarget.
            if (sameSourceTarget && sourceButton == sourceTargetButton)
            {
                return null;
            }

            //We may have br : bl or trb : tlb. That means the current:
            //brB : brA, bl : brB or trB : trA, tl : trB so previous: brB : bl or trB : tlB.
            if (sourceButton == targetTargetButton ||
                sourceTargetButton == targetTargetButton)
            {
                return null;
            }

            //We may also have brB : bl and bl : brB^-1 because when neither = brA.
            //The same goes for trb : tlb and tlb : trb^-1. We do not have to update the source's or target's
            //target masters for such cases.
            if (sourceButton == sourceTargetButton && targetButton == targetTargetButton)
            {
                return null;
            }

            if (sameSourceTarget || targetButton == targetTargetButton)
            {

                return new ControllerButtonType[] { sourceTargetButton };
            }
            else
            {
                //We have used an assigned target from the start, so it's master is removed too.
                if (sourceButton == sourceTargetButton)
                {
                    return new ControllerButtonType[] { targetTargetButton };
                }
                else
                {
                    return new ControllerButtonType[] { sourceTargetButton, targetTargetButton };
                }
            }
        }

        // The result lists the buttons that would lose their mapping. null means none, and it is
        // also returned when the query fails.
        return null;
    }

    //Bug delegation to the module for unassigned mappings
    private static bool IsAnyPreviewUnassigned()
    {
        TM_DEVICE_CONTROL_MAPPING_STATE aCurrentMappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();

        bool success = false;
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(ProfileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref aCurrentMappingState, out success);

        if (success)
        {
            for (int i = 0; i < aCurrentMappingState.ButtonMappingStates.Length; ++i)
            {
                TM_DEVICE_CONTROL_MAPPING_BUTTON autoMapping = aCurrentMappingState.ButtonMappingStates[i];

                // A physical control with an id below UnassignedControlId whose output is at or
                // above that value counts as unassigned.
                if (autoMapping.PhysicalInButtonControlId < ControllerUtilities.UnassignedControlId &&
                    autoMapping.LogicalOutMappingId >= ControllerUtilities.UnassignedControlId)
                {
                    return true;
                }
            }

            return false;
        }

        // A failed query reports true, so CommitPreview refuses to commit when the preview state
        // cannot be read.
        return true;
    }

    #endregion

    #region Vibrations Mapping

    /// <summary>
    /// Gets the minimum and maximum devices's vibrations ranges.
    /// </summary>
    /// <param name="vibrationRanges">A <see cref="Vector2"/> array of vibration ranges as [min,max] couples.
    /// Do a null check before using it as it may be null.</param>
    /// <seealso cref="DALDELIOWrapper.GetDeviceControlsMappingCapsViaProductCode(uint)"/>
    public static void GetVibrationRanges(out Vector2[] vibrationRanges)
    {
        vibrationRanges = null;

        // Capabilities are looked up by the product code stored at initialization.
        TM_DEVICE_CONTROL_MAPPING_CAPS capabilities = DALDELIOWrapper.GetDeviceControlsMappingCapsViaProductCode(productCode);

        if (capabilities.MotorCaps != null)
        {
            // The array stays null when no motor caps are reported. Each x is a motor's minimum
            // and each y its maximum.
            vibrationRanges = new Vector2[capabilities.MotorCaps.Length];

            for (int i = 0; i < capabilities.MotorCaps.Length; ++i)
            {
                vibrationRanges[i] = new Vector2(capabilities.MotorCaps[i].MotorMinValue, capabilities.MotorCaps[i].MotorMaxValue);
            }
        }
    }

    /// <summary>
    /// Gets the current left and right motor's intensities.
    /// </summary>
    /// <param name="leftIntensity">Left motor's intensity.</param>
    /// <param name="rightIntensity">Right motor's intensity.</param>
    /// <param name="success">True if the mapping states were actually retreived.</param>
    public static void GetPreviewVibrationsIntensities(out uint leftIntensity, out uint rightIntensity, out bool success)
    {
        Vector2[] vibrationPointsLeft;
        Vector2[] vibrationPointsRight;

        GetPreviewVibrationsPoints(out vibrationPointsLeft, out vibrationPointsRight, out success);

        // Both motors need exactly two points. Otherwise both intensities are reported as 0, even
        // if one side was read.
        bool hasValidArrays = (vibrationPointsLeft != null && vibrationPointsLeft.Length == 2) && (vibrationPointsRight != null && vibrationPointsRight.Length == 2);

        if (success && hasValidArrays)
        {
            // Intensity is the y of the second point (PointB), truncated to an integer: a y of
            // 200.7 gives 200.
            leftIntensity = (uint)vibrationPointsLeft[1].y;
            rightIntensity = (uint)vibrationPointsRight[1].y;
        }
        else
        {
            leftIntensity = 0;
            rightIntensity = 0;
        }
    }

    /// <summary>
    /// Gets the current preview control mapping points for left and right motors.
    /// </summary>
    /// <param name="leftVibrationPoints">Vibration points for left motor via linear array retrieve
    /// as (x,y).</param>
    /// <param name="rightVibrationPoints">Vibration points for right motor via linear array retrieve
    /// as (x,y)..</param>
    /// <param name="success">True if the mapping states were actually retreived.</param>
    public static void GetPreviewVibrationsPoints(out Vector2[] leftVibrationPoints, out Vector2[] rightVibrationPoints, out bool success)
    {
        leftVibrationPoints = rightVibrationPoints = null;

        TM_DEVICE_CONTROL_MAPPING_STATE currentMappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(ProfileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref currentMappingState, out success);

        if (success)
        {
            for (int i = 0; i < currentMappingState.MotorMappingStates.Length; ++i)
            {
                // Only the first motor mapping state of each entry is read. Entries for other
                // control ids are ignored, and a later entry for the same motor replaces an
                // earlier one. A motor that is not found leaves its array null.
                TM_MOTOR_MAPPING_STATE mappingState = currentMappingState.MotorMappingStates[i].MotorMappingStates[0];

                if (currentMappingState.MotorMappingStates[i].ControlId == ControllerUtilities.MotorLeftControlId)
                {
                    PopulateMotorVector2Points(ref mappingState, ref leftVibrationPoints);
                }
                else if (currentMappingState.MotorMappingStates[i].ControlId == ControllerUtilities.MotorRightControlId)
                {
                    PopulateMotorVector2Points(ref mappingState, ref rightVibrationPoints);
                }
            }
        }
    }

    /// <summary>
    /// Map a new vibration intensity for the specified motor.
    /// </summary>
    /// <param name="vibrationIntensity">New vibration intensity value.</param>
    /// <param name="isLeftVibration">True if intensity is for the left motor.</param>
    public static bool MapVibrations(uint vibrationIntensity, bool isLeftVibration)
    {
        if (!IsInitialized)
            return false;

        uint vibratorControlId = isLeftVibration ? ControllerUtilities.MotorLeftControlId : ControllerUtilities.MotorRightControlId;

        TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST mappingRequest;
        DALDELIOUtils.PopulateMotorMappingRequest(vibrationIntensity, vibratorControlId, out mappingRequest);

        return DALDELIOWrapper.OpenedDevicePreviewVibrationIntensity(ProfileNumber, mappingRequest);
    }

    //Expects exactly 2 slope points as two ordered pairs.
    private static void PopulateMotorVector2Points(ref TM_MOTOR_MAPPING_STATE state, ref Vector2[] points)
    {
        // A new array replaces whatever the caller passed in. PointA and PointB become entries 0
        // and 1.
        points = new Vector2[2];

        points[0] = new Vector2(state.PointA.xValue, state.PointA.yValue);
        points[1] = new Vector2(state.PointB.xValue, state.PointB.yValue);
    }

    #endregion

    #region Adaptive triggers mapping

    /// <summary>
    /// Gets the current preview control mapping points for left and right adaptive trigger.
    /// </summary>
    /// <param name="leftTriggerPoints">Trigger points for left trigger via linear array retrieve
    /// as (x,y).</param>
    /// <param name="rightTriggerPoints">Trigger points for right trigger via linear array retrieve
    /// as (x,y)..</param>
    /// <param name="success">True if the mapping states were actually retreived.</param>
    public static void GetPreviewTriggersSlopePoints(out Vector2[] leftTriggerPoints, out Vector2[] rightTriggerPoints, out bool success)
    {
        leftTriggerPoints = rightTriggerPoints = null;

        TM_DEVICE_CONTROL_MAPPING_STATE currentMappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(ProfileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref currentMappingState, out success);

        if (success)
        {
            for (int i = 0; i < currentMappingState.AxisMappingStates.Length; ++i)
            {
                // Only the first axis state of each entry is read, giving four points per trigger.
                // A trigger that is not found leaves its array null.
                TM_AXIS_MAPPING_STATE mappingState = currentMappingState.AxisMappingStates[i].AxisMappingState[0];

                if (currentMappingState.AxisMappingStates[i].ControlId == ControllerUtilities.TriggerLeftControlId)
                {
                    PopulateAxisVector2Points(ref mappingState, ref leftTriggerPoints);
                }
                else if (currentMappingState.AxisMappingStates[i].ControlId == ControllerUtilities.TriggerRightControlId)
                {
                    PopulateAxisVector2Points(ref mappingState, ref rightTriggerPoints);
                }
            }
        }
    }

    /// <summary>
    /// Sets the new slope zone for a single trigger.
    /// </summary>
    /// <param name="points">Points constructing the new slope as (x,y).</param>
    /// <param name="isLeftTrriger">True if left trigger is to be updated.</param>
    public static bool SetTriggerActiveZonePreview(ref Vector2[] points, bool isLeftTrriger)
    {
        TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST mappingRequest;
        DALDELIOUtils.PopulateTriggerAxisMappingRequest(ref points, isLeftTrriger, out mappingRequest);

        bool success = false;
        DALDELIOWrapper.OpenedDevicePreviewAxis(ProfileNumber, new TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] { mappingRequest }, out success);

        return success;
    }

    #endregion

    #region Ministick mapping

    /// <summary>
    /// Gets the minimum and maximum devices's axes ranges.
    /// </summary>
    /// <param name="minValue">An <see cref="uint"/> array of ministick minimum values.
    /// Do a null check before using it as it may be null.</param>
    /// <param name="maxValue">An <see cref="uint"/> array of ministick maximum values.
    /// Do a null check before using it as it may be null.</param>
    /// <seealso cref="DALDELIOWrapper.GetDeviceControlsMappingCapsViaProductCode(uint)"/>
    public static void GetMinistickRanges(out uint[] minValue, out uint[] maxValue)
    {
        minValue = null;
        maxValue = null;

        TM_DEVICE_CONTROL_MAPPING_CAPS capabilities = DALDELIOWrapper.GetDeviceControlsMappingCapsViaProductCode(productCode);

        if (capabilities.AxisCaps != null)
        {
            // minValue[i] and maxValue[i] describe the same axis. Both arrays stay null when no
            // axis caps are reported.
            minValue = new uint[capabilities.AxisCaps.Length];
            maxValue = new uint[capabilities.AxisCaps.Length];

            for (int i = 0; i < capabilities.AxisCaps.Length; ++i)
            {
                minValue[i] = capabilities.AxisCaps[i].AxisMinValue;
                maxValue[i] = capabilities.AxisCaps[i].AxisMaxValue;
            }
        }
    }

    /// <summary>
    /// Gets the current preview control mapping points for ministicks.
    /// </summary>
    /// <param name="leftMinistickPoints">Ministick points for left ministick via linear array retrieve
    /// as (x,y).</param>
    /// <param name="rightMinistickPoints">Ministick points for right ministick via linear array retrieve
    /// as (x,y)..</param>
    /// <param name="success">True if the mapping states were actually retreived.</param>
    public static void GetPreviewMinisticksSlopePoints(out Vector2[] leftMinistickPoints, out Vector2[] rightMinistickPoints, out bool success)
    {
        leftMinistickPoints = rightMinistickPoints = null;

        TM_DEVICE_CONTROL_MAPPING_STATE currentMappingState = new TM_DEVICE_CONTROL_MAPPING_STATE();
        DALDELIOWrapper.OpenedDeviceGetControlsMapping(ProfileNumber, TM_MAPPING_PROFILE_TYPE.MAPPING_PROFILE_TYPE_PREVIEW, ref currentMappingState, out success);

        if (success)
        {
            TM_AXIS_MAPPING_STATE leftMinistickXAxis1;
            TM_AXIS_MAPPING_STATE leftMinistickXAxis2;
            TM_AXIS_MAPPING_STATE leftMinistickYAxis1;
            TM_AXIS_MAPPING_STATE leftMinistickYAxis2;

            TM_AXIS_MAPPING_STATE rightMinistickXAxis1;
            TM_AXIS_MAPPING_STATE rightMinistickXAxis2;
            TM_AXIS_MAPPING_STATE rightMinistickYAxis1;
            TM_AXIS_MAPPING_STATE rightMinistickYAxis2;

            bool leftSuccess;
            bool rightSuccess;

            PopulateMinistickAxis(ref currentMappingState,
                out leftMinistickXAxis1, out leftMinistickXAxis2, out leftMinistickYAxis1, out leftMinistickYAxis2,
                out rightMinistickXAxis1, out rightMinistickXAxis2, out rightMinistickYAxis1, out rightMinistickYAxis2,
                out leftSuccess, out rightSuccess);

            // Points come from the first state of the X axis alone. A stick that is not complete
            // leaves its array null.
            if (leftSuccess)
            {
                PopulateAxisVector2Points(ref leftMinistickXAxis1, ref leftMinistickPoints);
            }

            if (rightSuccess)
            {
                PopulateAxisVector2Points(ref rightMinistickXAxis1, ref rightMinistickPoints);
            }

            // This is true when at least one stick is complete.
            success = leftSuccess || rightSuccess;
        }
    }

    /// <summary>
    /// Sets the new slope zone for both adders for both ministicks.
    /// </summary>
    /// <param name="points">Points constructing the new slope as (x,y).</param>
    /// <param name="isLeftMinistick">True if left ministick is to be updated.</param>
    public static bool SetMinistickSlopePreview(ref Vector2[] points, bool isLeftMinistick)
    {
        TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] mappingRequests;
        DALDELIOUtils.PopulateMinistickAxisMappingRequest(ref points, isLeftMinistick, out mappingRequests);

        bool success = false;
        DALDELIOWrapper.OpenedDevicePreviewAxis(ProfileNumber, mappingRequests, out success);

        return success;
    }

    private static void PopulateMinistickAxis(ref TM_DEVICE_CONTROL_MAPPING_STATE mappingState,
        out TM_AXIS_MAPPING_STATE leftXAxis1, out TM_AXIS_MAPPING_STATE leftXAxis2, out TM_AXIS_MAPPING_STATE leftYAxis1, out TM_AXIS_MAPPING_STATE leftYAxis2,
        out TM_AXIS_MAPPING_STATE rightXAxis1, out TM_AXIS_MAPPING_STATE rightXAxis2, out TM_AXIS_MAPPING_STATE rightYAxis1, out TM_AXIS_MAPPING_STATE rightYAxis2,
        out bool leftSuccess, out bool rightSuccess)
    {
        int countLeft = 0, countRight = 0;

        leftXAxis1 = leftXAxis2 = leftYAxis1 = leftYAxis2 = rightXAxis1 = rightXAxis2 = rightYAxis1 = rightYAxis2 = new TM_AXIS_MAPPING_STATE();

        for (int i = 0; i < mappingState.NumAxisMappings; ++i)
        {
            // Only entries with exactly two states are considered, and each matching X or Y entry
            // adds one count. A stick is complete at exactly two counts.
            if (mappingState.AxisMappingStates[i].NumAxisMappingStates == 2)
            {
                if (mappingState.AxisMappingStates[i].ControlId == ControllerUtilities.MinistickLeftXControlId)
                {
                    leftXAxis1 = mappingState.AxisMappingStates[i].AxisMappingState[0];
                    leftXAxis2 = mappingState.AxisMappingStates[i].AxisMappingState[1];
                    countLeft++;
                }
                else if (mappingState.AxisMappingStates[i].ControlId == ControllerUtilities.MinistickLeftYControlId)
                {
                    leftYAxis1 = mappingState.AxisMappingStates[i].AxisMappingState[0];
                    leftYAxis2 = mappingState.AxisMappingStates[i].AxisMappingState[1];
                    countLeft++;
                }
                else if (mappingState.AxisMappingStates[i].ControlId == ControllerUtilities.MinistickRightXControlId)
                {
                    rightXAxis1 = mappingState.AxisMappingStates[i].AxisMappingState[0];
                    rightXAxis2 = mappingState.AxisMappingStates[i].AxisMappingState[1];
                    countRight++;
                }
                else if (mappingState.AxisMappingStates[i].ControlId == ControllerUtilities.MinistickRightYControlId)
                {
                    rightYAxis1 = mappingState.AxisMappingStates[i].AxisMappingState[0];
                    rightYAxis2 = mappingState.AxisMappingStates[i].AxisMappingState[1];
                    countRight++;
                }
            }
        }

        leftSuccess = (countLeft == 2);
        rightSuccess = (countRight == 2);
    }

    public static void ConvertMinistickNotificationValues(ref ushort notificationX, ref ushort notificationY, out int convertedX,
        out int convertedY)
    {
        if (notificationX > kMaxMinistickPositiveHalfValue)
        {
            // Raw values above 32767 are the negative half, so subtracting 65536 turns the
            // unsigned 16-bit reading into its signed value. For example, 65535 gives -1 and 32768
            // gives -32768, while 0 to 32767 pass through unchanged. The result always lies
            // between kMinMinistickFullValue and kMaxMinistickFullValue.
            convertedX = (notificationX - kMaxMinistickNegativeHalfValue - 1);
        }
        else
        {
            convertedX = notificationX;
        }

        if (notificationY > kMaxMinistickPositiveHalfValue)
        {
            // Same conversion as for X: 40000 becomes 40000 - 65536 = -25536.
            convertedY = (notificationY - kMaxMinistickNegativeHalfValue - 1);
        }
        else
        {
            convertedY = notificationY;
        }
    }

    public static void GetMinistickStates(TM_DEVICE_MINISTICK ministick, out TM_DEVICE_MINISTICK_SENSITIVITY sensitivityMode,
        out TM_DEVICE_MINISTICK_DS4_MODE ds4Mode)
    {
        sensitivityMode = TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_NONE;
        ds4Mode = TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_NONE;

        bool success = true;
        bool serverSuccess = true;
        //Check if we are browsing slot profiles or we are connected to a server profile.
        if (ProfilesManager.IsSlotProfileName(ProfilesManager.CurrentProfile.Name.ToString()))
        {
            // Slot profiles are read from the device.
            DALDELIOWrapper.GetDeviceSensitivityMode(ProfileNumber, ministick, out success, out sensitivityMode);
            DALDELIOWrapper.GetDeviceDS4Mode(ProfileNumber, ministick, out serverSuccess, out ds4Mode);
        }
        else
        {
            // Other profiles derive both modes from the stored square-deadzone flag. A value of 1
            // gives high sensitivity with DS4 mode on; any other value gives standard sensitivity
            // with DS4 mode off. A stick other than left or right keeps NONE.
            TM_DEVICE_CONTROL_MAPPING_STATE mappingState = ProfilesManager.CurrentProfile.MappingState;
            Debug.Log("Tester mapping name is " + ProfilesManager.CurrentProfile.Name);
            if (ministick == TM_DEVICE_MINISTICK.MINISTICK_LEFT)
            {
                if (mappingState.LeftSquareDeadzone == 1)
                {
                    sensitivityMode = TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH;
                    ds4Mode = TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON;
                }
                else
                {
                    sensitivityMode = TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD;
                    ds4Mode = TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_OFF;
                }
            }
            else if (ministick == TM_DEVICE_MINISTICK.MINISTICK_RIGHT)
            {
                if (mappingState.RightSquareDeadzone == 1)
                {
                    sensitivityMode = TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH;
                    ds4Mode = TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON;
                    Debug.Log("Tester Setting high for right square");
                }
                else
                {
                    sensitivityMode = TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD;
                    ds4Mode = TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_OFF;
                }
            }
        }

        // A failed device query resets both modes to NONE. On the stored-profile path both flags
        // stay true, so this never triggers there.
        if (!success || !serverSuccess)
        {
            sensitivityMode = TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_NONE;
            ds4Mode = TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_NONE;
            Debug.Log("Tester sensitivity not successfull");
        }
    }

    public static void SetMinistickStates(TM_DEVICE_MINISTICK ministick, TM_DEVICE_MINISTICK_SENSITIVITY sensitivityMode,
        TM_DEVICE_MINISTICK_DS4_MODE ds4Mode)
    {
        //Client needs to always comply with delegate's requirements.

        bool success;
        // The success results of both calls are not checked, so callers get no failure report.
        DALDELIOWrapper.SetDeviceSensitivityMode(ProfileNumber, ministick, out success, sensitivityMode);

        bool dsSuccess;
        DALDELIOWrapper.SetDeviceDS4Mode(ProfileNumber, ministick, out dsSuccess, ds4Mode);
    }

    //Expects exactly 4 slope points as two ordered pairs.
    private static void PopulateAxisVector2Points(ref TM_AXIS_MAPPING_STATE state, ref Vector2[] points)
    {
        // A new array replaces whatever the caller passed in. PointA to PointD become entries 0 to
        // 3.
        points = new Vector2[4];

        points[0] = new Vector2(state.PointA.xValue, state.PointA.yValue);
        points[1] = new Vector2(state.PointB.xValue, state.PointB.yValue);
        points[2] = new Vector2(state.PointC.xValue, state.PointC.yValue);
        points[3] = new Vector2(state.PointD.xValue, state.PointD.yValue);
    }

    #endregion

    #region Profiles Operations

    //Called each time you need to create a profile preset bound to a slot.
    public static bool PreviewProfileOnSlot(ProfileConfig profile, uint profileNumber)
    {
        if (!DALDELIOWrapper.IsProfileNumberValid(profileNumber))
            return false;

        bool success = false;

        // This locks the slot and puts it in preview, which also sets ProfileNumber to
        // profileNumber for the calls below.
        success = RefreshOpenedDeviceStates(profileNumber, true, true);

        if (success)
        {
            TM_DEVICE_CONTROL_MAPPING_STATE validStates = profile.MappingState;
            TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappableButtons;
            DALDELIOUtils.GetMappableButtonMappings(ref validStates, out mappableButtons);

            // Groups are previewed in order: buttons, ministick axes, trigger axes, then motors,
            // returning false at the first failure. A null request array skips its group and keeps
            // the previous success value. Everything stays in preview; nothing is committed here.
            if (mappableButtons != null)
            {
                success = DALDELIOWrapper.OpenedDeviceButtonMappingPreview(ProfileNumber, mappableButtons);
            }

            if (!success)
                return false;

            TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] ministickMappings;
            DALDELIOUtils.ConvertProfileToMinistickAxisMappingRequests(profile, out ministickMappings);

            if (ministickMappings != null)
                DALDELIOWrapper.OpenedDevicePreviewAxis(ProfileNumber, ministickMappings, out success);

            if (!success)
                return false;

            TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] triggerMappings;
            DALDELIOUtils.ConvertProfileToTriggerAxisMappingRequests(profile, out triggerMappings);

            if (triggerMappings != null)
                DALDELIOWrapper.OpenedDevicePreviewAxis(ProfileNumber, triggerMappings, out success);

            if (!success)
                return false;

            TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST[] motorMappings;
            DALDELIOUtils.ConvertProfileToMotorMappingRequests(profile, out motorMappings);

            for (int i = 0; motorMappings != null && i < motorMappings.Length; ++i)
            {
                success = DALDELIOWrapper.OpenedDevicePreviewVibrationIntensity(ProfileNumber, motorMappings[i]);

                if (!success)
                    return false;
            }     
        }

        return success;
    }

    //Regular tagging and clearing
    public static bool ClearSlotTagsIfNeeded(ProfileConfig profile, bool loadAsPreviewWhenDone = false)
    {
        // Pending preview changes on the current profile are discarded, not committed.
        DropMappings();

        bool isLocked, previewStatus, querySuccess;
        uint currentProfile = MappingManager.ProfileNumber;

        // The current profile and its lock and preview states are recorded so they can be restored
        // below, whether or not clearing worked.
        DALDELIOWrapper.OpenedDeviceQueryStatus(currentProfile, out querySuccess, out isLocked, out previewStatus);

        if (!querySuccess)
            return false;

        bool status = false;

        if (profile.IsSlotProfile)
        {
            uint profileNumber = ProfilesManager.GetPreviewProfileNumber(profile);

            status = RefreshOpenedDeviceStates(profileNumber, true, true);
            if (status)
            {
                status = ProfilesManager.ClearSlotTag(profileNumber);
            }
        }
        else
        {
            // A non-slot profile clears the tag on every slot carrying the same tag.
            status = ClearProfilesTagIfNeeded(profile.Tag);
        }

        RefreshOpenedDeviceStates(currentProfile, isLocked, previewStatus);

        //Reload the profile
        if (status && loadAsPreviewWhenDone)
        {
            // The reload result is ignored, so the return value reflects clearing only.
            PreviewProfileOnSlot(profile, ProfilesManager.GetPreviewProfileNumber(profile));
        }

        return status;
    }

    private static bool ClearProfilesTagIfNeeded(uint tag)
    {
        string[] slotIds = ProfilesManager.GetSlotIdentifieres();

        if (slotIds == null || slotIds.Length == 0)
        {
            return true;
        }

        int statusCount = 0;
        int successCount = 0;

        bool matchesPreset;

        uint? slotNumber = null;
        uint aTag = 0;

        for (int i = 0; i < slotIds.Length; ++i)
        {
            slotNumber = ProfilesManager.GetSlotProfileNumberFromId(slotIds[i]);

            if (slotNumber.HasValue)
            {
                uint profileNumber = slotNumber.Value;

                DALDELIOWrapper.GetProfileTag(profileNumber, out matchesPreset, out aTag);

                if (matchesPreset && aTag == tag)
                {
                    statusCount += 1;

                    matchesPreset = ClearProfilePresetTag(profileNumber);
                    if (matchesPreset)
                        successCount += 1;
                }
            }
        }

        // This is true when there are no slots or every slot whose tag matched was cleared. Slot
        // ids that yield no profile number are skipped. matchesPreset is reused to hold each clear
        // result.
        return statusCount == successCount;
    }

    private static bool ClearProfilePresetTag(uint slotNumberValue)
    {
        // The slot is locked and put in preview, its tag cleared, and the change committed even
        // without pending changes.
        bool status = RefreshOpenedDeviceStates(slotNumberValue, true, true);

        if (!status)
            return false;

        status = ProfilesManager.ClearSlotTag(slotNumberValue);

        if (status)
            status = CommitPreview(slotNumberValue, true);

        // Preview is left with the lock kept, also after a failure.
        RefreshOpenedDeviceStates(slotNumberValue, true, false);

        return status;
    }

    #endregion
}
