/*
 * Holds one ministick response curve: two end positions, two control points and a two-entry output
 * range, with RangeLength giving that range's width or 0 when it is incomplete.
 */
using UnityEngine;

public struct MiniStickAxisCurve
{
    public int lower;
    public int upper;
    public Vector2 pointA;
    public Vector2 pointB;
    public int[] curveRange;

    public int RangeLength()
    {
        if (curveRange == null || curveRange.Length < 2) return 0;
        return curveRange[1] - curveRange[0];
    }
}
