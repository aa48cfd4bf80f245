// Starts the program for one test as the example does: the example's scene on the driver and
// controller stand-in, with a fresh persistentDataPath, then runs frames until a condition holds.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test builds one App and disposes it. All tests share DataPath, process environment
/// variables and the program's static fields, which is why the assembly turns off parallel test
/// runs.
/// </summary>
public sealed class App : IDisposable
{
    /// <summary>
    /// Test hooks of the program's native library. Call them only when
    /// GarbenixEGMapper.LibraryExists(), as the constructor does; otherwise P/Invoke throws
    /// DllNotFoundException.
    /// </summary>
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_Reset();
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_SetConnectedCount(uint n);
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_SetFirmwareVersion(uint major, uint minor);
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_FailCapsQuery(int index);
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_SendStick(int side, int x, int y);
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_SendTrigger(int side, int value);
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_SwapModule(int side, uint moduleType);
    [DllImport("TmEGThrustmapper")] public static extern void TMStub_GetVibration(out uint left, out uint right);

    /// <summary>
    /// One fixed folder for every test. Each new App empties it unless keepData is set, so two Apps
    /// alive at once would remove each other's files.
    /// </summary>
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "thrustmapper-tests");

    // controllers: how many are plugged at start; keepData: start on the files of the previous run;
    // proxy: the http_proxy that reaches the update server (none: a closed loopback port).
    public App(int controllers = 1, string firmware = "7.41", bool keepData = false, bool start = true, string proxy = null)
    {
        // Emptying the folder keeps one test's profiles and downloads out of the next. keepData
        // skips this so a test can start the program again on what the last run left.
        if (!keepData && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        Directory.CreateDirectory(DataPath);
        // These are set ahead of Start(), so the scene built there sees this run's values; start:
        // false leaves building to the test.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("TM_STUB_CONTROLLERS", controllers.ToString());
        Environment.SetEnvironmentVariable("TM_STUB_FIRMWARE", firmware);
        // Unity's statics outlive a scene; a new run of the program starts without them.
        MasterController.onInitErrorEvent = null;
        MasterController.onInitStartedEvent = null;
        MasterController.onInitFinishedEvent = null;
        PersistentPanelController.firmwareWarningAppearedOnce = PersistentPanelController.displayedUpdateFWWarning = false;
        PersistentPanelController.controllerNotDetected = PersistentPanelController.controllerWasDisconnected = false;
        SettingsPanelUIManager.cannotReadDevice = SettingsPanelUIManager.cannotCheckForUpdates = false;
        SettingsPanelActionsHandler.isUpdatingFirmware = SettingsPanelActionsHandler.isWaitingReconnection = false;
        PopupsPanelController.firmwareWarningAppearedOnce = false;
        // The field is private, so it is set by reflection. If it is renamed, GetField returns
        // null and this line throws NullReferenceException at run time, not at compile time.
        typeof(DALDELIOWrapper).GetField("initErrorCode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0u);
        // Mono reads http_proxy once per process: the default proxy is read again.
        Environment.SetEnvironmentVariable("http_proxy", proxy ?? "http://127.0.0.1:" + ClosedPort());
        WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        // The guard lets tests run on a machine without the native library.
        if (GarbenixEGMapper.LibraryExists()) TMStub_Reset();
        if (start) Start();
    }

    /// <summary>
    /// Port 0 lets the OS pick a free port; stopping the listener leaves nothing listening there.
    /// Another process may still take the port before it is used.
    /// </summary>
    static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Start() => ExampleScene.Build();

    /// <summary>
    /// Gives null when no object of T is found. The cast of null to T does not throw, so callers
    /// check for null themselves.
    /// </summary>
    public static T Get<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

    /// <summary>
    /// Returns a bool instead of throwing. Callers wrap it in Assert.True, so a condition still
    /// false after the given seconds (20 by default) fails the test at that point.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 20) => PlayerLoopHost.RunUntil(condition, seconds);

    public static void Frames(int n) => PlayerLoopHost.RunFrames(n);

    // Runs until the program's init finished and the Home screen is shown.
    public App Started()
    {
        // Get is called twice because the Home screen may not exist yet while init runs; the null
        // check must come first.
        Assert.True(Until(() => MasterController.IsInitFinished && Get<HomePanelController>() != null && Get<HomePanelController>().gameObject.activeSelf));
        Frames(10);
        return this;
    }

    /// <summary>
    /// Stops the player loop. DataPath stays on disk until the next App clears it.
    /// </summary>
    public void Dispose() => PlayerLoopHost.Shutdown();
}
