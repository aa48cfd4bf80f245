using UnityEngine;

/// <summary>
/// Receives the point moves of a graph panel
/// </summary>
public interface IGraphPanelHandler
{
    void DidUpdateGraphPointPosition(int pointIndex, Vector2 pointPosition);
}
