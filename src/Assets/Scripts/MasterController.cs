/*
 * Boots the application: Awake adds a main-thread dispatcher and sets a 1280x720 windowed
 * resolution. Start raises the init-error event if the mapper library is missing; otherwise it
 * runs Load. Load finishes languages, then preferences, then localization in the preferred
 * language, waiting a frame at a time on each manager's finish flag. It then starts the controller
 * listener and device watcher, applies the preferred theme and raises the finished event.
 * Destroying the object stops the watcher and listener, and quitting deinitializes mapping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MasterController : MonoBehaviour
{
    private const int kDefaultHeight = 720;
    private const int kDefaultWidth = 1280;
    private const bool kDefaultIsFullScreen = false;

    public delegate void InitErrorDel();
    public static InitErrorDel onInitErrorEvent;

    public delegate void InitStartedDel();
    public static InitStartedDel onInitStartedEvent;

    public delegate void InitFinishedDel();
    public static InitFinishedDel onInitFinishedEvent;

    public static bool IsInitFinished { get; private set; }

    public static DevicesWatcher DevicesWatcher { get; private set; }

    private void Awake()
    {
        gameObject.AddComponent<MainThreadDispatcher>();
        Screen.SetResolution(kDefaultWidth, kDefaultHeight, kDefaultIsFullScreen);
    }

    // Use this for initialization
    void Start()
    {
        if (GarbenixEGMapper.LibraryExists())
        {
            // Starting the coroutine by name means renaming Load will not raise a compile error,
            // but the coroutine will no longer start.
            StartCoroutine("Load");
        }
        else
        {
            if (onInitErrorEvent != null)
            {
                onInitErrorEvent();
            }
        }
    }

    private void OnDestroy()
    {
        Unload();
    }

    private void OnApplicationQuit()
    {
        MappingManager.Deinitialize();
    }

    private IEnumerator Load()
    {
        OnInitStarted();

        SetupFileSystem();

        LanguageManager.Load();
        while (!LanguageManager.IsLoadFinished)
        {
            yield return null;
        }

        PreferencesManager.Load();
        while (!PreferencesManager.IsLoadFinished)
        {
            yield return null;
        }
        // The language comes from PreferencesManager, so this must wait until preferences have
        // finished loading.
        LocalizationManager.Load(PreferencesManager.GetLanguage());
        while (!LocalizationManager.IsLoadFinished)
        {
            yield return null;
        }

        // The flag turns true before controllers, devices and theme are set up, so it can be
        // observed before onInitFinishedEvent fires.
        IsInitFinished = true;

        ControllersManager.StartControllersListener();
        SetupDevicesWatcher();

        ThemeManager.instance.ApplyTheme(PreferencesManager.GetTheme());

        OnInitFinished();
    }

    private void Unload()
    {
        if (DevicesWatcher != null)
        {
            DevicesWatcher.StopWatcher();
        }

        ControllersManager.StopControllersListener();
    }

    private static void OnInitStarted()
    {
        if (onInitStartedEvent != null)
        {
            onInitStartedEvent();
        }
    }

    private static void OnInitFinished()
    {
        if (onInitFinishedEvent != null)
        {
            onInitFinishedEvent();
        }
    }
    #region DevicesWatcher
    private static void SetupDevicesWatcher()
    {
        DevicesWatcher = new DevicesWatcher();
        DevicesWatcher.StartWatcher(MainThreadDispatcher.Instance);
        // The refresh runs after the watcher has started.
        ControllersManager.ForceRefresh();
    }
    #endregion
    #region File System
    private static void SetupFileSystem()
    {
        ProfileUtils.CreateDirectoryIfNeeded();
    }
    #endregion

    /// <summary>
    /// Triggers a language change from in-game.
    /// </summary>
    /// <param name="newLanguage">The new language.</param>
    public static void ChangeLanguage(LanguageItem newLanguage)
    {
        PreferencesManager.UpdateLanguage(newLanguage);
        LocalizationManager.Load(newLanguage);
    }
}
