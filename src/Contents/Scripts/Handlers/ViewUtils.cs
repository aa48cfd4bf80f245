using UnityEngine;

/// <summary>
/// Helpers to size views
/// </summary>
public static class ViewUtils
{
    public enum FillModeEnum
    {
        NORMAL
    }

    /// <summary>
    /// Computes the size a content of size contentSize takes inside an area of size currentSize.
    /// NORMAL: the whole content fits inside the area and keeps its aspect ratio.
    /// </summary>
    public static Vector2 ComputeResizing(Vector2 currentSize, Vector2 contentSize, FillModeEnum fillMode)
    {
        if (contentSize.x <= 0f || contentSize.y <= 0f)
        {
            return currentSize;
        }

        float scale = Mathf.Min(currentSize.x / contentSize.x, currentSize.y / contentSize.y);
        return new Vector2(contentSize.x * scale, contentSize.y * scale);
    }
}
