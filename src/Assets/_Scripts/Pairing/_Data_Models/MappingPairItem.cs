/*
 * Represents a pairing list entry as either an icon or a text; each constructor sets one value and
 * clears the other.
 */
using UnityEngine;

public class MappingPairItem
{
    public Sprite itemIcon { get; private set; }
    public string itemText { get; private set; }

    public MappingPairItem(Sprite icon)
    {
        itemIcon = icon;
        itemText = null;
    }

    public MappingPairItem(string text)
    {
        itemText = text;
        itemIcon = null;
    }

    public bool UsesIcon
    {
        // A null sprite passed to the icon constructor leaves both values null, and this returns
        // false.
        get { return itemIcon != null; }
    }
}
