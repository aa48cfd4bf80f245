/*
 * Keeps highlight markers on a controller map image in step with two sets of logical button types.
 * The permanent set changes one button at a time, and the current set is replaced as a whole. Each
 * change starts a pass over the control pairs given to Setup. For each pair, the logical type
 * decides whether it is highlighted, while the physical control ID picks the marker and its
 * position from the image composer. Markers are pooled, so hidden ones are reused before new ones
 * are created. Setup must come before the other calls, and after Clear a refresh only empties both
 * sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GarbenixEGMapper.MACROS;

/// <summary>
/// Handles the temporary and permanent highlights on a map.
/// </summary>
public class MapHighlightHandler
{

    #region Fields

    private Transform highlightsParent;
    private MappedImageComposer imageComposer;

    /// <summary>
    /// Neither set holds Unknown. A null set and an empty set both mean nothing is requested.
    /// </summary>
    private List<ControllerButtonType> currentHighlightButtonType;
    private List<ControllerButtonType> permanentHighlightButtonType;
    private ControlPair[] currentPairs;

    private List<HighlightMapElement> mapHighlights;

    #endregion

    #region Public Methods

    public void Setup(MappedImageComposer imageComposer, Transform highlightsParent, ref ControlPair[] currentPairs)
    {
        this.imageComposer = imageComposer;
        this.highlightsParent = highlightsParent;
        this.currentPairs = currentPairs;
        mapHighlights = new List<HighlightMapElement>();
    }

    public void Clear()
    {
        highlightsParent = null;
        imageComposer = null;
        currentPairs = null;
        mapHighlights = null;
    }

    public void AddPermanentHighlight(ControllerButtonType logicalButtonType)
    {
        if (logicalButtonType == ControllerButtonType.Unknown)
        {
            return;
        }

        if (permanentHighlightButtonType == null)
        {
            permanentHighlightButtonType = new List<ControllerButtonType>();
        }
        // Duplicates are kept, so a type added twice needs two removals before it stops being
        // highlighted.
        permanentHighlightButtonType.Add(logicalButtonType);
        RefreshHighlights();
    }

    public void RemovePermanentHighlight(ControllerButtonType logicalButtonType)
    {
        if (logicalButtonType == ControllerButtonType.Unknown)
        {
            return;
        }

        permanentHighlightButtonType?.Remove(logicalButtonType);
        // An emptied set goes back to null, as it was before the first add.
        if (permanentHighlightButtonType?.Count == 0)
        {
            permanentHighlightButtonType = null;
        }
        RefreshHighlights();
    }

    public void HighlightOnMap(ref ControllerButtonType[] logicalButtonType)
    {
        // Null or empty input clears the current set, and permanent highlights stay.
        if (logicalButtonType == null || logicalButtonType.Length == 0)
        {
            currentHighlightButtonType = null;
        }
        else
        {
            currentHighlightButtonType = new List<ControllerButtonType>();
            for (int i = 0; i < logicalButtonType.Length; i++)
            {
                // Unknown entries are dropped. If every entry is Unknown, the set ends up empty
                // and only permanent highlights remain.
                if (logicalButtonType[i] != ControllerButtonType.Unknown)
                {
                    currentHighlightButtonType.Add(logicalButtonType[i]);
                }
            }
        }
        RefreshHighlights();
    }

    #endregion

    #region Reset

    public void UnhighlightAll()
    {
        for (int i = 0; i < mapHighlights?.Count; i++)
        {
            mapHighlights[i].gameObject.SetActive(false);
        }
        // Hides every pooled marker and empties both sets, so a later refresh starts from nothing.
        currentHighlightButtonType?.Clear();
        permanentHighlightButtonType?.Clear();
    }

    #endregion

    #region Private Methods

    private void RefreshHighlights()
    {
        // Needs at least one requested type and at least one pair. Otherwise every marker is
        // hidden and both sets are emptied.
        if (ShouldHaveHighlights)
        {
            for (int i = 0; i < currentPairs.Length; i++)
            {
                RefreshStateForPair(currentPairs[i]);
            }
        }
        else
        {
            UnhighlightAll();
        }
    }

    private void RefreshStateForPair(ControlPair pair)
    {
        // IMPORTANT: Logic for the following:
        // * All systems must work with logical IDs except for the controller mapping layer.
        // * Authentic IDs for back AXIS events are the same as their front AXIS counterparts, so link between front and back
        // axis events is only preserved by pairing them. So logical IDs cannot be used when RetrieveControlPairs is enabled.
        var physicalControlID = ControllerUtilities.GetControlIDForButtonType(pair.physicalType);
        var logicalControlID = ControllerUtilities.GetControlIDForButtonType(pair.logicalType);
        // The marker is found and placed by physical ID, while the logical type decides whether it
        // is shown.
        var mapHighlight = GetActiveMapHighlight(physicalControlID);
        bool shouldBeHighlighted = ShouldBeHighlighted(pair.logicalType);
        if (shouldBeHighlighted)
        {
            // A visible marker is left where it is. A hidden or missing marker is placed again.
            if (mapHighlight == null || !mapHighlight.gameObject.activeSelf)
            {
                var position = imageComposer.GetPosition(physicalControlID);
                // If the composed image has no position for this control, the pair gets no marker.
                if (!position.HasValue)
                {
                    return;
                }
                if (mapHighlight == null)
                {
                    // Reuses a hidden pooled marker or creates a new one. A hidden marker that was
                    // already found keeps its slot.
                    mapHighlight = GetInactiveOrNewMapHighlight();
                }
                mapHighlight.physicalID = physicalControlID;
                mapHighlight.logicalID = logicalControlID;
                mapHighlight.GetComponent<RectTransform>().anchoredPosition = position.Value;
                mapHighlight.gameObject.SetActive(true);
            }

            return;
        }
        // The marker is hidden but stays in the pool for reuse.
        if (!shouldBeHighlighted && mapHighlight != null)
        {
            mapHighlight.gameObject.SetActive(false);
        }
    }

    private bool ShouldHaveHighlights => (permanentHighlightButtonType?.Count > 0 ||
                                          currentHighlightButtonType?.Count > 0) && currentPairs?.Length > 0;

    /// <summary>
    /// Example: with permanent {A} and current {B}, both A and B are highlighted and every other
    /// type is not.
    /// </summary>
    private bool ShouldBeHighlighted(ControllerButtonType logicalButtonType)
    {
        return permanentHighlightButtonType?.Contains(logicalButtonType) == true ||
               currentHighlightButtonType?.Contains(logicalButtonType) == true;
    }


    #endregion

    #region On-Map Highlights Management

    private bool IsOnVisibleSide(ControlPair pair)
    {
        var processedType = ProcessTypeIfAssignable(pair);
        bool isPairOnBackSide = ControllerUtilities.IsBackSide(processedType);
        return (imageComposer.Side == ImageSide.Front && !isPairOnBackSide) ||
               (imageComposer.Side == ImageSide.Back && isPairOnBackSide);
    }

    /// <summary>
    /// An assignable physical type takes precedence over the logical type in the side check.
    /// </summary>
    private ControllerButtonType ProcessTypeIfAssignable(ControlPair pair)
    {
        if (ControllerUtilities.IsAssignable(pair.physicalType))
        {
            return pair.physicalType;
        }

        return pair.logicalType;
    }

    private HighlightMapElement GetInactiveOrNewMapHighlight()
    {
        // Returns the first hidden marker in pool order.
        for (int i = 0; i < mapHighlights.Count; i++)
        {
            var mapHighlight = mapHighlights[i];
            if (!mapHighlight.gameObject.activeSelf)
            {
                return mapHighlight;
            }
        }

        var newHighlight = CreateMapHighlight();
        mapHighlights.Add(newHighlight);
        return newHighlight;
    }

    private HighlightMapElement CreateMapHighlight()
    {
        var element = UnityEngine.Object.Instantiate(PrefabReferenceManager.instance.prefabHighlightMapElement);
        // Scale and rotation are reset after parenting so that the parent's transform does not
        // distort the marker.
        element.transform.SetParent(highlightsParent);
        element.transform.localScale = Vector3.one;
        element.transform.localRotation = Quaternion.identity;
        return element;
    }

    private HighlightMapElement GetActiveMapHighlight(uint physicalControlID)
    {
        // Matches the first marker with this physical ID, visible or hidden, so each physical
        // control keeps reusing one marker.
        for (int i = 0; i < mapHighlights.Count; i++)
        {
            var mapHighlight = mapHighlights[i];
            if (mapHighlight.physicalID == physicalControlID)
            {
                return mapHighlight;
            }
        }

        return null;
    }

    #endregion
}
