/// <summary>
/// Carries a graph's point count, line width and point labels; the setters are protected, so only
/// subclasses can change them after construction.
/// </summary>
public class BaseGraphDataModel
{
    public int NumberOfPoints { get; protected set; }

    public string[] PointNames { get; protected set; }

    public int LineWidth { get; protected set; }

    public BaseGraphDataModel(int numberOfPoints, int lineWidth, string[] pointNames)
    {
        NumberOfPoints = numberOfPoints;
        LineWidth = lineWidth;
        PointNames = pointNames;
    }
}
