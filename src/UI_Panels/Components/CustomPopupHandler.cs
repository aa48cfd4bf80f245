using UnityEngine;
using UnityEngine.UI;
using static Utils.DelegateUtils;

/// <summary>
/// Script for custom popup that are used to display menu related popups
/// Example: Create profile success/fail popups
/// </summary>
public class CustomPopupHandler : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Identifier of current visible popup ( Unique for all popups in the application )
    /// </summary>
    public int Identifier { get; protected set; }

    /// <summary>
    /// Callback for completion event
    /// </summary>
    private CallbackBlock<PopupButtonType, int> callback;

    /// <summary>
    /// Shoul this popup auto dissapear on any button pressed?
    /// </summary>
    bool autoHide;

    /// <summary>
    /// Element of the popup
    /// </summary>
    public Image iconImage;
    public Text titleText;
    public Text descriptionTextWithButtons;
    public Text descriptionTextWithoutButtons;
    public GameObject centerButton;
    public GameObject leftButton;
    public GameObject rightButton;
    public Text centerButtonText;
    public Text leftButtonText;
    public Text rightButtonText;
    #endregion

    #region Custom
    /// <summary>
    /// Clear the popup data when it becomes disabled
    /// </summary>
    private void OnDisable()
    {
        // Any hide, including auto hide, wipes the texts and the callback. Setup must run again
        // before the next Show. Identifier and autoHide are kept.
        Clear();
    }
    /// <summary>
    /// Show current popup
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// Hide current popup
    /// </summary>
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Setup
    /// <summary>
    /// Setup popup with all the data
    /// </summary>
    public void Setup(BasePopupModel popupModel)
    {
        // This overload passes no button texts and no callback. No buttons are shown, the
        // description uses the no-buttons field, and autoHide is false.
        Setup(popupModel.Icon, popupModel.Title, popupModel.Description,
              null, null, null, popupModel.PopupID, null);
    }
    /// <summary>
    /// Setup popup with custom setup one option button
    /// </summary>
    public void Setup(OneOptionPopupModel popupModel)
    {
        Setup(popupModel.Icon, popupModel.Title, popupModel.Description,
              popupModel.OptionText, null, null, popupModel.PopupID, popupModel.Callback, popupModel.AutoHide);
    }
    /// <summary>
    /// Setup popup with all two option buttons
    /// </summary>
    public void Setup(TwoOptionPopupModel popupModel)
    {
        Setup(popupModel.Icon, popupModel.Title, popupModel.Description, null, 
              popupModel.LeftOptionText, popupModel.RightOptionText, popupModel.PopupID, popupModel.Callback, popupModel.AutoHide);
    }
    /// <summary>
    /// Private setup method for both custom and error popups
    /// </summary>
    private void Setup(Sprite icon, string title, string description,
        string centerButtonText, string leftButtonText, string rightButtonText, 
        int popupID, CallbackBlock<PopupButtonType, int> callback, bool autoHide = false)
    {
        Identifier = popupID;
        this.autoHide = autoHide;
        
        this.callback = callback;

        // Set all the elements to there values
        iconImage.sprite = icon;
        // Without a sprite, the icon object is hidden.
        iconImage.gameObject.SetActive(icon != null);

        // Check for which buttons do we have custom text/localization
        bool hasCenter = centerButtonText != null;
        // A button is shown only when its text is non-null. An empty string still shows it.
        bool hasLeft = leftButtonText != null;
        bool hasRight = rightButtonText != null;

        // The title "firmware" acts as a marker rather than display text. The resize and move of
        // the description are never undone here, so they stay for later popups on this instance.
        if (title == "firmware")
        {
            // get rid of the firmware title
            titleText.text = null;

            // and resize and move up the description
            descriptionTextWithButtons.rectTransform.sizeDelta = new Vector2(568f, 120);
            descriptionTextWithButtons.rectTransform.localPosition = new Vector3(0,30,0);
        }
        else
        {
            titleText.text = title;
        }

        // Decide what field to be displayed for the description dependent on buttons availability
        bool hasButtons = hasCenter || hasLeft || hasRight;
        // Exactly one of the two description fields is filled and shown.
        UpdateDescription(description, hasButtons);

        this.centerButtonText.text = centerButtonText;
        this.leftButtonText.text = leftButtonText;
        this.rightButtonText.text = rightButtonText;

        // Display needed buttons
        centerButton.SetActive(hasCenter);
        leftButton.SetActive(hasLeft);
        rightButton.SetActive(hasRight);
    }
    /// <summary>
    /// Update the description value dedicated text element to the given text
    /// </summary>
    /// <param name="descriptionText"></param>
    /// <param name="setupForButtons"></param>
    private void UpdateDescription(string descriptionText, bool setupForButtons)
    {
        // The unused field is emptied and hidden, so no stale text shows.
        descriptionTextWithButtons.text = setupForButtons ? descriptionText : null;
        descriptionTextWithoutButtons.text = setupForButtons ? null : descriptionText;

        descriptionTextWithButtons.gameObject.SetActive(setupForButtons);
        descriptionTextWithoutButtons.gameObject.SetActive(!setupForButtons);
    }

    /// <summary>
    /// Clear current data
    /// </summary>
    private void Clear()
    {
        callback = null;
        this.iconImage.sprite = null;
        this.titleText.text = null;
        this.descriptionTextWithButtons.text = null;
        this.descriptionTextWithoutButtons.text = null;
        this.centerButtonText.text = null;
        this.leftButtonText.text = null;
        this.rightButtonText.text = null;
    }
    #endregion

    #region User Actions
    /// <summary>
    /// Called when any of the buttons are pressed
    /// Note: Needs to be visible for inspector
    /// </summary>
    public void OnButtonAction(int buttonIndex)
    {
        // Avoid issue when casting invalid value to the enum
        PopupButtonType type = System.Enum.IsDefined(typeof(PopupButtonType), buttonIndex) ? (PopupButtonType)buttonIndex : PopupButtonType.NONE;

        // Copy these before Hide. Deactivating runs OnDisable, and Clear there nulls the callback.
        int popupID = Identifier;
        CallbackBlock<PopupButtonType, int> callback = this.callback;

        if (autoHide)
        {
            // Without autoHide, the popup stays visible and the receiver of the callback is
            // expected to hide it.
            Hide();
        }

        // Call original invoker with result
        callback?.Invoke(type, popupID);
    }
    #endregion
}
