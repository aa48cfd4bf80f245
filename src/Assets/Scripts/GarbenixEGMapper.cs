/*
 * Gives managed code access to a native controller-mapping library. A Windows LoadLibrary probe
 * reports whether the library can be loaded, and Cdecl P/Invoke declarations expose its entry
 * points together with the structures, enums and callback delegates they exchange; every structure
 * uses sequential layout packed to 4 bytes. Of the 59 imports, 51 take a device handle first. That
 * handle comes back through the ref parameter of TM_EG_API_OpenDeviceViaIndex, while library
 * setup, notification registration, device counting and by-index or by-product-code queries need
 * no handle. Native notifications arrive through two delegate fields, each reading a shared header
 * before choosing the full structure by message code.
 */
using System;
using System.Text;
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Everything here is static except the two notification delegate fields, so creating an instance
/// matters only for holding those delegates in a field where the garbage collector keeps them
/// alive.
/// </summary>
public class GarbenixEGMapper {
	/// <summary>
	/// Bare module name with no path or extension, resolved through the normal library search by
	/// both LoadLibrary and every DllImport below; on Windows, a name without an extension gets
	/// .dll appended. It is a const because attribute arguments must be compile-time constants, and
	/// renaming the module means changing only this value.
	/// </summary>
	private const string kThrustmapperDLLName = "TmEGThrustmapper";

    /// <summary>
    /// Windows-only import. SetLastError lets a caller read the failure reason with
    /// Marshal.GetLastWin32Error right after a zero return. Where kernel32 does not exist, the
    /// first call throws DllNotFoundException instead of returning zero.
    /// </summary>
    [DllImport("kernel32", SetLastError = true)]
    private static extern IntPtr LoadLibrary(string lpFileName);
    
    /// <summary>
    /// Probes by actually loading the module rather than looking for a file, so it answers true
    /// only when the loader can resolve the name and load it, including the module's own
    /// dependencies.
    /// </summary>
    private static bool CheckLibraryExists(string fileName)
    {
        IntPtr pDll;
        pDll = LoadLibrary(fileName); // if "pDll" is "zero" DLL is NOT exists.
        if (pDll == IntPtr.Zero)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Lets callers test for the module before touching any TM_EG_API_ import, because the first
    /// call to an import whose module cannot be found throws DllNotFoundException instead of
    /// returning a status.
    /// </summary>
    public static bool LibraryExists () {
        return CheckLibraryExists(GarbenixEGMapper.kThrustmapperDLLName);
    }

	// DLL Versions
	public const uint TmEGThrustmapperDLLDynamicLibMajorVersion = 2;
	/// <summary>
	/// Major and minor line up by name with the ClientCompiledMajorVersion and
	/// ClientCompiledMinorVersion arguments of TM_EG_API_InitializeLib, which has no build
	/// parameter. The library reports its own major, minor and build through that call's three ref
	/// arguments.
	/// </summary>
	public const uint TmEGThrustmapperDLLDynamicLibMinorVersion = 2;
	public const uint TmEGThrustmapperDLLDynamicLibBuildVersion = 5;

	/************************************** API External Definitions ********************************/
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_InitializeLib(UInt32 ClientCompiledMajorVersion, UInt32 ClientCompiledMinorVersion,
		ref UInt32 TmEGDynamicLibMajorVersion, ref UInt32 TmEGDynamicLibMinorVersion, ref UInt32 TmEGDynamicLibBuildVersion,
		UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeInitializeLib(UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// MyRegGlobalCallback has this DeviceChange type. The marshaller turns the delegate into a
	/// native function pointer, and the native side's copy of that pointer is invisible to the
	/// garbage collector, which is why the delegate is stored in a field.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_RegisterGlobalNotifications([MarshalAs(UnmanagedType.FunctionPtr)] DeviceChange CallbackFunction,
		IntPtr context, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Pass the same delegate instance that was registered. Marshalling one instance again yields
	/// the same function pointer, but a new delegate with identical code would produce a different
	/// pointer.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_UnRegisterGlobalNotifications([MarshalAs(UnmanagedType.FunctionPtr)] DeviceChange CallbackFunction,
		UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Writes the opened device's handle into DeviceHandle by ref. That value is the first argument
	/// of each import taking a DeviceHandle, including TM_EG_API_CloseDeviceViaHandle.
	/// MyControlChangeCallback is this class's delegate of the ControlChange type.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_OpenDeviceViaIndex(UInt32 DeviceIndex, [MarshalAs(UnmanagedType.FunctionPtr)] ControlChange CallbackFunction,
		IntPtr context, ref UIntPtr DeviceHandle, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The count arrives through the ref argument, because the return value is kept for the status.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetNumberOfConnectedSupportedDevices(ref UInt32 NumConnectedDevices, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// A ref struct is marshalled in both directions, so any Version or Size values the caller sets
	/// in TM_DEVICE_BASIC_CAPS reach the native side before the native side fills the rest.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetBasicDeviceCapsViaIndex(UInt32 DeviceIndex, ref TM_DEVICE_BASIC_CAPS BasicDeviceCaps,
		UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_CloseDeviceViaHandle(UIntPtr DeviceHandle, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Keyed by ProductCode instead of a handle, so it needs no opened device; TM_DEVICE_BASIC_CAPS
	/// carries a ProductCode field of the same type. The caps struct has fixed arrays of 64, 16 and
	/// 4 elements, and all of them are copied both ways on each call.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetDeviceControlsMappingCapsViaProductCode(UInt32 ProductCode,
		ref TM_DEVICE_CONTROL_MAPPING_CAPS DeviceControlsMappingCaps, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// ProfileType is one of the TM_MAPPING_PROFILE_TYPE values, marshalled as a 4-byte int. The
	/// state struct is 9412 bytes on the native side and is copied in and out on every call.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetDeviceControlsMapping(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		TM_MAPPING_PROFILE_TYPE ProfileType, ref TM_DEVICE_CONTROL_MAPPING_STATE DeviceControlsMappingState,
		UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_QueryCurrentDeviceProfileInfo(UIntPtr DeviceHandle, ref UInt32 ProfileNumber, ref UInt32 LockStatus,
		UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Shares its first three parameters with TM_EG_API_QueryCurrentDeviceProfileInfo and adds
	/// PreviewStatus. All three results come back through ref arguments.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_QueryCurrentDeviceProfileInfoEx(UIntPtr DeviceHandle, ref UInt32 ProfileNumber, ref UInt32 LockStatus,
		ref UInt32 PreviewStatus, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Both lock and unlock report the resulting LockStatus through a ref argument, leaving the
	/// return value for the status.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_LockDeviceProfileForMapping(UIntPtr DeviceHandle, UInt32 ProfileNumber, ref UInt32 LockStatus,
		UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_UnlockDeviceProfile(UIntPtr DeviceHandle, UInt32 ProfileNumber, ref UInt32 LockStatus,
		UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Each preview import from here through TM_EG_API_DeviceExitMappingPreview takes the same
	/// DeviceHandle and ProfileNumber pair. The button, axis and motor preview calls also carry a
	/// request struct by ref.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceEnterMappingPreview(UIntPtr DeviceHandle, UInt32 ProfileNumber, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DevicePreviewButtonMapping(UIntPtr DeviceHandle, UInt32 ProfileNumber, ref TM_DEVICE_CONTROL_MAPPING_BUTTON ButtonMapping,
		UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_ValidateMappingPreview(UIntPtr DeviceHandle, UInt32 ProfileNumber, UIntPtr reserved1, UIntPtr reserved2);	

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceCommitMappingPreview(UIntPtr DeviceHandle, UInt32 ProfileNumber, UIntPtr reserved1, UIntPtr reserved2);	

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceRollbackMappingPreviewChanges(UIntPtr DeviceHandle, UInt32 ProfileNumber, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceExitMappingPreview(UIntPtr DeviceHandle, UInt32 ProfileNumber, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The scaled and native variants have identical signatures. Each sends two UInt32 intensities
	/// by value, and the matching Get imports return them by ref.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_SendDeviceScaledVibrationData(UIntPtr DeviceHandle, UInt32 ScaledLeftVibration, UInt32 ScaledRightVibration, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetDeviceScaledVibrationData(UIntPtr DeviceHandle, ref UInt32 ScaledLeftVibration, ref UInt32 ScaledRightVibration, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_SendDeviceNativeVibrationData(UIntPtr DeviceHandle, UInt32 NativeLeftVibration, UInt32 NativeRightVibration, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetDeviceNativeVibrationData(UIntPtr DeviceHandle, ref UInt32 NativeLeftVibration, ref UInt32 NativeRightVibration, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The request passes by ref as an 88-byte block. Its AxisMappingState field always occupies
	/// exactly two 32-byte slots on the native side, whatever the managed array's length.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DevicePreviewAxisMapping(UIntPtr DeviceHandle, UInt32 ProfileNumber, ref TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST AxisMapping,
		UIntPtr reserved1, UIntPtr reserved2);

    /// <summary>
    /// These two are the polled counterparts of two ControlChange notifications. They fill the same
    /// TM_NOTIFICATION_CONTROL_CHANGE and TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE layouts that
    /// MyControlChangeCallback reads from a pointer.
    /// </summary>
    [DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public static extern UInt32 TM_EG_API_DeviceReadControlStateESwapPro(UIntPtr DeviceHandle, ref TM_NOTIFICATION_CONTROL_CHANGE ControlStateBuffer,
        UIntPtr reserved1, UIntPtr reserved2);

    [DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public static extern UInt32 TM_EG_API_DeviceReadModuleGeographyStateESwapPro(UIntPtr DeviceHandle, ref TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE ModuleGeographyStateBuffer,
	    UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DevicePreviewMotorMapping(UIntPtr DeviceHandle, UInt32 ProfileNumber, ref TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST MotorMapping,
		UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceMappingResetToDefault(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		UInt32 CommitAfterReset, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The Ex form differs only by a UInt64 TargetControlGroup placed before CommitAfterReset. Both
	/// forms take CommitAfterReset as a plain UInt32, not a marshalled bool.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceMappingResetToDefaultEx(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		UInt64 TargetControlGroup, UInt32 CommitAfterReset, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The answer comes back as a UInt32 through the ref argument, not as a bool.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_AreTherePendingMappingChanges(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		ref UInt32 AreTherePendingChanges, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The FWOP_ imports all take a device handle. By name, this call and
	/// TM_EG_API_FWOP_CleanupDeviceForFirmwareOperations further down bracket the firmware
	/// operations.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_InitializeDeviceForFirmwareOperations(UIntPtr DeviceHandle, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The marshaller sizes the native buffer from the StringBuilder's capacity, so StringBufferLen
	/// should not exceed that capacity. RequiredStringBufferLen is written back by ref.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetDeviceString(UIntPtr DeviceHandle, TM_FW_OP_DEVICE_STRING_TYPE StringType, StringBuilder StringBuffer,
		UInt32 StringBufferLen, ref UInt32 RequiredStringBufferLen, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The path String is copied to native memory as a null-terminated UTF-16 string, and its
	/// length travels separately in LocalFirmwarePathLen. The six firmware results come back
	/// through ref arguments.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetDeviceUpperVersionUpgradeInfo(UIntPtr DeviceHandle, String LocalFirmwarePath,
		UInt32 LocalFirmwarePathLen, ref UInt32 CurrentDeviceFirmwareVersion, ref UInt32 MaxLocallyAvailableFirmwareVersion,
		ref UInt32 MaxLocallyAvailableFirmwareVersionIndex, ref UInt32 MinLocallyAvailableFirmwareVersion,
		ref UInt32 MinLocallyAvailableFirmwareVersionIndex, ref UInt32 NumAvailableFirmwareImagesAtPath, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Combines an input path string with an output StringBuilder. The output length the native
	/// side needs is written to FullPathToFileRequiredLen by ref, and the image's version goes to
	/// FirmwareImageVersion.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetDeviceFirmwareFilePathAndVersion(UIntPtr DeviceHandle, String LocalFirmwarePath,
		UInt32 LocalFirmwarePathLen, UInt32 FirmwareIndex, StringBuilder FullPathToFile, UInt32 FullPathToFileLen, ref UInt32 FullPathToFileRequiredLen,
		ref UInt32 FirmwareImageVersion, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetDeviceFirmwareVersion(UIntPtr DeviceHandle, ref UInt32 FirmwareVersion, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The two reboot imports take only the handle. TM_EG_API_FWOP_GetDeviceMode reads the
	/// resulting mode back as a UInt32 through a ref argument.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_RebootDeviceToDfuMode(UIntPtr DeviceHandle, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_RebootDeviceToAppMode(UIntPtr DeviceHandle, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetDeviceMode(UIntPtr DeviceHandle, ref UInt32 DeviceMode, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_UpdateDeviceFirmware(UIntPtr DeviceHandle, String PathToFirmwareImage, UInt32 Flags, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Progress can be read whole through TM_UPDATE_RESULTS or as the two counters of
	/// TM_EG_API_FWOP_GetCurrentUpdateProgress. The global DeviceChange callback receives the same
	/// pair of counters in TM_NOTIFICATION_DEVICE_FW_UPDATE_PROGRESS.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetCurrentUpdateResults(UIntPtr DeviceHandle, ref TM_UPDATE_RESULTS UpdateResults, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_GetCurrentUpdateProgress(UIntPtr DeviceHandle, 
		ref UInt32 CurrentUpdateMaxWriteProgress, ref UInt32 CurrentUpdateWriteProgress, 
		UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The timeout passes by ref, so the native side receives the caller's value and can also write
	/// one back into the same variable.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_SetDeviceRebootTimeout(UIntPtr DeviceHandle, ref UInt32 DeviceRebootTimeout, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_FWOP_CleanupDeviceForFirmwareOperations(UIntPtr DeviceHandle, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_QueryLocalVersions(UIntPtr DeviceHandle, ref TM_DEVICE_INSTANCE_VERSION_INFORMATION Versions, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_QueryRemoteVersions(UIntPtr DeviceHandle, ref TM_REMOTE_SERVER_MISC_VERSION_INFORMATION Versions, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// The DownloadRequestHandle written here is the UInt32 key that the cancel, results, exec and
	/// clear imports below take alongside the device handle.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DownloadRemotePackage(UIntPtr DeviceHandle, TM_REMOTE_PACKAGE_TYPE PackageType, ref UInt32 DownloadRequestHandle, UInt32 Flags, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_CancelInProgressDownloadRemotePackage(UIntPtr DeviceHandle, UInt32 DownloadRequestHandle, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetRemoteDownloadResults(UIntPtr DeviceHandle, UInt32 DownloadRequestHandle, ref TM_DOWNLOAD_RESULTS DownloadResults, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_ExecDownloadedModule(UIntPtr DeviceHandle, UInt32 DownloadRequestHandle, UInt32 Flags, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_ClearDownload(UIntPtr DeviceHandle, UInt32 DownloadRequestHandle, UInt32 Flags, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_WriteDeviceProfileTagNumber(UIntPtr DeviceHandle, UInt32 ProfileNumber, UInt32 ProfileTagNumber, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_ReadDeviceProfileTagNumber(UIntPtr DeviceHandle, UInt32 ProfileNumber, ref UInt32 ProfileTagNumber, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Enum arguments pass by value as 4-byte ints. The matching Get imports return the sensitivity
	/// or DS4 mode through a ref argument of the same enum type.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_SetMinistickSensitivity(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		TM_DEVICE_MINISTICK Ministick, TM_DEVICE_MINISTICK_SENSITIVITY MinistickSensitivity, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetMinistickSensitivity(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		TM_DEVICE_MINISTICK Ministick, ref TM_DEVICE_MINISTICK_SENSITIVITY MinistickSensitivity, UIntPtr reserved1, UIntPtr reserved2);
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_SetMinistickDS4Mode(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		TM_DEVICE_MINISTICK Ministick, TM_DEVICE_MINISTICK_DS4_MODE MinistickDS4Mode, UIntPtr reserved1, UIntPtr reserved2);

	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_GetMinistickDS4Mode(UIntPtr DeviceHandle, UInt32 ProfileNumber,
		TM_DEVICE_MINISTICK Ministick, ref TM_DEVICE_MINISTICK_DS4_MODE MinistickDS4Mode, UIntPtr reserved1, UIntPtr reserved2);

	/// <summary>
	/// Brightness passes here as a UInt32, while NOTIFICATION_MODULE_LED_BRIGHTNESS_CHANGE carries
	/// it as a single Byte.
	/// </summary>
	[DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern UInt32 TM_EG_API_DeviceSetModuleLedBrightnessStateESwapPro(UIntPtr DeviceHandle,
        UInt32 ProfileNumber, UInt32 ModuleLedBrightness, UIntPtr reserved1, UIntPtr reserved2);

    [DllImport(kThrustmapperDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public static extern UInt32 TM_EG_API_DeviceGetModuleLedBrightnessStateESwapPro(UIntPtr DeviceHandle,
        UInt32 ProfileNumber, ref UInt32 ModuleLedBrightness, UIntPtr reserved1, UIntPtr reserved2);

	/*************************** Structures and Callback definitions *******************************/
	public enum TM_DEVICE_MINISTICK : int
	{
		/// <summary>
		/// NONE is 0, so LEFT and RIGHT get 1 and 2 by implicit numbering. A default-initialized
		/// value of this type is NONE.
		/// </summary>
		MINISTICK_NONE = 0,
		MINISTICK_LEFT,
		MINISTICK_RIGHT
	};

	public enum TM_DEVICE_MINISTICK_SENSITIVITY : int
	{
		/// <summary>
		/// Numbered the same way: NONE 0, STANDARD 1, HIGH 2.
		/// </summary>
		MINISTICK_SENSITIVITY_NONE = 0,
		MINISTICK_SENSITIVITY_STANDARD,
		MINISTICK_SENSITIVITY_HIGH
	};

	public enum TM_DEVICE_MINISTICK_DS4_MODE : int
	{
		/// <summary>
		/// OFF is 1 and ON is 2, so a zeroed value reads as NONE, not OFF.
		/// </summary>
		MINISTICK_DS4_MODE_NONE = 0,
		MINISTICK_DS4_MODE_OFF,
		MINISTICK_DS4_MODE_ON
	};

    /// <summary>
    /// Implicit numbering gives FACTORY_DEFAULT 1, NON_VOLATILE_MEMORY 2 and PREVIEW 3, which are
    /// the values passed as ProfileType.
    /// </summary>
    public enum TM_MAPPING_PROFILE_TYPE : int {
        MAPPING_PROFILE_TYPE_NONE = 0,
		MAPPING_PROFILE_TYPE_FACTORY_DEFAULT,
		MAPPING_PROFILE_TYPE_NON_VOLATILE_MEMORY,
		MAPPING_PROFILE_TYPE_PREVIEW
    };

	/// <summary>
	/// Pack 4 aligns the UInt64 SerialNumber to 4 bytes, which puts it at offset 12, after Version,
	/// Size and ProductCode; with default packing it would move to 16. FriendlyName starts at 20,
	/// and MappingSupported sits at 530.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
	public struct TM_DEVICE_BASIC_CAPS
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
		/// <summary>
		/// Under CharSet.Unicode, SizeConst counts characters, so this field is 255 × 2 = 510
		/// bytes. ByValTStr keeps the last slot for the terminator, which leaves at most 254
		/// characters going to native code.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = (256 - 1))]
		public String FriendlyName;
		/// <summary>
		/// The single byte ends the data at 531, and padding to the 4-byte alignment makes the
		/// struct 532 bytes.
		/// </summary>
		public Byte MappingSupported;
	};

	/// <summary>
	/// Two UInt32 coordinates, 8 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_POINT_2D
	{
		public UInt32 xValue;
		public UInt32 yValue;
	};

	/// <summary>
	/// Lower and upper bound for each coordinate, 16 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_POINT_2D_RANGES
	{
		public UInt32 xValueMin;
		public UInt32 xValueMax;
		public UInt32 yValueMin;
		public UInt32 yValueMax;
	};

	/// <summary>
	/// 16 bytes of header, a 512-byte name, the 4-byte count and 16 × 64 bytes of mapping info make
	/// 1556 bytes per axis entry.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_AXIS_CAPS
	{
		public UInt32 ControlId; // The logical id for this axis
		public UInt32 AxisProperties;
		public UInt32 AxisMinValue;
		public UInt32 AxisMaxValue;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String FriendlyName;
		public UInt32 NumAxisMappingInfo;
        /// <summary>
        /// Always 16 slots on the wire. NumAxisMappingInfo travels beside the array as a separate
        /// field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (16))]
		public TM_AXIS_MAPPING_INFO[] AxisMappingInfo;
	}

	/// <summary>
	/// Four range blocks of 16 bytes each, 64 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_AXIS_MAPPING_INFO
	{
		public TM_POINT_2D_RANGES PointA;
		public TM_POINT_2D_RANGES PointB;
		public TM_POINT_2D_RANGES PointC;
		public TM_POINT_2D_RANGES PointD;
	};

	/// <summary>
	/// Four UInt32 values and a 256-character UTF-16 name make 528 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_BUTTON_CAPS
	{
		public UInt32 ControlId; // The logical id for this button
		public UInt32 ButtonProperties;
		public UInt32 ButtonMinValue; // If this is a button array, this indicates the min value of the array
		public UInt32 ButtonMaxValue; // If this is a button array, this indicates the max value of the array
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (256))]
		public String FriendlyName;
	}

	/// <summary>
	/// Layout: ControlId 0, AxisMapRequestBitMask 4, the two axis states 8 to 72, Reserved1 at 72
	/// and Reserved2 at 80, 88 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST
	{
		public UInt32 ControlId;
		public UInt32 AxisMapRequestBitMask;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (2))]
		public TM_AXIS_MAPPING_STATE[] AxisMappingState;

		public UInt64 Reserved1;
		public UInt64 Reserved2;
	};

	/// <summary>
	/// Four 8-byte points, 32 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_AXIS_MAPPING_STATE
	{
		public TM_POINT_2D PointA;
		public TM_POINT_2D PointB;
		public TM_POINT_2D PointC;
		public TM_POINT_2D PointD;
	};

	/// <summary>
	/// Three UInt32 values, a 512-byte name and two 16-byte ranges make 556 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_MOTOR_CAPS
	{
		public UInt32 ControlId;        // The logical id for this motor
		public UInt32 MotorMinValue;    // Min value this motor can have
		public UInt32 MotorMaxValue;    // Max value this motor can have
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (256))]
		public String FriendlyName;     // String to describe the motor
		public TM_POINT_2D_RANGES PointA;
		public TM_POINT_2D_RANGES PointB;
	};

	/// <summary>
	/// Three UInt32 identifiers, 12 bytes; the same layout fills the 64 ButtonMappingStates slots
	/// of TM_DEVICE_CONTROL_MAPPING_STATE.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_DEVICE_CONTROL_MAPPING_BUTTON
	{
		public UInt32 ControlId;
		public UInt32 LogicalOutMappingId;
		public UInt32 PhysicalInButtonControlId;
	};

	/// <summary>
	/// Each caps array has a fixed marshalled length of 64 buttons, 16 axes and 4 motors. The Num
	/// fields before each array are separate values that do not change how much is copied.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_DEVICE_CONTROL_MAPPING_CAPS
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 ProductCode;
		public UInt32 NumberOfMappingProfiles;
		public UInt32 NumButtonCaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (64))]
		public TM_BUTTON_CAPS[] ButtonCaps;
		public UInt32 NumAxesCaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (16))]
		public TM_AXIS_CAPS[] AxisCaps;
		public UInt32 NumMotorCaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4))]
		public TM_MOTOR_CAPS[] MotorCaps;
	};

	/// <summary>
	/// ControlId and the count take 8 bytes, and four 16-byte motor states follow, 72 bytes in
	/// total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE
	{
		public UInt32 ControlId;
		public UInt32 NumMotorMappingStates;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4))]
		public TM_MOTOR_MAPPING_STATE[] MotorMappingStates;
	};

	/// <summary>
	/// Pack 4 puts Reserved1 at offset 20 instead of 24. The struct is ControlId 0, PointA 4,
	/// PointB 12, Reserved1 20 and Reserved2 28, 36 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST
	{
		public UInt32 ControlId; // motor control id
		public TM_POINT_2D PointA;
		public TM_POINT_2D PointB;
		public UInt64 Reserved1;
		public UInt64 Reserved2;
	}; 

	/// <summary>
	/// Two points, 16 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_MOTOR_MAPPING_STATE
	{
		public TM_POINT_2D PointA;
		public TM_POINT_2D PointB;
	};

	/// <summary>
	/// Size worked out: 20 header bytes, 64 × 12 button bytes (ending at 788), a count, 16 × 520
	/// axis bytes (ending at 9112), a count and 4 × 72 motor bytes (ending at 9404), then two
	/// deadzones, which give 9412 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_DEVICE_CONTROL_MAPPING_STATE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 ProductCode;
		public UInt32 NumberOfMappingProfiles;
		public UInt32 NumButtonsMappings;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (64))]
		public TM_DEVICE_CONTROL_MAPPING_BUTTON[] ButtonMappingStates;
		public UInt32 NumAxisMappings;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (16))]
		public TM_DEVICE_CONTROL_AXIS_MAPPING_STATE[] AxisMappingStates;
		public UInt32 NumMotorMappings;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4))]
		public TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE[] MotorMappingStates;
		/// <summary>
		/// The deadzones sit after all three arrays, at offsets 9404 and 9408.
		/// TM_ESWAP_PRO_MODULE_GEOGRAPHY carries fields with the same names as single bytes.
		/// </summary>
		public UInt32 LeftSquareDeadzone;
		public UInt32 RightSquareDeadzone;
	}

	/// <summary>
	/// ControlId and a count, then 16 axis states of 32 bytes each, 520 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_DEVICE_CONTROL_AXIS_MAPPING_STATE
	{
		public UInt32 ControlId;
		public UInt32 NumAxisMappingStates;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (16))]
		public TM_AXIS_MAPPING_STATE[] AxisMappingState;
	};

	/// <summary>
	/// Pack 4 places SerialNumber at offset 4 directly after ProductCode. The 512-character path
	/// spans 20 to 1044, the two byte counters follow, and the 32 reserved words end the struct at
	/// 1180 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_DOWNLOAD_RESULTS
	{
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
        public UInt32 DownloadProcessState;
		public UInt32 DownloadProcessReturnStatus;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (512))]
        public String DownloadProcessFullPath;
		public UInt32 DownloadProcessNumBytesDownloaded;
		public UInt32 DownloadProcessTargetNumBytes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (32))]
		public UInt32[] Reserved;
	}

	/// <summary>
	/// Implicit numbering runs from NONE 0 to 3 for the last member, and the value passes by value
	/// as an int.
	/// </summary>
	public enum TM_REMOTE_PACKAGE_TYPE : int
	{
		REMOTE_PACKAGE_TYPE_NONE = 0,
		REMOTE_PACKAGE_TYPE_PACKAGE_METADATA,
		REMOTE_PACKAGE_TYPE_DEVICE_INSTALLSHIELD,
		REMOTE_PACKAGE_TYPE_GARBENIX_APPLICATION
	};

	/// <summary>
	/// Sixteen UInt32 fields, 64 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_REMOTE_SERVER_MISC_VERSION_INFORMATION
	{
		public UInt32 StructVersion;
		public UInt32 Size;
		public UInt32 InstallshieldPackageVersion;
		public UInt32 ThrustmapperPackageVersion;
		public UInt32 Reserved1;
		public UInt32 Reserved2;
		public UInt32 Reserved3;
		public UInt32 Reserved4;
		public UInt32 Reserved5;
		public UInt32 Reserved6;
		public UInt32 Reserved7;
		public UInt32 Reserved8;
		public UInt32 Reserved9;
		public UInt32 Reserved10;
		public UInt32 Reserved11;
		public UInt32 Reserved12;
	}

    /// <summary>
    /// SerialNumber at 4, five UInt32 status and progress fields from 12 to 32, the 1024-byte path
    /// to 1056, the version at 1056, and 128 reserved bytes, 1188 in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_UPDATE_RESULTS
	{
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
		public UInt32 UpdateProcessState;
		public UInt32 UpdateProcessStatus;
		public UInt32 UpdateLowLevelLibraryStatus;
		public UInt32 CurrentUpdateWriteProgress;
		public UInt32 CurrentUpdateMaxWriteProgress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (512))]
        public String AppliedFirmwareImagePath;
		public UInt32 AppliedFirmwareImageVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (32))]
        public UInt32[] Reserved;
	}

	/// <summary>
	/// Twenty-three UInt32 fields, 92 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_DEVICE_INSTANCE_VERSION_INFORMATION
	{
		public UInt32 StructVersion;
		public UInt32 Size;
		public UInt32 DynamicLibMajorVersion;
		public UInt32 DynamicLibMinorVersion;
		public UInt32 DynamicLibBuildNumber;
		public UInt32 DeviceDriverMajorVersion;
		public UInt32 DeviceDriverMinorVersion;
		public UInt32 DeviceDriverBuildNumber;
		public UInt32 DeviceFirmwareVersionMajor;
		public UInt32 DeviceFirmwareVersionMinor;
		public UInt32 InstallshieldPackageVersion;
		public UInt32 Reserved1;
		public UInt32 Reserved2;
		public UInt32 Reserved3;
		public UInt32 Reserved4;
		public UInt32 Reserved5;
		public UInt32 Reserved6;
		public UInt32 Reserved7;
		public UInt32 Reserved8;
		public UInt32 Reserved9;
		public UInt32 Reserved10;
		public UInt32 Reserved11;
		public UInt32 Reserved12;
	}

	// Internal versions of these for pinvoke purposes
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_BASE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
	}

	/// <summary>
	/// Marked Cdecl so the native side calls it with the same convention as the imports. Both
	/// arguments arrive as raw pointers that the handler must marshal itself.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ControlChange(
		IntPtr DeviceData,
		IntPtr Context);

	/// <summary>
	/// Same shape as ControlChange but a separate type, so a device-change handler cannot be passed
	/// where a control-change handler is expected.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void DeviceChange(
		IntPtr DeviceData,
		IntPtr Context);

	/// <summary>
	/// Offsets: the 24-byte header ends with SerialNumber at 16, NumButtonFieldsUsed at 24, ten
	/// button words from 28 to 68, triggers at 68 and 69, and four 16-bit stick values at 70, 72,
	/// 74 and 76. Padding to 4-byte alignment brings the size to 80.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_CONTROL_CHANGE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
		public UInt32 NumButtonFieldsUsed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (10))]
		public UInt32[] Buttons;
		public Byte bLeftTrigger;
		public Byte bRightTrigger;
		public UInt16 wLeftStickX;
		public UInt16 wLeftStickY;
		public UInt16 wRightStickX;
		public UInt16 wRightStickY;
	};

	/// <summary>
	/// The arrival, change and departure structs share one 24-byte layout, so MyRegGlobalCallback
	/// can read any of the three as TM_NOTIFICATION_DEVICE_CHANGE.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_DEVICE_ARRIVAL
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
	};

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_DEVICE_CHANGE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
	};

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_DEVICE_DEPARTURE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
	};

	/// <summary>
	/// Extends the common 24-byte header with five UInt32 progress fields, 44 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_DEVICE_FW_UPDATE_PROGRESS
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
		public UInt32 UpdateProcessState;
		public UInt32 UpdateProcessStatus;
		public UInt32 UpdateLowLevelLibraryStatus;
		public UInt32 CurrentUpdateWriteProgress;
		public UInt32 CurrentUpdateMaxWriteProgress;
	}

	/// <summary>
	/// The 24-byte header plus four UInt32 download counters, 40 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_NOTIFICATION_DOWNLOAD_DEVICE_PACKAGE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
		public UInt32 PackageType;
		public UInt32 NumBytesDownloaded;
		public UInt32 TotalNumBytesToDownload;
		public UInt32 TotalNumReadErrors;
	}

	/// <summary>
	/// ModuleFullPath spans offsets 24 to 1048 as 512 UTF-16 characters, and ModuleLaunchStatus
	/// follows at 1048.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_NOTIFICATION_EXEC_MODULE_STATUS
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (512))]
		public String ModuleFullPath;
		public UInt32 ModuleLaunchStatus;
	}

	/// <summary>
	/// Values are given explicitly as 0, 1 and 2 and pass by value as an int.
	/// </summary>
	public enum TM_FW_OP_DEVICE_STRING_TYPE : int
	{
		TYPE_FW_OP_DEVICE_STRING_NONE = 0,
		TYPE_FW_OP_DEVICE_STRING_DEVICE_NAME = 1,       // The name of the USB device
		TYPE_FW_OP_DEVICE_STRING_DEVICE_MANUFACTURER = 2    // The USB manufacturing name
	};

	/// <summary>
	/// All nine fields are single bytes, so no padding is inserted and the struct occupies 9 bytes
	/// in field order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TM_ESWAP_PRO_MODULE_GEOGRAPHY
	{
		public Byte UpperLeftModuleType; // Reserved for future use
		public Byte LeftModuleType;
		public Byte RightModuleType;
		public Byte Reserved1;
		public Byte Reserved2;
		public Byte Reserved3;
		public Byte Reserved4;
		public Byte LeftSquareDeadzone;
		public Byte RightSquareDeadzone;
		/// <summary>
		/// Static, so it is not part of the marshalled layout. It sets only the first three module
		/// types, and the other six bytes keep their default of zero.
		/// </summary>
		public static readonly TM_ESWAP_PRO_MODULE_GEOGRAPHY ESWAP_PRO_MODULE_GEOGRAPHY_FULL_CONNECTION = new TM_ESWAP_PRO_MODULE_GEOGRAPHY { UpperLeftModuleType = (Byte)DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON, LeftModuleType = (Byte)DALDELIOConstants.MODULE_TYPE_DPAD_4_WAY, RightModuleType = (Byte)DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON };
	};

	/// <summary>
	/// The 24-byte header is followed by a one-element array, which marshals as a single 9-byte
	/// geography block.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	public struct TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (1))]
		public TM_ESWAP_PRO_MODULE_GEOGRAPHY[] ModuleGeography;
	};

	/*********** External API **************/
    // The client should compile against the latest version of this library and should not go backwards
    // when deploying this software if backwards compatibility is required, you will need to use GetProcAddress
    // style dynamic linking to accomplish this goal

    // All methods that return a UInt32 return an HRESULT
		
    // Any notifications will come in the form of C style C/C++ callbacks
    // which must remain in scope as long as notifications are active.

    // Strings are always UTF16 encoded

	#region Public API CLASS
    private ControlChange MyControlChangeCallback = delegate(IntPtr pnt, IntPtr Context) {
		// Reads only the 12-byte TM_NOTIFICATION_BASE first, because every notification layout
		// here starts with Version, Size and NotificationMessage. The message code then decides
		// which full structure to marshal from the same pointer, and reading the header first
		// avoids copying a larger struct than the sender supplied. A message matching none of the
		// three branches is read no further, and Context is not read.
		TM_NOTIFICATION_BASE DeviceNotification = (TM_NOTIFICATION_BASE)Marshal.PtrToStructure(pnt, typeof(TM_NOTIFICATION_BASE));
		if(DeviceNotification.NotificationMessage == (uint)AuxControlCallbackMessages.TM_EG_CALLBACK_CONTROL_CHANGE)
		{
			TM_NOTIFICATION_CONTROL_CHANGE ControlChangeData = 
				(TM_NOTIFICATION_CONTROL_CHANGE)Marshal.PtrToStructure(pnt, typeof(TM_NOTIFICATION_CONTROL_CHANGE));
		}
		else if(DeviceNotification.NotificationMessage == (uint)AuxControlCallbackMessages.TM_EG_CALLBACK_MODULE_GEOGRAPHY_CHANGE)
		{
			TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE ModuleGeography = 
				(TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE)Marshal.PtrToStructure(pnt, typeof(TM_NOTIFICATION_MODULE_GEOGRAPHY_CHANGE));
		}
		else if(DeviceNotification.NotificationMessage == (uint)AuxControlCallbackMessages.TM_EG_CALLBACK_EXEC_MODULE_STATUS)
		{
			TM_NOTIFICATION_EXEC_MODULE_STATUS DownloadModuleStatus = 
				(TM_NOTIFICATION_EXEC_MODULE_STATUS)Marshal.PtrToStructure(pnt, typeof(TM_NOTIFICATION_EXEC_MODULE_STATUS));
		}
	};

    /// <summary>
    /// Reads the full 24-byte TM_NOTIFICATION_DEVICE_CHANGE at once, since arrival and departure
    /// share that exact layout. Only the firmware-progress message is marshalled again as its
    /// larger 44-byte struct from the same pointer.
    /// </summary>
    private DeviceChange MyRegGlobalCallback = delegate(IntPtr pnt, IntPtr Context) {
        TM_NOTIFICATION_DEVICE_CHANGE DeviceData = (TM_NOTIFICATION_DEVICE_CHANGE)Marshal.PtrToStructure(pnt, typeof(TM_NOTIFICATION_DEVICE_CHANGE));
        if (DeviceData.NotificationMessage == (uint)AuxDeviceChangeCallbackMessages.TM_EG_CALLBACK_DEVICE_ARRIVAL)
		{
		}
		else if (DeviceData.NotificationMessage == (uint)AuxDeviceChangeCallbackMessages.TM_EG_CALLBACK_DEVICE_DEPARTURE)
		{
		}
		else if (DeviceData.NotificationMessage == (uint)AuxDeviceChangeCallbackMessages.TM_EG_CALLBACK_DEVICE_FW_UPDATE_PROGRESS)
		{
			TM_NOTIFICATION_DEVICE_FW_UPDATE_PROGRESS FwUpdateData = 
				(TM_NOTIFICATION_DEVICE_FW_UPDATE_PROGRESS)Marshal.PtrToStructure(pnt, typeof(TM_NOTIFICATION_DEVICE_FW_UPDATE_PROGRESS));
		}
	};

	/// <summary>
	/// The single brightness byte sits at offset 24, and ProfileNumber moves to 28 after three
	/// padding bytes. Six reserved words then bring the struct to 56 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct NOTIFICATION_MODULE_LED_BRIGHTNESS_CHANGE
	{
		public UInt32 Version;
		public UInt32 Size;
		public UInt32 NotificationMessage;
		public UInt32 ProductCode;
		public UInt64 SerialNumber;
		public Byte ModuleLedBrightness;
		public UInt32 ProfileNumber;
		public UInt32 Reserved1;
		public UInt32 Reserved2;
		public UInt32 Reserved3;
		public UInt32 Reserved4;
		public UInt32 Reserved5;
		public UInt32 Reserved6;
	}
    #endregion

	/*************************** App side definitions (values of DALDELIOConstants) *******************************/
	public static class TMUtils
	{
		/// <summary>
		/// Implicit numbering gives POPUP_CONTINUE_NO_KEYBOARD the value 1.
		/// </summary>
		public enum DISPLAY_POPUP_TEXT : int
		{
			POPUP_INSTALL_DRIVER = 0,
			POPUP_CONTINUE_NO_KEYBOARD
		};

		public enum ERROR_POPUP_TEXT : int
		{
			POPUP_CONNECT_APPROPRIATE = 1102	// id of the popup shown by PopupsPanelController.ShowConnectControllerError
		};
	}

	public static class MACROS
	{
	}

	/// <summary>
	/// M5 and M6 take the F1 and F2 constants, so comparisons against either name see the same
	/// value. EWHEEL_MAX_CONTROLS_COUNT takes CONTROL_ID_MAX.
	/// </summary>
	public enum TM_EWHEEL_PRO_CONTROL_ID : uint
	{
		EWHEEL_CONTROL_ID_L1 = DALDELIOConstants.CONTROL_ID_BUTTON_L1,
		EWHEEL_CONTROL_ID_R1 = DALDELIOConstants.CONTROL_ID_BUTTON_R1,
		EWHEEL_CONTROL_ID_L2 = DALDELIOConstants.CONTROL_ID_BUTTON_L2,
		EWHEEL_CONTROL_ID_R2 = DALDELIOConstants.CONTROL_ID_BUTTON_R2,
		EWHEEL_CONTROL_ID_SHARE = DALDELIOConstants.CONTROL_ID_BUTTON_SHARE,
		EWHEEL_CONTROL_ID_OPTIONS = DALDELIOConstants.CONTROL_ID_BUTTON_OPTIONS,
		EWHEEL_CONTROL_ID_L3 = DALDELIOConstants.CONTROL_ID_BUTTON_L3,
		EWHEEL_CONTROL_ID_R3 = DALDELIOConstants.CONTROL_ID_BUTTON_R3,
		EWHEEL_CONTROL_ID_DPAD_UP = DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_UP,
		EWHEEL_CONTROL_ID_DPAD_DOWN = DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_DOWN,
		EWHEEL_CONTROL_ID_DPAD_LEFT = DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_LEFT,
		EWHEEL_CONTROL_ID_DPAD_RIGHT = DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_RIGHT,
		EWHEEL_CONTROL_ID_SQUARE = DALDELIOConstants.CONTROL_ID_BUTTON_SQUARE,
		EWHEEL_CONTROL_ID_CROSS = DALDELIOConstants.CONTROL_ID_BUTTON_CROSS,
		EWHEEL_CONTROL_ID_CIRCLE = DALDELIOConstants.CONTROL_ID_BUTTON_CIRCLE,
		EWHEEL_CONTROL_ID_TRIANGLE = DALDELIOConstants.CONTROL_ID_BUTTON_TRIANGLE,
		EWHEEL_CONTROL_ID_M1 = DALDELIOConstants.CONTROL_ID_BUTTON_M1,
		EWHEEL_CONTROL_ID_M2 = DALDELIOConstants.CONTROL_ID_BUTTON_M2,
		EWHEEL_CONTROL_ID_M3 = DALDELIOConstants.CONTROL_ID_BUTTON_M3,
		EWHEEL_CONTROL_ID_M4 = DALDELIOConstants.CONTROL_ID_BUTTON_M4,
		EWHEEL_CONTROL_ID_M5 = DALDELIOConstants.CONTROL_ID_BUTTON_F1,
		EWHEEL_CONTROL_ID_M6 = DALDELIOConstants.CONTROL_ID_BUTTON_F2,
		EWHEEL_MAX_CONTROLS_COUNT = DALDELIOConstants.CONTROL_ID_MAX
	};

	/// <summary>
	/// Flag values to combine or test with bitwise operators, for example (word &amp;
	/// (uint)EWHEEL_BITMASK_CROSS) != 0.
	/// </summary>
	public enum TM_EWHEEL_PRO_BITMASK : uint
	{
		EWHEEL_BITMASK_DPAD_UP = DALDELIOConstants.BUTTON_DAD_UP_BITMASK,
		EWHEEL_BITMASK_DPAD_DOWN = DALDELIOConstants.BUTTON_DAD_DOWN_BITMASK,
		EWHEEL_BITMASK_DPAD_LEFT = DALDELIOConstants.BUTTON_DAD_LEFT_BITMASK,
		EWHEEL_BITMASK_DPAD_RIGHT = DALDELIOConstants.BUTTON_DAD_RIGHT_BITMASK,
		EWHEEL_BITMASK_L3 = DALDELIOConstants.BUTTON_LEFT_MINISTICK_BITMASK,
		EWHEEL_BITMASK_R3 = DALDELIOConstants.BUTTON_RIGHT_MINISTICK_BITMASK,
		EWHEEL_BITMASK_L1 = DALDELIOConstants.BUTTON_L1_BITMASK,
		EWHEEL_BITMASK_R1 = DALDELIOConstants.BUTTON_R1_BITMASK,
		EWHEEL_BITMASK_L2 = DALDELIOConstants.BUTTON_L2_BITMASK,
		EWHEEL_BITMASK_R2 = DALDELIOConstants.BUTTON_R2_BITMASK,
		EWHEEL_BITMASK_CROSS = DALDELIOConstants.BUTTON_CROSS_BITMASK,
		EWHEEL_BITMASK_CIRCLE = DALDELIOConstants.BUTTON_CIRCLE_BITMASK,
		EWHEEL_BITMASK_SQUARE = DALDELIOConstants.BUTTON_SQUARE_BITMASK,
		EWHEEL_BITMASK_TRIANGLE = DALDELIOConstants.BUTTON_TRIANGLE_BITMASK
	};

	/// <summary>
	/// Its only member takes the CONTROL_ID_MASK_BUTTON_INACTIVE constant.
	/// </summary>
	public enum TM_MAPPING_ID : uint
	{
		DISABLED = DALDELIOConstants.CONTROL_ID_MASK_BUTTON_INACTIVE
	};

	// Index of a module slot (fields of TM_ESWAP_PRO_MODULE_GEOGRAPHY, in order)
	public enum TM_ESWAP_PRO_SIDE : int
	{
		ESWAPPRO_SIDE_UPPER_LEFT = 0,
		ESWAPPRO_SIDE_LEFT,
		ESWAPPRO_SIDE_RIGHT
	};

	public enum TM_ESWAP_PRO_MODULE_TYPE : uint
	{
		ESWAPMODULE_MDLID_UNDEFINED = DALDELIOConstants.MODULE_TYPE_UNIDENTIFIED
	};

	/// <summary>
	/// MyControlChangeCallback casts these to uint before comparing them with the notification
	/// header's NotificationMessage.
	/// </summary>
	public enum AuxControlCallbackMessages : uint
	{
		TM_EG_CALLBACK_CONTROL_CHANGE = DALDELIOConstants.NOTIFICATION_MESSAGE_CONTROL_CHANGE,
		TM_EG_CALLBACK_MODULE_GEOGRAPHY_CHANGE = DALDELIOConstants.NOTIFICATION_MESSAGE_MODULE_GEOGRAPHY_CHANGE,
		TM_EG_CALLBACK_EXEC_MODULE_STATUS = DALDELIOConstants.NOTIFICATION_MESSAGE_EXEC_MODULE_STATUS
	};

	/// <summary>
	/// MyRegGlobalCallback compares these, cast to uint, with the NotificationMessage of the
	/// device-change struct it has already read.
	/// </summary>
	public enum AuxDeviceChangeCallbackMessages : uint
	{
		TM_EG_CALLBACK_DEVICE_ARRIVAL = DALDELIOConstants.NOTIFICATION_MESSAGE_DEVICE_ARRIVAL,
		TM_EG_CALLBACK_DEVICE_DEPARTURE = DALDELIOConstants.NOTIFICATION_MESSAGE_DEVICE_DEPARTURE,
		TM_EG_CALLBACK_DEVICE_FW_UPDATE_PROGRESS = DALDELIOConstants.NOTIFICATION_MESSAGE_DEVICE_UPDATE_PROGRESS
	};

}
