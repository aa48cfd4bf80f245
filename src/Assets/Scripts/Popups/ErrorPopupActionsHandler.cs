/*
 * Relays the close button press to the error popup delegate; before a delegate is set, the press
 * does nothing.
 */
using UnityEngine;

public class ErrorPopupActionsHandler : MonoBehaviour
{
    private IErrorPopupActions _errorPopupDelegate;
    public IErrorPopupActions ErrorPopupDelegate { get { return this._errorPopupDelegate; } set { this._errorPopupDelegate = value; } }

    #region old
    public void CloseButtonAction()
    {
        if (ErrorPopupDelegate != null)
        {
            ErrorPopupDelegate.OnCloseButton();
        }
    }
    #endregion
}
