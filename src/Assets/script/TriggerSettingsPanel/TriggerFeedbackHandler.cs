using UnityEngine;

/// <summary>
/// Manage behavior of Gauge preview responding to changes on active zone
/// </summary>
public class TriggerFeedbackHandler : MonoBehaviour
{
    /// <summary>
    /// Both limits are converted through the arc and written to the shaders as _Top/_Bottom on a
    /// 0..1 container scale.
    /// </summary>
    public Material activeZoneMat;
    public Material pressZoneMat;

    public RectTransform arcStartPoint;     // SDK value 1.0
    public RectTransform arcEndPoint;       // SDK value 0.0
    public RectTransform arcControlPoint;
    
    /// <summary>
    /// Both are 1 minus the container ratio, so they are measured from the end point's height.
    /// </summary>
    float activeTop;                        // value between 0 and 1
    float activeBottom;                     // value between 0 and 1

    float sdkLowerLimit;
    float sdkUpperLimit;

    Vector2 circleOrigin;
    float circleRadius;
    float startAngle;
    float endAngle;

    /// <summary>
    /// Set once; the arc is not recomputed, so moving the three points afterwards has no effect.
    /// </summary>
    bool isCircleComputed;
    float lastPressVal;

    void Awake()
    {
        // ComputeArcCircle reads all three points, so without them the component turns itself off.
        if (arcStartPoint == null || arcEndPoint == null || arcControlPoint == null)
        {
            gameObject.SetActive (false);
            enabled = false;
            return;
        }

        lastPressVal = 0;

        if (!isCircleComputed)
        {
            ComputeArcCircle(); 
        }
    }

    public void PrepareForDisplay()
    {
        lastPressVal = 0;
    }

    /// <summary>
    /// Update the left and right limit of active zone
    /// </summary>
    /// <param name="lower">Range: SDK_MIN --> SDK_MAX</param>
    /// <param name="upper">Range: SDK_MIN --> SDK_MAX</param>
    public void RefreshActiveZone(float lower, float upper)
    {
        // Ensure we have computed the arc drawing
        if (!isCircleComputed)
        {
            // May be called before Awake, so the arc is computed lazily here too.
            ComputeArcCircle();
        }

        sdkLowerLimit = lower;
        sdkUpperLimit = upper;

        // The inversion puts the upper limit on _Bottom and the lower limit on _Top.
        activeBottom = 1.0f - ConvertSDKToContainer (upper);
        activeTop = 1.0f - ConvertSDKToContainer(lower);
        
        activeZoneMat.SetFloat ("_Bottom", activeBottom);
        activeZoneMat.SetFloat ("_Top", activeTop);

        RefreshFeedbackGauge();
    }

    /// <summary>
    /// Update the bottom feedback gauge directly on pressure value change, range: 0 --> 1.0
    /// </summary>
    public void RefreshFeedbackPress(float pressVal)
    {
        lastPressVal = pressVal;
        RefreshFeedbackGauge();
    }

    /// <summary>
    /// Maps press 0..1 linearly into the active zone: lower 0.2, upper 0.6 and press 0.5 give 0.4.
    /// _Top stays at the zone's lower-limit edge, so the gauge fills from there.
    /// </summary>
    private void RefreshFeedbackGauge()
    {
        // Compute absolute target percent toward actived zone
        float targetPercent = (sdkUpperLimit - sdkLowerLimit) * lastPressVal;
        // Retreive absolute pressure value, range: SDK_MIN --> SDK_MAX
        float realPressVal = sdkLowerLimit + targetPercent;
        // Update feedback material
        float feedBackGaugeBot = 1.0f - ConvertSDKToContainer(realPressVal);
        pressZoneMat.SetFloat("_Bottom", feedBackGaugeBot);
        pressZoneMat.SetFloat("_Top", activeTop);
    }

    /// <summary>
    /// The centre is where the perpendicular bisectors of the chords start–control and control–end
    /// meet.
    /// </summary>
    private void ComputeArcCircle()
    {
        Vector2 startPoint = arcStartPoint.anchoredPosition;
        Vector2 control = arcControlPoint.anchoredPosition;
        Vector2 endPoint =  arcEndPoint.anchoredPosition;

        // Middle points
        Vector2 p0 = (startPoint + control) / 2.0f;
        Vector2 p1 = (endPoint + control) / 2.0f;

        // Perps
        Vector2 startToControl = startPoint - control;
        // Rotating (x, y) to (y, -x) gives the chord's perpendicular.
        Vector2 perp0 = new Vector2(startToControl.y, -startToControl.x);
        Vector2 n0 = perp0.normalized;

        Vector2 controlToEnd = control - endPoint;
        Vector2 perp1 = new Vector2(controlToEnd.y, -controlToEnd.x);
        Vector2 n1 = perp1.normalized;

        // create second points to calculate intersection
        Vector2 p2 = p0 + n0 * 2.0f;
        Vector2 p3 = p1 + n1 * 2.0f;
        
        // Find circle center
        circleOrigin = GetIntersectionPoint(p0, p2, p1, p3);
        circleRadius = Vector2.Distance(circleOrigin, startPoint);

        // compute start and end angle
        startAngle = ComputeAngle(startPoint - circleOrigin);
        endAngle = ComputeAngle(endPoint - circleOrigin);

        isCircleComputed = true;
    }

    private float ConvertSDKToContainer(float sdkRatio)
    {
        Vector2 pos = ComputePosition(sdkRatio);

        return ConvertPosOnContainerRatio(pos);
    }

    /// <summary>
    /// Percentage 0 gives the start point and 1 the end point, along the shorter arc between them.
    /// </summary>
    private Vector2 ComputePosition(float percentage)
    {
        // Compute angle, we know the position rotate clockwise
        float angle;

        // compute the angle applay percentage to interpolate angle
        float d = startAngle - endAngle;
        // d is the clockwise sweep from start to end, wrapped into 0..360.
        if (d < 0)
        {
            d = 360 + d;
        }

        // Over 180° the shorter way is counterclockwise, so the angle grows. Start 150° and end
        // 30° give d 120, and 0.5 maps to 90°.
        if (d > 180.0f)
        {
            angle = startAngle + (360.0f - d) * percentage;
        }
        else
        {
            angle = startAngle - Mathf.Abs(d) * percentage;
        }

        if (angle < 0)
        {
            angle = 360 + angle;
        }

        float angleRad = angle * Mathf.Deg2Rad;
        return (new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad)) * circleRadius) + circleOrigin;
    }

    private float ConvertPosOnContainerRatio(Vector2 pos)
    {
        // Start and end must be at different heights. The result is the vertical distance from the
        // start point divided by that span.
        float totalRatio = Mathf.Abs(arcEndPoint.anchoredPosition.y - arcStartPoint.anchoredPosition.y);
        return Mathf.Abs(pos.y - arcStartPoint.anchoredPosition.y) / totalRatio;
    }

    Vector2 GetIntersectionPoint (Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2)
    {
        float denominator = (B2.x - B1.x) * (A2.y - A1.y) - (B2.y - B1.y) * (A2.x - A1.x);
        // Parallel lines, as from collinear points, yield the zero vector.
        if (denominator == 0)
        {
            return Vector2.zero;
        }
        float mu = ((A1.x - B1.x) * (A2.y - A1.y) - (A1.y - B1.y) * (A2.x - A1.x)) / denominator;

        return new Vector2( B1.x + (B2.x - B1.x) * mu, B1.y + (B2.y - B1.y) * mu );
    }

    static float ComputeAngle (Vector2 point)
    {
        float angle = Mathf.Atan2(point.y, point.x) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }
}
