/*
 * Turns ministick readings and curve settings into the values the ministick UI shows and stores.
 * The direction helpers project a stick direction onto the edge of the reachable area at full
 * scale 32767, choosing a square, circle or DS4 shape from the sensitivity and DS4 mode. The other
 * helpers convert between a MiniStickAxisCurve's points or deadzone and whole-number percentages
 * in both directions.
 */
using UnityEngine;
using System;

public static class MinistickUtils
{
    private const float DS4_UDZ = 232.0f;
    private const float DS4_RATIO = 0.10344827f;
    private const float DS4_HYP = 1.1153846f;
    /// <summary>
    /// DS4_M1 and its reciprocal DS4_M2 are the slope limits of the DS4 middle zone, symmetric
    /// about the diagonal.
    /// </summary>
    private static readonly float DS4_M1 = (float)Math.Sqrt(Math.Pow(DS4_HYP, 2) - 1);
    private static readonly float DS4_M2 = 1.0f / DS4_M1;

    // CALCULATIONS FOR MINISTICKS (PROJECT SPECIFIC)
    public static void ComputeDirectionMaxPoint(
        float xValue, float yValue, 
        GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY ministickSensitivity,
        GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE ministickDS4Mode,
        out float computedMaxX, out float computedMaxY)
    {
        // High sensitivity takes priority, so the DS4 shape is used only when sensitivity is not
        // high.
        if (ministickSensitivity == GarbenixEGMapper.TM_DEVICE_MINISTICK_SENSITIVITY.MINISTICK_SENSITIVITY_HIGH)
        {
            ComputeDirectionMaxHighSensValues(xValue, yValue, out computedMaxX, out computedMaxY);
        }
        else if (ministickDS4Mode == GarbenixEGMapper.TM_DEVICE_MINISTICK_DS4_MODE.MINISTICK_DS4_MODE_ON)
        {
            ComputeDirectionMaxDS4NonHighSensValues(xValue, yValue, out computedMaxX, out computedMaxY);
        }
        else
        {
            ComputeDirectionMaxDefaultValues(xValue, yValue, out computedMaxX, out computedMaxY);
        }

        // A zero input vector divides by zero in the default path and yields NaN, so both outputs
        // fall back to 0.
        if (float.IsNaN(computedMaxX))
        {
            computedMaxX = 0.0f;
        }

        if (float.IsNaN(computedMaxY))
        {
            computedMaxY = 0.0f;
        }
    }

    // PROJECT SPECIFIC
    // Compute the percentages out of 100 (e.g. 28%)
    public static void ComputeMovesPercentages(ref MiniStickAxisCurve curve,
        out int smallMovesPercent, out int mediumMovesPercent, out int largeMovesPercent)
    {
        // compute the percentage value for each A and B point
        float percA = curve.pointA.y / curve.curveRange[1];
        // For example, with curveRange[1] 100, pointA.y 28 and pointB.y 70, the results are 28, 42
        // and 30.
        float percB = curve.pointB.y / curve.curveRange[1];

        smallMovesPercent = Mathf.RoundToInt(percA * 100.0f);
        mediumMovesPercent = Mathf.RoundToInt((percB - percA) * 100.0f);
        largeMovesPercent = Mathf.RoundToInt((1.0f - percB) * 100.0f);
    }

    // PROJECT SPECIFIC
    public static void ComputeDeadzonePercentages(ref MiniStickAxisCurve curve,
        out int lowerDeadzonePercentage, out int upperDeadzonePercentage)
    {
        // For example, with a length of 200, lower 20 and upper 180, both percentages are 10.
        float length = curve.RangeLength();
        lowerDeadzonePercentage = Mathf.RoundToInt(curve.lower * 100.0f / length);
        upperDeadzonePercentage = Mathf.RoundToInt((length - curve.upper) * 100.0f / length);
    }

    // PROJECT SPECIFIC
    // percentages are ints out of 100
    public static void ComputeCurvePointValues(ref MiniStickAxisCurve curve, ref int smallMovesPercentage, ref int largeMovesPercentage,
        out Vector2 pointA, out Vector2 pointB)
    {
        // The x positions of A and B sit one third and two thirds of the way across the active
        // region, clamped so that A lies strictly before B inside it. For example, lower 0, upper
        // 300, small 30, large 20 and range 0 to 100 give A (100, 30) and B (200, 80).
        float delta = (curve.upper - curve.lower) / 3.0f;

        float bMaxVal = Mathf.Min(curve.upper - delta, curve.upper - 1);
        float xA = Mathf.Clamp(curve.lower + delta, curve.lower + 1, bMaxVal - 1.0f);
        float xB = Mathf.Clamp(curve.upper - delta, xA + 1.0f, curve.upper - 1);

        float yA = (smallMovesPercentage / 100.0f) * curve.curveRange[1];

        float tempYB = ((100 - largeMovesPercentage) / 100.0f) * curve.curveRange[1];
        float yBMaxVal = Mathf.Min(tempYB, curve.curveRange[1] - 1);

        // yA is kept at least one unit above the range start and below B, and B at least one above
        // A and below the range end.
        yA = Mathf.Clamp(yA, curve.curveRange[0] + 1, yBMaxVal - 1.0f);
        tempYB = Mathf.Clamp(tempYB, yA + 1.0f, curve.curveRange[1] - 1);

        pointA = new Vector2(Mathf.RoundToInt(xA), Mathf.RoundToInt(yA));
        pointB = new Vector2(Mathf.RoundToInt(xB), Mathf.RoundToInt(tempYB));
    }

    // PROJECT SPECIFIC
    // Given an obtained percentage for the new upper and lower values of the deadzone (which will range from [0, 100]),
    // do some bounds checking to ensure that we have no infinite or negative gradients,
    // or curves with too small of a 'valid' active region to be used for the ministick movements
    public static void ComputeCurveDeadzoneValues(ref MiniStickAxisCurve curve, ref int lowerPercentage, ref int upperPercentage,
        out int lowerValue, out int upperValue)
    {
        int length = curve.RangeLength();
        // The upper percentage is measured back from the end of the range, so 0 means no upper
        // deadzone.
        int lower = Mathf.RoundToInt(lowerPercentage * length / 100.0f);
        int upper = Mathf.RoundToInt(length - (upperPercentage * length / 100.0f));

        // The active region must be at least 3 units wide. Near the top of the range it is pinned
        // to the last 3 units; otherwise it is widened around lower.
        if ((upper - lower) < 3)
        {
            if (lower > (curve.curveRange[1] - 3))
            {
                lower = curve.curveRange[1] - 3;
                upper = curve.curveRange[1];
            }
            else
            {
                // For example, in range 0 to 100, lower 50 and upper 51 give delta 1, so lower
                // becomes 49 and upper 52.
                var delta = (3 - (upper - lower)) / 2.0f;
                lower = Mathf.RoundToInt(Mathf.Max(curve.curveRange[0], lower - delta));
                upper = Mathf.RoundToInt(Mathf.Min(lower + 3, curve.curveRange[1]));
            }
        }

        // A final clamp keeps both values inside curveRange.
        lowerValue = Mathf.Clamp(lower, curve.curveRange[0], curve.curveRange[1]);
        upperValue = Mathf.Clamp(upper, curve.curveRange[0], curve.curveRange[1]);
    }

    private static void ComputeDirectionMaxDefaultValues(float xValue, float yValue,
        out float computedMaxX, out float computedMaxY)
    {
        float length = (float)Math.Sqrt(Math.Pow(xValue, 2) + Math.Pow(yValue, 2));
        // This scales the vector onto a circle of radius 32767; for example, (3, 4) has length 5
        // and becomes about (19660, 26214).
        float scale = 1 / (length / 32767.0f);

        computedMaxX = xValue * scale;
        computedMaxY = yValue * scale;
    }

    private static void ComputeDirectionMaxHighSensValues(float xValue, float yValue,
        out float computedMaxX, out float computedMaxY)
    {
        // This projects onto a square: for example, (10, 5) has slope 0.5 and becomes (32767,
        // 16383.5), and x = 0 gives an infinite slope and (0, 32767).
        float slope = Math.Abs(yValue) / Math.Abs(xValue);
        if (slope < 1.0f)
        {
            computedMaxX = 32767.0f;
            computedMaxY = slope * 32767.0f;
        }
        else
        {
            computedMaxX = (1.0f / slope) * 32767.0f;
            computedMaxY = 32767.0f;
        }
    }

    private static void ComputeDirectionMaxDS4NonHighSensValues(float xValue, float yValue,
        out float computedMaxX, out float computedMaxY)
    {
        computedMaxX = 32767.0f;
        computedMaxY = 32767.0f;

        // Shallow and steep slopes project onto the square's edges; between the two DS4 slopes the
        // point lies on a circle of radius DS4_HYP × 32767.
        float slope = Math.Abs(yValue) / Math.Abs(xValue);

        // zone 1
        if (slope < DS4_M1)
        {
            computedMaxX = 32767.0f;
            computedMaxY = slope * 32767.0f;
        }
        // zone 2
        else if (slope >= DS4_M1 && slope <= DS4_M2)
        {
            float length = (float)Math.Sqrt(Math.Pow(xValue, 2) + Math.Pow(yValue, 2));
            float scale = DS4_HYP / (length / 32767.0f);

            computedMaxX = xValue * scale;
            computedMaxY = yValue * scale;
        }
        // zone 3
        else if (slope >= DS4_M2)
        {
            computedMaxX = (1.0f / slope) * 32767.0f;
            computedMaxY = 32767.0f;
        }
    }
}
