/*
 * Loads a controller's main image map and one map per geometry module through asynchronous
 * ImageMapper loaders, and reports once through a completion delegate. Load sets a pending counter
 * and starts the loaders. Each loader callback stores its map and decrements the counter; at zero
 * the loader list is dropped and the delegate fires. Subclasses supply the map file names.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A structure to be able to link a specifier (references the body partfor which to use this map)
/// and the ImageMap generated from our XML content.
/// </summary>
public struct MapPair
{
    public MapPair(string identifier, ImageMap map)
    {
        this.identifier = identifier;
        this.map = map;
    }

    /// <summary>
    /// Product code or module ID as a string; ModuleMap matches modules against this.
    /// </summary>
    public string identifier;
    public ImageMap map;
}

/// <summary>
/// Map used to position elements on the controller images used by the app.
/// </summary>
public class BaseControllerMap
{
    public delegate void ControllerMapLoadCompleted();

    private ControllerMapLoadCompleted OnLoadCompleteEvent;

    public ImageSide Side { get; private set; }

    uint productCode = 0;

    ControllerGeometryModel geometry;

    /// <summary>
    /// -1 until Load runs, then the number of maps still pending; e.g. 2 modules give 3, and
    /// completion fires when the third callback brings it to 0.
    /// </summary>
    int loadCount = -1;
    MapPair mainMap;
    /// <summary>
    /// Filled in callback arrival order, not module order, so SubMap indexes follow arrival.
    /// </summary>
    List<MapPair> subMaps;
    List<ImageMapper> loaders;

    public BaseControllerMap(uint productCode, ControllerGeometryModel geometry, ImageSide side, ControllerMapLoadCompleted completion)
    {
        this.productCode = productCode;
        this.geometry = geometry;
        Side = side;
        OnLoadCompleteEvent = completion;
    }

    /// <summary>
    /// Are we currently loading a map?</summary>
    /// <returns>Whether at least one map is in current background loading operation or not</returns>
    public bool IsLoading()
    {
        return loaders != null && loaders.Count > 0;
    }

    public void Load()
    {
        // Any value but -1 refuses: 0 after a finished load, positive while loads are pending.
        if (loadCount != -1)
        {
            Debug.Log($"ControllerMap Load REFUSED, reason : {(loadCount == 0 ? "Already loaded" : "Loading in progress")}.");
            return;
        }

        loaders = new List<ImageMapper>();
        subMaps = new List<MapPair>();
        // A null geometry or null module array makes the sum null, so the fallback 1 counts only
        // the main map.
        loadCount = geometry?.Modules?.Length + 1 ?? 1;

        // With no geometry nothing is loaded, so completion is raised at once; loadCount stays 1,
        // so later Load calls are refused.
        if (loadCount == 1 && geometry == null)
        {
            OnLoadCompleteEvent?.Invoke();
            return;
        }

        LoadControllerMap(productCode, geometry);
        // With null Modules the comparison is false, so no module loads start.
        for (int i = 0; geometry.Modules?.Length > i; i++)
        {
            LoadControllerModuleMap(geometry.Modules[i]);
        }
    }

    public void CancelLoading()
    {
        for (int i = 0; loaders?.Count > i; i++)
        {
            loaders[i].CancelLoadAsync();
        }
        // loadCount is not reset here, so a later Load call is still refused.
        loaders = null;
    }

    public void MainMap(out ImageMap map)
    {
        map = mainMap.map;
    }

    public int SubmapsCount { get { return subMaps.Count; } }

    public void SubMap(int submapIndex, out ImageMap map)
    {
        map = subMaps[submapIndex].map;
    }

    public void ModuleMap(ControllerModuleModel module, out ImageMap map)
    {
        // Stays default when no sub-map carries the module's ID.
        map = default(ImageMap);
        string identifier = module.ModuleID.ToString();
        for (int i = 0; i < subMaps.Count; ++i)
        {
            if (identifier == subMaps[i].identifier)
            {
                map = subMaps[i].map;
                return;
            }
        }
    }

    void LoadControllerMap(uint productCode, ControllerGeometryModel geometry)
    {
        if (geometry == null)
        {
            return;
        }

        this.geometry = geometry;
        string identifier = productCode.ToString();
        string mapName = ImageMapForController(productCode);
        var loader = new ImageMapper(identifier, mapName, OnMainMapLoaded);
        loader.LoadMapAsync();
        // The list may already be null if CancelLoading or the final callback cleared it, hence
        // the null-conditional.
        loaders?.Add(loader);
    }

    void LoadControllerModuleMap(ControllerModuleModel module)
    {
        string id = module.ModuleID.ToString();
        string mapName = ImageMapForControllerModule(module);
        var loader = new ImageMapper(id, mapName, OnModuleMapLoaded);
        loader.LoadMapAsync();
        loaders?.Add(loader);
    }

    void OnMainMapLoaded(string id, ref ImageMap map)
    {
        mainMap = new MapPair(id, map);
        --loadCount;
        NotifyLoadFinishedIfNeeded();
    }

    void OnModuleMapLoaded(string id, ref ImageMap map)
    {
        subMaps.Add(new MapPair(id, map));
        --loadCount;
        NotifyLoadFinishedIfNeeded();
    }

    void NotifyLoadFinishedIfNeeded()
    {
        if (loadCount == 0)
        {
            loaders = null;
            OnLoadCompleteEvent?.Invoke();
            // Nulled after invoking, so the delegate runs at most once.
            OnLoadCompleteEvent = null;
        }
    }

    /// <summary>
    /// Returns the map file name to load; null here, so subclasses must override.
    /// </summary>
    protected virtual string ImageMapForController(uint productCode)
    {
        return null;
    }

    protected virtual string ImageMapForControllerModule(ControllerModuleModel module)
    {
        return null;
    }
}
