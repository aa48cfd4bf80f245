/*
 * Draws extra decorations on top of a base graph panel: delimitation lines at the interior points,
 * and text labels that show the area names beside the segments between neighbouring points.
 * GraphSpecificSetup creates or destroys these UI elements to match the model, and RefreshGraph
 * and drags then place them from the point handlers' current GraphPosition values. Only interior
 * points can move, and the first and last points stay fixed. UpdatePositionOnDrag keeps a dragged
 * point on the start–end segment and between its neighbours. It then redraws the point's two
 * joining lines, moves its line and the labels, and reports the new point value to eventDelegate.
 */
using System;
using System.Collections.Generic;
using Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles graphic changes in the graph panel.
/// </summary>
public class GraphPanelHandler : BaseGraphPanelHandler
{
    #region UI Fields

    public RectTransform pointAreaDelimitationLinePrefab;
    public Text areaLabelPrefab;
    public RectTransform areaDelimitationLinesParent;

    #endregion

    #region Fields

    /// <summary>
    /// Entry i follows point i+1, so the first point never has a line. The list stays null until a
    /// setup first needs lines.
    /// </summary>
    private List<RectTransform> pointAreaDelimitationLines;
    /// <summary>
    /// Entry i sits beside the segment between points i and i+1 and shows AreaNames[i].
    /// </summary>
    private List<Text> areaLabels;
    /// <summary>
    /// Distance in the parent's anchored units from a segment's midpoint to its label, measured
    /// along the segment's perpendicular.
    /// </summary>
    private readonly float areaLabelDistanceFromLine = 50f;

    /// <summary>
    /// When true, a dragged position goes through a value round-trip before it is clamped against
    /// its neighbours.
    /// </summary>
    private bool snapToRoundPosition = true;

    #endregion

    #region Public Methods

    public override void RefreshGraph(Vector2[] pointValues)
    {
        // The base refresh runs first so that the lines and labels read the updated point
        // positions.
        base.RefreshGraph(pointValues);
        RefreshDynamicElements();
    }

    #endregion

    #region BaseGraphPanelHandler

    protected override void GraphSpecificSetup()
    {
        // Lines and labels must exist before RefreshDynamicElements can position them.
        SetupDelimitationLineElements();
        SetupAreaLabels();
        RefreshDynamicElements();
    }

    #endregion


    #region Private Computed Properties

    /// <summary>
    /// Null when the model is of another type. The setup methods then remove every line and label.
    /// </summary>
    private GraphDataModel GraphDataModel => graphModel as GraphDataModel;

    #endregion

    #region Private Methods

    private void SetupDelimitationLineElements()
    {
        int numPoints = NumberOfVisiblePoints();
        bool shouldHaveDelims = GraphDataModel != null && GraphDataModel.HasAreaDelimitators && numPoints != 0;
        if (!shouldHaveDelims)
        {
            // Both the loop and Clear tolerate a list that was never created.
            for (int i = 0; i < pointAreaDelimitationLines?.Count; i++)
            {
                Destroy(pointAreaDelimitationLines[i].gameObject);
            }
            pointAreaDelimitationLines?.Clear();
            return;
        }

        if (pointAreaDelimitationLines == null)
        {
            pointAreaDelimitationLines = new List<RectTransform>();
        }

        // Example: 3 existing lines and 5 points create 2 new lines. Existing lines keep their
        // rotation, because the angle is applied only at creation.
        if (pointAreaDelimitationLines.Count < numPoints)
        {
            int difference = numPoints - pointAreaDelimitationLines.Count;
            for (int i = 0; i < difference; i++)
            {
                var newDelimitationLine = InstiantiateNewElement(pointAreaDelimitationLinePrefab.gameObject,
                                                                 areaDelimitationLinesParent, true)
                    .GetComponent<RectTransform>();
                newDelimitationLine.localEulerAngles = new Vector3(0f, 0f, GraphDataModel.AreaDelimitatorsAngle);
                pointAreaDelimitationLines.Add(newDelimitationLine);
            }
        }
        else if (pointAreaDelimitationLines.Count > numPoints)
        {
            // Removes from the end backwards so that earlier indices stay valid while the list
            // shrinks.
            for (int i = pointAreaDelimitationLines.Count - 1; i >= numPoints; i--)
            {
                var lineToDelete = pointAreaDelimitationLines[i];
                pointAreaDelimitationLines.RemoveAt(i);
                Destroy(lineToDelete.gameObject);
            }
        }
    }

    private void SetupAreaLabels()
    {
        bool shouldHaveLabels = GraphDataModel != null && GraphDataModel.HasAreaDelimitators &&
                                GraphDataModel.NumberOfPoints != 0;

        if (!shouldHaveLabels)
        {
            for (int i = 0; i < areaLabels?.Count; i++)
            {
                Destroy(areaLabels[i].gameObject);
            }
            areaLabels?.Clear();
            return;
        }

        if (areaLabels == null)
        {
            areaLabels = new List<Text>();
        }

        // Grows the list to AreaNames.Length. A null AreaNames falls through to the else branch
        // and removes every label.
        if (GraphDataModel?.AreaNames != null && areaLabels.Count < GraphDataModel?.AreaNames?.Length)
        {
            int difference = GraphDataModel.AreaNames.Length - areaLabels.Count;
            for (int i = 0; i < difference; i++)
            {
                var newLabel = InstiantiateNewElement(areaLabelPrefab.gameObject, areaDelimitationLinesParent, true)
                    .GetComponent<Text>();
                areaLabels.Add(newLabel);
            }
        }
        else if (GraphDataModel?.AreaNames == null || areaLabels.Count > GraphDataModel.AreaNames.Length)
        {
            int amount = GraphDataModel?.AreaNames == null ? 0 : GraphDataModel.AreaNames.Length;
            for (int i = areaLabels.Count - 1; i >= amount; i--)
            {
                var label = areaLabels[i];
                areaLabels.RemoveAt(i);
                Destroy(label.gameObject);
            }
        }

        // Texts are reassigned on every call, so renamed areas update even when the count is
        // unchanged.
        for (int i = 0; i < areaLabels.Count; i++)
        {
            areaLabels[i].text = GraphDataModel.AreaNames[i];
        }
    }

    private void UpdatePointAreaDelimtationLinePosition(int pointIndex, Vector2 position)
    {
        if (!GraphDataModel.HasAreaDelimitators)
        {
            return;
        }

        int delimLineIndex = pointIndex - 1;
        if (delimLineIndex < 0 || delimLineIndex >= pointAreaDelimitationLines?.Count)
        {
            return;
        }

        pointAreaDelimitationLines[delimLineIndex].anchoredPosition = position;
    }

    private void RefreshDynamicElements()
    {
        RefreshAreaDelimitationLines();
        RefreshAreaLabels();
    }

    private void RefreshAreaDelimitationLines()
    {
        if (!GraphDataModel.HasAreaDelimitators)
        {
            return;
        }

        // Only interior points are passed on, so no line is moved here for the fixed first and
        // last points.
        for (int i = 0; i < pointHandlers?.Count; i++)
        {
            if (!IsPointMovable(i))
            {
                continue;
            }
            UpdatePointAreaDelimtationLinePosition(i, pointHandlers[i].GraphPosition);
        }
    }

    private void RefreshAreaLabels()
    {
        if (!GraphDataModel.HasAreaDelimitators || areaLabels == null || pointHandlers == null)
        {
            return;
        }

        for (int i = 0; i < areaLabels.Count; i++)
        {
            // Label i needs point i+1. Labels beyond the last segment keep their old position and
            // visibility.
            if (i + 1 >= pointHandlers.Count)
            {
                break;
            }
            var p0 = pointHandlers[i].GraphPosition;
            var p1 = pointHandlers[i + 1].GraphPosition;
            // Perpendicular turns the segment 90° counter-clockwise. Example: p0 (0,0) and p1
            // (100,0) give direction (0,1), midpoint (50,0) and label position (50,50).
            var direction = Vector2.Perpendicular(p1 - p0).normalized;
            var midPoint = (p0 + p1) / 2f;
            var labelPosition = midPoint + direction * areaLabelDistanceFromLine;
            areaLabels[i].rectTransform.anchoredPosition = labelPosition;

            float distToNextPoint = Vector2.Distance(p0, p1);
            // Width times √2 stands for the label's diagonal. A 100-wide label is shown only if
            // its two points are more than about 141.4 apart and the label also lies inside the
            // lines' parent rect.
            float labelDiagonalSize = areaLabels[i].rectTransform.sizeDelta.x * Mathf.Sqrt(2f);
            bool shouldBeVisible = distToNextPoint > labelDiagonalSize &&
                                   ComputationUtils.DoesRectContainRect(areaDelimitationLinesParent,
                                                                        areaLabels[i].rectTransform);
            areaLabels[i].gameObject.SetActive(shouldBeVisible);
        }
    }

    private GameObject InstiantiateNewElement(GameObject prefab, RectTransform parent, bool setFirstSibling)
    {
        var instance = Instantiate(prefab);
        var instanceTransform = instance.GetComponent<RectTransform>();
        if (instanceTransform != null)
        {
            // SetParent keeps the world transform, so the local scale is afterwards restored from
            // the prefab and the position reset to the parent's anchor.
            instanceTransform.SetParent(parent);
            if (setFirstSibling)
            {
                // A first sibling is drawn before later siblings, so the new element sits behind
                // the rest of the parent's content.
                instanceTransform.SetAsFirstSibling();
            }
            instanceTransform.localScale = prefab.transform.localScale;
            instanceTransform.anchoredPosition = Vector2.zero;
        }
        return instance;
    }

    #endregion

    #region Overrides

    protected override bool IsPointMovable(int pointIndex)
    {
        // With 5 handlers, only indices 1, 2 and 3 are movable, and NumberOfMovablePoints gives 3.
        return pointIndex > 0 && pointIndex < pointHandlers.Count - 1;
    }

    protected override int NumberOfMovablePoints =>
        pointHandlers == null
            ? 0
            : pointHandlers.Count - 2;

    public override void UpdatePositionOnDrag(int pointIndex, ref Vector2 futurePos)
    {
        if (!IsPointMovable(pointIndex))
        {
            return;
        }
        // Projects the pointer onto the start–end segment, then bounds it component-wise by the
        // start and end positions.
        var newGraphPosition = ComputationUtils.GetPositionOnSegment(startGraphPosition, endGraphPosition, futurePos);
        newGraphPosition = Vector2.Max(newGraphPosition, startGraphPosition);
        newGraphPosition = Vector2.Min(newGraphPosition, endGraphPosition);
        if (snapToRoundPosition)
        {
            // Turns the position into a fraction of the span on each axis and passes it back
            // through the value-to-position mapping. Example: start (0,0), end (200,100) and
            // position (50,25) give (0.25,0.25).
            var relativePosX = (newGraphPosition.x - startGraphPosition.x) /
                               (endGraphPosition.x - startGraphPosition.x);
            var relativePosY = (newGraphPosition.y - startGraphPosition.y) /
                               (endGraphPosition.y - startGraphPosition.y);
            ConvertPointValToGraphPos(new Vector2(relativePosX, relativePosY), out newGraphPosition);
        }

        // Keeps the point at least one unit inside its neighbours on each axis. Example:
        // neighbours at x 10 and x 50 limit x to 11–49.
        var finalPosX =
            Mathf.Clamp(newGraphPosition.x, pointHandlers[pointIndex - 1].GraphPosition.x + 1,
                        pointHandlers[pointIndex + 1].GraphPosition.x - 1);
        var finalPosY = Mathf.Clamp(newGraphPosition.y, pointHandlers[pointIndex - 1].GraphPosition.y + 1,
                                    pointHandlers[pointIndex + 1].GraphPosition.y - 1);

        pointHandlers[pointIndex].GraphPosition = new Vector2(finalPosX, finalPosY);
        // Joining line i-1 links points i-1 and i, and line i links points i and i+1.
        DrawLine(pointHandlers[pointIndex - 1].GlobalPosition, pointHandlers[pointIndex].GlobalPosition,
                 joiningLines[pointIndex - 1]);
        DrawLine(pointHandlers[pointIndex].GlobalPosition, pointHandlers[pointIndex + 1].GlobalPosition,
                 joiningLines[pointIndex]);
        UpdatePointAreaDelimtationLinePosition(pointIndex, pointHandlers[pointIndex].GraphPosition);
        // Every label is repositioned, because both segments touching this point have moved.
        RefreshAreaLabels();
        // The listener receives the point's value, not its on-screen position.
        ConvertGraphPosToPointVal(pointHandlers[pointIndex].GraphPosition, out var newPointPos);
        eventDelegate?.DidUpdateGraphPointPosition(pointIndex, newPointPos);
    }

    #endregion
}
