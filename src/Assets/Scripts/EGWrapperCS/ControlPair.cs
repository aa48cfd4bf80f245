/// <summary>
/// Holds two controller button types side by side: a physical one and its logical counterpart.
/// </summary>
public struct ControlPair
{
    public ControllerButtonType physicalType;
    public ControllerButtonType logicalType;

    public ControlPair(ControllerButtonType physicalType, ControllerButtonType logicalType) {
        this.physicalType = physicalType;
        this.logicalType = logicalType;
    }
}
