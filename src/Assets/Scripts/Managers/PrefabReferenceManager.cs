using UnityEngine;

/// <summary>
/// Prefab Reference Manager stores reference to all common prefab objects, making them easily accessible through other scripts
/// </summary>
public class PrefabReferenceManager : MonoBehaviour
{
    #region "Singleton (FOR TEST PURPOSES)"
    public static PrefabReferenceManager instance;

    /// <summary>
    /// Refer to: http://wiki.unity3d.com/index.php/Singleton
    /// </summary>
    void Awake()
    {
        instance = this;
    }
    #endregion

    public Object prefabObjectDescription;
    public ThemeItemHandler prefabThemeItem;
    public MappedImage prefabMappedImage;
    public MapElementCaptionHandler prefabMapElementCaptionHandler;
    public ProfileElementHandler prefabProfileElementHandler;
    public HighlightMapElement prefabHighlightMapElement;
}
