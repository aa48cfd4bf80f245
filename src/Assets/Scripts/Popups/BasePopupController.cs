/*
 * Base for popups: Setup stores the title, message, dismissable flag and interaction-blocking
 * flag, and subclasses read them back through protected getters after calling base.Setup.
 */
using UnityEngine;

public class BasePopupController : MonoBehaviour
{
    private string title;
    private string message;
    private bool isDismissable;
    private bool blocksOtherInteractions;

    #region
    /// <summary>
    /// Subclasses that override this must call the base first, since the getters return only what
    /// it stored.
    /// </summary>
    virtual public void Setup(string title, string message, bool isDismissable, bool blocksInteraction)
    {
        this.title = title;
        this.message = message;
        this.isDismissable = isDismissable;
        this.blocksOtherInteractions = blocksInteraction;
    }

    protected string Title
    {
        get
        {
            return title;
        }
    }

    protected string Message
    {
        get
        {
            return message;
        }
    }

    protected bool IsDismissible
    {
        get
        {
            return isDismissable;
        }
    }

    protected bool LocksInteraction
    {
        get
        {
            return blocksOtherInteractions;
        }
    }
    #endregion
}
