/// <summary>
/// Button pressed on a custom popup
/// </summary>
public enum PopupButtonType
{
    NONE,
    Right
}
