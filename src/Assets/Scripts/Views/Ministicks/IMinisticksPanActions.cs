/// <summary>
/// Actions of the ministicks panel
/// </summary>
public interface IMinisticksPanActions
{
    void DidChangeLeftMinistickSlope(MiniStickAxisCurve curve);
    void DidChangeRightMinistickSlope(MiniStickAxisCurve curve);
}
