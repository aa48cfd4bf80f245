/*
 * Shows one of three profile sub-menus on a panel animated horizontally by PanelExpandAnimator,
 * and records which one is active in ActiveMenu. Showing any menu clears the create-name field,
 * toggles the three menu objects, and animates the panel in, or out when the choice is None.
 * Duplicate and rename requests go to the slot or profile options handler according to ActiveMenu,
 * so ShowMenu must run before them. During each animation interactionBlockGO is enabled; the
 * completion callback disables it and focuses the create-name field when that menu is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using static Utils.DelegateUtils;

[RequireComponent(typeof(PanelExpandAnimator))]
public class ProfileMenuPanUIManager : MonoBehaviour
{
    public GameObject createProfileMenu;
    public GameObject profileOptionsMenu;
    public GameObject slotOptionsMenu;

    public GameObject interactionBlockGO;

    public InputField createNewProfileNameField;

    public SlotOptionsHandler slotOptionsHandler;
    public ProfileOptionsHandler profileOptionsHandler;

    public PanelExpandAnimator panelAnimator;

    public ProfileMenus ActiveMenu { get; private set; }
    public enum ProfileMenus
    {
        None,
        CreateProfile,
        CustomProfileOptions,
        SlotOptions,
    }

    #region Private

    void Start()
    {
        // Caps typed create names at 12 characters.
        this.createNewProfileNameField.characterLimit = 12;
    }


    #endregion

    #region Public

    public void Setup()
    {
        this.SetupPanelAnimator();
        // Not animated, so the panel starts hidden at once rather than sliding out during setup.
        this.HideMenuView(false);

        this.slotOptionsHandler.ShowSlotOptions();
        this.profileOptionsHandler.ShowProfileOptions();
    }

    public void ShowMenu(ProfileMenus menu)
    {
        // Clears the create-name field on every menu change, including when hiding.
        this.Load();
        this.createProfileMenu.SetActive(menu == ProfileMenus.CreateProfile);
        this.profileOptionsMenu.SetActive(menu == ProfileMenus.CustomProfileOptions);
        this.slotOptionsMenu.SetActive(menu == ProfileMenus.SlotOptions);


        this.ActiveMenu = menu;
        if (this.ActiveMenu == ProfileMenus.None)
        {
            // Animates out only while this GameObject is active; when it is inactive the panel
            // hides without animation.
            this.HideMenuView(this.gameObject.activeSelf);
            return;
        }

        // Skips animating again when the panel is already shown or sliding in, so switching menus
        // only swaps the content.
        if (!this.IsViewActive)
        {
            this.ShowMenuView(true);
        }
    }

    public void RefreshFocusInputField()
    {
        if (this.ActiveMenu == ProfileMenus.CreateProfile && this.IsViewActive)
        {
            this.FocusNameInputField();
        }
    }

    public string GetCreateProfileName()
    {
        return this.createNewProfileNameField.text;
    }

    public string GetRenameProfileName()
    {
        return this.profileOptionsHandler.nameField.text;
    }

    public string GetDuplicateProfileName()
    {
        // Any menu other than SlotOptions, including None, reads the profile options field.
        if (this.ActiveMenu != ProfileMenus.SlotOptions)
        {
            return this.profileOptionsHandler.nameField.text;
        }
        return this.slotOptionsHandler.nameField.text;
    }

    public void ShowMainOptions()
    {
        if (this.ActiveMenu == ProfileMenus.SlotOptions)
        {
            this.slotOptionsHandler.ShowSlotOptions();
            return;
        }
        this.profileOptionsHandler.ShowProfileOptions();
    }

    public void ShowDuplicateMenu()
    {
        if (this.ActiveMenu == ProfileMenus.SlotOptions)
        {
            this.slotOptionsHandler.ShowDuplicateOptions();
            return;
        }
        this.profileOptionsHandler.ShowDuplicateProfileOptions();
    }

    public void ShowRenameMenu()
    {
        // Rename is offered only for custom profiles; in any other menu the call is ignored.
        if (this.ActiveMenu != ProfileMenus.CustomProfileOptions)
        {
            return;
        }
        this.profileOptionsHandler.ShowRenameProfileOptions();
    }

    public bool IsShowingRename
    {
        get
        {
            return this.ActiveMenu == ProfileMenus.CustomProfileOptions && this.profileOptionsHandler.IsShowingRenameProfileOptions;
        }
    }

    public bool IsShowingDuplicate
    {
        get
        {
            return (this.ActiveMenu == ProfileMenus.CustomProfileOptions && this.profileOptionsHandler.IsShowingDuplicateProfileOptions) ||
                (this.ActiveMenu == ProfileMenus.SlotOptions && this.slotOptionsHandler.IsShowingSlotDuplicateOptions);
        }
    }

    #endregion

    #region Private

    private void Load()
    {
        this.createNewProfileNameField.text = null;
    }

    private void FocusNameInputField()
    {
        this.createNewProfileNameField.Select();
        this.createNewProfileNameField.MoveTextStart(false);
    }


    private void SetupPanelAnimator()
    {
        RectTransform panelRect = base.GetComponent<RectTransform>();
        this.panelAnimator.Setup(panelRect, AnimationDirection.Horizontal, 20f);
    }

    #endregion

    #region Panel Animation

    public bool IsViewActive
    {
        get
        {
            // Counts the panel as visible from the start of the in-animation, so callers treat it
            // as shown while it is still sliding.
            return this.panelAnimator.State == AnimatorState.Active || this.panelAnimator.State == AnimatorState.IsAnimatingIn;
        }
    }

    private void ShowMenuView(bool animated)
    {
        // Blocks interaction while the panel animates; OnAnimatorAnimationDone lifts the block.
        this.interactionBlockGO.SetActive(true);
        this.panelAnimator.StartAnimateIn(animated, new CallbackBlock(this.OnAnimatorAnimationDone));
    }

    private void HideMenuView(bool animated)
    {
        this.interactionBlockGO.SetActive(true);
        this.panelAnimator.StartAnimateOut(animated, new CallbackBlock(this.OnAnimatorAnimationDone));
    }


    private void OnAnimatorAnimationDone()
    {
        this.interactionBlockGO.SetActive(false);
        // Focus is given only after the animation finishes, and only for the create menu while the
        // view is active, so nothing is focused after hiding.
        this.RefreshFocusInputField();
    }

    #endregion
}
