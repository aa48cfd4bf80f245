using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links a highlight box to the physical and logical controls it stands for.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class HighlightMapElement : MonoBehaviour
{
    /// <summary>
    /// Pairs this highlight box with one physical and one logical control.
    /// </summary>
    public uint physicalID;
    public uint logicalID;
}
