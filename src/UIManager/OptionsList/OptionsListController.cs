/*
 * Runs the options list panel. On Start it registers itself with the actions handler and sets up
 * the UI manager and the content controller. Toggling the view clears any selection first, and a
 * button press selects that option and shows its content. Most action callbacks only log their
 * name; the language change switches to another available language.
 */
using UnityEngine;

[RequireComponent(typeof(OptionsListActionsHandler))]
[RequireComponent(typeof(OptionsListUIManager))]
public class OptionsListController : MonoBehaviour, IOptionsListActions
{
    public OptionsListUIManager uiManager;
    public OptionContentController optionContentController;

    void Start()
    {
        Setup();
    }

	public void Setup()
    {
        SetupPanel();
    }

    void SetupPanel()
    {
        // delegate
        GetComponent<OptionsListActionsHandler>().PanelDelegate = this;

        // ui manager
        if (uiManager == null)
        {
            uiManager = GetComponent<OptionsListUIManager>();
        }
        uiManager.Setup();

        // content controller
        optionContentController.Setup();
    }

    public void SwitchOptionsViewState(bool animated)
    {
        // Clearing the selection first means the view opens and closes with no option chosen.
        optionContentController.ShowContentForOption(OptionType.Unassigned);
        uiManager.OnPanelSelected(OptionType.Unassigned);

        if (uiManager.IsViewActive)
        {
            uiManager.HideOptionsView(animated);
        }
        else
        {
            uiManager.ShowOptionsView(animated);
        }
    }

    #region IOptionsListActions
    public void OnButtonAction(OptionType buttonType)
    {
        // Ignoring the current selection stops the content from reloading when the same option is
        // pressed twice.
        if (buttonType == OptionType.Unassigned || buttonType == uiManager.SelectedButton)
            return;
        
        uiManager.OnPanelSelected(buttonType);
        optionContentController.ShowContentForOption(buttonType);
    }

    public void OnCreateProfileAction()
    {
        Debug.Log("OnCreateProfileAction");
    }

    public void OnLoadProfileAction()
    {
        Debug.Log("OnLoadProfileAction");
    }

    public void OnChangeBackgroundAction()
    {
        Debug.Log("OnChangeBackgroundAction");
    }

    public void OnChangeLanguageAction()
    {
        LanguageItem currentLanguage = PreferencesManager.GetLanguage();

        // Takes the first available language whose key differs from the current one. With two
        // languages this toggles between them; with only one, nothing changes.
        foreach (LanguageItem language in LanguageManager.AvailableLanguages)
        {
            if (language.key != currentLanguage.key)
            {
                Debug.Log("NEW LANGUAGE : " + language.value);
                MasterController.ChangeLanguage(language);
                break;
            }
        }
    }

    public void OnHelpAction()
    {
    }
    #endregion
}
