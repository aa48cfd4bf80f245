// The start: does the Unity host's part for the program's main scene and no more. It creates the
// scene's objects with the project's components, sets the serialized references the code reads
// (a reference to one of the scene's main objects points at it; every other one gets a new object
// of its declared type, a prefab for the "prefab" fields), and gives ImagesManager blank sprites
// named as the code looks them up. Button-to-handler wiring is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class ExampleScene
{
    const int kFillDepth = 4;

    public static readonly Type[] MainScreens =
    {
        typeof(HomePanelController), typeof(MappingPanelController), typeof(MinisticksPanController),
        typeof(TriggersPanController), typeof(VibrationsPanController), typeof(SettingsPanelController)
    };

    // Builds the main scene under an inactive root, then activates it (Awake, OnEnable). The screens,
    // the option contents and the no-driver panel start hidden: the code shows them.
    public static GameObject Build()
    {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        var mainObjects = new List<Component>();
        Component Add(Type type, string name, Component parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent != null ? parent.transform : root.transform);
            Component component = go.AddComponent(type);
            mainObjects.Add(component);
            return component;
        }

        Add(typeof(MasterController), "MasterController");
        var canvas = (CanvasUIManager)Add(typeof(CanvasUIManager), "Canvas");
        Add(typeof(LoadingPanelController), "LoadingPanel", canvas);
        var persistent = Add(typeof(PersistentPanelController), "PersistentPanel", canvas);
        Add(typeof(FeatureSpecificPanelController), "FeatureSpecificPanel", persistent);
        Add(typeof(NoDriverPanController), "NoDriverPanel", canvas, false);
        canvas.mainScreenControllers = MainScreens.Select(t => (BaseScreenController)Add(t, t.Name, canvas, false)).ToArray();
        // Home's profile list with its two memory-slot items; the items are no reference target (e.g. for the prefab field).
        var profilesPan = (ProfilesPanUIManager)Add(typeof(ProfilesPanUIManager), "ProfilesPan", canvas.mainScreenControllers[0]);
        profilesPan.slots = new[] { "Slot1", "Slot2" }.Select(n => (ProfileElementHandler)Add(typeof(ProfileElementHandler), n, profilesPan)).ToArray();
        mainObjects.RemoveAll(c => c is ProfileElementHandler);
        var options = Add(typeof(OptionsListController), "OptionsList", canvas);
        var contents = Add(typeof(OptionContentController), "OptionContent", options);
        Add(typeof(LanguagesPanelController), "LanguagesPanel", contents, false);
        Add(typeof(BackgroundOptionsPanelController), "BackgroundOptionsPanel", contents, false);
        Add(typeof(HelpOptController), "HelpPanel", contents, false);
        Add(typeof(PopupsPanelController), "PopupsPanel", canvas);
        Add(typeof(ThemeManager), "ThemeManager");
        Add(typeof(PrefabReferenceManager), "PrefabReferenceManager");
        SetSprites((ImagesManager)Add(typeof(ImagesManager), "ImagesManager"));

        Wire(root, mainObjects);
        root.SetActive(true);
        return root;
    }

    static void SetSprites(ImagesManager images)
    {
        var sides = new[] { "_front", "_back", "_left", "_right" };
        var sizes = new[] { "", "_small", "_big" };
        images.controllerSprites = (from side in sides from size in sizes from zoom in new[] { "", "_zoom" }
                                    select Blank("1" + side + size + zoom)).ToArray();
        images.moduleSprites = Enumerable.Range(0, 17).Select(i => Blank("module_" + i)).ToArray();
        images.themeSprites = Enumerable.Range(0, 6).Select(i => Blank("theme_bg_" + i)).ToArray();
        images.iconSprites = new[] { Blank(ImagesManager.kIconExclamationMark) };
        images.controlIconSprites = Enumerable.Range(0, 30).Select(i => Blank(i.ToString())).ToArray();
        images.captionControlIconSprites = Enumerable.Range(0, 30).Select(i => Blank(i.ToString())).ToArray();
    }

    static Sprite Blank(string name) => Resources.Load<Sprite>(name);

    // Sets every null serialized reference of the objects under root, a few levels deep.
    static void Wire(GameObject root, List<Component> mainObjects)
    {
        var done = new HashSet<Component>();
        for (int depth = 0; depth < kFillDepth; depth++)
        {
            foreach (Component component in root.GetComponentsInChildren<Component>(true).Where(done.Add).ToList())
            {
                foreach (FieldInfo field in SerializedFields(component.GetType()))
                {
                    if (field.GetValue(component) != null) continue;
                    Component main = mainObjects.FirstOrDefault(m => m != component && field.FieldType.IsInstanceOfType(m));
                    if (main != null) field.SetValue(component, main);
                    else if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) field.SetValue(component, Prefab(field.FieldType, field.Name, root));
                }
                SceneBuilder.FillSerializedFields(component);
            }
        }
    }

    // A prefab kept outside the scene, its own references filled as a scene object's are.
    static object Prefab(Type type, string name, GameObject root)
    {
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return null;
        GameObject go = new GameObject(name);
        SceneBuilder.MakePrefab(go);
        if (type == typeof(GameObject)) return go;
        Component component = go.AddComponent(type.IsAbstract || type == typeof(Component) ? typeof(RectTransform) : type);
        Wire(go, new List<Component>());
        return component;
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                    yield return f;
    }
}
