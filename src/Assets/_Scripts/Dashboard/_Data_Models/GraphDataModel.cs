/// <summary>
/// Extends the base graph data with area labels and an optional set of area delimiters drawn at one
/// shared angle; the point data goes to the base constructor.
/// </summary>
public class GraphDataModel : BaseGraphDataModel
{
    public string[] AreaNames { get; protected set; }

    public bool HasAreaDelimitators { get; protected set; }

    public float AreaDelimitatorsAngle { get; protected set; }

    public GraphDataModel(int numberOfPoints, int lineWidth, string[] pointNames, string[] areaNames, bool showAreaDelimitators, float areaDelimitatorsAngle) : base
        (numberOfPoints, lineWidth, pointNames)
    {
        AreaNames = areaNames;
        // The constructor argument showAreaDelimitators is stored here under the name
        // HasAreaDelimitators.
        HasAreaDelimitators = showAreaDelimitators;
        AreaDelimitatorsAngle = areaDelimitatorsAngle;
    }
}
