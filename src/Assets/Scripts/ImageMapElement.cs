/// <summary>
/// An element (control or module slot) of an image map, read from ImageMaps/*_map.json
/// </summary>
[System.Serializable]
public class ImageMapElement {
    /// <summary>
    /// Several elements may share an identifier; orderIndex tells them apart in ImageMap lookups.
    /// </summary>
    public string identifier;
    public int orderIndex;
    public float xcoord;
    public float ycoord;
    public float angle;
}
