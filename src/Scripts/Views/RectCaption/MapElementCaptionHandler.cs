using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component interfacing with a map element, offering a translucent image showing current logical value, and helper lines
/// reticulating as the device is positioned on one surface (fingerpad, touch physical controls) while the other is 
/// totally abstract.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MapElementCaptionHandler : MonoBehaviour
{
    /// <summary>
    /// Defaults only; Setup overwrites both.
    /// </summary>
    public ControllerButtonType physicalControl = ControllerButtonType.Unknown;
    public ControllerButtonType logicalControl = ControllerButtonType.Unknown;

    public Image controlImage;              // ... where we draw the icon representing the control this script concerns

    // Styles for the connecting lines according to the state of the current state of the element
    public Color normalColor = Color.gray;
    public Color highlightColor = Color.blue;
    public Color fadedColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);
    public Vector3 normalLineScale = Vector3.one;
    public Vector3 highlightLineScale = new Vector3(1f, 1.2f, 1f); 

    public GameObject highlightGO;          // ... highlight FX, when displayed logical control is touched on device

    Image[] lineImages;                     // ... lines between the screen image and the corresponding physical control

    CaptionLineStyle lineStyle;             // ... style of captioning lines on controller image. Either 'mapped' or 'faded'

    public void Setup(ControllerButtonType physicalControl, ControllerButtonType logicalControl, CaptionLineStyle lineStyle)
    {
        this.physicalControl = physicalControl;
        this.logicalControl = logicalControl;
        this.lineStyle = lineStyle;

        // Every element starts unhighlighted. RefreshUI needs controlImage assigned and
        // ImagesManager.instance present.
        UpdateHighlightState(false);
        RefreshUI();
    }

    public void UpdateHighlightState(bool highlighted)
    {
        highlightGO.SetActive(highlighted);
        // lineImages is null until the first DrawConnectLine; the null-conditional comparison is
        // then false and the loop is skipped.
        for (int i = 0; lineImages?.Length > i; i++)
        {
            if (lineImages[i] != null)
            {
                UpdateLineStyle(lineImages[i], highlighted);
                // The default highlight scale stretches Y by 1.2. Each line's height is its
                // thickness, so highlighted lines become 20% thicker.
                lineImages[i].transform.localScale = highlighted ? highlightLineScale : normalLineScale;
            }
        }
    }

    /// <summary>
    /// Refresh the status to adapt to center mapping mode : re-place the screen image and draw lines
    /// </summary>
    /// <param name="displayPosition">        Position of logical controller on screen                  </param>
    /// <param name="originPosition">         Center of controller device                               </param>
    public void RefreshPosition(Vector2 displayPosition, Vector2 originPosition)
    {
        // Moves the caption first, then rebuilds the lines from the same two positions.
        GetRectTransf().anchoredPosition = displayPosition;
        DrawConnectLine(displayPosition, originPosition);
    }

    /// <summary>
    /// Falls back to this object's RectTransform, which RequireComponent guarantees.
    /// </summary>
    public RectTransform GetRectTransf()
    {
        if (controlImage != null)
        {
            return controlImage.rectTransform;
        }
        else
        {
            return GetComponent<RectTransform>();
        }
    }

    public Vector2 CurrentPosition()
    {
        RectTransform rt = GetRectTransf();
        return rt == null ? Vector2.zero : rt.anchoredPosition;
    }

    /// <summary>
    /// Update image corresponding to decal with the icon matching the logical control related to this structure.
    /// </summary>
    void RefreshUI()
    {
        Sprite image = ImagesManager.instance.GetControlIconCaption(logicalControl);
        controlImage.sprite = image;
    }

    /// <summary>
    /// Draw an image between two points to make it look like a line. (WARNING : Coordinates are from bottom left)
    /// </summary>
    /// <param name="displayPosition">         Position of logical controller on screen                  </param>
    /// <param name="originPosition">          Center of controller device                               </param>
    void DrawConnectLine(Vector2 displayPosition, Vector2 originPosition)
    {
        // Gaps are three quarters of the caption size, keeping line ends off the icon. Example: a
        // 40x40 caption gives a gap of 30.
        float w = GetRectTransf().sizeDelta.x;
        float h = GetRectTransf().sizeDelta.y;
        float vdxGap = w * 0.75f;
        float vdyGap = h * 0.75f;

        // Tolerances are the caption's own width and height.
        bool hasXCloseValues = Utils.ComputationUtils.AreInVicinity(displayPosition.x, originPosition.x, w);
        bool hasYCloseValues = !Utils.ComputationUtils.AreInVicinity(displayPosition.y, originPosition.y, h);

        // Create a path connecting the display image to the related device control
        Vector2 moveSource = originPosition - displayPosition;
        int xGapDirection = displayPosition.x > originPosition.x ? 1 : -1;
        int yGapDirection = displayPosition.y > originPosition.y ? 1 : -1;

        // Zeroed directions remove every horizontal and vertical gap offset, so the points are
        // used as computed.
        if (hasXCloseValues)
        {
            xGapDirection = 0;
            yGapDirection = 0;
        }

        Vector2 destination = Vector2.zero;
        // True when the horizontal separation dominates; that axis receives the gap at the caption
        // end.
        bool isMoveDirectionX = Mathf.Abs((destination.x - moveSource.x)) > Mathf.Abs((destination.y - moveSource.y));

        float firstXGap = hasYCloseValues ? 0f : vdxGap * xGapDirection;
        float firstYGap = hasYCloseValues ? vdyGap * yGapDirection : displayPosition.y - originPosition.y;
        moveSource = new Vector2(moveSource.x + firstXGap, moveSource.y + firstYGap);
        if (isMoveDirectionX)
        {
            destination = new Vector2(destination.x - vdxGap * xGapDirection, destination.y);
        }
        else
        {
            destination = new Vector2(destination.x, destination.y - vdyGap * yGapDirection);
        }

        Vector2[] vectors;
        int fullLinesCount;
        Image[] oldLineImages = lineImages;
        if (hasYCloseValues && !hasXCloseValues)
        {
            // Broken line with an intermediate point
            Vector2 verticalOffset;
            if (isMoveDirectionX)
            {
                verticalOffset = new Vector2(moveSource.x + (vdxGap * xGapDirection), destination.y);
            }
            else
            {
                verticalOffset = new Vector2(moveSource.x, destination.y - (vdyGap * yGapDirection));
            }
            vectors = new Vector2[] { moveSource, verticalOffset, destination };
            // CeilToInt(n / 2): 3 points keep 2 old images, 2 points keep 1.
            fullLinesCount = Mathf.CeilToInt(vectors.Length / 2f);
        }
        else if (hasXCloseValues)
        {
            // Draw only the vertical part of the line (from screen to the control). Useful for touchpads, etc.
            var gap = moveSource.y > destination.y ? vdyGap : -vdyGap;
            vectors = new Vector2[] {
                    moveSource + new Vector2(0f, -gap),
                    destination + new Vector2(0f, gap)
                    };
            fullLinesCount = Mathf.CeilToInt(vectors.Length / 2f);
        }
        else
        {
            // Standard, the whole line
            vectors = new Vector2[] { moveSource, destination };
            fullLinesCount = Mathf.CeilToInt(vectors.Length / 2f);
        }

        // Grow or shrink arrays according to vector count
        lineImages = new Image[vectors.Length];
        // Old images up to fullLinesCount are reused and the rest destroyed, so repeated refreshes
        // do not pile up line objects.
        for (int i = 0; oldLineImages?.Length > i; ++i)
        {
            if (i < fullLinesCount)
            {
                lineImages[i] = oldLineImages[i];
            }
            else
            {
                Destroy(oldLineImages[i]?.gameObject);
            }
        }

        // At this point, lineImages is "framed" and contains our preferred count of elements.
        // We just need to refresh each element.
        for (int i = 0; i < vectors.Length - 1; ++i)
        {
            Vector2 a = vectors[i];
            Vector2 b = vectors[i + 1];

            Vector2 midPoint = new Vector2((a.x + b.x) / 2f, (a.y + b.y) / 2f);
            // Slots left empty by the copy above get a new image here.
            Image img = lineImages?[i];
            if (img == null)
            {
                img = CreateNewLineImage();
                lineImages[i] = img;
            }
            UpdateLineStyle(img, false);

            float dist = Vector2.Distance(a, b);
            img.rectTransform.anchoredPosition = midPoint;
            // The image is stretched along its X axis to the segment length, 2 units thick, then
            // rotated from +X toward b - a.
            img.rectTransform.sizeDelta = new Vector2(dist, 2);
            img.rectTransform.rotation = Quaternion.FromToRotation(Vector3.right, new Vector3(b.x, b.y, 0) - new Vector3(a.x, a.y, 0));
        }
    }

    Image CreateNewLineImage()
    {
        Image lineImage = (new GameObject()).AddComponent<Image>();
        lineImage.transform.SetParent(transform);           // Doing that first resets scale. Weird Unity behaviour
        lineImage.transform.localScale = normalLineScale;
        lineImage.transform.rotation = Quaternion.identity;
        lineImage.name = "CaptionLine";
        return lineImage;
    }

    void UpdateLineStyle(Image line, bool highlighted)
    {
        if (highlighted)
        {
            line.color = highlightColor;
        }
        else
        {
            // When not highlighted, mapped lines use normalColor and every other style uses
            // fadedColor.
            line.color = lineStyle == CaptionLineStyle.kMappedLine ? normalColor : fadedColor;
        }
    }
}
