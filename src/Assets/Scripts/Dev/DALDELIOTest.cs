/*
 * Drives a device library through GarbenixEGMapper from public actions: it initializes and
 * deinitializes the library, registers and unregisters global device-change notifications, queries
 * the connected device count and basic caps by index, and opens or closes one device. The actions
 * pass zero reserved pointers and log the status each call returns. The opened handle lives in
 * openedDeviceHandle, which OpenDeviceByIndex writes and CloseDeviceByHandle reads. OnDestroy
 * closes that handle and then deinitializes. Log writes to the Unity console and can also queue
 * text in logs, which Update appends to debugText once per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DALDELIOTest : MonoBehaviour
{
    private const int TM_EG_TMAPI_STATUS_BASE = 0x00002000;
    /// <summary>
    /// The success code is one above the base: 0x2000 + 1 = 0x2001 (8193).
    /// </summary>
    private const int TM_EG_TMAPI_STATUS_SUCCESS = TM_EG_TMAPI_STATUS_BASE + 1;

    /// <summary>
    /// OpenDeviceByIndex fills this handle through a ref argument, and CloseDeviceByHandle reuses
    /// it.
    /// </summary>
    private System.UIntPtr openedDeviceHandle;

    //UI Comps
    public Text debugText;
    public InputField inputDeviceIndex;

    /// <summary>
    /// This separator is put in front of every queued entry when Update appends it to debugText.
    /// </summary>
    private const string logLineSeparatorStr = "\n#########################################\n"; 

    /// <summary>
    /// Pending on-screen log lines: Log adds to the list and Update drains it. It is created in
    /// Start, so Log with logToUI set before Start runs would hit a null list.
    /// </summary>
    private System.Collections.Generic.List<string> logs;

    /// <summary>
    /// These delegates are built once in Start and kept in fields, so registering and unregistering
    /// get the same instance and the delegates stay referenced by this component.
    /// </summary>
    GarbenixEGMapper.DeviceChange globalChangeCallback;
    GarbenixEGMapper.ControlChange controlChangeCallback;
 
    // Use this for initialization
    void Start()
    {
        globalChangeCallback = new GarbenixEGMapper.DeviceChange(GlobalNotifCallback);
        controlChangeCallback = new GarbenixEGMapper.ControlChange(DeviceNotifCallback);

        logs = new List<string>();
    }

    void OnDestroy()
    {
        // The device is closed before the library is deinitialized, the reverse of the
        // init-then-open order.
        CloseDeviceByHandle();
        DeinitSDK();
    }
    // Update is called once per frame
    void Update()
    {
        if(logs.Count > 0)
        {
            // Each pending line is appended in order, and the list is then cleared so no line is
            // shown twice.
            for(int i = 0; i < logs.Count; i++ )
            {
                string log = logs[i];
                debugText.text += logLineSeparatorStr + log;
            }

            logs.Clear();
        }
    }

    /// <summary>
    /// Formats as uppercase hex without padding; for example, ToHex(255) gives "0xFF". The ulong
    /// overload does the same for 64-bit values.
    /// </summary>
    public static string ToHex(int value)
    {
        return string.Format("0x{0:X}", value);
    }

    public static string ToHex(ulong value)
    {
        return string.Format("0x{0:X}", value);
    }

    /// <summary>
    /// The text always goes to the Unity console; it is queued for the on-screen view only when
    /// logToUI is true.
    /// </summary>
    private void Log(string logText, bool logToUI = false)
    {
        Debug.Log(logText);
        if (logToUI)
        {
            logs.Add(logText);
        }
    }

    /// <summary>
    /// Only text already shown is cleared; lines still queued in logs appear after the next Update.
    /// </summary>
    public void ClearLog()
    {
        debugText.text = "";
    }

    #region Actions
    public void InitSDK()
    {
        System.UInt32 majorVer = 0;
        System.UInt32 minnorVer = 0;
        System.UInt32 buildNum = 0;
        System.UIntPtr reserved = System.UIntPtr.Zero;


        // Passes 2 and 2 as the first two arguments. The three version values go by ref but are
        // not read afterwards; only the status is logged.
        System.UInt32 status = GarbenixEGMapper.TM_EG_API_InitializeLib(2, 2, ref majorVer, ref minnorVer, ref buildNum, reserved, reserved);

        Log("InitSDK -> " + status);
    }

    public void DeinitSDK()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        System.UInt32 status = GarbenixEGMapper.TM_EG_API_DeInitializeLib(reserved, reserved);
        Log("DeinitSDK -> " + status);
    }

    public void RegisterSDKGlobalNotifs()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        // Context 100 is passed along with the global callback; GlobalNotifCallback prints
        // whatever context it is handed.
        System.IntPtr context = (System.IntPtr)100;
        System.UInt32 status = GarbenixEGMapper.TM_EG_API_RegisterGlobalNotifications(globalChangeCallback, context, reserved, reserved);

        Log("RegisterSDKNotifications -> " + status);
    }

    public void UnregisterSDKGlobalNotifs()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        // Unregisters with the same delegate instance held in globalChangeCallback that was used
        // for registration.
        System.UInt32 status = GarbenixEGMapper.TM_EG_API_UnRegisterGlobalNotifications(globalChangeCallback, reserved, reserved);
        Log("UnregisterSDKGlobalNotifs -> " + status);
    }

    public void GlobalNotifCallback(System.IntPtr notificationPtr, System.IntPtr Context)
    {
        // Copies the unmanaged notification at notificationPtr into the managed struct through
        // Marshal.PtrToStructure before reading its fields.
        var notification = (GarbenixEGMapper.TM_NOTIFICATION_DEVICE_CHANGE)System.Runtime.InteropServices.Marshal.PtrToStructure(notificationPtr, typeof(GarbenixEGMapper.TM_NOTIFICATION_DEVICE_CHANGE));
        Log("GlobalNotifCallback callback, context: " + Context.ToString() +
                       "\nNotification buffer base " + 
                       "\nInfo size:" + notification.Size +
                       "\nVersion:" + notification.Version +
                       "\nNotificationMsg: " + notification.NotificationMessage +
                       "\nSerial Number: " + notification.SerialNumber +
                       "\nProduct Code: " + notification.ProductCode);
    }

    public void SupportedDevicesCount()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        System.UInt32 count = 0;

        System.UInt32 status = GarbenixEGMapper.TM_EG_API_GetNumberOfConnectedSupportedDevices (ref count, reserved, reserved);
        // Status and count go through Debug.Log directly, so they reach only the console and never
        // the on-screen log.
        Debug.Log("TM_EG_API_GetNumberOfConnectedSupportedDevices -> " + status + ", ulNumConnectedDevices: " + count);
    }

    public void DeviceBasicCapabilitiesByIndex()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        // UInt32.Parse throws FormatException on empty or non-numeric text, and OverflowException
        // on negative or too-large values such as "-1".
        System.UInt32 index = System.UInt32.Parse(inputDeviceIndex.text);

        // The struct starts zeroed and is passed by ref; its fields are printed whatever status
        // the call returns.
        GarbenixEGMapper.TM_DEVICE_BASIC_CAPS deviceBasicInfo = default(GarbenixEGMapper.TM_DEVICE_BASIC_CAPS);
        System.UInt32 status = GarbenixEGMapper.TM_EG_API_GetBasicDeviceCapsViaIndex(index, ref deviceBasicInfo, reserved, reserved);
        Log("TM_EG_API_GetBasicDeviceCapsViaIndex" + status + ", index: -> " + index +
            "\nFriendly name: " + deviceBasicInfo.FriendlyName +
            "\nMapping supported: " + deviceBasicInfo.MappingSupported +
            "\nProduct code: " + deviceBasicInfo.ProductCode +
            "\nSerial number: " + deviceBasicInfo.SerialNumber +
            "\nSize: " + deviceBasicInfo.Size +
            "\nVersion: " + deviceBasicInfo.Version);
    }

    public void OpenDeviceByIndex()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        // Context 101 is passed with controlChangeCallback; DeviceNotifCallback prints the context
        // it receives.
        System.IntPtr context = (System.IntPtr)101;
        System.UInt32 index = 0;
        // The handle is cleared before the call, so the field holds zero unless the call writes a
        // handle.
        openedDeviceHandle = System.UIntPtr.Zero;
        System.UInt32 status = TM_EG_TMAPI_STATUS_SUCCESS;
        status = GarbenixEGMapper.TM_EG_API_OpenDeviceViaIndex(index, controlChangeCallback, context, ref openedDeviceHandle, reserved, reserved);

        Log("TM_EG_API_OpenDeviceViaIndex -> " + status + " ,index: " + index);
    }

 
    public void DeviceNotifCallback(System.IntPtr notificationPtr, System.IntPtr contextPtr)
    {
        // Copies the unmanaged control-change data into the managed struct before any field is
        // read.
        var notification = (GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE)System.Runtime.InteropServices.Marshal.PtrToStructure(notificationPtr, typeof(GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE));
        Debug.Log("TM_NOTIFICATION_CONTROL_CHANGE callback, context:" + contextPtr.ToString());
        Debug.Log("Notification buffer base " +
                       "\nSize: " + notification.Size +
                       "\nVersion: " + notification.Version +
                       "\nNotificationMsg: " + notification.NotificationMessage +
                       "\nSerialNumber: " + notification.SerialNumber +
                       "\nProductCode: " + notification.ProductCode +
                       "\nNumButtonFieldsUsed: " + notification.NumButtonFieldsUsed);

        Debug.Log("Controls change: Triggers and Sticks" +
                       "\nbLeftTrigger: "  + notification.bLeftTrigger +
                       "\nbRightTrigger: " + notification.bRightTrigger +
                       "\nwLeftStickX: "   + notification.wLeftStickX +
                       "\nwLeftStickY: "   + notification.wLeftStickY +
                       "\nwRightStickX: "  + notification.wRightStickX +
                       "\nwRightStickY: "  + notification.wRightStickY);

        string buttonsLog = "";
        // Builds one line per element of Buttons; for example, two buttons with values 0 and 1
        // give " # 0 : 0\n # 1 : 1\n".
        for (int i = 0; i < notification.Buttons.Length; ++i)
        {
            buttonsLog += (" # " + i + " : " + notification.Buttons[i] + "\n");
        }
        Debug.Log("Controls change: Buttons " + notification.Buttons.Length + "\n" + buttonsLog);
    }


    public void CloseDeviceByHandle()
    {
        System.UIntPtr reserved = System.UIntPtr.Zero;
        System.UInt32 status = TM_EG_TMAPI_STATUS_SUCCESS;
        // Closes whatever value openedDeviceHandle holds. The field is not cleared afterwards, so
        // a later call passes the same value again.
        status = GarbenixEGMapper.TM_EG_API_CloseDeviceViaHandle(openedDeviceHandle, reserved, reserved);
        Log("TM_EG_API_CloseDeviceViaHandle -> " + status + ", handle: " + openedDeviceHandle.ToString());
    }

    public void OtherMethods()
    {
    }
    #endregion //Actions

}
