/*
 * Differs from its base only in how image-map filenames are found. The whole controller uses the
 * zoomed filename, keyed by product code and side, while modules use the plain module filename.
 */
using UnityEngine;

public class ZoomedControllerMap : BaseControllerMap
{
    public ZoomedControllerMap (uint productCode, ControllerGeometryModel geometry, ImageSide side, ControllerMapLoadCompleted completion) : base (productCode, geometry, side, completion)
    {
    }

    protected override string ImageMapForController(uint productCode)
    {
        return ImageMappingUtilities.GetImageMapFilenameForZoomedController(productCode, this.Side);
    }

    protected override string ImageMapForControllerModule(ControllerModuleModel module)
    {
        return ImageMappingUtilities.GetImageMapFilenameForModule(module);
    }
}
