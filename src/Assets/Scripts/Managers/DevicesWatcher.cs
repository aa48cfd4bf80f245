/*
 * Mirrors ControllersManager's device list and raises onWatcherUpdateEvent through the main thread
 * dispatcher, but only when the set of connected devices changes. StartWatcher must run first,
 * because the change handler uses the dispatcher it stores; StopWatcher unsubscribes and drops the
 * dispatcher. Devices are matched by serial number throughout, so lookups and change detection
 * ignore every other field of BaseDeviceModel.
 */
using UnityEngine;


public class DevicesWatcher
{
    public delegate void WatcherUpdateDelegate();
    public WatcherUpdateDelegate onWatcherUpdateEvent;

    MainThreadDispatcher mainThreadDispatcher;
    public BaseDeviceModel[] ConnectedDevices { get; private set; }

    public void StartWatcher(MainThreadDispatcher mainThreadDispatcher)
    {
        this.mainThreadDispatcher = mainThreadDispatcher;
        ListenDeviceEvents();
    }

    public void StopWatcher()
    {
        UnlistenDeviceEvents();
        mainThreadDispatcher = null;
    }

    public bool HasConnectedDevices
    {
        get { return ConnectedDevices != null && ConnectedDevices.Length > 0; }
    }

    public bool IsDeviceConnected(BaseDeviceModel deviceModel)
    {
        if (deviceModel == null)
        {
            return false;
        }

        // The null-conditional bound makes the loop run zero times when no list has been received
        // yet.
        for (int i = 0; i < ConnectedDevices?.Length; i++)
        {
            if (ConnectedDevices[i].SerialNumber == deviceModel.SerialNumber)
            {
                return true;
            }
        }

        return false;
    }

    public bool DidControllerChange(BaseDeviceModel controller)
    {
        // True when the controller's serial number is no longer among the connected devices.
        if (GetDevice(controller.SerialNumber) == null)
        {
            return true;
        }

        return false;
    }

    public BaseDeviceModel GetDevice(ulong serialNumber)
    {
        if(!HasConnectedDevices)
        {
            return null;
        }

        for (int i = 0; i < ConnectedDevices.Length; i++)
        {
            if (ConnectedDevices[i].SerialNumber == serialNumber)
            {
                return ConnectedDevices[i];
            }
        }

        return null;
    }

    public uint GetDeviceIndex(ulong serialNumber)
    {
        if (!HasConnectedDevices)
        {
            // uint.MaxValue marks "not found", since an unsigned index cannot be negative.
            return uint.MaxValue;
        }

        for (uint i = 0; i < ConnectedDevices.Length; i++)
        {
            if (ConnectedDevices[i].SerialNumber == serialNumber)
            {
                return i;
            }
        }

        return uint.MaxValue;
    }

    // ---

    private void ListenDeviceEvents()
    {
        ControllersManager.controllersEvent += ManagerDidRefreshDevicesList;
    }

    private void UnlistenDeviceEvents()
    {
        ControllersManager.controllersEvent -= ManagerDidRefreshDevicesList;
    }

    // ---

    private void ManagerDidRefreshDevicesList(BaseDeviceModel[] controllers)
    {
        if (ShouldUpdateWatcherEvent(controllers))
        {
            // ShouldUpdateWatcherEvent compares against the old list through GetDevice, so the
            // list may only be replaced after that check.
            ConnectedDevices = controllers;
            // The event is not raised here; it is posted through the dispatcher's
            // InvokeOnMainIfFocused, which decides when and whether it runs.
            mainThreadDispatcher.InvokeOnMainIfFocused(() => {
                onWatcherUpdateEvent();
            });
        }
    }

    private bool ShouldUpdateWatcherEvent(BaseDeviceModel[] controllers)
    {
        // Null on both sides means nothing was connected before or now.
        if (controllers == null && ConnectedDevices == null)
        {
            return false;
        }

        if ((controllers == null && ConnectedDevices != null) || 
            (controllers != null && ConnectedDevices == null) ||
            controllers.Length != ConnectedDevices.Length)
        {
            return true;
        }

        // With equal lengths, a change means some new serial is unknown: old [A,B] and new [B,A]
        // count as unchanged, while old [A,B] and new [A,C] count as changed because C is not
        // found.
        for (int i = 0; i < controllers.Length; i++)
        {
           BaseDeviceModel device = controllers[i];
            if(GetDevice(device.SerialNumber) == null)
            {
                return true;
            }
        }

        return false;
    }
}
