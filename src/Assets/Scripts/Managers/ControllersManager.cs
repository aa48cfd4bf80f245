/*
 * Keeps the list of connected controllers reported by the DALDELIOWrapper SDK and broadcasts each
 * new list through controllersEvent. StartControllersListener initializes the SDK and registers
 * RefreshDevicesList as its global notification callback, and StopControllersListener undoes both.
 * Each refresh reads the device count, converts each device's basic capabilities into a
 * BaseDeviceModel, and assigns the result, whose setter notifies subscribers such as
 * DevicesWatcher.
 */
using System;
using UnityEngine;


public class ControllersManager
{
    public delegate void ControllersDelegate(BaseDeviceModel[] connectedControllers);
    public static ControllersDelegate controllersEvent;

    static BaseDeviceModel[] _connectedControllers;
    public static BaseDeviceModel[] ConnectedControllers {
        get {
            return _connectedControllers;
        }
        private set {
            // Every assignment raises the event, even when the list is unchanged; subscribers have
            // to filter out repeats themselves.
            _connectedControllers = value;

            if (controllersEvent != null) {
                controllersEvent(_connectedControllers);
            }
        }
    }

    ~ControllersManager()
    {
        StopControllersListener();
    }

    // ---

    public static void StartControllersListener()
    {
        if (DALDELIOWrapper.Initialize())
        {
            DALDELIOWrapper.RegisterSDKGlobalNotifs(RefreshDevicesList);
        }
        else
        {
            Debug.Log("Action on failed init");
        }
    }

    public static void StopControllersListener()
    {
        DALDELIOWrapper.UnregisterSDKGlobalNotifs();

        if (!DALDELIOWrapper.Deinitialize())
        {
            Debug.Log("Action on failed deinit");
        }
    }

    public static void ForceRefresh()
    {
        RefreshDevicesList();
    }

    static void RefreshDevicesList()
    {
        uint deviceCount = DALDELIOWrapper.GetNumberOfConnectedDevices();
        BaseDeviceModel[] refreshedDevicesList = new BaseDeviceModel[deviceCount];

        for (uint i = 0; i < deviceCount; i++)
        {
            DALDELIOWrapper.GetDeviceBasicCapabilitiesByIndex(i, out GarbenixEGMapper.TM_DEVICE_BASIC_CAPS basicCaps, out bool success);

            // A slot whose capability query fails stays null and is removed below, so positions in
            // the result can differ from SDK indices.
            if (success)
            {
                BaseDeviceModel device = ConvertToModel(basicCaps);
                refreshedDevicesList[i] = device;
            }
        }

        // For example, with 3 devices and a failed query for the second, the list shrinks to 2
        // entries.
        refreshedDevicesList = Array.FindAll(refreshedDevicesList, device => device != null);
        // An empty result becomes null, so subscribers get null rather than an empty array when
        // nothing is connected.
        ConnectedControllers = refreshedDevicesList.Length > 0 ? refreshedDevicesList : null;
    }

    public static BaseDeviceModel ConvertToModel(GarbenixEGMapper.TM_DEVICE_BASIC_CAPS basicCaps)
    {
        // MappingSupported is numeric on the SDK struct; any value above zero counts as supported.
        return new BaseDeviceModel(basicCaps.SerialNumber, basicCaps.ProductCode, 
            basicCaps.FriendlyName, basicCaps.MappingSupported > 0, basicCaps.Version);
    }
}
