using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Image object with mapping capabilities, to position child elements on it.
/// </summary>
[RequireComponent(typeof(Image))]
public class MappedImage : MonoBehaviour
{
    /// <summary>
    /// Returned by GetComputedPosition for the reference element; callers compare against it
    /// instead of using it as a position.
    /// </summary>
    static public Vector2 kInvalidPosition = new Vector2(-1f, -1f);

    public int Index { get; private set; } = -1;
	public int AdditionalIndex { get; private set; } = -1;
    public Image ImageComp { get; private set; }
    public ImageMap Map { get; private set; }
    public Sprite Sprite { get; private set; }
    public string Identifier { get; private set; }

    public bool IsSubmap { get; private set; }

    public float XAspectChangeFromOriginal
    {
        get
        {
            // Ratio of displayed size to sprite pixel size; 1 when there is no sprite.
            return AreRectAndSpriteValid ? (RectTransf.rect.width / Sprite.rect.width) : 1f;
        }
    }

    public float YAspectChangeFromOriginal
    {
        get
        {
            return AreRectAndSpriteValid ? (RectTransf.rect.height / Sprite.rect.height) : 1f;
        }
    }

    public float SpriteAspect
    {
        get
        {
            // Width over height, e.g. a 200x100 sprite gives 2.
            return AreRectAndSpriteValid ? (Sprite.rect.width / Sprite.rect.height) : 1f;
        }
    }

    public float RectAspect
    {
        get
        {
            return AreRectAndSpriteValid ? (RectTransf.rect.width / RectTransf.rect.height) : 1f;
        }
    }

    private bool AreRectAndSpriteValid { get { return RectTransf != null && Sprite != null; } }

    public void Setup(string identifier, int index, int additionalIndex, ImageMap map, bool isSubmap, Sprite sprite)
    {
        Identifier = identifier;
		Index = index;
		AdditionalIndex = additionalIndex;
		Map = map;
        IsSubmap = isSubmap;
        Sprite = sprite;

        // Must run after the fields above are set, since it reads IsSubmap and Sprite.
        PrepareImage();
    }

    public void UpdateImageState(bool visible)
    {
        // Only rendering is toggled; the GameObject and its children stay active.
        ImageComp.enabled = visible;
    }

    /// <summary>
    /// Move and rotate image to follow current logical element position+rotation
    /// </summary>
    /// <param name="position">     Position to use for the element, relative to controller image        </param>
    /// <param name="angle">        Angle for our element                                                </param>
    public void UpdatePositionAndRotation(Vector2 position, float angle)
    {
        ImageComp.rectTransform.anchoredPosition = position;
        ImageComp.rectTransform.localEulerAngles = new Vector3(0, 0, angle);
    }

    public RectTransform RectTransf
    {
        get
        {
            return ImageComp.rectTransform;
        }
    }
    /// <summary>
    /// Find the position of logical control element on controller image, using the map xml file
    /// </summary>
    /// <param name="id">                   Element controller identifier, like AXIS or BUTTON2                          </param>
    /// <param name="order">                Order in case there are several elements of same type                        </param>
    /// <param name="horizontallyMirrored"> Invert calculated X coordinate symmetrically will all other elements         </param>
    /// <param name="verticallyMirrored">   Invert calculated Y coordinate symmetrically will all other elements         </param>
    /// <returns>                           position of element, or (-1,-1) if reference position, screen center, is used</returns>
    public Vector2 GetComputedPosition(string id, int order, bool horizontallyMirrored = false, bool verticallyMirrored = false)
    {
        float outX, outY;
        // Map coordinates are treated as fractions of the image size, measured from its top left.
        Map.GetElementPosition(id, order, out outX, out outY);

		// -1, -1 mean treat element as being the reference point (screen center)
		if (outX < 0f)
        {
            return kInvalidPosition;
        }

        // Compute matching position according to image state
        float w = RectTransf.rect.width;
        float h = RectTransf.rect.height;
        // Result is relative to the rect center. Example: w = 200, outX = 0.25 gives -100 + 50 =
        // -50.
        float x = -w/2f + (w * outX);
        // Invert y: The map file coordinates are from top left and we work in bottom left in controller images.
        float y = h/2f - (h * outY);

        // With preserveAspect the sprite is letterboxed inside the rect, so one axis is drawn
        // smaller than the rect. Example: a 400x100 rect with sprite aspect 2 gives RectAspect 4 >
        // 2, a drawn width of 100*2 = 200, and X spanning -100..100 instead of -200..200.
        if (ImageComp.preserveAspect)
        {
            float aspect = SpriteAspect;
            if (RectAspect > aspect)
            {
                // Width has been affected by aspect correction. Compute it back and apply it to x position.
                w = RectTransf.rect.height * aspect;
                x = -w / 2f + (w * outX);
            }
            else
            {
                // Height has been affected by aspect correction. Compute it back and apply it to y position.
                h = RectTransf.rect.width * (1f / aspect);
                // Invert y: The map file coordinates are from top left and we work in bottom left in controller images.
                y = h / 2f - (h * outY);
            }
        }

        // Positions are center-relative, so negating mirrors about the image center.
        int horizontal = horizontallyMirrored ? -1 : 1;
        int vertical = verticallyMirrored ? -1 : 1;

        return new Vector2(x * horizontal, y * vertical);
    }

    /// <summary>
    /// Get the map coordinates of a control from the file directly
    /// </summary>
    /// <param name="id">                   Element controller identifier, like AXIS or BUTTON2                          </param>
    /// <param name="order">                Order in case there are several elements of same type                        </param>
    /// <returns>                           position of element, or (-1, -1) if reference position, screen center, is used</returns>
    public Vector2 GetMapCoordinates(string id, int order = -1)
    {
        float outX, outY;
        // Raw map values, without rect scaling, Y inversion or the reference-point check.
        Map.GetElementPosition(id, order, out outX, out outY);

        return new Vector2(outX, outY);
    }

    /// <summary>
    /// Find the rotation of logical control element, using the map xml file
    /// </summary>
    /// <param name="id">                   Element controller identifier, like AXIS or BUTTON2             </param>
    /// <param name="order">                Order in case there are several elements of same type            </param>
    /// <returns>                           angle of element, in degrees. 0 degrees if not found            </returns>
    public float GetComputedRotation(string id, int order)
    {
        ImageMapElement element;
        Map.GetElement(id, order, out element);
        // The xml Y is inverted form the image map.
        return 360f - element.angle;
    }

    /// <summary>
    /// Tries to setup image to be able to match map coordinates.
    /// </summary>
    private void PrepareImage()
    {
        // RequireComponent normally guarantees an Image; adding one is only a fallback.
        ImageComp = GetComponent<Image>();
        if (ImageComp == null)
        {
            ImageComp = gameObject.AddComponent<Image>();
        }

        if (IsSubmap)
        {
            ImageComp.rectTransform.anchoredPosition = Vector2.zero;    // Doing this here is still better than in prefab
        }

        ImageComp.sprite = Sprite;
        // Forced on here, so GetComputedPosition always takes the aspect-correction branch for
        // images prepared by Setup.
        ImageComp.preserveAspect = true;
    }
}
