using UnityEngine;

/// <summary>
/// A style applied by a CustomGraphicStyler
/// </summary>
[System.Serializable]
public class GraphicStyle
{
    public int styleID;
    public Color color;
}
