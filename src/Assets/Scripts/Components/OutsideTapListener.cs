using UnityEngine;
using UnityEngine.Events;

public class OutsideTapListener : MonoBehaviour
{
    /// <summary>
    /// The action to call when a tap occurs outside
    /// </summary>
    public UnityEvent outsideTapCallback;
    /// <summary>
    /// The canvas this object lives in
    /// </summary>
    public Canvas targetCanvas;
    /// <summary>
    /// An array of elements who should not consider a tap as outside tap
    /// </summary>
    public RectTransform[] targetRTransf;

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            CheckIfOutside();
        }
    }

    /// <summary>
    /// Check if the press occurred inside the target transf rect. If not, call the callback action.
    /// </summary>
    private void CheckIfOutside()
    {
        Camera cam = targetCanvas?.renderMode == RenderMode.ScreenSpaceOverlay ? null : Camera.main;
        
        bool pressedInside = false;

        for(int i=0; i<targetRTransf?.Length; i++)
        {
            if(RectTransformUtility.RectangleContainsScreenPoint(targetRTransf[i], Input.mousePosition, cam))
            {
                pressedInside = true;
                break;
            }
        }

        if(!pressedInside)
        {
            outsideTapCallback?.Invoke();
        }
    }
}
