/*
 * Wraps an array of controller modules as a geometry; the array reference is stored as passed, not
 * copied.
 */
using static GarbenixEGMapper;

public class ControllerGeometryModel
{
    public ControllerModuleModel[] Modules { get; private set; }

    public ControllerGeometryModel(ControllerModuleModel[] geometry)
    {
        Modules = geometry;
    }
}
