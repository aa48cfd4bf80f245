/*
 * Detects hover by polling the mouse position each frame rather than through pointer events. It
 * fires HoverEnterEvent or HoverExitEvent only when isOverElement flips, not on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomHoverUIElement : MonoBehaviour {

    public UnityEngine.Events.UnityEvent HoverEnterEvent;
    public UnityEngine.Events.UnityEvent HoverExitEvent;
    public Canvas targetCanvas;
    public RectTransform [] targetRTransf;

    /// <summary>
    /// Last frame's result; events fire only when this changes.
    /// </summary>
    private bool isOverElement;

	// Update is called once per frame
	void Update ()
    {
        if (this.gameObject.activeSelf)
        {
            CheckIfOver();
        }
	}

    void CheckIfOver()
    {
        var canvas = this.targetCanvas;
        // RectangleContainsScreenPoint expects a null camera for Screen Space Overlay canvases.
        // Other modes, and a missing canvas, use Camera.main.
        Camera camera = canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : Camera.main;
        bool isOver = false;
        for (int i = 0; i < targetRTransf.Length; i++)
        {
            // The pointer counts as over the element if any one of the rects contains it.
            if (RectTransformUtility.RectangleContainsScreenPoint(targetRTransf [i], Input.mousePosition, camera))
            {
                isOver = true;
                break;
            }
        }
        if (isOver && !isOverElement)
        {
            this.isOverElement = true;
            if (this.HoverEnterEvent != null)
                this.HoverEnterEvent.Invoke ();
        } else if (!isOver && this.isOverElement)
        {
            this.isOverElement = false;
            if (this.HoverExitEvent != null)
                this.HoverExitEvent.Invoke ();
        }
    }
}
