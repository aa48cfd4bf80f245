/*
 * Pairs a module identifier with its position, using the SpecificPosition type from
 * GarbenixEGMapper; both are fixed at construction.
 */
using static GarbenixEGMapper;

public class ControllerModuleModel
{
    public uint ModuleID { get; private set; }

    public SpecificPosition Position { get; private set; }

    public ControllerModuleModel(uint moduleID, SpecificPosition position)
    {
        ModuleID = moduleID;
        Position = position;
    }
}
