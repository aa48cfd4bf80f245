using UnityEngine;

/// <summary>
/// Helpers for UI objects
/// </summary>
public static class UIUtils
{
    /// <summary>
    /// Draws the object above the rest of its canvas: gives it a Canvas of its own with the given sorting order.
    /// </summary>
    public static void BringToForegroundFocus(GameObject go, int sortingOrder, bool overrideSorting)
    {
        Canvas canvas = go.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = go.AddComponent<Canvas>();
        }

        canvas.overrideSorting = overrideSorting;
        canvas.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Draws the object in the order of its parent canvas again.
    /// </summary>
    public static void RemoveFromForegroundFocus(GameObject go)
    {
        Canvas canvas = go.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = false;
            canvas.sortingOrder = 0;
        }
    }
}
