/*
 * Shows one sprite from a list on an Image, either by index or by stepping forward and wrapping
 * back to the start.
 */
using UnityEngine;
using UnityEngine.UI;


public class SpriteSwitcher : MonoBehaviour
{
    public bool autoSetFirst = true;

    private int spriteIndex;
    public Sprite[] sprites;
    public Image targetGraphic;

    void Start()
    {
        if (autoSetFirst)
        {
            SwitchToSpriteAtIndex(0);
        }
    }

    public void SwitchToNextSprite()
    {
        int nextIndex = spriteIndex + 1;
        // Stepping past the last sprite wraps around to index 0.
        if (nextIndex >= sprites.Length)
        {
            nextIndex = 0;
        }

        SwitchToSpriteAtIndex(nextIndex);
    }

    public void SwitchToSpriteAtIndex(int index)
    {
        // Out-of-range indices are ignored, leaving the current sprite and index unchanged.
        if (index >= sprites.Length || index < 0)
        {
            return;
        }

        spriteIndex = index;
        targetGraphic.sprite = sprites[spriteIndex];
    }
}
