/// <summary>
/// How a LocalizedItemHandler reads its text string
/// </summary>
public enum TextTypeEnum
{
    LocalizationKey
}
