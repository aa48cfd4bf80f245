/*
 * Draws a polyline graph as draggable point handlers joined by stretched line images inside a UI
 * container. Setup stores the delegate and the model, then computes the container bounds. It then
 * creates or destroys point instances to match the model's count, keeps one line fewer than there
 * are points, and configures each handler before a subclass hook runs. RefreshGraph maps
 * normalised values, where 0..1 spans the graph rect and is snapped to hundredths, into local
 * positions. It then redraws each line between neighbouring points and sets joint visibility.
 * GetPointPositions performs the inverse mapping, and subclasses adjust behaviour through the
 * virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseGraphPanelHandler : MonoBehaviour, IGraphPoint
{
    public GraphPointHandler PointPrefab;
    public RectTransform LinePrefab;

    /// <summary>
    /// Holds the last array passed to RefreshGraph, in normalised units where 0 and 1 are the
    /// graph's edges.
    /// </summary>
    public Vector2[] values;

    public RectTransform graphRTransf = null;
    public RectTransform startPosRTransf = null;
    public RectTransform graphDynamicUIContainer = null;

    public JointDisplayType jointDisplayFormat;

    protected List<GraphPointHandler> pointHandlers = null;
    protected List<RectTransform> joiningLines = null;

    protected IGraphPanelHandler eventDelegate = null;
    protected BaseGraphDataModel graphModel = null;

    /// <summary>
    /// Half-size offsets of graphDynamicUIContainer from its centre, recomputed on every Setup.
    /// When the container is missing, the start becomes zero and the end becomes one.
    /// </summary>
    protected Vector2 startGraphPosition;
    protected Vector2 endGraphPosition;

    // PUBLIC METHODS

    public virtual void Setup(IGraphPanelHandler eventDelegate, BaseGraphDataModel graphModel)
    {
        this.eventDelegate = eventDelegate;
        this.graphModel = graphModel;

        Setup();
    }

    /// <summary>
    /// For each handler, scans every entry of pointIndexes. Indexes at or beyond the handler count
    /// are ignored, and if an index repeats, the later inset is applied last. The inset's x, y, z
    /// and w components are passed in that order.
    /// </summary>
    public void UpdatePointsTouchArea(int[] pointIndexes, Vector4[] pointInsets)
    {
        for (int i = 0; i < pointHandlers.Count; i++)
        {
            for (int j = 0; j < pointIndexes.Length; j++)
            {
                if (pointIndexes[j] == i)
                {
                    Vector4 pointInset = pointInsets[j];
                    pointHandlers[i].SetupIncreasedTouchArea(pointInset.x, pointInset.y, pointInset.z, pointInset.w);
                }
            }
        }
    }

    public virtual void RefreshGraph(Vector2[] pointValues)
    {
        values = pointValues;

        Vector2 graphPosition;
        // Iterates over the handlers, not the values. A handler beyond values.Length keeps its
        // previous position, but its line and joint are still refreshed.
        for (int i = 0; i < pointHandlers?.Count; i++)
        {
            if (i < values.Length)
            {
                ConvertPointValToGraphPos(values[i], out graphPosition);
                pointHandlers[i].GraphPosition = graphPosition;
            }
            if (i > 0)
            {
                int lineIndex = i - 1;
                RectTransform lineRTransf = null;
                if (lineIndex < joiningLines?.Count)
                {
                    lineRTransf = joiningLines[lineIndex];
                }
                // Line i-1 joins point i-1 to point i. It is drawn after point i's GraphPosition
                // is set in this pass, so it uses the new position. A missing line reaches
                // DrawLine as null and is skipped.
                DrawLine(pointHandlers[i - 1].GlobalPosition, pointHandlers[i].GlobalPosition, lineRTransf);
            }

            pointHandlers[i].UpdateJointVisibility(IsJointVisible(i));
        }
    }

    public void GetPointPositions(out Vector2[] positions)
    {
        // The output is null when no handlers exist. Each value is rounded to hundredths by the
        // conversion.
        positions = null;
        if (pointHandlers == null)
        {
            return;
        }

        positions = new Vector2[pointHandlers.Count];
        for (int i = 0; i < pointHandlers.Count; i++)
        {
            Vector2 pointVal;
            ConvertGraphPosToPointVal(pointHandlers[i].GraphPosition, out pointVal);
            positions[i] = pointVal;
        }
    }

    // PRIVATE METHODS

    void Setup()
    {
        // Points are prepared before lines because the line count is derived from the point count.
        // GraphSpecificSetup runs last, so overrides find handlers and lines already in place.
        SetStartPosition();
        SetEndPosition();
        PreparePointHandlers();
        PrepareLines();
        SetupPointHandlers();

        GraphSpecificSetup();
    }

    void PreparePointHandlers()
    {
        // A null model or a negative count destroys every point. A count of zero falls through to
        // the removal branch below, which ends with the same result.
        if (graphModel == null || graphModel.NumberOfPoints < 0)
        {
            // remove prefabs from scene
            for (int i = 0; i < pointHandlers?.Count; i++)
            {
                Destroy(pointHandlers[i].gameObject);
            }

            // clear collection
            pointHandlers?.Clear();
            return;
        }

        if (pointHandlers == null)
        {
            pointHandlers = new List<GraphPointHandler>();
        }

        if (pointHandlers.Count < graphModel.NumberOfPoints)
        {
            // add prefabs to scene and save references
            int toAdd = graphModel.NumberOfPoints - pointHandlers.Count;
            for (int i = 0; i < toAdd; i++)
            {
                GraphPointHandler point = Instantiate(PointPrefab);
                // SetParent keeps world scale by default, which changes localScale under a scaled
                // container, so the prefab's local scale is restored afterwards.
                point.rTransf.SetParent(graphDynamicUIContainer);
                point.rTransf.localScale = PointPrefab.transform.localScale;
                // Zero is the centre of the graph rect, so new points sit there until RefreshGraph
                // places them.
                point.GraphPosition = Vector2.zero;
                pointHandlers.Add(point);
            }
        }
        else if (pointHandlers.Count > graphModel.NumberOfPoints)
        {
            // remove prefabs from scene and references
            for (int i = pointHandlers.Count - 1; i >= graphModel.NumberOfPoints; i--)
            {
                GraphPointHandler toRemove = pointHandlers[i];
                pointHandlers.Remove(toRemove);
                Destroy(toRemove.gameObject);
            }
        }
    }

    void PrepareLines()
    {
        if (pointHandlers == null || pointHandlers.Count == 0)
        {
            // remove prefabs from scene
            for (int i = 0; i < joiningLines?.Count; i++)
            {
                Destroy(joiningLines[i].gameObject);
            }

            // clear collection
            joiningLines?.Clear();
            return;
        }

        if (joiningLines == null)
        {
            joiningLines = new List<RectTransform>();
        }

        // The target is one line per pair of neighbouring points. With 4 points and 1 existing
        // line, toAdd = 4 - 1 - 1 = 2.
        if (joiningLines.Count < pointHandlers.Count - 1)
        {
            // add prefabs to scene and save references
            int toAdd = pointHandlers.Count - joiningLines.Count - 1;
            for (int i = 0; i < toAdd; i++)
            {
                RectTransform line = Instantiate(LinePrefab);
                line.SetParent(graphDynamicUIContainer);
                line.localScale = LinePrefab.localScale;
                // Later UI siblings draw on top, so moving each line to the first sibling keeps
                // lines behind the points.
                line.SetAsFirstSibling();
                joiningLines.Add(line);
            }
        }
        else if (joiningLines.Count > pointHandlers.Count - 1)
        {
            // remove prefabs from scene and references
            for (int i = joiningLines.Count - 1; i >= pointHandlers.Count - 1; i--)
            {
                RectTransform toRemove = joiningLines[i];
                joiningLines.Remove(toRemove);
                Destroy(toRemove.gameObject);
            }
        }
    }

    void SetupPointHandlers()
    {
        for (int i = 0; i < pointHandlers?.Count; i++)
        {
            // The name is null when PointNames is missing or shorter than the point count, because
            // the lifted comparison with null is false.
            string pointName = (i < graphModel?.PointNames?.Length) ? graphModel.PointNames[i] : null;
            pointHandlers[i].Setup(i, IsPointMovable(i), pointName, this);
        }
    }

    // to override
    protected virtual void GraphSpecificSetup()
    {
    }

    /// <summary>
    /// End points show only with All, while interior points show unless the format is None. For
    /// example, with ExceptExtremities and 4 points, only indexes 1 and 2 are visible.
    /// </summary>
    bool IsJointVisible(int index)
    {
        if (index == 0 || index == pointHandlers.Count - 1)
        {
            return jointDisplayFormat == JointDisplayType.All;
        }
        return jointDisplayFormat != JointDisplayType.None;
    }

    void SetStartPosition()
    {
        if (graphDynamicUIContainer == null)
        {
            startGraphPosition = Vector2.zero;
            return;
        }

        startGraphPosition = new Vector2(-graphDynamicUIContainer.rect.width / 2, -graphDynamicUIContainer.rect.height / 2);
    }

    void SetEndPosition()
    {
        if (graphDynamicUIContainer == null)
        {
            endGraphPosition = Vector2.one;
            return;
        }

        endGraphPosition = new Vector2(graphDynamicUIContainer.rect.width / 2, graphDynamicUIContainer.rect.height / 2);
    }

    protected void ConvertPointValToGraphPos(Vector2 pointVal, out Vector2 graphPos)
    {
        // Snaps the value to hundredths, then offsets by half the rect so that 0.5 lands on the
        // centre. For example, 0.337 becomes 34, and with a width of 200 the result is 200*34/100
        // - 100 = -32.
        int pointX = Mathf.RoundToInt(pointVal.x * 100f);
        int pointY = Mathf.RoundToInt(pointVal.y * 100f);
        float graphX = graphRTransf.rect.width * pointX / 100f - graphRTransf.rect.width / 2;
        float graphY = graphRTransf.rect.height * pointY / 100f - graphRTransf.rect.height / 2;
        graphPos = new Vector2(graphX, graphY);
    }

    protected void ConvertGraphPosToPointVal(Vector2 graphPos, out Vector2 pointVal)
    {
        // Inverse of ConvertPointValToGraphPos: -32 with a width of 200 gives (-32+100)/200 =
        // 0.34. A round trip therefore always lands on a 0.01 grid.
        float x = (graphPos.x + (graphRTransf.rect.width / 2)) / graphRTransf.rect.width;
        float y = (graphPos.y + (graphRTransf.rect.height / 2)) / graphRTransf.rect.height;

        int pointX = Mathf.RoundToInt(x * 100f);
        int pointY = Mathf.RoundToInt(y * 100f);
        pointVal = new Vector2(pointX / 100f, pointY / 100f);
    }

    protected void DrawLine(Vector3 pointA, Vector3 pointB, RectTransform imageRectTransform)
    {
        if (imageRectTransform == null)
        {
            return;
        }

        Vector3 lineVector = pointB - pointA;
        // The endpoints are world positions, so the length is divided by the graph's lossy x scale
        // to get local units for sizeDelta. The pivot at the left middle sits on pointA, and the
        // line is rotated by the atan2 angle. For example, a vector of (3,4) at scale 0.5 gives
        // length 10 and an angle of about 53.13 degrees.
        float inverseScale = 1 / graphRTransf.lossyScale.x;
        imageRectTransform.sizeDelta = new Vector2(lineVector.magnitude * inverseScale, graphModel.LineWidth);
        imageRectTransform.pivot = new Vector2(0f, .5f);
        imageRectTransform.position = pointA;

        float angle = Mathf.Atan2(lineVector.y, lineVector.x) * Mathf.Rad2Deg;
        imageRectTransform.rotation = Quaternion.Euler(0, 0, angle);
    }

    /// <summary>
    /// Hook for subclasses; by default, every point is movable.
    /// </summary>
    protected virtual bool IsPointMovable(int pointIndex)
    {
        return true;
    }

    protected virtual int NumberOfVisiblePoints()
    {
        // Counts the joints that IsJointVisible would show under the current display format.
        int count = 0;
        for (int i = 0; i < pointHandlers?.Count; i++)
        {
            if (IsJointVisible(i))
            {
                count++;
            }
        }
        return count;
    }

    // override this to limit the number of movable points
    protected virtual int NumberOfMovablePoints
    {
        get
        {
            if (pointHandlers == null)
            {
                return 0;
            }

            return pointHandlers.Count;
        }
    }

    /// <summary>
    /// Receives a proposed drag position by ref so overrides can constrain it; the base leaves it
    /// unchanged.
    /// </summary>
    public virtual void UpdatePositionOnDrag(int pointIndex, ref Vector2 futurePos)
    {
    }

    // ENUMS

    public enum JointDisplayType
    {
        /// <summary>
        /// Read by IsJointVisible: All shows every joint, ExceptExtremities hides the first and
        /// last, and None hides them all.
        /// </summary>
        All = 0,
        ExceptExtremities = 1,
        None = 2,
    }
}
