/*
 * Loads a controller picture made of one main mapped image plus one child mapped image per
 * geometry module, and tells where a control lies in main-image coordinates. Load stores the
 * settings and trims the geometry for zoomed maps. It then creates a Full or Zoomed controller map
 * and starts it loading. When that map reports back, OnControllerMapLoaded builds the images, sets
 * visibility and invokes the completion callback. GetPosition tries the main image first, then the
 * ministick or other module images, rotating each module-local point by the module's angle and
 * adding the module's offset. Module images are reused from modulesParent's children by Index or
 * instantiated from a prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class MappedImageComposer : MonoBehaviour {

    // Composes a main mapped image together with module images (if necessary)
    // Methods:
    // - Load(geometry, side): Loads and creates mapped image composer

    private DelegateUtils.CallbackBlock loadCallback;
    public uint productCode;
    public ImageSide Side {
        get;
        private set;
    }
    /// <summary>
    /// Geometry after ProcessGeometry filtering; SubMappedImages uses the same indices as this
    /// array's Modules.
    /// </summary>
    private ControllerGeometryModel geometry;
    private MappedImageType mainMapType;
    private BaseControllerMap  controllerMap;

    // MAIN MAP
    public MappedImage MainMappedImage {
        get;
        private set;
    }
    public Transform modulesParent;

    // MODULE MAPS
    public MappedImage [] SubMappedImages {
        get;
        private set;
    }

    /// <summary>
    /// Applied once loading finishes: when true, the main image and modules are hidden instead of
    /// using the Front-side rule.
    /// </summary>
    private bool imageHidden;
    /// <summary>
    /// Passed as the mirroring flag to every position query except the central ministick buttons,
    /// which always pass true.
    /// </summary>
    private bool mirroredHorizontally;

    public void Load(uint productCode, ControllerGeometryModel geometry, ImageSide side, MappedImageType mainMapType, DelegateUtils.CallbackBlock completion, bool hideImage = false, bool hMirrored = false)
    {
        this.productCode = productCode;
        this.Side = side;
        this.mainMapType = mainMapType;
        this.imageHidden = hideImage;
        this.mirroredHorizontally = hMirrored;

        // Stored before PerformLoading because that call may invoke it straight away when no map
        // is created.
        loadCallback = completion;
        // Must run before PerformLoading, since CreateMap reads the filtered geometry and
        // mainMapType.
        ProcessGeometry(geometry, this.Side, mainMapType);
        PerformLoading();
    }

    public bool IsLoading()
    {
        // Reports false while no map has been created, such as before the first Load or after a
        // load with null geometry.
        return this.controllerMap == null ? false : this.controllerMap.IsLoading();
    }

    public void CancelLoad()
    {
        this.controllerMap?.CancelLoading();
    }

    void PerformLoading()
    {
        // With no map, OnControllerMapLoaded never runs, so SetupImages is skipped and the images
        // keep whatever they held before.
        CreateMap();
        controllerMap?.Load();

        if (controllerMap == null)
        {
            loadCallback.Invoke();
        }
    }

    public void ShowModules(bool show)
    {
        modulesParent.gameObject.SetActive(show);
    }

    public void UpdateMainImageState(bool visible)
    {
        // Hiding the main image also hides the whole module container.
        MainMappedImage.UpdateImageState(visible);
        ShowModules(visible);
    }

    // Utility for partial geometry loading (i.e. when full image is not shown)
    void ProcessGeometry(ControllerGeometryModel geometry, ImageSide side, MappedImageType mainMapType)
    {
        // Only Zoomed maps are filtered; Full maps keep every module. For a Zoomed map whose side
        // is neither Right nor Left (Front, for example), the list stays empty, so the stored
        // geometry has zero modules and no module images are built.
        if (mainMapType == MappedImageType.Zoomed)
        {
            List<ControllerModuleModel> geometryModules = new List<ControllerModuleModel>();

            // for right or left side, keep only the modules on that side
            if (side == ImageSide.Right)
            {
                for (int i = 0; i < geometry.Modules.Length; i++)
                {
                    if (ControllerUtilities.IsPositionRightSide(geometry.Modules[i].Position))
                    {
                        geometryModules.Add(geometry.Modules[i]);
                    }
                }
            }
            else if (side == ImageSide.Left)
            {
                for (int i = 0; i < geometry.Modules.Length; i++)
                {
                    if (ControllerUtilities.IsPositionLeftSide(geometry.Modules[i].Position))
                    {
                        geometryModules.Add(geometry.Modules[i]);
                    }
                }
            }

            // overwrite geometry with only valid modules
            geometry = new ControllerGeometryModel(geometryModules.ToArray());
        }

        // A null geometry on a Full map is stored as is, which later makes CreateMap leave
        // controllerMap null.
        this.geometry = geometry;
    }

    /*
     * GETTERS
     */
    // GETTER POSITION
    public Vector2? GetPosition(uint controlID, bool ignoreInvisibleModule = true)
    {
        // MainMappedImage is only assigned by SetupImages, so this returns null until a load has
        // completed with a main sprite.
        if (MainMappedImage == null)
        {
            return null;
        }

        // start with master image
        string queryControlID = controlID.ToString();
        // A result whose x equals kInvalidPosition.x means the control is not on the main image.
        // Only x is compared.
        Vector2 position = MainMappedImage.GetComputedPosition(queryControlID, -1, mirroredHorizontally);
        if (position.x != MappedImage.kInvalidPosition.x)
        {
            return position;
        }

        // if ministick buttons, extract from ministick module
        bool isRightMinistickButton = controlID == 7;
        bool isLeftMinistickButton = controlID == 6;

        bool isCentralMinistickButton = controlID == 20;
        bool isCentralMinistickButtongPlusEvent = controlID == 21;

        // invisible module if useful
        if (ignoreInvisibleModule)
        {
            // With the default ignoreInvisibleModule, Back and Invalid sides never search modules,
            // so anything not on the main image yields null.
            if (Side == ImageSide.Back || Side == ImageSide.Invalid) return null;
        }
        // Ministick buttons return here, null when no matching ministick image exists, without
        // falling through to the generic module loop.
        if (isRightMinistickButton || isLeftMinistickButton)
        {
            MappedImage ministickMappedImage = null;
            if (isRightMinistickButton)
            {
                ministickMappedImage = GetRightMinistickMappedImage();
            }
            else if (isLeftMinistickButton)
            {
                ministickMappedImage = GetLeftMinistickMappedImage();
            }
            if (ministickMappedImage != null)
            {
                position = ministickMappedImage.GetComputedPosition(queryControlID, -1, mirroredHorizontally);
                string moduleID = "-1";
                // The main image locates module anchors under ID "-1", keyed by an index.
                // SetupImages reads the same ID with the module's array position.
                Vector2 positionOfModule = MainMappedImage.GetComputedPosition(moduleID, ministickMappedImage.AdditionalIndex, mirroredHorizontally);
                float angle = MainMappedImage.GetComputedRotation(moduleID, ministickMappedImage.AdditionalIndex);
                // The local button position is rotated by the module's angle, then offset by the
                // module's position on the main image.
                return ComputePositionForModuleElement(position, angle, positionOfModule);
            }
            return null;
        }

        // look for position in modules
        bool isDpadButton = DALDELIOUtils.IsControlDpad(controlID);
        // For d-pad controls, the query ID is recomputed from the original controlID for each
        // module, so one module's angle never carries over to the next. The angle is truncated to
        // int before the remap: 45.0 remaps, but 44.9 becomes 44 and is left unchanged.
        for (int i = 0; i < this.SubMappedImages.Length; i ++) {
            if (SubMappedImages[i] == null) continue;
            string moduleID = "-1";
            Vector2 positionOfModule = MainMappedImage.GetComputedPosition(moduleID, SubMappedImages[i].AdditionalIndex, mirroredHorizontally);
            float angle = MainMappedImage.GetComputedRotation (moduleID, SubMappedImages[i].AdditionalIndex);

            // if dpad control, query for dpad enum equivalent to desired control
            if(isDpadButton)
                queryControlID = MappedImageUtils.GetDpadControlID(controlID, (int)angle).ToString();

            // ignore mirroring if central ministick buttons
            if ((isCentralMinistickButton || isCentralMinistickButtongPlusEvent))
            {
                position = SubMappedImages[i].GetComputedPosition(queryControlID, -1, true);
            }
            else
            {
                position = SubMappedImages[i].GetComputedPosition(queryControlID, -1, mirroredHorizontally);
            }
            // The first module in array order that holds the control wins.
            if (position.x != MappedImage.kInvalidPosition.x)
            {
                return ComputePositionForModuleElement(position, angle, positionOfModule);
            }
        }

        return null;
    }

    /// <summary>
    /// Rotates counter-clockwise by moduleAngle degrees, then translates. Example: posInModule
    /// (10,0), angle 90, posOfModule (100,50) gives cos 0 and sin 1, so (0,10) plus the offset,
    /// which is (100,60).
    /// </summary>
    Vector2 ComputePositionForModuleElement(Vector2 posInModule, float moduleAngle, Vector2 posOfModule)
    {
        moduleAngle *= Mathf.Deg2Rad;
        float x = posInModule.x * Mathf.Cos(moduleAngle) - posInModule.y * Mathf.Sin(moduleAngle);
        float y = posInModule.x * Mathf.Sin(moduleAngle) + posInModule.y * Mathf.Cos(moduleAngle);
        x += posOfModule.x;
        y += posOfModule.y;
        return new Vector2(x, y);
    }

    // MINISTICK
    MappedImage GetRightMinistickMappedImage()
    {
        // Ministick sub images are those created from ModuleID 0, so "0" matches the
        // ModuleID.ToString() passed to Setup in GenerateMappedImageForSubMap.
        string identifier = "0";
        return GetMinistickSubMappedImage (identifier, Position.Right, geometry);
    }
    MappedImage GetLeftMinistickMappedImage()
    {
        string identifier = "0";
        return GetMinistickSubMappedImage (identifier, Position.Left, geometry);
    }
    /// <summary>
    /// Works out which ministick image serves a left or right button from where the ModuleID 0
    /// modules sit, using the filtered geometry. Sub image Index holds the module's Position value,
    /// as set by SetupImages, so it is cast back to SpecificPosition.
    /// </summary>
    MappedImage GetMinistickSubMappedImage(string identifier, Position position, ControllerGeometryModel geometry)
    {
        // get ministick positions from geometry
        List<SpecificPosition> positions = new List<SpecificPosition> ();
        for (int i = 0; i < geometry.Modules.Length; i++) {
            if (geometry.Modules [i].ModuleID == 0)
            {
                positions.Add (geometry.Modules [i].Position);
            }
        }

        // No ministick module in the geometry means no ministick image for either side.
        if (positions.Count == 0) return null;

        // check if double ministick of type top left + top right
        bool isDualMinistickForLeftPosition = false;
        // Example: ministicks at TopLeft and CenterLeft are both in the Left area, so the right
        // button maps to the CenterLeft image and the left button to the TopLeft one. Any other
        // layout maps right to CenterRight, and left to TopLeft or CenterLeft.
        if (positions.Count == 2)
        {
            isDualMinistickForLeftPosition = IsPositionInArea(Position.Left, positions[0]) && IsPositionInArea(Position.Left, positions[1]);
        }

        // loop over submaps and get correct one depending of position and ministicks positions
        for (int i = 0; i < this.SubMappedImages.Length; i++) {
            if (SubMappedImages[i] == null)
                continue;
            // Only ministick images are considered; the first one in array order that meets the
            // side's criteria is returned.
            if (SubMappedImages[i].Identifier != identifier)
                continue;
            SpecificPosition idx = (SpecificPosition)SubMappedImages[i].Index;

            // apending criteria
            if (position == Position.Right)
            {
                if (positions.Count == 1 && idx == SpecificPosition.CenterRight)
                {
                    return SubMappedImages [i];
                }
                else if (!isDualMinistickForLeftPosition && idx == SpecificPosition.CenterRight)
                {
                    return SubMappedImages [i];
                }
                else if (isDualMinistickForLeftPosition && idx == SpecificPosition.CenterLeft)
                {
                    return SubMappedImages [i];
                }
            } else if (position == Position.Left)
            {
                if (positions.Count == 1)
                {
                    if (idx == SpecificPosition.TopLeft || idx == SpecificPosition.CenterLeft)
                    {
                        return SubMappedImages [i];
                    }
                }
                else if (!isDualMinistickForLeftPosition)
                {
                    if (idx == SpecificPosition.TopLeft || idx == SpecificPosition.CenterLeft)
                    {
                        return SubMappedImages [i];
                    }
                }
                else if (isDualMinistickForLeftPosition && idx == SpecificPosition.TopLeft)
                {
                    return SubMappedImages [i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first non-null sub image with the given identifier whose Index falls inside the
    /// area.
    /// </summary>
    MappedImage GetSubMappedImage(string identifier, Position position)
    {
        for (int i = 0; i < this.SubMappedImages.Length; i++) {
            if (SubMappedImages[i] == null)
                continue;
            int idx = SubMappedImages [i].Index;
            if (SubMappedImages[i].Identifier == identifier && IsPositionInArea(position, (SpecificPosition)idx))
            {
                return SubMappedImages [i];
            }
        }
        return null;
    }
    bool IsPositionInArea(Position areaPosition, SpecificPosition specificPositionToCheck)
    {
        SpecificPosition[] areaPositions = SpecificPositionIndexesForArea (areaPosition);
        foreach (SpecificPosition position in areaPositions) {
            if (position == specificPositionToCheck)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps a coarse area to the fine positions it covers; Top and Bottom each list three corner
    /// and center values, and Center lists only itself.
    /// </summary>
    SpecificPosition [] SpecificPositionIndexesForArea(Position position)
    {
        switch (position) {
        case Position.Top:
            return new SpecificPosition [] { SpecificPosition.TopRight, SpecificPosition.TopCenter, SpecificPosition.TopLeft };
        case Position.Left:
            return new SpecificPosition [] { SpecificPosition.TopLeft, SpecificPosition.CenterLeft, SpecificPosition.BottomLeft };
        case Position.Right:
            return new SpecificPosition [] { SpecificPosition.TopRight, SpecificPosition.CenterRight, SpecificPosition.BottomRight };
        case Position.Bottom:
            return new SpecificPosition [] { SpecificPosition.BottomRight, SpecificPosition.BottomCenter, SpecificPosition.BottomLeft };
        case Position.Center:
            return new SpecificPosition [] { SpecificPosition.Center };
        default:
            break;
        }
        // For an unknown area this yields one element holding SpecificPosition's default value.
        return new SpecificPosition[1];
    }

    /*
     * GENERATION
     */
    // Generation of inner maps
    void CreateMap()
    {
        // With no geometry, no map is built, and PerformLoading then invokes the completion
        // directly.
        if (geometry == null)
        {
            controllerMap = null;
            return;
        }

        switch (mainMapType) {
        case MappedImageType.Full:
            CreateFullMap();
            break;
        case MappedImageType.Zoomed:
            CreateZoomedMap();
            break;
        // Any other map type leaves controllerMap as it was.
        default:
            break;
        }
    }

    void CreateFullMap()
    {
        // The map calls OnControllerMapLoaded when its own loading completes.
        controllerMap = new FullControllerMap(this.productCode, geometry, Side, OnControllerMapLoaded);
    }

    void CreateZoomedMap()
    {
        controllerMap = new ZoomedControllerMap(this.productCode, geometry, Side, OnControllerMapLoaded);
    }

    void OnControllerMapLoaded()
    {
        // The callback below still runs when SetupImages bails out for lack of a main sprite.
        SetupImages();
        if (imageHidden)
        {
            UpdateMainImageState(false);
        }
        else
        {
            // When not hidden, modules are shown only on the Front side.
            ShowModules(Side == ImageSide.Front);
        }
        if (loadCallback != null)
        {
            loadCallback.Invoke();
        }
    }

    void SetupImages()
    {
        // Without a main sprite, nothing is assigned, so MainMappedImage and SubMappedImages keep
        // their earlier values.
        Sprite mainSprite = GetMainSprite();
        if (mainSprite == null)
        {
            Debug.Log("MappedImageComposer SetupImages FAILED, no main sprite");
            return;
        }

        // make sure map exists
        ImageMap mainMap;
        controllerMap.MainMap(out mainMap);

        // Reuses a MappedImage already on this object, adding one only on the first setup.
        MainMappedImage = this.GetComponent<MappedImage>();
        if (MainMappedImage == null)
        {
            MainMappedImage = gameObject.AddComponent<MappedImage>();
        }

        // Entries stay null for modules whose submap is invalid, which is why every lookup skips
        // nulls.
        int numberOfModules = geometry != null && geometry.Modules != null ? geometry.Modules.Length : 0;
        SubMappedImages = new MappedImage[numberOfModules];

        // Set up before the module loop because module anchors and rotations are read from the
        // main image.
        MainMappedImage.Setup(productCode.ToString(), -1, -1, mainMap, false, mainSprite);
        // Deactivates every child under modulesParent. GenerateMappedImageForSubMap reactivates
        // the ones it reuses, so images left over from earlier loads stay hidden.
        DisableUnusedMappedImages(0);
        for (int i = 0; i < numberOfModules; i++)
        {
            // get submap
            ImageMap subMap;
            controllerMap.ModuleMap(geometry.Modules[i], out subMap);

            // check submap valid
            if (subMap.IsInvalid == false)
            {
                // setup
                int position = (int)geometry.Modules[i].Position;
                int orderIdx = i;
                string moduleID = "-1";
                Vector2 posOfModule = MainMappedImage.GetComputedPosition(moduleID, i, mirroredHorizontally);
                float angle = MainMappedImage.GetComputedRotation(moduleID, i);
                // The Position enum value becomes the image's index and the array position i
                // becomes its order index.
                SubMappedImages[i] = GenerateMappedImageForSubMap(geometry.Modules[i], position, orderIdx, posOfModule, angle, ref subMap);
            }
        }
    }

    /// <summary>
    /// Reuses the child whose Index equals the module's Position value, or creates one. It then
    /// sets the child up, sizes it as a square relative to the main image's width, names it and
    /// places it.
    /// </summary>
    MappedImage GenerateMappedImageForSubMap(ControllerModuleModel module, int index, int orderIndex, Vector2 position, float zRotation, ref ImageMap submap)
    {
        string moduleID = module != null ? module.ModuleID.ToString() : null;
        Sprite moduleSprite = ImagesManager.instance.GetModuleSprite(moduleID);

        // check if mapped image exists
        MappedImage moduleMappedImage = GetChildMappedImage(index);

        // create mapped image
        if (moduleMappedImage == null)
        {
            moduleMappedImage = CreateMappedImage();
        }
        else
        {
            moduleMappedImage.gameObject.SetActive(true);
        }
        moduleMappedImage.Setup(moduleID, index, orderIndex, submap, true, moduleSprite);

        // update properties
        float relativeSize = MainMappedImage.Map.moduleRelativeSize;
        float width = MainMappedImage.RectTransf.rect.width;
        // Example: a main width of 400 and a moduleRelativeSize of 0.25 give a 100 by 100 module.
        float size = width * relativeSize;
        moduleMappedImage.RectTransf.sizeDelta = new Vector2(size, size);

        // Example: ModuleID 3, index 5 and order 2 give the name "3-5-2".
        moduleMappedImage.name = string.Format("{0}-{1}-{2}", moduleID, index, orderIndex);
        moduleMappedImage.UpdatePositionAndRotation(position, zRotation);

        return moduleMappedImage;
    }

    /// <summary>
    /// Instantiates the prefab under modulesParent with unit scale and identity world rotation; the
    /// final position and angle come from UpdatePositionAndRotation.
    /// </summary>
    MappedImage CreateMappedImage()
    {
        var mappedImagePrefab = PrefabReferenceManager.instance.prefabMappedImage;
        MappedImage mappedImage = GameObject.Instantiate<MappedImage>(mappedImagePrefab);
        mappedImage.transform.SetParent(this.modulesParent);
        mappedImage.transform.localScale = Vector3.one;
        mappedImage.transform.rotation = Quaternion.identity;
        return mappedImage;
    }

    MappedImage GetChildMappedImage(int index)
    {
        // Linear scan of the direct children; the first match by Index is returned.
        for (int i = 0; i < this.modulesParent.childCount; i++)
        {
            MappedImage mappedImage = this.modulesParent.GetChild(i).GetComponent<MappedImage>();
            if (mappedImage != null && mappedImage.Index == index)
            {
                return mappedImage;
            }
        }
        return null;
    }

    void DisableUnusedMappedImages(int aboveIndex)
    {
        // Deactivates every child from aboveIndex to the end.
        for (int i = aboveIndex; i < this.modulesParent.childCount; i++)
        {
            this.modulesParent.GetChild(i).gameObject.SetActive(false);
        }
    }

    /*
     * UTILITY METHODS
     */
    Sprite GetMainSprite()
    {
        Sprite mainSprite = null;
        // Both types ask for the Big image; Zoomed passes an extra true flag. Other types give
        // null, which makes SetupImages abort.
        switch (mainMapType) {
        case MappedImageType.Full:
            mainSprite = ImagesManager.instance.GetControllerImage (productCode.ToString(), Side, ImageSize.Big);
            break;
        case MappedImageType.Zoomed:
            mainSprite = ImagesManager.instance.GetControllerImage (productCode.ToString(), Side, ImageSize.Big, true);
            break;
        default:
            break;
        }
        return mainSprite;
    }
}
