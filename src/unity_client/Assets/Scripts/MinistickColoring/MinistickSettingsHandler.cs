/*
 * Runs one ministick response-curve editor, keeping a draggable four-point graph and a set of
 * numeric controls in step. Setup shows a given curve as active, while SetupAsInactive shows a
 * fixed linear curve under an overlay that stops Select from working. Edits from either side
 * arrive through the two delegate methods. A control change redraws the graph from the controls'
 * curve, and a dragged point is measured into zone percentages that rewrite the curve's two inner
 * points in the controls. A static field shared by every instance lets OnSelect keep at most one
 * editor selected, and every edit raises onDidChangeCurveEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

//==============================================================================
public class MinistickSettingsHandler : MonoBehaviour, IGraphControls, IGraphPanelHandler
{
    /// <summary>
    /// Shared by all instances: OnSelect deselects the editor stored here before storing and
    /// selecting the new one.
    /// </summary>
    private static MinistickSettingsHandler activeHandler;

    public static bool leftSquareDeadzoneOn;
    public static bool rightSquareDeadzoneOn;

    public bool IsSelected
    {
        get; private set;
    }

    /// <summary>
    /// True after Setup and false after SetupAsInactive.
    /// </summary>
    public bool IsSetupAsActive
    {
        get; private set;
    }

    public GraphControlsHandler graphControlsHandler;
    public GraphPanelHandler graphHandler;
    public GameObject inactiveStateOverlay;
    public GameObject deselectedStateOverlay;

    /// <summary>
    /// Invoked after every curve change, whether it came from the controls or from the graph.
    /// </summary>
    public UnityEvent onDidChangeCurveEvent;

    //--------------------------------------------------------------------------
    public void SetupAsInactive()
    {
        // No enlarged touch areas are set up on this path, unlike Setup.
        IsSetupAsActive = false;

        var responseCurve = GetInactiveCurve();
        var graphDataModel = GenerateGraphModel();

        graphHandler.Setup(this, graphDataModel);
        graphControlsHandler.Setup(this, responseCurve);

        // The graph is drawn from the curve the controls hold after their Setup, not from the
        // local copy.
        var currentCurve = ResponseCurve;
        RefreshGraph(ref currentCurve);
        UpdateSelectedState(false);

        inactiveStateOverlay.SetActive(true);
    }

    //--------------------------------------------------------------------------
    public void Setup(MiniStickAxisCurve responseCurve)
    {
        IsSetupAsActive = true;

        // Setup graph and graph controls
        var graphDataModel = GenerateGraphModel();
        graphHandler.Setup(this, graphDataModel);
        graphControlsHandler.Setup(this, responseCurve);
        // Enlarges the touch areas of the two movable inner points.
        SetupGraphPointsTouchAreas();

        var currentCurve = ResponseCurve;
        RefreshGraph(ref currentCurve);
        UpdateSelectedState(false);
        inactiveStateOverlay.SetActive(false);
    }

    //--------------------------------------------------------------------------
    public MiniStickAxisCurve ResponseCurve { get
        {
            return graphControlsHandler.ResponseCurve;
        }
    }

    //--------------------------------------------------------------------------
    public void Select()
    {
        // Ignored while the inactive overlay is visible, so this method cannot make an inactive
        // editor the selected one.
        if (!inactiveStateOverlay.gameObject.activeSelf)
        {
            OnSelect(this);
        }
    }

    //==========================================================================
    #region Private Functions
    MiniStickAxisCurve GetInactiveCurve()
    {
        // Linear curve over the full 0 to 255 range with points at a third and two thirds, so the
        // graph shows a straight diagonal.
        return new MiniStickAxisCurve
        {
            lower = 0,
            upper = 255,
            pointA = new Vector2(85f, 85f),
            pointB = new Vector2(170f, 170f),
            curveRange = new int[2] { 0, 255 },
        };
    }

    //--------------------------------------------------------------------------
    void UpdateSelectedState(bool selected)
    {
        IsSelected = selected;
        // The deselected overlay is visible whenever the editor is not selected.
        deselectedStateOverlay.SetActive(!selected);
    }

    //--------------------------------------------------------------------------
    static void OnSelect(MinistickSettingsHandler handler)
    {
        // Selecting the editor that is already active deselects and then reselects it.
        if (activeHandler != null)
            activeHandler.UpdateSelectedState(false);
        activeHandler = handler;
        activeHandler?.UpdateSelectedState(true);
    }

    // Compute graph points from provided curve
    private void RefreshGraph(ref MiniStickAxisCurve curve)
    {
        Vector2[] points;
        ConvertCurveToGraphPoints(ref curve, out points);
        graphHandler.RefreshGraph(points);
    }

    //--------------------------------------------------------------------------
    private void ConvertCurveToGraphPoints(ref MiniStickAxisCurve curve, out Vector2[] points)
    {
        // Endpoints are fixed at (0,0) and (1,1), and the inner points use only each curve point's
        // y, scaled from 0 to 255 to whole percents and placed on the diagonal: pointA.y 85 gives
        // 33.3, rounded to 33, so (0.33, 0.33); pointB.y 170 gives 66.7, rounded to 67, so (0.67,
        // 0.67).
        points = new Vector2[4];
        points[0] = new Vector2(0, 0);
        points[3] = new Vector2(1, 1);

        int pointAXPercent = Mathf.RoundToInt((curve.pointA.y * 100) / 255);
        int pointBXPercent = Mathf.RoundToInt((curve.pointB.y * 100) / 255);
        var firstPointPosition = pointAXPercent / 100f;
        var secondPointPosition = pointBXPercent / 100f;
        points[1] = new Vector2(firstPointPosition, firstPointPosition);
        points[2] = new Vector2(secondPointPosition, secondPointPosition);
    }

    //--------------------------------------------------------------------------
    // Compute curve to provided curve
    private void UpdateCurveFromGraphPoints(ref MiniStickAxisCurve curve)
    {
        int firstZonePercentage;
        int secondZonePercentage;
        int thirdZonePercentage;
        // Only the first and third zone percentages go to ComputeCurvePointValues, which writes
        // pointA and pointB straight into the curve.
        GetGraphPercentages(out firstZonePercentage, out secondZonePercentage, out thirdZonePercentage);
        MinistickUtils.ComputeCurvePointValues(ref curve, ref firstZonePercentage, ref thirdZonePercentage,
            out curve.pointA, out curve.pointB);
    }

    //--------------------------------------------------------------------------
    private BaseGraphDataModel GenerateGraphModel()
    {
        // The labels name the small, medium and large movement zones that GetGraphPercentages
        // measures.
        string[] xAxisLabels = new string[3] { "S", "M", "L" };
        return new GraphDataModel(4, 4, null, xAxisLabels, true, 315f);
    }

    //--------------------------------------------------------------------------
    private void GenerateGraphPointTouchInsets(out int[] pointIndexes, out Vector4[] pointInsets)
    {
        // Only the inner points, indexes 1 and 2, get enlarged touch areas, and their insets
        // mirror each other.
        pointIndexes = new int[2] { 1, 2 };
        var pointOneInsets = new Vector4(20, 0, 0, 20);
        var pointTwoInsets = new Vector4(0, 20, 20, 0);
        pointInsets = new Vector4[] { pointOneInsets, pointTwoInsets };
    }

    //--------------------------------------------------------------------------
    private void SetupGraphPointsTouchAreas()
    {
        int[] graphPointIndexes;
        Vector4[] graphPointInsets;
        GenerateGraphPointTouchInsets(out graphPointIndexes, out graphPointInsets);
        graphHandler.UpdatePointsTouchArea(graphPointIndexes, graphPointInsets);
    }

    //--------------------------------------------------------------------------
    private void GetGraphPercentages(out int smallMovesPercentage, out int mediumMovesPercentage, out int largeMovesPercentage)
    {
        smallMovesPercentage = 0;
        mediumMovesPercentage = 0;
        largeMovesPercentage = 0;

        Vector2[] graphPointcoordinates;
        graphHandler.GetPointPositions(out graphPointcoordinates);
        // Without exactly four positions all three percentages stay 0.
        if (graphPointcoordinates == null || graphPointcoordinates.Length != 4)
        {
            return;
        }

        // Each zone is the straight-line length between neighbouring points as a share of the
        // whole path: (0,0), (0.33,0.33), (0.67,0.67), (1,1) give about 0.467, 0.481 and 0.467 out
        // of 1.414, so 33, 34 and 33; each share is rounded separately, so the sum can differ from
        // 100.
        var startToFirstPointRange = Vector2.Distance(graphPointcoordinates[0], graphPointcoordinates[1]);
        var firstToSecondPointRange = Vector2.Distance(graphPointcoordinates[1], graphPointcoordinates[2]);
        var secondToLastPointRange = Vector2.Distance(graphPointcoordinates[2], graphPointcoordinates[3]);

        var total = startToFirstPointRange + firstToSecondPointRange + secondToLastPointRange;

        smallMovesPercentage = Mathf.RoundToInt(startToFirstPointRange / total * 100);
        mediumMovesPercentage = Mathf.RoundToInt(firstToSecondPointRange / total * 100);
        largeMovesPercentage = Mathf.RoundToInt(secondToLastPointRange / total * 100);
    }
    #endregion // end Private Functions
    //==========================================================================
    #region GraphControlsHandler.Delegate

    public void GraphControlsDidChangeValues(GraphControlsHandler handler)
    {
        // Any control edit selects this editor; the controls' curve is the source here, and only
        // the graph is redrawn.
        OnSelect(this);
        var curve = handler.ResponseCurve;
        RefreshGraph(ref curve);

        onDidChangeCurveEvent?.Invoke();
    }
    #endregion // end GraphControlsHandler.Delegate

    //==========================================================================
    #region GraphHandler.Delegate

    public void DidUpdateGraphPointPosition(int pointIndex, Vector2 pointPosition)
    {
        // Compute response curve values from graph points changes
        OnSelect(this);
        // The dragged index and position are not read; all current point positions are measured
        // again, the curve's two points recomputed, and the result pushed back into the controls.
        var responseCurve = graphControlsHandler.ResponseCurve;
        UpdateCurveFromGraphPoints(ref responseCurve);
        graphControlsHandler.UpdateResponseCurve(responseCurve);

        onDidChangeCurveEvent?.Invoke();
    }

    #endregion // GraphHandler.Delegate
}
