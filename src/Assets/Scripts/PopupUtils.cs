public class PopupUtils
{
    public static bool IsSaveID(int popupId)
    {
        return popupId >= 1200 && popupId <= 1299;
    }

    public static bool IsResetID(int popupId)
    {
        return popupId >= 1300 && popupId <= 1399;
    }

    public static bool IsErrorID(int popupId)
    {
        return popupId >= 1100 && popupId <= 1199;
    }
}
