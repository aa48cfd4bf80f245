/// <summary>
/// Sorts popup IDs into save, reset or error kinds by checking whether each ID falls inside
/// inclusive PopupConstants ranges.
/// </summary>
public class PopupUtils
{
    public static bool IsSaveID(int popupId)
    {
        // Both bounds are inclusive, so kSaveMin and kSaveMax themselves count as save IDs.
        return popupId >= PopupConstants.kSaveMin && popupId <= PopupConstants.kSaveMax;
    }

    public static bool IsResetID(int popupId)
    {
        return popupId >= PopupConstants.kResetMin && popupId <= PopupConstants.kResetMax;
    }

    public static bool IsErrorID(int popupId)
    {
        return popupId >= PopupConstants.kErrorMin && popupId <= PopupConstants.kErrorMax;
    }
}
