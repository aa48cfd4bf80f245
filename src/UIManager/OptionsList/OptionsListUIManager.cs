/*
 * Tracks which of five option buttons is selected in an expandable options panel and keeps the
 * buttons' look in step. Setup must run first: it clears the selection, adds a PanelExpandAnimator
 * to this object and hides the panel without animation. Showing, hiding and IsViewActive all go
 * through that animator. OnPanelSelected deselects the previous button's handler and selects the
 * new one.
 */
using UnityEngine;

public class OptionsListUIManager : MonoBehaviour
{
    public GameObject createProfileGO;
    public GameObject loadProfileGO;
    public GameObject changeBGGO;
    public GameObject languagesGO;
    public GameObject helpGO;

    PanelExpandAnimator panelAnimator;

    public OptionType SelectedButton { get; private set; }

    /// <summary>
    /// Must run before any other member, since panelAnimator stays null until SetupPanelAnimator
    /// runs.
    /// </summary>
    public void Setup()
    {
        SelectedButton = OptionType.Unassigned;

        SetupPanelAnimator();
        HideOptionsView(false);
    }

    void SetupPanelAnimator()
    {
        // AddComponent adds a new animator on every call, so calling Setup twice leaves two
        // animators on this object.
        panelAnimator = gameObject.AddComponent<PanelExpandAnimator>();

        RectTransform rectTransform = GetComponent<RectTransform>();
        panelAnimator.Setup(rectTransform, AnimationDirection.Both, 10f);
    }

    /// <summary>
    /// True while shown or animating in; a panel that is animating out already counts as inactive.
    /// </summary>
    public bool IsViewActive
    { get { return (panelAnimator.State == AnimatorState.Active || panelAnimator.State == AnimatorState.IsAnimatingIn); } }

    public void ShowOptionsView(bool animated)
    {
        panelAnimator.StartAnimateIn(animated);
    }

    public void HideOptionsView(bool animated)
    {
        panelAnimator.StartAnimateOut(animated);
    }

    public void OnPanelSelected(OptionType buttonType)
    {
        RefreshSelectedUI(buttonType);
    }

    void RefreshSelectedUI(OptionType buttonType)
    {
        // cache previous id and store new
        OptionType oldButton = SelectedButton;
        SelectedButton = buttonType;

        // previous button
        UpdateButtonState(GetHandlerForButton(oldButton), false);

        // new button
        UpdateButtonState(GetHandlerForButton(SelectedButton), true);
    }

    void UpdateButtonState(ButtonSelectorHandler handler, bool select)
    {
        // Unassigned maps to no handler, so the first selection after Setup only selects the new
        // button.
        if (handler == null)
            return;


        if (select)
        {
            handler.Select();
        }
        else
        {
            handler.Deselect();
        }

        // The button object must also carry a HoverActivator; select is passed to both calls, so
        // selecting locks it and deselecting unlocks it.
        HoverActivator hoverActivator = handler.gameObject.GetComponent<HoverActivator>();
        hoverActivator.UpdateLockState(select);
        hoverActivator.ForceUpdateState(select);
    }

    ButtonSelectorHandler GetHandlerForButton(OptionType buttonType)
    {
        switch (buttonType)
        {
            case OptionType.CreateProfile: return createProfileGO.GetComponent<ButtonSelectorHandler>();
            case OptionType.LoadProfile: return loadProfileGO.GetComponent<ButtonSelectorHandler>();
            case OptionType.ChangeBackground: return changeBGGO.GetComponent<ButtonSelectorHandler>();
            case OptionType.ChangeLanguage: return languagesGO.GetComponent<ButtonSelectorHandler>();
            case OptionType.Help: return helpGO.GetComponent<ButtonSelectorHandler>();

            default: return null;
        }
    }
}
