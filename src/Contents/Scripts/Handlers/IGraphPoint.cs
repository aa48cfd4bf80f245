using UnityEngine;

/// <summary>
/// Moves a graph point while it is dragged (futurePos may be corrected)
/// </summary>
public interface IGraphPoint
{
    void UpdatePositionOnDrag(int pointIndex, ref Vector2 futurePos);
}
