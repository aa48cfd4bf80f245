/// <summary>
/// Side of the controller image where a caption is displayed
/// </summary>
public enum DisplayArea
{
    PositionNone,
    PositionAbove,
    PositionBellow,
    PositionLeft,
    PositionRight
}
