/*
 * Supplies the map file names that BaseControllerMap loads, asking ImageMappingUtilities for the
 * controller map by product code and image side, and for each module map by module.
 */
using UnityEngine;

public class FullControllerMap : BaseControllerMap
{
    public FullControllerMap(uint productCode, ControllerGeometryModel geometry, ImageSide side, ControllerMapLoadCompleted completion)
        : base(productCode, geometry, side, completion)
    {
    }

    protected override string ImageMapForController(uint productCode)
    {
        return ImageMappingUtilities.GetImageMapFilenameForController(productCode, Side);
    }

    protected override string ImageMapForControllerModule(ControllerModuleModel module)
    {
        return ImageMappingUtilities.GetImageMapFilenameForModule(module);
    }
}
