/*
 * Scrolls a content RectTransform inside a viewport along one axis. The mouse wheel scrolls it
 * while the pointer hovers the element. Scrolling also runs continuously from the StartScroll
 * calls, through a coroutine, until StopScrolling is called. Every move goes through ScrollBy,
 * which clamps the anchored position between 0 and the content size minus the viewport size.
 */
using System.Collections;
using UnityEngine;

public class ScrollablePanelHandler : MonoBehaviour
{
    public float scrollSpeed = 1.0f;
    public RectTransform viewportTransf = null;
    public RectTransform scrollTransf = null;
    public AnimationDirection scrollAxe = AnimationDirection.Vertical;

    Vector3 scrollDistance = Vector3.zero;

    bool isScrolling = false;
    bool canScrollByMouse = false;

    /// <summary>
    /// Multipliers of scrollSpeed. The explicit speed is in units per second because it is scaled
    /// by deltaTime; the wheel speed is applied per wheel step, each frame.
    /// </summary>
    float explicitScrollSpeedFix = 240;
    float mouseScrollSpeedFix = 24;

    /// <summary>
    /// Checked in ScrollBy, so a running scroll coroutine keeps looping but moves nothing while
    /// this is false.
    /// </summary>
    public bool scrollEnabled = true;

    void Update()
    {
        if(canScrollByMouse && scrollEnabled && Input.mouseScrollDelta != Vector2.zero)
        {
            // Only the axis set in scrollAxe gets a non-zero factor.
            int directionXValue = (scrollAxe == AnimationDirection.Horizontal ? 1 : 0);
            int directionYValue = (scrollAxe == AnimationDirection.Vertical ? 1 : 0);

            float deltaX = directionXValue * MouseSpeed * Input.mouseScrollDelta.x;
            // Wheel y is negated, so at scrollSpeed 1 a wheel delta of 1 moves the content by -24
            // on y.
            float deltaY = directionYValue * MouseSpeed * Input.mouseScrollDelta.y * -1;
            scrollDistance = new Vector3(deltaX, deltaY, 0);

            ScrollBy(scrollDistance);
        }
    }

    public void StartScrollUp()
    {
        StartScrolling(true);
    }

    public void StartScrollDown()
    {
        StartScrolling(false);
    }

    public void StartScrolling(bool scrollUp)
    {
        if (scrollTransf == null)
        {
            Debug.LogWarning("Warning : null target RectTransform");
            return;
        }

        // At scrollSpeed 1, this gives ±240 units per second on the chosen axis.
        int scrollFactor = scrollUp ? 1 : -1;
        int directionXValue = (scrollAxe == AnimationDirection.Horizontal ? 1 : 0);
        int directionYValue = (scrollAxe == AnimationDirection.Vertical ? 1 : 0);

        float deltaX = directionXValue * ExplicitSpeed * scrollFactor;
        float deltaY = directionYValue * ExplicitSpeed * scrollFactor;
        scrollDistance = new Vector3(deltaX, deltaY, 0);

        // When a scroll is already running, only scrollDistance changes; the coroutine reads it
        // every frame.
        if (!isScrolling)
        {
            // Started by name so that StopCoroutine("Scroll") can stop it; Unity stops a coroutine
            // by name only when it was started by name.
            StartCoroutine("Scroll");
        }
    }

    public void StopScrolling()
    {
        StopCoroutine("Scroll");
        // The stopped coroutine never leaves its loop on its own, so the flag is reset here to let
        // the next start launch a new one.
        isScrolling = false;
    }

    IEnumerator Scroll()
    {
        isScrolling = true;

        while (isScrolling)
        {
            ScrollBy(scrollDistance * Time.deltaTime);
            yield return null;
        }
    }

    void ScrollBy(Vector3 deltaDistance)
    {
        if (!scrollEnabled)
            return;

        Vector3 currentPosition = scrollTransf.anchoredPosition3D;
        Vector3 futurePosition = currentPosition + deltaDistance;

        // For example, content 800 high in a viewport 300 high limits y to 0..500. X is limited
        // the same way with widths.
        float clampedX = Mathf.Clamp(futurePosition.x, LeftLimit, RightLimit);
        float clampedY = Mathf.Clamp(futurePosition.y, TopLimit, BottomLimit);
        Vector3 clampedPosition = new Vector3(clampedX, clampedY, futurePosition.z);

        scrollTransf.anchoredPosition3D = clampedPosition;
    }

    float ExplicitSpeed
    {
        get
        {
            return scrollSpeed * explicitScrollSpeedFix;
        }
    }

    float MouseSpeed
    {
        get
        {
            return scrollSpeed * mouseScrollSpeedFix;
        }
    }

    float LeftLimit
    {
        get
        {
            return 0;
        }
    }

    float RightLimit
    {
        get
        {
            return scrollTransf.rect.width - viewportTransf.rect.width;
        }
    }

    float TopLimit
    {
        get
        {
            return 0;
        }
    }

    float BottomLimit
    {
        get
        {
            return scrollTransf.rect.height - viewportTransf.rect.height;
        }
    }
    /// <summary>
    /// Hover state gates wheel scrolling in Update.
    /// </summary>
    public void OnHoverElementEnter()
    {
        canScrollByMouse = true;
    }

    public void OnHoverElementExit()
    {
        canScrollByMouse = false;
    }
}
