/*
 * Places caption widgets around a mapped controller image, one per control pair, each tied to the
 * spot on the image where its physical control sits. Setup stores the layout inputs and calls
 * ReloadCaptions, which reuses, creates or destroys handlers by array index, looks up each
 * control's origin on the image, computes caption positions, and then moves and shows each
 * handler. Placement sorts origins into four display sides around referenceOrigin and projects
 * each onto a fixed line just outside the image. Captions are placed one by one, nearest to the
 * reference origin first, and each placed caption is added to a reserved-points list so later ones
 * slide along the line to avoid it. The handler array and the control pairs are kept between
 * reloads, so a later reload can reuse handlers at the same indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

public class MapCaptionsManager : MonoBehaviour
{
    /// <summary>
    /// Handlers are parented here when it is set; otherwise they are parented under this
    /// component's own transform.
    /// </summary>
    public Transform captionsParent;

    private MappedImageComposer mappedImageComposer;
    /// <summary>
    /// Pairs from the last reload; index q here matches index q in captions and in the origin and
    /// final position arrays.
    /// </summary>
    private ControlPair[] controlPairs;

    /// <summary>
    /// Entries can be null where a pair was skipped and no earlier handler existed at that index,
    /// so every loop checks for null.
    /// </summary>
    private MapElementCaptionHandler[] captions;

    /// <summary>
    /// Sentinel used for both coordinates of an origin that has no place on the image or whose pair
    /// is skipped; IsPositionInvalid only matches when x and y both equal it exactly.
    /// </summary>
    private const int kInvalidPos = -10000;

    private CaptionsDisplayType displayType;

    /// <summary>
    /// Points that captions must keep clear of, in the same space as the image origins; may be
    /// null, which SplitByDisplaySide treats as empty.
    /// </summary>
    private Vector2[] unavailablePositions;

    private CaptionsDisplayRules displayRules;
    /// <summary>
    /// Centre used to split points into quadrants and into upper/lower or left/right halves when
    /// placing captions.
    /// </summary>
    private Vector2 referenceOrigin;
    private CaptionLineStyle lineStyle;

    public void Setup(MappedImageComposer mappedImageComposer, ControlPair[] controlPairs, CaptionsDisplayRules displayRules,
        Vector2 referenceOrigin, CaptionLineStyle lineStyle, CaptionsDisplayType displayType = CaptionsDisplayType.OnlyChanged,
        Vector2[] unavailablePositions = null)
    {
        this.mappedImageComposer = mappedImageComposer;
        this.displayRules = displayRules;
        this.referenceOrigin = referenceOrigin;
        this.lineStyle = lineStyle;
        this.displayType = displayType;
        this.unavailablePositions = unavailablePositions;

        // If the composer or its main image is missing, ReloadCaptions returns at once and no
        // handlers are built, but the parent is still activated below.
        ReloadCaptions(controlPairs);
        ShowCaptions(true);
    }

    public void ShowCaptions(bool show)
    {
        captionsParent.gameObject.SetActive(show);
    }

    /// <summary>
    /// A null captions array or a null argument makes the loop comparisons false, so a null
    /// argument clears the highlight on every handler.
    /// </summary>
    public void HighlightControls(ControllerButtonType[] logicalControlTypes)
    {
        for (int q = 0; q < captions?.Length; q++)
        {
            if (captions[q] == null)
                continue;
            bool found = false;
            for (int i = 0; i < logicalControlTypes?.Length; ++i)
            {
                if (captions[q].logicalControl == logicalControlTypes[i])
                {
                    found = true;
                    break;
                }
            }
            captions[q].UpdateHighlightState(found);
        }
    }

    /// <summary>
    /// Positions come back in handler index order, only for active handlers; the result is an empty
    /// array when there are none.
    /// </summary>
    public void GetActiveCaptionsPositions(out Vector2[] activePositions)
    {
        List<Vector2> pos = new List<Vector2>();
        for (int q = 0; q < captions?.Length; q++)
        {
            if(captions[q] != null)
                if (captions[q].gameObject.activeSelf)
                {
                    pos.Add(captions[q].CurrentPosition());
                }
        }

        activePositions = pos.ToArray();
    }

    private Transform GetCaptionsParentTransf()
    {
        return captionsParent != null ? captionsParent : transform;
    }

    /// <summary>
    /// The previous array is read before captions is replaced, so handlers at indices still in
    /// range can be reused rather than instantiated again.
    /// </summary>
    private void UpdateCaptionHandlers(ref ControlPair[] controlPairs,  out Vector2[] controlOriginPositions)
    {
        controlOriginPositions = null;
        MapElementCaptionHandler[] previousCaptions = captions;
        // destroy previously instantiated controls that are not reused
        if (previousCaptions != null)
        {
            // With 5 old handlers and 3 new pairs, indices 3 and 4 are destroyed; a null pair list
            // destroys all of them.
            for (int q = (controlPairs == null ? 0 : controlPairs.Length); q < previousCaptions.Length; q++)
            {
                if (previousCaptions[q] != null)
                {
                    Destroy(previousCaptions[q].gameObject);
                }
            }
        }

        if (controlPairs == null)
        {
            captions = null;
            return;
        }

        captions = new MapElementCaptionHandler[controlPairs.Length];
        controlOriginPositions = new Vector2[controlPairs.Length];
        for (int q = 0; q < controlPairs.Length; q++)
        {
            // Under OnlyChanged, a control mapped to itself or to Unknown gets no caption.
            bool skip = (displayType == CaptionsDisplayType.OnlyChanged
                        && (controlPairs[q].physicalType == controlPairs[q].logicalType
                            || controlPairs[q].logicalType == ControllerButtonType.Unknown));
            MapElementCaptionHandler captionHandler = null;
            // A handler already at this index is kept even for a skipped pair, so it is hidden
            // below rather than destroyed.
            if (previousCaptions != null && q < previousCaptions.Length && previousCaptions[q] != null)
            {
                captionHandler = previousCaptions[q];
            }
            else
            {
                if (!skip)
                {
                    captionHandler = CreateCaptionHandler();
                }
            }

            if (skip)
            {
                captionHandler?.gameObject.SetActive(false);
                // May store null, which later loops skip.
                captions[q] = captionHandler;
                controlOriginPositions[q] = new Vector2(kInvalidPos, kInvalidPos);
            }
            else
            {
                // Reached only when the pair is not skipped, so captionHandler is either reused or
                // freshly created and never null here.
                captionHandler.Setup(controlPairs[q].physicalType, controlPairs[q].logicalType, lineStyle);
                captionHandler.name = string.Format("{0}-{1}", controlPairs[q].physicalType, controlPairs[q].logicalType);
                captions[q] = captionHandler;

                UInt32 controlId = ControllerUtilities.GetControlIDForButtonType(controlPairs[q].physicalType);
                // An origin the composer cannot supply becomes the sentinel, which keeps the
                // caption hidden in RefreshCaptionPositions.
                Vector2? origin = mappedImageComposer.GetPosition(controlId, true);
                if (origin != null)
                {
                    controlOriginPositions[q] = origin.Value;
                }
                else
                {
                    // set an invalid position
                    controlOriginPositions[q] = new Vector2(kInvalidPos, kInvalidPos);
                }
            }
        }
    }

    private MapElementCaptionHandler CreateCaptionHandler()
    {
        MapElementCaptionHandler captionHandler = Instantiate(PrefabReferenceManager.instance.prefabMapElementCaptionHandler);
        // Prefab scale and rotation are copied back after parenting, and the local position is
        // zeroed until RefreshPosition moves the handler.
        captionHandler.transform.SetParent(GetCaptionsParentTransf());
        captionHandler.transform.localScale = PrefabReferenceManager.instance.prefabMapElementCaptionHandler.transform.localScale;
        captionHandler.transform.rotation = PrefabReferenceManager.instance.prefabMapElementCaptionHandler.transform.rotation;
        captionHandler.transform.localPosition = Vector3.zero;

        return captionHandler;
    }
    
    private void RefreshCaptionPositions(ref Vector2[] captionPositions, ref Vector2[] originPositions)
    {
        // A handler whose origin never got a computed slot still reads its entry from
        // captionPositions, which then keeps its default Vector2.zero.
        for (int i = 0; i < captions.Length; ++i)
        {
            // check if skipped without a handler
            if (captions[i] != null)
            {
                if (IsPositionInvalid(ref originPositions[i]))
                {
                    captions[i].gameObject.SetActive(false);
                }
                else
                {
                    captions[i].RefreshPosition(captionPositions[i], originPositions[i]);
                    // Each reload resets highlights, so callers must call HighlightControls again
                    // after Setup.
                    captions[i].UpdateHighlightState(false);
                    captions[i].gameObject.SetActive(true);
                }
            }
        }
    }
    
    /// <summary>
    /// Order matters: handlers and origins must exist before positions are computed, and positions
    /// before handlers are moved and shown.
    /// </summary>
    private void ReloadCaptions(ControlPair[] captionControlPairs)
    {
        if(mappedImageComposer == null || mappedImageComposer.MainMappedImage == null) return;
        controlPairs = captionControlPairs;
        Vector2[] originPositions;
        UpdateCaptionHandlers(ref controlPairs, out originPositions);
        // A null pair list leaves no handlers to place, so layout is skipped.
        if (controlPairs == null) return;
        Vector2[] finalPositions;
        ComputeCaptionPositions(ref originPositions, out finalPositions);
        RefreshCaptionPositions(ref finalPositions, ref originPositions);
    }

    private void ComputeCaptionPositions(ref Vector2[] originPositions, out Vector2[] finalPositions)
    {
        finalPositions = new Vector2[originPositions.Length];

        // Half sizes include a 25-unit margin. An image 400 wide with sprite aspect 2 gives
        // halfRectWidth 225 and halfRectHeight 225 × 0.5 + 25 = 137.5.
        float halfRectWidth = mappedImageComposer.MainMappedImage.ImageComp.rectTransform.sizeDelta.x / 2 + 25;
        float halfRectHeight = halfRectWidth * (1 / mappedImageComposer.MainMappedImage.SpriteAspect) + 25;
        float elementWidth = PrefabReferenceManager.instance.prefabMapElementCaptionHandler.GetRectTransf().sizeDelta.x;
        float elementHeight = PrefabReferenceManager.instance.prefabMapElementCaptionHandler.GetRectTransf().sizeDelta.y;

        List<Vector2> borderPositionsUp, borderPositionsDown, borderPositionsLeft, borderPositionsRight;
        // Reserved points are split by side, and each side's list is then cut down to points near
        // the line that side's captions use, with a tolerance of 1.5 element sizes across that
        // line.
        SplitByDisplaySide(ref unavailablePositions, ref referenceOrigin, 
            out borderPositionsUp, out borderPositionsDown, out borderPositionsLeft, out borderPositionsRight);
        borderPositionsUp = borderPositionsUp.Where(point => ComputationUtils.AreInVicinity(point.y, halfRectHeight, elementWidth * 1.5f)).ToList();
        borderPositionsDown = borderPositionsDown.Where(point => ComputationUtils.AreInVicinity(point.y, -halfRectHeight, elementWidth * 1.5f)).ToList();
        borderPositionsLeft = borderPositionsLeft.Where(point => ComputationUtils.AreInVicinity(point.x, halfRectWidth, elementHeight * 1.5f)).ToList();
        borderPositionsRight = borderPositionsRight.Where(point => ComputationUtils.AreInVicinity(point.x, -halfRectWidth, elementHeight * 1.5f)).ToList();

        List<Vector2> originPositionsUp, originPositionsDown, originPositionsLeft, originPositionsRight;
        // Sentinel origins are dropped by the split, so skipped and unlocated controls get no
        // computed slot.
        SplitByDisplaySide(ref originPositions, ref referenceOrigin, 
            out originPositionsUp, out originPositionsDown, out originPositionsLeft, out originPositionsRight);

        /// vertical space
        /// Q1
        List<Vector2> upperQ1 = originPositionsRight.Where(pos => pos.y >= referenceOrigin.y).OrderBy(pos => pos.y).ToList();
        // Right-side captions go on the line x = +halfRectWidth. The upper half is ordered by
        // rising y and the lower half by falling y, so each half grows outward from
        // referenceOrigin. Both halves add to the same reserved list, so the lower half sees the
        // upper half's placements.
        ComputePositions(upperQ1, borderPositionsLeft, DisplayArea.PositionRight, halfRectWidth, elementHeight,
            false, ref originPositions, ref finalPositions);
        /// Q2
        List<Vector2> lowerQ1 = originPositionsRight.Where(pos => pos.y < referenceOrigin.y).OrderByDescending(pos => pos.y).ToList();
        ComputePositions(lowerQ1, borderPositionsLeft, DisplayArea.PositionRight, halfRectWidth, elementHeight,
            true, ref originPositions, ref finalPositions);

        /// Q3
        List<Vector2> upperQ2 = originPositionsLeft.Where(pos => pos.y >= referenceOrigin.y).OrderBy(pos => pos.y).ToList();
        // Left-side captions use the line x = −halfRectWidth and its reserved list, split and
        // ordered the same way as the right side.
        ComputePositions(upperQ2, borderPositionsRight, DisplayArea.PositionLeft, -halfRectWidth, elementHeight,
            false, ref originPositions, ref finalPositions);
        /// Q4
        List<Vector2> lowerQ2 = originPositionsLeft.Where(pos => pos.y < referenceOrigin.y).OrderByDescending(pos => pos.y).ToList();
        ComputePositions(lowerQ2, borderPositionsRight, DisplayArea.PositionLeft, -halfRectWidth, elementHeight,
            true, ref originPositions, ref finalPositions);

        /// horizontal space
        /// Q1
        List<Vector2> rightQ1 = originPositionsUp.Where(pos => pos.x >= referenceOrigin.x).OrderBy(pos => pos.x).ToList();
        // Captions above the image use the line y = +halfRectHeight. Spacing along x is measured
        // in element widths, and placement runs outward from referenceOrigin.x on each side.
        ComputePositions(rightQ1, borderPositionsUp, DisplayArea.PositionAbove, halfRectHeight, elementWidth,
            false, ref originPositions, ref finalPositions);
        /// Q4
        List<Vector2> leftQ1 = originPositionsUp.Where(pos => pos.x < referenceOrigin.x).OrderByDescending(pos => pos.x).ToList();
        ComputePositions(leftQ1, borderPositionsUp, DisplayArea.PositionAbove, halfRectHeight, elementWidth,
            true, ref originPositions, ref finalPositions);

        /// Q2
        List<Vector2> rightQ2 = originPositionsDown.Where(pos => pos.x >= referenceOrigin.x).OrderBy(pos => pos.x).ToList();
        // Captions below the image use the line y = −halfRectHeight, again placing the half right
        // of referenceOrigin first and then the half to its left.
        ComputePositions(rightQ2, borderPositionsDown, DisplayArea.PositionBellow, -halfRectHeight, elementWidth,
            false, ref originPositions, ref finalPositions);
        /// Q3
        List<Vector2> leftQ2 = originPositionsDown.Where(pos => pos.x < referenceOrigin.x).OrderByDescending(pos => pos.x).ToList();
        ComputePositions(leftQ2, borderPositionsDown, DisplayArea.PositionBellow, -halfRectHeight, elementWidth,
            true, ref originPositions, ref finalPositions);
    }

    /// <summary>
    /// The reserved list is mutated: each placed caption is appended, so the next caption in this
    /// call and in later calls on the same list must avoid it.
    /// </summary>
    private void ComputePositions(List<Vector2> initialPositions, List<Vector2> unavailablePositions, 
        DisplayArea displayArea, float limitCoordinate, float elemSize, bool isNegative, 
        ref Vector2[] originPositions, ref Vector2[] finalPositions)
    {
        for (int i = 0; i < initialPositions.Count; ++i)
        {
            Vector2 originPos = initialPositions[i];
            Vector2 finalPos = ComputePosition(ref originPos, displayArea, ref unavailablePositions, limitCoordinate, elemSize, isNegative, false);

            // The slot is found by matching the origin, so two controls with the same origin both
            // resolve to the lower index and the other slot is never written.
            int posIdx = IndexOfOrigin(ref originPos, ref originPositions);
            if (posIdx != -1)
            {
                unavailablePositions.Add(finalPos);
                finalPositions[posIdx] = finalPos;
            }
        }
    }

    /// <summary>
    /// Returns a point on the line at fixedPosCoord. It uses the control's own projection onto that
    /// line when there is room, otherwise it moves the point along the line past nearby reserved
    /// points. A gap must be at least twice the element size to fit.
    /// </summary>
    private Vector2 ComputePosition(ref Vector2 originPos, DisplayArea displayArea, 
        ref List<Vector2> unavailable, float fixedPosCoord, float elemSize, bool isNegative, bool canPlaceOnSameLine)
    {
        Vector2 projection;
        bool useHorizontal = (displayArea == DisplayArea.PositionLeft || displayArea == DisplayArea.PositionRight);
        int sign = isNegative ? -1 : 1;
        // fittingSize is the minimum free gap; reserved points within twice that distance of the
        // line count as blocking.
        float fittingSize = elemSize * 2f;
        float perpendicularOffset = elemSize * 1.5f * sign;

        // project point on the vertical/horizontal line
        if (useHorizontal)
        {
            projection = new Vector2(fixedPosCoord, originPos.y);
        }
        else
        {
            projection = new Vector2(originPos.x, fixedPosCoord);
        }

        List<Vector2> relativeProjections;
        // get points on the same axis
        if (useHorizontal)
        {
            if (isNegative)
            {
                // Blocking points are sorted along the line, descending for the negative half,
                // which decides what prev and next mean below.
                relativeProjections = unavailable.Where(pos => ComputationUtils.AreInVicinity(projection.x, pos.x, fittingSize * 2f)).OrderByDescending(pos => pos.y).ToList();
            }
            else
            {
                relativeProjections = unavailable.Where(pos => ComputationUtils.AreInVicinity(projection.x, pos.x, fittingSize * 2f)).OrderBy(pos => pos.y).ToList();
            }
        }
        else
        {
            if (isNegative)
            {
                relativeProjections = unavailable.Where(pos => ComputationUtils.AreInVicinity(projection.y, pos.y, fittingSize * 2f)).OrderByDescending(pos => pos.x).ToList();
            }
            else
            {
                relativeProjections = unavailable.Where(pos => ComputationUtils.AreInVicinity(projection.y, pos.y, fittingSize * 2f)).OrderBy(pos => pos.x).ToList();
            }
        }

        // With nothing near the line, the caption sits straight across from its control.
        if (relativeProjections.Count == 0)
        {
            return projection;
        }

        List <KeyValuePair<int, float>> indexValueDist = new List<KeyValuePair<int, float>>();
        for (int i = 0; i < relativeProjections.Count; ++i)
        {
            float positionDist;
            if (useHorizontal)
            {
                positionDist = Mathf.Abs(projection.y - relativeProjections[i].y);
            }
            else
            {
                positionDist = Mathf.Abs(projection.x - relativeProjections[i].x);
            }

            KeyValuePair<int, float> pair = new KeyValuePair<int, float>(i, positionDist);
            indexValueDist.Add(pair);
        }

        // Blocking points are visited nearest first; if even the nearest is at least fittingSize
        // away, the projection itself is free.
        indexValueDist = indexValueDist.OrderBy(pair => pair.Value).ToList();
        for (int x = 0; x < indexValueDist.Count; ++x)
        {
            int i = indexValueDist[x].Key;

            if (x == 0)
            {
                if (indexValueDist[x].Value >= fittingSize)
                {
                    return projection;
                }
            }

            // prev and next refer to neighbours in the sorted list, not in distance order.
            int prevIdx = i - 1;
            int nextIdx = i + 1;
            if (useHorizontal)
            {
                if (prevIdx >= 0)
                {
                    if (Mathf.Abs(relativeProjections[i].y - relativeProjections[prevIdx].y) >= fittingSize)
                    {
                        // With elemSize 20 (fit 40, offset 30), a projection at y 100 and blocking
                        // points at 90 and 150: distances are 10 and 50, and since 10 < 40 the
                        // search goes on. Point 90 has no prev, and its gap to 150 is 60 ≥ 40, so
                        // the result is y = 90 + 30 = 120.
                        return new Vector2(fixedPosCoord, relativeProjections[i].y - elemSize * 1.5f);
                    }
                }
                if (nextIdx < relativeProjections.Count)
                {
                    if (Mathf.Abs(relativeProjections[i].y - relativeProjections[nextIdx].y) >= fittingSize)
                    {
                        return new Vector2(fixedPosCoord, relativeProjections[i].y + elemSize * 1.5f);
                    }
                }
            }
            else
            {
                if (prevIdx >= 0)
                {
                    if (Mathf.Abs(relativeProjections[i].x - relativeProjections[prevIdx].x) >= fittingSize)
                    {
                        return new Vector2(relativeProjections[i].x - elemSize * 1.5f, fixedPosCoord);
                    }
                }
                if (nextIdx < relativeProjections.Count)
                {
                    if (Mathf.Abs(relativeProjections[i].x - relativeProjections[nextIdx].x) >= fittingSize)
                    {
                        return new Vector2(relativeProjections[i].x + elemSize * 1.5f, fixedPosCoord);
                    }
                }
            }
        }

        // No gap was wide enough: with a single blocking point, the caption goes 1.5 element sizes
        // past it, in the half's sign direction.
        if (relativeProjections.Count == 1)
        {
            if (useHorizontal)
            {
                return new Vector2(fixedPosCoord, relativeProjections[0].y + perpendicularOffset);
            }
            else
            {
                return new Vector2(relativeProjections[0].x + perpendicularOffset, fixedPosCoord);
            }
        }

        // With several blocking points, the caption goes beyond whichever end of the sorted run is
        // closer to the projection, stepping outward by the signed offset.
        if (useHorizontal)
        {
            float distFirstY = Mathf.Abs(relativeProjections[0].y - projection.y);
            float distLastY = Mathf.Abs(relativeProjections[relativeProjections.Count - 1].y - projection.y);
            if (distFirstY < distLastY)
            {
                return new Vector2(fixedPosCoord, relativeProjections[0].y - perpendicularOffset);
            }
            else
            {
                return new Vector2(fixedPosCoord, relativeProjections[relativeProjections.Count - 1].y + perpendicularOffset);
            }
        }
        float distFirstX = Mathf.Abs(relativeProjections[0].x - projection.x);
        float distLastX = Mathf.Abs(relativeProjections[relativeProjections.Count - 1].x - projection.x);
        if (distFirstX < distLastX)
        {
            return new Vector2(relativeProjections[0].x - perpendicularOffset, fixedPosCoord);
        }
        return new Vector2(relativeProjections[relativeProjections.Count - 1].x + perpendicularOffset, fixedPosCoord);
    }

    private bool IsPositionInvalid(ref Vector2 testPos)
    {
        if (testPos.x == kInvalidPos && testPos.y == kInvalidPos)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Invalid origins are left out. Only the four display areas are handled, so an area value
    /// outside them places the point in no list.
    /// </summary>
    private void SplitByDisplaySide(ref Vector2[] points, ref Vector2 referenceOrigin, 
        out List<Vector2> aboveDisplayArray, out List<Vector2> bellowDisplayArray, 
        out List<Vector2> leftDisplayArray, out List<Vector2> rightDisplayArray)
    {
        aboveDisplayArray = new List<Vector2>();
        bellowDisplayArray = new List<Vector2>();
        leftDisplayArray = new List<Vector2>();
        rightDisplayArray = new List<Vector2>();

        if (points == null)
        {
            return;
        }

        for (int i = 0; i < points.Length; i++)
        {
            Vector2 testPos = points[i];
            if (IsPositionInvalid(ref testPos))
            {
                continue;
            }

            DisplayQuadrant quad = GetPointQuadrant(ref testPos, ref referenceOrigin);
            // The rules object decides which side of the image each quadrant's captions use.
            switch (displayRules.PointDisplayArea(quad))
            {
                case DisplayArea.PositionAbove:
                    aboveDisplayArray.Add(testPos);
                    break;
                case DisplayArea.PositionBellow:
                    bellowDisplayArray.Add(testPos);
                    break;
                case DisplayArea.PositionLeft:
                    leftDisplayArray.Add(testPos);
                    break;
                case DisplayArea.PositionRight:
                    rightDisplayArray.Add(testPos);
                    break;
            }
        }
    }

    /// <summary>
    /// Uses Vector2 equality, which in Unity treats vectors within a tiny distance as equal;
    /// returns the first match or -1.
    /// </summary>
    private int IndexOfOrigin(ref Vector2 originPos, ref Vector2[] originPositions)
    {
        for (int i = 0; i < originPositions.Length; ++i)
        {
            if (originPos == originPositions[i])
            {
                return i;
            }
        }

        return -1;
    }
    
    /// <summary>
    /// Quadrants are counted clockwise from upper right: 1 upper right, 2 lower right, 3 lower
    /// left, 4 upper left.
    /// </summary>
    private static DisplayQuadrant GetPointQuadrant(ref Vector2 point, ref Vector2 referenceOrigin)
    {
        if (point.x > referenceOrigin.x && point.y > referenceOrigin.y)
        {
            return DisplayQuadrant.Quadrant1;
        }
        if (point.x > referenceOrigin.x && point.y < referenceOrigin.y)
        {
            return DisplayQuadrant.Quadrant2;
        }
        if (point.x < referenceOrigin.x && point.y < referenceOrigin.y)
        {
            return DisplayQuadrant.Quadrant3;
        }
        if (point.x < referenceOrigin.x && point.y > referenceOrigin.y)
        {
            return DisplayQuadrant.Quadrant4;
        }

        // Points on the vertical axis go to 1 when above and to 2 otherwise, so a point exactly at
        // the origin lands in 2.
        if (point.x == referenceOrigin.x)
        {
            if (point.y > referenceOrigin.y)
            {
                return DisplayQuadrant.Quadrant1;
            }
            else
            {
                return DisplayQuadrant.Quadrant2;
            }
        }
        // Points on the horizontal axis go to 1 when right of the origin and to 4 when left of it.
        if (point.y == referenceOrigin.y)
        {
            if (point.x > referenceOrigin.x)
            {
                return DisplayQuadrant.Quadrant1;
            }
            return DisplayQuadrant.Quadrant4;
        }

        // Reached only when a comparison involves NaN, since every other case has returned above.
        return DisplayQuadrant.Quadrant1;
    }

    /// <summary>
    /// Combines the quadrant test with the rules mapping for a single point.
    /// </summary>
    private static DisplayArea GetPointDisplayArea(Vector2 point, Vector2 referenceOrigin, ref CaptionsDisplayRules rules)
    {
        DisplayQuadrant quadrant = GetPointQuadrant(ref point, ref referenceOrigin);
        return rules.PointDisplayArea(quadrant);
    }
}
