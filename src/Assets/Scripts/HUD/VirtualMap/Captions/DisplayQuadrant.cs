/// <summary>
/// Quadrant of a point relative to the captions' reference origin
/// </summary>
public enum DisplayQuadrant
{
    Quadrant1,
    Quadrant2,
    Quadrant3,
    Quadrant4
}
