/// <summary>
/// Actions of the error popup's buttons
/// </summary>
public interface IErrorPopupActions
{
    void OnCloseButton();
}
