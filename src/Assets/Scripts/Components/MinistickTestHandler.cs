using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Class that controlls how the geometry of the view is shown
/// </summary>
public class MinistickTestHandler : MonoBehaviour
{
    /// <summary>
    /// Referencing the test zone boundaries
    /// </summary>
    public RectTransform testRectRTransf;

    /// <summary>
    /// Referencing the point to be displayed
    /// </summary>
    public RectTransform testPointRTransf;

    /// <summary>
    /// Physical range limits of the stick
    /// </summary>
    private int lowerStickLimit;
    private int upperStickLimit;

    /// <summary>
    /// Style considered for moving the stick
    /// </summary>
    private MinistickTestStyle testStyle;
    /// <summary>
    /// Sensitivity returned to the main function
    /// </summary>
    private GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY ministickSensitivity;
    /// <summary>
    /// DS4Mode returned to the main function
    /// </summary>
    private GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE ministickDS4Mode;
    /// <summary>
    /// Flag specifying weather or not the changes are made or not
    /// </summary>
    public bool changesSuffered = false;
    /// <summary>
    /// Specifying the response style once the square deadzone the button is pressed
    /// </summary>
    public UnityEngine.UI.Toggle squareDeadzone;

    /// <summary>
    /// Test component init
    /// </summary>
    public void Setup(int lowerStickLimit, 
        int upperStickLimit,
        GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY ministickSensitivity,
        GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE ministickDS4Mode,
        MinistickTestStyle testStyle = MinistickTestStyle.FreeStyle)
    {
        // If either transform is missing, the component is disabled and the object hidden before
        // anything is stored. UpdatePointPosition then always returns early.
        if (testRectRTransf == null || testPointRTransf == null)
        {
            this.enabled = false;
            this.gameObject.SetActive(false);
            return;
        }

        // Clearing first keeps repeated Setup calls from stacking one more handler each time.
        // Listeners added in the inspector are not removed by this.
        squareDeadzone.onValueChanged.RemoveAllListeners();
        squareDeadzone.onValueChanged.AddListener(delegate {
            onSquareDeadzoneButtonPressed();
        });

        // Layout adjustment of the toggle image for Spanish

        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            Image btnImg = squareDeadzone.image;
            btnImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(115, -10);
            squareDeadzone.image = btnImg;
        }
        squareDeadzone.GetComponentInChildren<Text>().text = LocalizationManager.GetLocalizedValue("SQUARE");

        // These fields must be stored before the first draw below, because both drawing styles
        // read them.
        this.testStyle = testStyle;
        this.lowerStickLimit = lowerStickLimit;
        this.upperStickLimit = upperStickLimit;
        this.ministickSensitivity = ministickSensitivity;
        this.ministickDS4Mode = ministickDS4Mode;
        // Stick value (0,0) is the initial point. In FreeStyle it lands at the rect origin only
        // when lowerStickLimit is 0.
        UpdatePointPosition(0, 0);
    }

    /// <summary>
    /// Update Point position
    /// </summary>
    public void UpdatePointPosition(int x_Stick_Pos, int y_Stick_Pos)
    {
        // Also covers the case where Setup disabled the component because a transform was missing.
        if (!this.gameObject.activeSelf || !this.enabled)
            return;

        // Any other style value draws nothing.
        switch (testStyle)
        {
            case MinistickTestStyle.FreeStyle:
                UpdateFreePosition(x_Stick_Pos, y_Stick_Pos);
                break;

            case MinistickTestStyle.CurveRepresentation:
                UpdateCurvePosition(x_Stick_Pos, y_Stick_Pos);
                break;
        }
    }

    /// <summary>
    /// Called when the ministick has been modified
    /// </summary>
    public void UpdateMinistickModificationSuffered(bool modified = false)
    {
        // Called with no argument, this clears the flag.
        changesSuffered = modified;
    }

    public GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY ReturnSensitivity()
    {
        return ministickSensitivity;
    }
    public GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE ReturnDS4Mode()
    {
        return ministickDS4Mode;
    }
    #region Free Style
    /// <summary>
    /// Updates the position of the diplayed point on the test rect
    /// </summary>
    private void UpdateFreePosition(int x_Stick_Pos, int y_Stick_Pos)
    {
        // Both axes share one range, and the two limits must differ. Values outside the range are
        // not clamped. Example: limits 0 and 255, stick x 51 gives 0.2, so the point sits at 20%
        // of the rect width.
        float rect_width = upperStickLimit - lowerStickLimit;
        float x_scaled = (x_Stick_Pos - lowerStickLimit) / rect_width;
        float y_scaled = (y_Stick_Pos - lowerStickLimit) / rect_width;

        testPointRTransf.anchoredPosition = new Vector2(testRectRTransf.rect.width * x_scaled,
                                                        testRectRTransf.rect.height * y_scaled);
    }
    #endregion

    #region Curve Representation 
    /// <summary>
    /// Updates the position of the diplayed point on the test rect
    /// </summary>
    private void UpdateCurvePosition(int x_Stick_Pos, int y_Stick_Pos)
    {
        Vector2 xcenter = Vector2.zero;
            
        Vector2 xpos = new Vector2(x_Stick_Pos, y_Stick_Pos);

        //compute max point given the sens, which is different for x, y 
        float max_x, max_y;
        // The returned maximum depends on the stick direction and on the current sensitivity and
        // DS4 mode.
        MinistickUtils.ComputeDirectionMaxPoint(x_Stick_Pos, y_Stick_Pos, ministickSensitivity, ministickDS4Mode, out max_x, out max_y);

        Vector2 xmaxptinit = new Vector2(max_x, max_y);

        float distmax = Vector2.Distance(xcenter, xmaxptinit);
        float distpt = Vector2.Distance(xcenter, xpos);

        // Only the distance is kept, not the direction. Example: stick (30,40) is 50 from the
        // centre, and a max point 100 away gives a ratio of 0.5.
        float ptratio = distpt / distmax;

        Vector2 xmaxpt = new Vector2(testRectRTransf.rect.width, testRectRTransf.rect.height);

        // The point always moves along the rect diagonal from the origin. A ratio of 0.5 places it
        // at (width/2, height/2).
        Vector2 xdir = (xmaxpt - Vector2.zero).normalized;
        float maxdist = Vector2.Distance(Vector2.zero, xmaxpt);

        // The cap keeps the point from going past the rect's far corner.
        ptratio = Mathf.Min(ptratio, 1.0f);
        Vector2 finalpt = xdir * ptratio * maxdist;

        testPointRTransf.anchoredPosition = finalpt;
    }
    #endregion

    #region Squared Zone
    /// <summary>
    /// DS4 mode is ON in both branches, and only the sensitivity follows the toggle.
    /// changesSuffered is not touched here.
    /// </summary>
    private void onSquareDeadzoneButtonPressed()
    {
        if(squareDeadzone.isOn)
        {
            ministickSensitivity = GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH;
            ministickDS4Mode = GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON;
            Debug.Log("Dev Status on " + squareDeadzone.isOn.ToString());
        }
        else
        {
            ministickSensitivity = GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_STANDARD;
            ministickDS4Mode = GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON;
            Debug.Log("Dev Status off" + squareDeadzone.isOn.ToString());
        }
    }
        #endregion
    }
