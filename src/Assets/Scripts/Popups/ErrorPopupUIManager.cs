/*
 * Fills the popup's title and message texts and shows the close button only when the popup is
 * dismissable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopupUIManager : MonoBehaviour
{
    public Text titleText;
    public Text messageText;
    public Button closeButton;

    #region
    public void Setup(string title, string message, bool isDismissable)
    {
        this.titleText.text = title;
        this.messageText.text = message;

        this.closeButton.gameObject.SetActive(isDismissable);
    }
    #endregion
}
