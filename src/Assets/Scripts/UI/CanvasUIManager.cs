/*
 * Drives the main canvas from MasterController's init events. When init starts, the loading panel
 * is shown. When init fails, the no-driver error is shown. When init finishes, every screen
 * controller is set up, the home panel is shown, and the persistent panel is handed this manager.
 * ShowPanel records the shown panel in _activePanel, which the transition protocol and the
 * retrieval methods then read. RequestTransition lets the active feature screen answer a
 * transition request, and TransitionTriggered shows the target panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasUIManager : MonoBehaviour, ITransitionController
{
    public LoadingPanelController loadingPanelController;
    public PersistentPanelController persistentPanelController;
    public NoDriverPanController noDriverPanController;

    // Notification update bubble "System Notifications"
    public Image updateBubble;

    /// <summary>
    /// Screens are matched by GetScreenType(). The entry that reports HomePanel is cast to
    /// HomePanelController when its selected device is read.
    /// </summary>
    public BaseScreenController[] mainScreenControllers;

    #region Panels
    /// <summary>
    /// This holds the enum's zero value until ShowPanel first assigns it.
    /// </summary>
    private CanvasMainPanelsEnum _activePanel;
    #endregion

    // Notif img for System Notifications update bubble
    public static Sprite oneUpdate;
    /// <summary>
    /// These static sprites are loaded in Start and shared by every instance.
    /// </summary>
    public static Sprite twoUpdates;
    public static Sprite bellImg;

    #region Unity Methods
    void Awake()
    {
        MasterController.onInitErrorEvent += MasterInitFailed;
        MasterController.onInitStartedEvent += MasterStartedInit;
        MasterController.onInitFinishedEvent += MasterFinishedInit;
    }

    private void Start()
    {
        // Resources.Load is a hack that will allow us to DL the sprite to this update bubble
        // in the case that we retrieve the new Whats New notification after this screen has already
        // loaded
        // https://answers.unity.com/questions/846066/if-the-image-button-sprite-is-not-used-and-not-dra.html
        oneUpdate = Resources.Load<Sprite>("1notif");
        twoUpdates = Resources.Load<Sprite>("2notif");
        bellImg = Resources.Load<Sprite>("alert-new-fw-icon-thrustmapper");
    }
    #endregion

    #region Private Methods
    private void MasterInitFailed()
    {
        noDriverPanController.ShowNoDriverError();
    }

    private void MasterStartedInit()
    {
        ShowPanel(CanvasMainPanelsEnum.LoadingPanel);
    }

    private void MasterFinishedInit()
    {
        noDriverPanController.Hide();

        // Screens get Init and Setup before ShowPanel prepares and shows one of them. The
        // persistent panel is prepared last, so it sees HomePanel as the active panel.
        SetupMainScreens();

        ShowPanel(CanvasMainPanelsEnum.HomePanel);

        PreparePersistentPanel();
    }

    private void SetupMainScreens()
    {
        for (int i = 0; i < mainScreenControllers.Length; i++)
        {
            // Each screen gets the persistent panel in Init before its own Setup runs.
            mainScreenControllers[i].Init(persistentPanelController);
            mainScreenControllers[i].Setup();
        }
    }

    private void ShowPanel(CanvasMainPanelsEnum panel)
    {
        bool showLoading = panel == CanvasMainPanelsEnum.LoadingPanel;
        // Activation/deactivation
        loadingPanelController.gameObject.SetActive(showLoading);
        persistentPanelController.gameObject.SetActive(!showLoading);

        // The loading case returns before any screen is hidden or prepared, so feature screens
        // keep their current active state.
        if (showLoading)
        {
            _activePanel = panel;
            return;
        }

        // The device always comes from the home screen, even when another panel is shown. It is
        // null if no screen reports HomePanel.
        BaseDeviceModel deviceModel = GetHomeSelectedController();
        ProfileConfig profileConfig = ProfilesManager.CurrentProfile;

        BaseScreenController toBeDisplayed = null;
        for (int i = 0; i < mainScreenControllers.Length; i++)
        {
            // If several screens report the same type, the last one wins. Active screens that
            // don't match are hidden.
            if (mainScreenControllers[i].GetScreenType() == panel)
            {
                toBeDisplayed = mainScreenControllers[i];
            }
            else if (mainScreenControllers[i].gameObject.activeSelf)
            {
                mainScreenControllers[i].HideScreen();
            }
        }

        // If no screen matches, _activePanel keeps its old value, although the persistent panel
        // has already been activated above.
        if (toBeDisplayed != null)
        {
            toBeDisplayed.Prepare(deviceModel, profileConfig);
            toBeDisplayed.ShowScreen(OnScreenLoaded);
            _activePanel = panel;

            // Home passes null, so it has no feature-specific actions. Every other panel passes
            // its screen's delegate.
            IFeatureSpecificActions featureSpecificActions = _activePanel == CanvasMainPanelsEnum.HomePanel ? null : toBeDisplayed?.GetFeatureActionsDelegate();
            persistentPanelController.featureSpecificController.UpdateActionsDelegate(featureSpecificActions);
        }
    }
    
    private void OnScreenLoaded(bool success)
    {
        if (success)
        {
            // The available functions are refreshed only when the screen reports a successful
            // load.
            persistentPanelController.RefreshAvailableFunctions();
        }
    }

    private void PreparePersistentPanel()
    {
        if (persistentPanelController == null)
        {
            Debug.LogError("ERROR : CanvasController, PersistentPanelController is null");
            return;
        }

        //to make the panel aware this is the UIManager, and to request the current panel
        persistentPanelController.PreparePanel(this);
    }

    private BaseDeviceModel GetHomeSelectedController()
    {
        for (int i = 0; i < mainScreenControllers.Length; i++)
        {
            if (mainScreenControllers[i].GetScreenType() == CanvasMainPanelsEnum.HomePanel)
            {
                return ((HomePanelController)mainScreenControllers[i]).Controller;
            }
        }

        return null;
    }
    #endregion

    // Notification bell
    public void ActivateUpdateBell(bool hasUpdate)
    {
        // The bell sprite is set on every call, and hasUpdate decides only whether the bubble is
        // shown.
        updateBubble.sprite = bellImg;
        if (hasUpdate)
        {
            updateBubble.gameObject.SetActive(true);
        } else
        {
         
            updateBubble.gameObject.SetActive(false);
        }
    }

    #region Transition protocol
    public void RequestTransition(Utils.DelegateUtils.CallbackBlock<bool> responseCallback)
    {
        // A feature screen decides whether the transition goes ahead. Home, loading and settings
        // approve at once with true.
        if (ActivePanelIsFeature())
        {
            GetActiveScreenController().OnTransitionRequest(responseCallback);
        }
        else
        {
            responseCallback?.Invoke(true);
        }
    }

    public void TransitionTriggered(CanvasMainPanelsEnum toPanelType)
    {
        ShowPanel(toPanelType);
    }
    #endregion

    #region Retrieval
    public bool ActivePanelIsFeature()
    {
        return PanelIsFeature(_activePanel);
    }

    /// <summary>
    /// For example, SettingsPanel gives false, and any value other than those three gives true.
    /// </summary>
    public static bool PanelIsFeature(CanvasMainPanelsEnum panelEnum)
    {
        bool isFeature = panelEnum != CanvasMainPanelsEnum.HomePanel &&
                 panelEnum != CanvasMainPanelsEnum.LoadingPanel &&
                 panelEnum != CanvasMainPanelsEnum.SettingsPanel;

        return isFeature;
    }


    public bool IsLoading()
    {
        return _activePanel == CanvasMainPanelsEnum.LoadingPanel;
    }

    public CanvasMainPanelsEnum ActivePanel()
    {
        return _activePanel;
    }

    public BaseDeviceModel GetActiveScreenDeviceModel()
    {
        // This is null when no screen matches _activePanel.
        return GetActiveScreenController()?.Controller;
    }

    public FeatureOption[] AvailableOptions()
    {
        // This assumes a screen matches _activePanel, because the result is used without a null
        // check.
        return GetActiveScreenController().AvailableFeatureOptions();
    }

    public bool ShouldHideUnavailableOptions()
    {
        return GetActiveScreenController().ShouldHideUnavailableOptions();
    }

    private BaseScreenController GetActiveScreenController()
    {
        // The first matching screen is returned.
        for (int i = 0; i < mainScreenControllers.Length; i++)
        {
            if (mainScreenControllers[i].GetScreenType() == _activePanel)
            {
                return mainScreenControllers[i];
            }
        }

        return null;
    }
    #endregion

}
