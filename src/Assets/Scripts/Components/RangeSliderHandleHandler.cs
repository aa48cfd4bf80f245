/*
 * Drives one handle of a two-handle range slider, dragged horizontally in world space between the
 * slider bounds and the other handle. Callers see positions as percentages of the bound-to-bound
 * width, set by Initialize and read back by GetPosition. Every drag event goes through MoveHandle,
 * which clamps, keeps a minimum selection width and then notifies the delegate.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RangeSliderHandleHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{

	RectTransform rTransf;
	public Transform otherHandleTransf;
	public Transform sliderLeftBoundTransf, sliderRightBoundTransf;
    public bool isLeftHandle = false;
    float minDistancePercentage;

    IRangeSliderHandle changeDelegate;
	// Use this for initialization
	void Awake () {
		rTransf = GetComponent<RectTransform>();
	}

	public void Initialize(IRangeSliderHandle changeDelegate, float minimumSelectionPercentage, float startPosPercentage = -1)
	{
        this.changeDelegate = changeDelegate;
        this.minDistancePercentage = minimumSelectionPercentage;
        
        float xpos;
        // A start of -1 puts the handle on its own bound. Otherwise the percentage maps linearly:
        // bounds at x 0 and 200 with 25 give x 50.
        if(startPosPercentage == -1)
        {
            xpos = isLeftHandle ? sliderLeftBoundTransf.position.x : sliderRightBoundTransf.position.x;
        }
        else
        {
            xpos = sliderLeftBoundTransf.position.x + (startPosPercentage * TotalSize / 100);
        }

        transform.position = new Vector3(xpos, transform.position.y, transform.position.z);
	}

    public float GetPosition()
    {
        // This is the inverse of the mapping in Initialize: x 50 on bounds 0 to 200 reads back as
        // 25.
        return (transform.position.x - sliderLeftBoundTransf.position.x) * 100 / TotalSize;
    }

    #region Implementing IDrag handler
    private float SelectionSize
    {
        get
        {
            // Distance to the other handle, signed so it stays positive while the handles are in
            // order.
            return (otherHandleTransf.position.x - transform.position.x) * (isLeftHandle ? 1 : -1);
        }
    }
    private float TotalSize
    {
        get
        {
            return sliderRightBoundTransf.position.x - sliderLeftBoundTransf.position.x;
        }
    }
    /// <summary>
    /// The other handle acts as a limit, so the two handles cannot cross.
    /// </summary>
    private Transform LeftLimitTransf
    {
        get
        {
            return isLeftHandle ? sliderLeftBoundTransf : otherHandleTransf;
        }
    }
    private Transform RightLimitTransf
    {
        get
        {
            return isLeftHandle ? otherHandleTransf : sliderRightBoundTransf;
        }
    }
    void MoveHandle(PointerEventData data)
    {
        Vector3 globalMousePos;
        // If the pointer cannot be projected onto the handle's plane, the handle stays put and the
        // delegate is not notified.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rTransf, data.position, data.pressEventCamera, out globalMousePos))
        {
            float xMouse = globalMousePos.x;

            // Clamp it between limits
            xMouse = Mathf.Clamp(xMouse, LeftLimitTransf.position.x, RightLimitTransf.position.x);

            float minDistance = TotalSize * minDistancePercentage / 100;
            int mult = isLeftHandle ? 1 : -1;
            float movedDistance = (xMouse - transform.position.x) * mult;
            float selectionSize = SelectionSize;

            // Fix selection size under min
            if (selectionSize - movedDistance < minDistance)
            {
                // Example: width 200 and a 10% minimum give 20. With the left handle at 50, the
                // other at 150 and the mouse at 140, the move of 90 would leave 10, so x becomes
                // 50 + 80 = 130.
                xMouse = transform.position.x + (selectionSize - minDistance) * mult;
            }
            Vector3 newPos = new Vector3(xMouse, transform.position.y, transform.position.z);
            transform.position = newPos;

            if (changeDelegate != null)
            {
                changeDelegate.DidChangeValue();
            }
        }
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        MoveHandle(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        MoveHandle(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        MoveHandle(eventData);
    }
    #endregion
}
