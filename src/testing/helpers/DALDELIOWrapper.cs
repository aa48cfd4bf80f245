/*
 * Exposes a native device-mapping library to Unity through static methods. Every call goes through
 * GarbenixEGMapper and reduces the returned status code to a bool, logging any failure. The
 * expected order is: Initialize the library, register for arrival and departure notifications,
 * open one device by index, then query or change it. Mapping edits follow a stricter path: lock
 * the current profile, preview the changes, validate, commit, then unlock. All state is static and
 * shared by every caller: the init state, one opened-device handle, and the managed listeners that
 * native callbacks forward to. A zero handle means no device is open, and most device methods fail
 * fast on it.
 */
using System;
using System.Runtime.InteropServices;
using Utils;
using UnityEngine;

public class DALDELIOWrapper
{

    /// <summary>
    /// Listener for device arrival or departure. It receives no data, so the listener has to
    /// re-query the library, for example with GetNumberOfConnectedDevices.
    /// </summary>
    public delegate void GlobalDevicesChangeDel();
    /// <summary>
    /// Listener for control changes on the opened device. It gets the fully marshalled
    /// control-change notification, passed by ref.
    /// </summary>
    public delegate void OpenedDeviceChangesDel(ref GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE notification);

    /// <summary>
    /// Passed to the library as the opaque context pointer when global notifications are
    /// registered. GlobalNotifCallback never reads it.
    /// </summary>
    private const uint kGlobalNotifsContext = 100;
    /// <summary>
    /// Context pointer passed when a device is opened. DeviceNotifCallback receives it but does not
    /// read it.
    /// </summary>
    private const uint kDeviceNotifsContext = 101;
    /// <summary>
    /// Interface version and revision sent to TM_EG_API_InitializeLib. A failure code equal to
    /// kIncompatibleLibraryVersion is what makes IsInLibraryIncompatibilityError true.
    /// </summary>
    private const uint kInterfaceVersion = 2;
    private const uint kInterfaceRevision = 2;
    /// <summary>
    /// Every native call is checked against this status, and any other value counts as failure,
    /// apart from the invalid-handle exception in CloseOpenedDevice.
    /// </summary>
    private const uint kNoError = DALDELIOConstants.TM_EG_TMAPI_STATUS_SUCCESS;
    private const uint kIncompatibleLibraryVersion = DALDELIOConstants.TM_EG_TMAPI_STATUS_ERROR_INCOMPATIBLE_LIB_VERSION;
    private const uint kInvalidHandle = DALDELIOConstants.TM_EG_TMAPI_STATUS_ERROR_INVALID_HANDLE;
    private const uint kDeviceArrival = DALDELIOConstants.NOTIFICATION_MESSAGE_DEVICE_ARRIVAL;
    private const uint kDeviceDeparture = DALDELIOConstants.NOTIFICATION_MESSAGE_DEVICE_DEPARTURE;
    private const uint kControlChange = DALDELIOConstants.NOTIFICATION_MESSAGE_CONTROL_CHANGE;
    private const uint kModuleGeographyChange = DALDELIOConstants.NOTIFICATION_MESSAGE_MODULE_GEOGRAPHY_CHANGE;
    /// <summary>
    /// The only product code that ProductProfileNumbers recognises. IsProfileNumberValid checks all
    /// profile numbers against it.
    /// </summary>
    private const uint kESwapProProductCode = DALDELIOConstants.PRODUCT_CODE_ESWAP_PRO;
    /// <summary>
    /// Managed listener invoked from GlobalNotifCallback. It is set only after a successful
    /// registration and cleared on unregister.
    /// </summary>
    private static GlobalDevicesChangeDel OnGlobalDevicesChange;
    private static OpenedDeviceChangesDel OnOpenedDeviceChanges;
    /// <summary>
    /// Listener for module geography changes. It is set only through UpdateDeviceGeographyListener
    /// and cleared by CloseOpenedDevice.
    /// </summary>
    private static DelegateUtils.CallbackBlock OnOpenedDeviceGeometryChanges;
    /// <summary>
    /// The native callback delegates are kept in static fields so they stay referenced while native
    /// code may still call them. A delegate handed to unmanaged code can be collected once nothing
    /// managed refers to it.
    /// </summary>
    private static GarbenixEGMapper.DeviceChange globalChangeCallback;
    private static GarbenixEGMapper.ControlChange controlChangeCallback;
    /// <summary>
    /// Becomes Initialized after a successful Initialize and Uninitialized after a successful
    /// Deinitialize. Either call sets it to Failed when it fails.
    /// </summary>
    private static InitState InitState = InitState.Uninitialized;
    /// <summary>
    /// Handle of the single opened device, shared by every device method. Zero means no device is
    /// open, and each method that needs a device checks for zero first.
    /// </summary>
    private static UIntPtr openedDeviceHandle = UIntPtr.Zero;
    /// <summary>
    /// Written only when Initialize fails. It holds the last failing init code, which
    /// IsInLibraryIncompatibilityError compares against.
    /// </summary>
    private static uint initErrorCode = 0;
    
    public static bool IsInitialized {get {return InitState == InitState.Initialized;}} 
    public static bool IsInLibraryIncompatibilityError {get {return initErrorCode == kIncompatibleLibraryVersion;}} 
    
    #region Lib

        /// <summary>
        /// Must run before RegisterSDKGlobalNotifs, because it assigns the globalChangeCallback
        /// delegate that registration passes to the native library.
        /// </summary>
        public static bool Initialize()
        {
            // The callback is assigned before the init call, so it is set whether or not
            // initialisation succeeds.
            globalChangeCallback = GlobalNotifCallback;
            // Out values that the init call fills in. They are discarded.
            uint unused1 = 0, unused2 = 0, unused3 = 0;
            UIntPtr nullPtr = UIntPtr.Zero;
            uint initCode = GarbenixEGMapper.TM_EG_API_InitializeLib(
                kInterfaceVersion, 
                kInterfaceRevision,
                ref unused1, ref unused2, ref unused3, nullPtr, nullPtr);
            
            bool success = initCode == kNoError;
            InitState = initCode == kNoError ? InitState.Initialized : InitState.Failed;
            if(!success) 
            {
                initErrorCode = initCode;
                Debug.LogWarning("DALDELIOWrapper FAILED TO INIT : "+initCode);
            }
            return success;
        }

        /// <summary>
        /// Clears globalChangeCallback before the native de-init. A later RegisterSDKGlobalNotifs
        /// without a fresh Initialize would therefore pass a null callback. The opened-device
        /// handle is not touched here.
        /// </summary>
        public static bool Deinitialize()
        {
            globalChangeCallback = null;

            uint deinitCode = GarbenixEGMapper.TM_EG_API_DeInitializeLib(UIntPtr.Zero, UIntPtr.Zero);
            bool success = deinitCode == kNoError;
            InitState = deinitCode == kNoError ? InitState.Uninitialized : InitState.Failed;
            if(!success) 
            {
                Debug.LogWarning("DALDELIOWrapper FAILED TO DEINIT : "+deinitCode);
            }
            return success;
        }
        
        /// <summary>
        /// Forgets the opened device without calling the native close. A following
        /// CloseOpenedDevice then returns true at once, and the device listeners stay assigned.
        /// </summary>
        public static void ResetOpenedDevice()
        {
            openedDeviceHandle = UIntPtr.Zero;
        }
        
        public static bool IsDeviceOpened()
        {
            return openedDeviceHandle != UIntPtr.Zero;
        }

    #endregion

    #region Devices

    #region Arival / Departure Devices

        /// <summary>
        /// Passes the shared globalChangeCallback to the native library rather than
        /// notificationDelegate itself. The given delegate is stored only when registration
        /// succeeds; on failure any previously stored listener stays.
        /// </summary>
        public static bool RegisterSDKGlobalNotifs(GlobalDevicesChangeDel notificationDelegate)
        {
            UIntPtr nullPtr = UIntPtr.Zero; IntPtr contextPtr = (IntPtr)kGlobalNotifsContext;
            uint registerCode = GarbenixEGMapper.TM_EG_API_RegisterGlobalNotifications( globalChangeCallback, contextPtr, nullPtr, nullPtr);
            bool success = registerCode == kNoError;

            Debug.Log("Alex ----------------------------------------------------------");
            Debug.Log("TM_EG_API_RegisterGlobalNotifications Callback address"+notificationDelegate);

            if(success) 
            {
                OnGlobalDevicesChange = notificationDelegate;
                return success;
            }
            Debug.Log("DALDELIOWrapper FAILED TO REGISTER FOR GLOBAL NOTIFICATIONS : "+registerCode);
            return success;
        }

        /// <summary>
        /// Unregisters the same callback instance that was registered. It clears the managed
        /// listener even when unregistration fails, so no further arrival or departure events are
        /// forwarded either way.
        /// </summary>
        public static bool UnregisterSDKGlobalNotifs()
        {
            UIntPtr nullPtr = UIntPtr.Zero;
            uint unregisterCode = GarbenixEGMapper.TM_EG_API_UnRegisterGlobalNotifications( globalChangeCallback, nullPtr, nullPtr);
            bool success = unregisterCode == kNoError;
            if(!success) 
            {
                Debug.Log("DALDELIOWrapper FAILED TO UNREGISTER FOR GLOBAL NOTIFICATIONS : "+unregisterCode);
            }

            OnGlobalDevicesChange = null;

            return success;
        }

        /// <summary>
        /// Native entry point for global notifications. It marshals the pointer into a
        /// device-change structure and forwards only arrival and departure messages, as a data-less
        /// event. Any other message is logged and dropped.
        /// </summary>
        private static void GlobalNotifCallback(IntPtr notificationPtr, IntPtr Context)
        {
            var notification = (GarbenixEGMapper.TM_NOTIFICATION_DEVICE_CHANGE)Marshal.PtrToStructure(notificationPtr, typeof(GarbenixEGMapper.TM_NOTIFICATION_DEVICE_CHANGE));
            if (IsMessageArrivalOrDeparture(ref notification.NotificationMessage))
            {
                OnGlobalDevicesChange?.Invoke();
                return;
            }

            Debug.Log("GlobalNotifCallback unknown message : " + notification.NotificationMessage);
        }

        static bool IsMessageArrivalOrDeparture(ref uint notificationMessage)
        {
            return notificationMessage == kDeviceArrival||
                    notificationMessage == kDeviceDeparture;
        }
    
    #endregion

    #region Actions with devices

        /// <summary>
        /// Opens a device and routes its notifications through DeviceNotifCallback. The handle is
        /// zeroed first so that a failed open does not leave an older handle in place. Any
        /// previously open device is not closed here, so callers should call CloseOpenedDevice
        /// first.
        /// </summary>
        public static bool OpenDeviceByIndex(uint deviceIndex, OpenedDeviceChangesDel notificationsDelegate)
        {
            controlChangeCallback = DeviceNotifCallback;
            UIntPtr nullPtr = UIntPtr.Zero; IntPtr contextPtr = (IntPtr)kDeviceNotifsContext;
            openedDeviceHandle = UIntPtr.Zero;
            // The native call writes the new handle straight into openedDeviceHandle through the
            // ref argument.
            uint openCode = GarbenixEGMapper.TM_EG_API_OpenDeviceViaIndex(deviceIndex, controlChangeCallback, contextPtr, ref openedDeviceHandle, nullPtr, nullPtr);
            bool success = openCode == kNoError;

            if(openCode == kNoError) 
            {
                // The listener is replaced only on success; after a failed open the previous
                // listener remains.
                OnOpenedDeviceChanges = notificationsDelegate;
                return success;
            }

            Debug.Log("DALDELIOWrapper FAILED TO OPEN DEVICE WITH INDEX "+deviceIndex+", CODE : "+openCode);
            return success;
        }

        /// <summary>
        /// With disregardInvalidHandleError true, which is the default, an invalid-handle result
        /// counts as success. This treats a device that is already gone as closed.
        /// </summary>
        public static bool CloseOpenedDevice(bool disregardInvalidHandleError = true)
        {
            // Nothing is open, so there is nothing to close and the result is success.
            if(openedDeviceHandle == UIntPtr.Zero) return true;

            UIntPtr nullPtr = UIntPtr.Zero;
            uint closeCode = GarbenixEGMapper.TM_EG_API_CloseDeviceViaHandle(openedDeviceHandle, nullPtr, nullPtr);
            openedDeviceHandle = UIntPtr.Zero; //Always set it to 0 regardless of what happens with the call

            // Example: when closeCode equals kInvalidHandle, the result is true with the default
            // argument and false when false is passed.
            bool success = closeCode == kNoError || (disregardInvalidHandleError && closeCode == kInvalidHandle); 
            if(!success) 
            {
                Debug.Log("DALDELIOWrapper FAILED TO CLOSE OPENED DEVICE USING CURRENT HANDLE, CODE : "+closeCode);
            }
            else
            {
                // The native callback reference is released only after a successful close. On
                // failure it stays referenced in case the library still calls it.
                controlChangeCallback = null;
            }

            // Both device listeners are cleared whether or not the close succeeded.
            OnOpenedDeviceChanges = null;
            OnOpenedDeviceGeometryChanges = null;

            return success;
        }

        /// <summary>
        /// Replaces the geography listener. Passing null stops forwarding; CloseOpenedDevice also
        /// resets it.
        /// </summary>
        public static void UpdateDeviceGeographyListener(DelegateUtils.CallbackBlock listener)
        {
            OnOpenedDeviceGeometryChanges = listener;
        }

        /// <summary>
        /// Native entry point for opened-device notifications. It first reads only the base
        /// structure to learn the message type. Only for a control change does it re-read the same
        /// pointer as the larger control-change structure. A geography change is forwarded with no
        /// data, so the listener must fetch the state itself, for example with
        /// OpenedDeviceGetGeography.
        /// </summary>
        public static void DeviceNotifCallback(IntPtr notificationPtr, IntPtr contextPtr)
        {
            var notification = (GarbenixEGMapper.TM_NOTIFICATION_BASE)Marshal.PtrToStructure(notificationPtr, typeof(GarbenixEGMapper.TM_NOTIFICATION_BASE));
            if(IsMessageControlChange(ref notification.NotificationMessage))
            {
                var controlChange = (GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE)Marshal.PtrToStructure(notificationPtr, typeof(GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE));
                OnOpenedDeviceChanges?.Invoke(ref controlChange);
                return; 
            }

            if(IsMessageGeometryChange(ref notification.NotificationMessage))
            {
                OnOpenedDeviceGeometryChanges?.Invoke();
                return;
            }


            Debug.Log("DeviceNotifCallback unknown message : "+notification.NotificationMessage);
        }

        static bool IsMessageControlChange(ref uint notificationMessage)
        {
            return notificationMessage == kControlChange;
        }
        static bool IsMessageGeometryChange(ref uint notificationMessage)
        {
            return notificationMessage == kModuleGeographyChange;
        }

        /// <summary>
        /// Outputs null when no device is open or the query fails. A non-null value therefore means
        /// the versions were read.
        /// </summary>
        public static void GetOpenedDeviceLocalVersions(out GarbenixEGMapper.TM_DEVICE_INSTANCE_VERSION_INFORMATION? info)
        {
            info = null;
            if(openedDeviceHandle == UIntPtr.Zero) return;

            UIntPtr nullPtr = UIntPtr.Zero;
            GarbenixEGMapper.TM_DEVICE_INSTANCE_VERSION_INFORMATION tempInfo = new GarbenixEGMapper.TM_DEVICE_INSTANCE_VERSION_INFORMATION();
            uint queryCode = GarbenixEGMapper.TM_EG_API_QueryLocalVersions(openedDeviceHandle, ref tempInfo, nullPtr, nullPtr);
            if(queryCode == kNoError)
            {
                info = tempInfo;
                return;
            }

            Debug.Log("GetOpenedDeviceInformation FAILED : "+queryCode);
        }

        /// <summary>
        /// Reads the LED brightness of one profile. moduleLedBrightness is 0 and success is false
        /// when no device is open or the native call fails.
        /// </summary>
        void GetModuleLedBrightness(uint profileNumber, out uint moduleLedBrightness, out bool success)
        {
            UIntPtr nullPtr = UIntPtr.Zero;
            moduleLedBrightness = 0;

            if(openedDeviceHandle == UIntPtr.Zero) 
            {
                success =  false;
                return;
            }

            uint gbcCode = GarbenixEGMapper.TM_EG_API_DeviceGetModuleLedBrightnessStateESwapPro(openedDeviceHandle, profileNumber, ref moduleLedBrightness, nullPtr, nullPtr);
            if(gbcCode != kNoError) 
            {
                Debug.Log("ERROR: TM_EG_API_ReadDevTM_EG_API_DeviceGetModuleLedBrightnessStateESwapProiceProfileTagNumber FAILED : "+gbcCode);
                success =  false;
                return;
            }

            success =  true;
            Debug.Log("TM_EG_API_ReadDevTM_EG_API_DeviceGetModuleLedBrightnessStateESwapProiceProfileTagNumber profile: "+profileNumber+", brightness: "+moduleLedBrightness);
        }

        /// <summary>
        /// Writes the LED brightness for one profile. success reports the native status; when no
        /// device is open it is false and no call is made.
        /// </summary>
        void SetModuleLedBrightness(uint profileNumber, uint moduleLedBrightness, out bool success)
        {
            UIntPtr nullPtr = UIntPtr.Zero;

            if(openedDeviceHandle == UIntPtr.Zero) 
            {
                success = false;
                return;
            }

            uint sbcCode = GarbenixEGMapper.TM_EG_API_DeviceSetModuleLedBrightnessStateESwapPro(
                openedDeviceHandle, profileNumber, moduleLedBrightness, nullPtr, nullPtr);
            if(sbcCode == kNoError)
            {
                Debug.Log("TM_EG_API_DeviceSetModuleLedBrightnessStateESwapPro profile: "+profileNumber+", brightness: "+moduleLedBrightness);
                success = true;
            }
            else
            {
                success = false;
                Debug.Log("ERROR: TM_EG_API_DeviceSetModuleLedBrightnessStateESwapPro profile: "+profileNumber+", brightness: "+moduleLedBrightness);
            }
        }

        /// <summary>
        /// Works without an opened device. A failed query also returns 0, so callers cannot tell a
        /// failure from an empty device list.
        /// </summary>
        public static uint GetNumberOfConnectedDevices()
        {
            UIntPtr nullPtr = UIntPtr.Zero;
            uint devicesCount = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_GetNumberOfConnectedSupportedDevices(ref devicesCount, nullPtr, nullPtr);
            if(queryCode == kNoError)
            {
                return devicesCount;
            }

            Debug.Log("GetNumberOfConnectedDevices FAILED : "+queryCode);
            return 0;
        }

        /// <summary>
        /// Queries by device index and needs no opened device. deviceBasicCaps is reset to a new
        /// structure before the call, and success alone says whether its contents are valid.
        /// </summary>
        public static void GetDeviceBasicCapabilitiesByIndex(uint deviceIndex, out GarbenixEGMapper.TM_DEVICE_BASIC_CAPS deviceBasicCaps, out bool success)
        {
            UIntPtr nullPtr = UIntPtr.Zero;
            deviceBasicCaps = new GarbenixEGMapper.TM_DEVICE_BASIC_CAPS();

            uint queryCode = GarbenixEGMapper.TM_EG_API_GetBasicDeviceCapsViaIndex(
                deviceIndex, ref deviceBasicCaps, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) Debug.Log("DeviceBasicCapabilitiesByIndex FAILED for index : "+deviceIndex);
        }

        /// <summary>
        /// On failure the caps are replaced by a fresh default structure, discarding anything the
        /// failed call may have written. Callers get a usable value either way and cannot tell a
        /// failure from empty caps.
        /// </summary>
        public static GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_CAPS GetDeviceControlsMappingCapsViaProductCode(uint productCode)
        {
            UIntPtr nullPtr = UIntPtr.Zero;
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_CAPS caps = new GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_CAPS();

            uint queryCode = GarbenixEGMapper.TM_EG_API_GetDeviceControlsMappingCapsViaProductCode(
                productCode, ref caps, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("DeviceBasicCapabilitiesByIndex FAILED, product : "+productCode+", code : "+queryCode);
                caps = new GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_CAPS();
            }
            
            return caps;
        }

        /// <summary>
        /// Reads the mapping into the caller's structure, then overwrites its two square-deadzone
        /// flags from the ministick sensitivity. A flag is 1 when sensitivity is HIGH and 0
        /// otherwise. When ProfilesManager.CurrentProfile is null, the flags stay as the device
        /// returned them. success reflects the last native query made.
        /// </summary>
        public static void OpenedDeviceGetControlsMapping(uint profileNumber, GarbenixEGMapper.TM_MAPPING_PROFILE_TYPE profileType, ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE deviceControlsMappingState, out bool success)
        {
            if(openedDeviceHandle == UIntPtr.Zero) {success = false; return;}

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_GetDeviceControlsMapping(
                openedDeviceHandle, profileNumber, profileType, ref deviceControlsMappingState, nullPtr, nullPtr);
            //--- Profile slot and automatic profile have a different way to get the ministick states
            if(ProfilesManager.CurrentProfile != null)
            {
                var currMinisticSensitivity = GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD;
                var currMinisticDS4Mode = GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON;
                // A slot profile reads sensitivity from the device. It goes right then left, and
                // each read runs only if every earlier query succeeded.
                if(ProfilesManager.CurrentProfile.IsSlotProfile)
                {
                    if(queryCode == kNoError)
                    {
                        // Example: right reads HIGH and left reads STANDARD, giving
                        // RightSquareDeadzone 1 and LeftSquareDeadzone 0. If the right read fails,
                        // the flag is still set from the variable's prior value, and the left read
                        // is skipped.
                        queryCode = GarbenixEGMapper.TM_EG_API_GetMinistickSensitivity(openedDeviceHandle, profileNumber,
                            GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_RIGHT, ref currMinisticSensitivity, nullPtr, nullPtr);
                        if(currMinisticSensitivity == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
                        {
                            deviceControlsMappingState.RightSquareDeadzone = 1;
                        }
                        else
                        {
                            deviceControlsMappingState.RightSquareDeadzone = 0;
                        }
                        if(queryCode == kNoError)
                        {
                            queryCode = GarbenixEGMapper.TM_EG_API_GetMinistickSensitivity(openedDeviceHandle, profileNumber,
                            GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_LEFT, ref currMinisticSensitivity, nullPtr, nullPtr);
                            if(currMinisticSensitivity == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
                            {
                                deviceControlsMappingState.LeftSquareDeadzone = 1;
                            }
                            else
                            {
                                deviceControlsMappingState.LeftSquareDeadzone = 0;
                            }
                        }
                    }
                }
                else
                {
                    // A non-slot profile takes the sensitivities from MappingManager instead of
                    // the device. These reads do not change queryCode, so success depends only on
                    // the mapping query.
                    MappingManager.GetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_RIGHT, 
                    out currMinisticSensitivity, out currMinisticDS4Mode);
                    if(currMinisticSensitivity == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
                    {
                        deviceControlsMappingState.RightSquareDeadzone = 1;
                    }
                    else
                    {
                        deviceControlsMappingState.RightSquareDeadzone = 0;
                    }
                    MappingManager.GetMinistickStates(GarbenixEGMapper.TM_DEVICE_MINISTICK.MINISTICK_LEFT, 
                    out currMinisticSensitivity, out currMinisticDS4Mode);
                    if(currMinisticSensitivity == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
                    {
                        deviceControlsMappingState.LeftSquareDeadzone = 1;
                    }
                    else
                    {
                        deviceControlsMappingState.LeftSquareDeadzone = 0;
                    }
                }
            }
            Debug.Log(profileType+"    "+deviceControlsMappingState.LeftSquareDeadzone+"    "+deviceControlsMappingState.RightSquareDeadzone) ;
            
            success = queryCode == kNoError;
            if(!success) Debug.Log("OpenedDeviceGetControlsMapping failed, profile : "+profileNumber+", code : "+queryCode);
        }

        /// <summary>
        /// Returns {0, 1} for the eSwap Pro product code and null for any other product.
        /// </summary>
        public static uint[] ProductProfileNumbers(uint productCode)
        {
            if(productCode == kESwapProProductCode) return new uint[] {0, 1};
            
            return null;
        }

        /// <summary>
        /// Always validates against the eSwap Pro profile list, whatever device is open. Only 0 and
        /// 1 pass; for example, 2 returns false.
        /// </summary>
        public static bool IsProfileNumberValid(uint profileNumber)
        {
            uint[] profileNumbers = ProductProfileNumbers(kESwapProProductCode);
            if(profileNumbers != null)
            {
                for (int i = 0; i < profileNumbers.Length; i++)
                {
                    if(profileNumber == profileNumbers[i]) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Succeeds only if the status query works and the device's current profile equals
        /// refProfileNumber. Example: refProfileNumber 1 while the device is on profile 0 gives
        /// success false. lockStatus and previewStatus are still passed through from profile 0.
        /// </summary>
        public static void OpenedDeviceQueryStatus(uint refProfileNumber, out bool success, out bool lockStatus, out bool previewStatus)
        {
            success = false; lockStatus = false; previewStatus = false;

            uint profileNumber = 0;
            bool querySuccess = false;
            OpenedDeviceQueryStatus(out querySuccess, out profileNumber, out lockStatus, out previewStatus);
            success = querySuccess && refProfileNumber == profileNumber;
        }

        /// <summary>
        /// All outputs start as false or 0 and are filled in only on a successful query. The native
        /// locked and preview values are turned into bools, with any non-zero value meaning true.
        /// </summary>
        public static void OpenedDeviceQueryStatus(out bool success, out uint profileNumber, out bool lockStatus, out bool previewStatus)
        {
            success = false; profileNumber = 0; lockStatus = false; previewStatus = false;
            if(openedDeviceHandle == UIntPtr.Zero) return;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint locked = 0, preview = 0, profile = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_QueryCurrentDeviceProfileInfoEx(openedDeviceHandle, ref profile, ref locked, ref preview, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(success)
            {
                profileNumber = profile; 
                lockStatus = locked != 0;
                previewStatus = preview != 0;
                return;
            }

            Debug.Log("OpenedDeviceStatus FAILED, code : "+queryCode);
        }

        /// <summary>
        /// True only when profileNumber is the device's current profile and that profile is locked.
        /// Every preview, commit, rollback, reset and tag-write method uses this as its gate, so
        /// each of those calls makes an extra native query first.
        /// </summary>
        public static bool OpenedDeviceProfileIsLocked(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !IsProfileNumberValid(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint isLockedTemp = 0, profile = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_QueryCurrentDeviceProfileInfo(openedDeviceHandle, ref profile, ref isLockedTemp, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("IsOpenedDeviceProfileLocked FAILED, code : "+queryCode);
            }

            
            // The comparison runs even when the query failed; both values start at 0, and a
            // failure is only logged.
            return profileNumber == profile && isLockedTemp != 0;
        }

        //Lock profile for mapping
        //A call to OpenedDeviceUnlockProfile is needed after this is called
        public static bool OpenedDeviceLockProfile(uint profileNumber)
        {
            // The result comes from the lock status the native call reports back, not from the
            // status code. A failure is only logged.
            if(openedDeviceHandle == UIntPtr.Zero || !IsProfileNumberValid(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint lockStatus = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_LockDeviceProfileForMapping(openedDeviceHandle, profileNumber, ref lockStatus, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("LockOpenedDeviceProfile FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return lockStatus != 0;
        }

        //Unlocking the profile will cause rollback to last mapping state
        //A call to commit has to be done BEFORE calling unlock
        public static bool OpenedDeviceUnlockProfile(uint profileNumber)
        {
            // Succeeds only when the call returns success and the reported lock status is 0,
            // meaning the profile is actually unlocked.
            if(openedDeviceHandle == UIntPtr.Zero || !IsProfileNumberValid(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint lockStatus = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_UnlockDeviceProfile(openedDeviceHandle, profileNumber, ref lockStatus, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("UnlockOpenedDeviceProfile FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError && lockStatus == 0;
        }

        /// <summary>
        /// Requires the profile to be the current, locked one. Otherwise it returns false without
        /// calling the library.
        /// </summary>
        public static bool OpenedDeviceEnterMappingPreview(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceEnterMappingPreview(openedDeviceHandle, profileNumber, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("OpenedDeviceEnterMappingPreview FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        public static bool OpenedDeviceExitMappingPreview(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceExitMappingPreview(openedDeviceHandle, profileNumber, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("OpenedDeviceExitMappingPreview FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// False on failure as well, so a failed query reads the same as "no pending changes".
        /// </summary>
        public static bool OpenedDevicePreviewHasPendingChanges(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint pendingChanges = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_AreTherePendingMappingChanges(openedDeviceHandle, profileNumber, ref pendingChanges, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("OpenedDevicePreviewHasPendingChanges FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError && pendingChanges != 0;
        }

        /// <summary>
        /// Asks the library to validate the current preview. Only a success status counts as valid.
        /// </summary>
        public static bool OpenedDeviceMappingPreviewIsValid(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_ValidateMappingPreview(openedDeviceHandle, profileNumber, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("OpenedDeviceMappingPreviewIsValid FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// Commits the previewed mapping. This has to happen before OpenedDeviceUnlockProfile.
        /// </summary>
        public static bool OpenedDeviceCommitMappingPreview(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceCommitMappingPreview(openedDeviceHandle, profileNumber, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("OpenedDeviceCommitMappingPreview FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// Discards the previewed changes of the locked current profile.
        /// </summary>
        public static bool OpenedDeviceRollbackMappingPreview(uint profileNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceRollbackMappingPreviewChanges(openedDeviceHandle, profileNumber, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("OpenedDeviceRollbackMappingPreview FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// commitAfter is sent to the native call as 1 or 0.
        /// </summary>
        public static bool ResetAllToDefault(uint profileNumber, bool commitAfter = false)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint commit = commitAfter ? (uint)1 : 0;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceMappingResetToDefault(openedDeviceHandle, profileNumber, commit, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("ResetAllToDefault FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// controlGroup is passed to the library unchanged, selecting which group of controls is
        /// reset.
        /// </summary>
        public static bool ResetGroupToDefault(uint profileNumber, ulong controlGroup, bool commitAfter = false)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint commit = commitAfter ? (uint)1 : 0;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceMappingResetToDefaultEx(openedDeviceHandle, profileNumber, controlGroup, commit, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("ResetGroupToDefault FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// Reading a tag needs only an open device, not a locked profile. tagNumber stays 0 unless
        /// the read succeeds.
        /// </summary>
        public static void GetProfileTag(uint profileNumber, out bool success, out uint tagNumber)
        {
            success = false; tagNumber = 0;
            if(openedDeviceHandle == UIntPtr.Zero) return;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint tag = 0;
            uint queryCode = GarbenixEGMapper.TM_EG_API_ReadDeviceProfileTagNumber(openedDeviceHandle, profileNumber, ref tag, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(success)
            {
                tagNumber = tag;
                return;
            }

            Debug.Log("GetProfileTag FAILED, profile number : "+profileNumber+", code : "+queryCode);
        }

        /// <summary>
        /// Unlike GetProfileTag, writing the tag requires the profile to be the current, locked
        /// one.
        /// </summary>
        public static bool SetProfileTag(uint profileNumber, uint tagNumber)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_WriteDeviceProfileTagNumber(openedDeviceHandle, profileNumber, tagNumber, nullPtr, nullPtr);
            if(queryCode != kNoError) 
            {
                Debug.Log("SetProfileTag FAILED, profile number : "+profileNumber+", code : "+queryCode);
            }

            return queryCode == kNoError;
        }

        /// <summary>
        /// Previews the mappings one by one, in array order, and stops at the first failure.
        /// Mappings already previewed before the failure are not undone here. An empty array
        /// returns true.
        /// </summary>
        public static bool OpenedDeviceButtonMappingPreview(uint profileNumber, GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappingsToPerform)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber) || mappingsToPerform == null) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            bool success = true;
            for (int i = 0; i < mappingsToPerform.Length; i++)
            {
                GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON currMapping = mappingsToPerform [i];
                // Each element is copied into a local before the call, because the native call
                // takes its argument by ref.
                uint queryCode = GarbenixEGMapper.TM_EG_API_DevicePreviewButtonMapping(openedDeviceHandle, profileNumber, ref currMapping, nullPtr, nullPtr);
                success = queryCode == kNoError;
                if(!success)
                {
                    Debug.Log("OpenedDeviceButtonMappingPreview failed to perform mapping : "
                        +currMapping.PhysicalInButtonControlId+" to "+currMapping.LogicalOutMappingId+", code : "+queryCode);
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Sends left and right vibration intensities straight to the device. It needs only an open
        /// device, not a locked profile.
        /// </summary>
        public static bool OpenedDeviceSendVibrationIntensity(uint leftIntensity, uint rightIntensity)
        {
            if(openedDeviceHandle == UIntPtr.Zero) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_SendDeviceNativeVibrationData(openedDeviceHandle, leftIntensity, rightIntensity, nullPtr, nullPtr);
            bool success = queryCode == kNoError;
            if(!success) Debug.Log("OpenedDeviceSendVibrationIntensity failed, code : "+queryCode);

            return success;
        }

        /// <summary>
        /// Both intensities start at 0, and success is false when no device is open.
        /// </summary>
        public static void OpenedDeviceGetVibrationIntensity(out bool success, out uint leftVibrationIntensity, out uint rightVibrationIntensity)
        {
            leftVibrationIntensity = 0; rightVibrationIntensity = 0;
            if(openedDeviceHandle == UIntPtr.Zero) {success = false; return;}

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_GetDeviceNativeVibrationData(openedDeviceHandle, ref leftVibrationIntensity, ref rightVibrationIntensity, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) Debug.Log("OpenedDeviceGetVibrationIntensity failed, code : "+queryCode);
        }

        /// <summary>
        /// Checks only for an open device, not for a locked profile, before previewing the motor
        /// mapping.
        /// </summary>
        public static bool OpenedDevicePreviewVibrationIntensity(uint profileNumber, GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST mapping)
        {
            if(openedDeviceHandle == UIntPtr.Zero) return false;

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DevicePreviewMotorMapping(openedDeviceHandle, profileNumber, ref mapping, nullPtr, nullPtr);
            bool success = queryCode == kNoError;
            if(!success) Debug.Log("OpenedDevicePreviewVibrationIntensity failed, code : "+queryCode);

            return success;
        }

        /// <summary>
        /// Requires the current, locked profile, then previews each axis request in order. It
        /// returns at the first failure with success false. An empty array leaves success true.
        /// </summary>
        public static void OpenedDevicePreviewAxis(uint profileNumber, GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] requests, out bool success)
        {
            if(openedDeviceHandle == UIntPtr.Zero || !OpenedDeviceProfileIsLocked(profileNumber)) {success = false; return;}
            UIntPtr nullPtr = UIntPtr.Zero;

            success = true;
            for (int i = 0; i < requests.Length; i++)
            {
                GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST currRequest = requests[i];
                uint queryCode = GarbenixEGMapper.TM_EG_API_DevicePreviewAxisMapping(openedDeviceHandle, profileNumber, ref currRequest, nullPtr, nullPtr);
                success = queryCode == kNoError;
                if(!success)
                {
                    Debug.Log("OpenedDevicePreviewAxis failed, profile : "+profileNumber+", code : "+queryCode);
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the full geography notification and outputs only its first module entry. An empty
        /// ModuleGeography array turns a successful read into success false, leaving geography at
        /// its default value.
        /// </summary>
        public static void OpenedDeviceGetGeography(out GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography, out bool success)
        {
            geography = new GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY();

            if(openedDeviceHandle == UIntPtr.Zero) {success = false; return;}
            GarbenixEGMapper.TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE geographyNotif;
            OpenedDeviceGetGeographyNotification(out geographyNotif, out success);
            if(success && geographyNotif.ModuleGeography.Length != 0) 
                geography = geographyNotif.ModuleGeography[0];
            else success = false;
        }

        /// <summary>
        /// Fills a notification-shaped structure directly from the eSwap Pro geography read. On
        /// failure the structure may hold whatever the call left there, so check success before
        /// using it.
        /// </summary>
        public static void OpenedDeviceGetGeographyNotification(out GarbenixEGMapper.TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE geography, out bool success)
        {
            geography = new GarbenixEGMapper.TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE();

            if(openedDeviceHandle == UIntPtr.Zero) 
            {
                success = false;
                return;
            }

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_DeviceReadModuleGeographyStateESwapPro(openedDeviceHandle, ref geography, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) Debug.Log("OpenedDeviceGetGeography failed, code : "+queryCode);
        }
        
        /// <summary>
        /// Starts from MINISTICK_SENSITIVITY_NONE, which is what the caller sees when no device is
        /// open. It needs an open device but no locked profile.
        /// </summary>
        public static void GetDeviceSensitivityMode(uint profileNumber, GarbenixEGMapper.TM_DEVICE_MINISTICK ministick, out bool success, out GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY sensitivityMode)
        {
            success = false; sensitivityMode = GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_NONE;
            
            if(openedDeviceHandle == UIntPtr.Zero) 
            {
                return;
            }

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_GetMinistickSensitivity(openedDeviceHandle, profileNumber, ministick, ref sensitivityMode, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) 
            {
                Debug.Log("GetDeviceSensitivityMode failed, profile : "+profileNumber+", code : "+queryCode);
            }
        }

        /// <summary>
        /// Starts from MINISTICK_DS4_MODE_NONE, which is returned unchanged when no device is open.
        /// </summary>
        public static void GetDeviceDS4Mode(uint profileNumber, GarbenixEGMapper.TM_DEVICE_MINISTICK ministick, out bool success, out GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE ds4Mode)
        {
            success = false; ds4Mode = GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_NONE;
            
            if(openedDeviceHandle == UIntPtr.Zero) 
            {
                return;
            }

            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_GetMinistickDS4Mode(openedDeviceHandle, profileNumber, ministick, ref ds4Mode, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) 
            {
                Debug.Log("GetDeviceDS4Mode failed, profile : "+profileNumber+", code : "+queryCode);
            }
        }


        /// <summary>
        /// Writes the sensitivity for one ministick of one profile. It needs only an open device;
        /// the profile is not checked for a lock.
        /// </summary>
        public static void SetDeviceSensitivityMode(uint profileNumber, GarbenixEGMapper.TM_DEVICE_MINISTICK ministick, out bool success, GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY sensitivityMode)
        {            
            success = false; 
            
            if(!IsDeviceOpened()) 
            {
                return;
            }
            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_SetMinistickSensitivity(openedDeviceHandle, profileNumber, ministick, sensitivityMode, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) 
            {
                Debug.Log("SetDeviceSensitivityMode failed, profile : "+profileNumber+", code : "+queryCode);
                success = false;
            }

        }

        /// <summary>
        /// Writes the DS4 mode for one ministick. Like SetDeviceSensitivityMode, it checks only
        /// that a device is open.
        /// </summary>
        public static void SetDeviceDS4Mode(uint profileNumber, GarbenixEGMapper.TM_DEVICE_MINISTICK ministick, out bool success, GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE ds4Mode)
        {            
            success = false; 
            
            if(!IsDeviceOpened()) 
            {
                return;
            }
            UIntPtr nullPtr = UIntPtr.Zero;

            uint queryCode = GarbenixEGMapper.TM_EG_API_SetMinistickDS4Mode(openedDeviceHandle, profileNumber, ministick, ds4Mode, nullPtr, nullPtr);
            success = queryCode == kNoError;
            if(!success) 
            {
                Debug.Log("SetDeviceDS4Mode failed, profile : "+profileNumber+", code : "+queryCode);
                success = false;
            }

        }
    #endregion
    #endregion
}
