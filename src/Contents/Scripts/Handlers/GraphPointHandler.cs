/*
 * Makes one graph point draggable. A press records the offset between the point and the pointer.
 * While the pointer stays down, Update converts the mouse position into the parent's local space
 * each frame. It adds that offset and hands the result to PointDelegate, which sets the final
 * position. Setup must run first, because it supplies the ID and the delegate used during drags.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Handles a single graph point
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class GraphPointHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region UI fields

    public RectTransform rTransf;
    public GameObject jointImage;
    public GameObject bgImage;
    public RectTransform imageTouchTarget;
    public Text labelText;

    #endregion

    #region Fields

    private bool isPointerDown = false;
    /// <summary>
    /// Keeps the grabbed spot under the pointer during a drag, and is reset to zero on release.
    /// </summary>
    private Vector2 currentPointerOffset;

    #endregion

    #region Properties

    public int PointID { get; private set; }

    public bool IsMovable { get; private set; }

    public IGraphPoint PointDelegate { get; private set; }

    #endregion

    #region Monobehaviour

    void Update()
    {
        if (isPointerDown)
        {
            MovePoint(Input.mousePosition);
        }
    }

    #endregion

    #region Public Methods

    public void Setup(int pointIDParam, bool isMovableParam, string label, IGraphPoint pointDelegateParam)
    {
        PointID = pointIDParam;
        IsMovable = isMovableParam;
        PointDelegate = pointDelegateParam;
        // The background follows the touch target, so both are hidden for fixed points.
        imageTouchTarget.gameObject.SetActive(IsMovable);
        bgImage.SetActive(imageTouchTarget.gameObject.activeSelf);
        UpdateLabel(label);
    }

    public void UpdateJointVisibility(bool visible)
    {
        jointImage.gameObject.SetActive(visible);
    }

    public void SetupIncreasedTouchArea(float left, float top, float right, float bottom)
    {
        // Negative offsetMin pushes the left and bottom edges outward, and offsetMax pushes the
        // right and top edges. Example: passing 10 for every side extends the target 10 units
        // beyond its anchored rect on each side.
        imageTouchTarget.offsetMin = new Vector2(-left, -bottom);
        imageTouchTarget.offsetMax = new Vector2(right, top);
    }

    #endregion

    #region Public Computed Properties

    public Vector2 GraphPosition
    {
        get => rTransf.anchoredPosition;
        set => rTransf.anchoredPosition = value;
    }

    public Vector3 GlobalPosition => transform.position;

    public bool IsJointVisible => jointImage.gameObject.activeSelf;

    #endregion

    public void UpdateLabel(string labelString)
    {
        // Null or empty text hides the label, because null?.Length > 0 is false.
        labelText.gameObject.SetActive(labelString?.Length > 0);
        labelText.text = labelString;
    }

    #region Private Methods

    private void MovePoint(Vector2 mousePosition)
    {
        Vector2 localPoint;
        // A null camera suits a screen-space overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rTransf.parent.GetComponent<RectTransform>(),
            mousePosition,
            null,
            out localPoint);

        localPoint += currentPointerOffset;
        // The delegate may clamp or ignore the position. The handler does not move itself.
        PointDelegate.UpdatePositionOnDrag(PointID, ref localPoint);
    }

    #endregion
    
    #region Overrides


    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 localPointOnMouseDown;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rTransf.parent.GetComponent<RectTransform>(),
            eventData.position,
            null,
            out localPointOnMouseDown);
        // Example: a point at (100,50) pressed at (95,48) gives an offset of (5,2), so the point
        // does not jump to the pointer.
        currentPointerOffset = rTransf.anchoredPosition - localPointOnMouseDown;
        isPointerDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
        currentPointerOffset = Vector2.zero;
    }

    #endregion
}
