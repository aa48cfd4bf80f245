/*
 * Builds the JSON image-map file names for controller and module images by taking the matching
 * sprite name from ImagesManager and appending "_map.json", always for the big size.
 */
using UnityEngine;
using ColliderRectsHelpers;

public class ImageMappingUtilities
{
    // PROJECT SPECIFIC
    public static string GetImageMapFilenameForController(uint productCode, ImageSide side)
    {
        string filename = ImagesManager.GetControllerImageName(productCode.ToString(), side, ImageSize.Big, false);
        return string.Format("{0}_map.json", filename);
    }

    // PROJECT SPECIFIC
    public static string GetImageMapFilenameForZoomedController(uint productCode, ImageSide side)
    {
        string filename = ImagesManager.GetControllerImageName(productCode.ToString(), side, ImageSize.Big, true);
        return string.Format("{0}_map.json", filename);
    }
    
    public static string GetImageMapFilenameForModule(ControllerModuleModel module) {
        // When module is null, the ID argument is null and formats as empty, giving
        // "module__map.json".
        string filename = ImagesManager.GetControllerModuleImageName(module?.ModuleID.ToString());
        return string.Format("{0}_map.json", filename);
    }
}
