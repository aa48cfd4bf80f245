/// <summary>
/// One translation of a language file: the key looked up by the code and its localized value
/// </summary>
[System.Serializable]
public class JsonItem
{
    public string key;
    public string value;
}
