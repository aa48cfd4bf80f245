// The start: does the Unity host's part for the program's main scene and no more. It creates the
// scene's objects with the project's components, sets the serialized references the code reads
// (a reference to one of the scene's main objects or to a script of the same object points at
// it; every other one gets a new object of its declared type, a prefab for the "prefab" fields),
// and gives ImagesManager blank sprites named as the code looks them up. Button-to-handler wiring is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class ExampleScene
{
    /// <summary>
    /// Each Wire pass handles only the components present when it starts, so objects created while
    /// filling fields are wired on the next pass. Objects created on the fifth pass keep null
    /// references.
    /// </summary>
    const int kFillDepth = 5;

    /// <summary>
    /// The order fixes the indices used below: 0 Home, 1 Mapping, 2 Ministicks, 3 Triggers, 4
    /// Vibrations, 5 Settings.
    /// </summary>
    public static readonly Type[] MainScreens =
    {
        typeof(HomePanelController), typeof(MappingPanelController), typeof(MinisticksPanController),
        typeof(TriggersPanController), typeof(VibrationsPanController), typeof(SettingsPanelController)
    };

    // Builds the main scene under an inactive root, then activates it (Awake, OnEnable). The screens,
    // the persistent panel, the option contents and the no-driver panel start hidden: the code shows them.
    public static GameObject Build()
    {
        // Components added under an inactive root don't get Awake or OnEnable until the root is
        // activated at the end, so no script wakes with unset references.
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        var mainObjects = new List<Component>();
        // Every component made here becomes a reference target for Wire. Add order decides which
        // one wins when several fit a field.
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
        var persistent = Add(typeof(PersistentPanelController), "PersistentPanel", canvas, false);
        Add(typeof(FeatureSpecificPanelController), "FeatureSpecificPanel", persistent);
        Add(typeof(NoDriverPanController), "NoDriverPanel", canvas, false);
        // The screens start hidden and are read back by index, so this array must keep the order
        // of MainScreens.
        canvas.mainScreenControllers = MainScreens.Select(t => (BaseScreenController)Add(t, t.Name, canvas, false)).ToArray();
        // Home's profile list with its two memory-slot items; the items are no reference target (e.g. for the prefab field).
        var profilesPan = (ProfilesPanUIManager)Add(typeof(ProfilesPanUIManager), "ProfilesPan", canvas.mainScreenControllers[0]);
        profilesPan.slots = new[] { "Slot1", "Slot2" }.Select(n => (ProfileElementHandler)Add(typeof(ProfileElementHandler), n, profilesPan)).ToArray();
        mainObjects.RemoveAll(c => c is ProfileElementHandler);
        var options = Add(typeof(OptionsListController), "OptionsList", canvas);
        var contents = Add(typeof(OptionContentController), "OptionContent", options);
        var languagesPanel = Add(typeof(LanguagesPanelController), "LanguagesPanel", contents, false);
        Add(typeof(BackgroundOptionsPanelController), "BackgroundOptionsPanel", contents, false);
        Add(typeof(HelpOptController), "HelpPanel", contents, false);
        Add(typeof(PopupsPanelController), "PopupsPanel", canvas);
        Add(typeof(ThemeManager), "ThemeManager");
        Add(typeof(PrefabReferenceManager), "PrefabReferenceManager");
        SetSprites((ImagesManager)Add(typeof(ImagesManager), "ImagesManager"));
        AddMappingButtons((MappingPanelController)canvas.mainScreenControllers[1]);

        // Options and settings controls: the option contents, the option buttons, one language item per
        // shipped language, the home button's localized label; the update buttons' labels under their buttons.
        ((OptionContentController)contents).optionContent = contents.GetComponentsInChildren<BaseOptionContent>(true);
        // The button names come from the enum, e.g. "HelpButton".
        foreach (OptionType type in new[] { OptionType.ChangeLanguage, OptionType.ChangeBackground, OptionType.Help })
            ((OptionButtontHandler)Add(typeof(OptionButtontHandler), type + "Button", options)).type = type;
        for (int i = 0; i < 2; i++) Add(typeof(LanguageItemDisplayHandler), "LanguageItem" + i, languagesPanel);
        Add(typeof(LocalizedText), "HomeButtonText", persistent).gameObject.AddComponent<Text>().GetComponent<LocalizedItemHandler>().textString = "home";
        // This runs after every Add so that all reference targets exist. It runs before the steps
        // below, which read fields (panelManager, rangeSlider, button texts, prefabThemeItem) that
        // only Wire fills.
        Wire(root, mainObjects);
        WireFeatureScreens(canvas);
        var settingsUI = canvas.GetComponentsInChildren<SettingsPanelUIManager>(true)[0];
        settingsUI.firmwareButtonText.transform.SetParent(settingsUI.updateFWButton.transform);
        settingsUI.appButtonText.transform.SetParent(settingsUI.updateDriverButton.transform);
        // The theme item is the prefab Wire created. Its HoverActivator gets a highlight it can
        // switch.
        ThemeItemHandler themeItem = root.GetComponentsInChildren<PrefabReferenceManager>(true)[0].prefabThemeItem;
        Image hoverHighlight = new GameObject("HoverHighlight").AddComponent<Image>();
        hoverHighlight.transform.SetParent(themeItem.transform);
        themeItem.GetComponent<HoverActivator>().targetComp = hoverHighlight;
        // Activating the root runs Awake and OnEnable once for the whole wired tree.
        root.SetActive(true);
        return root;
    }

    // Ministicks, Triggers and Vibrations screens: the scene's persistent event calls (curve, range
    // slider and intensity slider to the screen's actions handler), one StepperControl per stepper,
    // the square dead zone toggles' label, the range sliders' handles and bounds, the gauges' arcs.
    static void WireFeatureScreens(CanvasUIManager canvas)
    {
        var ministicks = (MinisticksPanController)canvas.mainScreenControllers[2];
        var triggers = (TriggersPanController)canvas.mainScreenControllers[3];
        var vibrations = (VibrationsPanController)canvas.mainScreenControllers[4];
        var m = ministicks.panelManager; var ma = ministicks.GetComponent<MinisticksPanActionsHandler>();
        m.leftMinistickHandler.onDidChangeCurveEvent.AddListener(() => ma.OnLeftMinistickDidChangeSlope(m.leftMinistickHandler));
        m.rightMinistickHandler.onDidChangeCurveEvent.AddListener(() => ma.OnRightMinistickDidChangeSlope(m.rightMinistickHandler));
        foreach (var tester in new[] { m.leftMinistickTester, m.rightMinistickTester })
            new GameObject("Label").AddComponent<UnityEngine.UI.Text>().transform.SetParent(tester.squareDeadzone.transform);
        // Wire has already run, so each new stepper fills its own fields here.
        foreach (var steppers in ministicks.GetComponentsInChildren<SteppersHandler>(true))
        {
            var stepper = new GameObject("Stepper").AddComponent<StepperControl>();
            stepper.transform.SetParent(steppers.transform);
            SceneBuilder.FillSerializedFields(stepper);
            steppers.stepperControls = new[] { stepper };
        }
        var t = triggers.panelManager; var ta = triggers.GetComponent<TriggersPanActionsHandler>();
        t.leftTriggerHandler.rangeSlider.onValueChangedEvent.AddListener(() => ta.OnLeftSliderDidChangeValue(t.leftTriggerHandler));
        t.rightTriggerHandler.rangeSlider.onValueChangedEvent.AddListener(() => ta.OnRightSliderDidChangeValue(t.rightTriggerHandler));
        foreach (var slider in new[] { t.leftTriggerHandler.rangeSlider, t.rightTriggerHandler.rangeSlider })
        {
            RangeSliderHandleHandler low = slider.leftHandleHandler, high = slider.rightHandleHandler;
            low.isLeftHandle = true;
            // Each handle references the other.
            low.otherHandleTransf = high.transform; high.otherHandleTransf = low.transform;
            // Both handles share the low handle's bounds, so they move over the same span.
            high.sliderLeftBoundTransf = low.sliderLeftBoundTransf; high.sliderRightBoundTransf = low.sliderRightBoundTransf;
            low.sliderLeftBoundTransf.SetParent(slider.transform); low.sliderRightBoundTransf.SetParent(slider.transform);
            low.sliderRightBoundTransf.localPosition = new Vector3(100f, 0f, 0f);
        }
        foreach (var gauge in new[] { t.leftTriggerFeedback, t.rightTriggerFeedback })
        {
            // The arc runs from (0,100) through the control point (100,0) to (0,-100), bulging
            // toward +x.
            gauge.arcStartPoint.anchoredPosition = new Vector2(0f, 100f);
            gauge.arcControlPoint.anchoredPosition = new Vector2(100f, 0f);
            gauge.arcEndPoint.anchoredPosition = new Vector2(0f, -100f);
        }
        var v = vibrations.panelManager; var va = vibrations.GetComponent<VibrationsPanActionsHandler>();
        v.leftHandler.intensitySlider.onValueChanged.AddListener(_ => va.OnLeftSliderDidChangeValue(v.leftHandler));
        v.rightHandler.intensitySlider.onValueChanged.AddListener(_ => va.OnRightSliderDidChangeValue(v.rightHandler));
    }

    static void SetSprites(ImagesManager images)
    {
        var sides = new[] { "_front", "_back", "_left", "_right" };
        var sizes = new[] { "", "_small", "_big" };
        // 4 sides × 3 sizes × 2 zooms gives 24 sprites, e.g. "1_back_small_zoom" or "1_front".
        images.controllerSprites = (from side in sides from size in sizes from zoom in new[] { "", "_zoom" }
                                    select Blank("1" + side + size + zoom)).ToArray();
        // This gives module_0 to module_16 and theme_bg_0 to theme_bg_5.
        images.moduleSprites = Enumerable.Range(0, 17).Select(i => Blank("module_" + i)).ToArray();
        images.themeSprites = Enumerable.Range(0, 6).Select(i => Blank("theme_bg_" + i)).ToArray();
        images.iconSprites = new[] { Blank(ImagesManager.kIconExclamationMark) };
        // Both icon lists are named "0" to "29".
        images.controlIconSprites = Enumerable.Range(0, 30).Select(i => Blank(i.ToString())).ToArray();
        images.captionControlIconSprites = Enumerable.Range(0, 30).Select(i => Blank(i.ToString())).ToArray();
    }

    /// <summary>
    /// Resources.Load returns null when the resources hold no sprite of that name.
    /// </summary>
    static Sprite Blank(string name) => Resources.Load<Sprite>(name);

    // The Mapping screen's profile dropdown (its caption read for the paddles), its pairs (one per
    // physical button, the M1-M4 paddles optional) and its list of functions to map to (one button
    // each, on an animated canvas).
    static void AddMappingButtons(MappingPanelController mapping)
    {
        Component Child(Type type, string name, Component parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent(type);
        }
        mapping.panelManager = mapping.GetComponent<MappingPanelUIManager>();
        mapping.profileDropdown = mapping.panelManager.profileDropdown = (ProfileSelectionDropwdown)Child(typeof(ProfileSelectionDropwdown), "ProfileDropdown", mapping);
        mapping.buttonsHandler = (MappingButtonsPanelHandler)Child(typeof(MappingButtonsPanelHandler), "ButtonsPanel", mapping);
        mapping.buttonsHandler.buttonsParentTransf = new[] { Child(typeof(RectTransform), "Pairs", mapping.buttonsHandler).transform };
        mapping.buttonsList = (MapButtonsList)Child(typeof(MapButtonsList), "ButtonsList", mapping);
        mapping.buttonsList.gameObject.AddComponent<Canvas>();
        mapping.buttonsList.gameObject.AddComponent<PanelExpandAnimator>();
        foreach (ControllerButtonType type in Enum.GetValues(typeof(ControllerButtonType)))
        {
            // This skips Disabled and every value declared before it.
            if (type <= ControllerButtonType.Disabled) continue;
            // The paddle test relies on M1 to M4 being declared consecutively in the enum.
            bool paddle = type >= ControllerButtonType.M1 && type <= ControllerButtonType.M4;
            var pair = (MappingPairHandler)Child(paddle ? typeof(OptionalMappingPairHandler) : typeof(MappingPairHandler), type.ToString(), mapping.buttonsHandler.buttonsParentTransf[0]);
            pair.physicalButtonType = type;
            ((MappableButton)Child(typeof(MappableButton), type.ToString(), mapping.buttonsList)).buttonType = type;
        }
    }

    // Sets every null serialized reference of the objects under root, a few levels deep.
    static void Wire(GameObject root, List<Component> mainObjects)
    {
        var done = new HashSet<Component>();
        for (int depth = 0; depth < kFillDepth; depth++)
        {
            // done.Add admits each component once across all passes. ToList takes a snapshot,
            // because filling fields creates objects while the loop runs.
            foreach (Component component in root.GetComponentsInChildren<Component>(true).Where(done.Add).ToList())
            {
                foreach (FieldInfo field in SerializedFields(component.GetType()))
                {
                    // References that are already set are kept.
                    if (field.GetValue(component) != null) continue;
                    // Candidates are the main objects first, then the other scripts on the
                    // component's own GameObject. The first one of the field's type wins, and a
                    // component never references itself.
                    Component main = mainObjects.Concat(component.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject == component.gameObject)).FirstOrDefault(m => m != component && field.FieldType.IsInstanceOfType(m));
                    // The "prefab" match ignores case. Any other field stays null here and is left
                    // to FillSerializedFields.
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
        // Fields of other types get null.
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return null;
        GameObject go = new GameObject(name);
        SceneBuilder.MakePrefab(go);
        if (type == typeof(GameObject)) return go;
        // AddComponent cannot add an abstract type or bare Component, so a RectTransform is added
        // instead.
        Component component = go.AddComponent(type.IsAbstract || type == typeof(Component) ? typeof(RectTransform) : type);
        // An empty target list keeps the prefab's references from pointing into the scene.
        Wire(go, new List<Component>());
        return component;
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        // The walk stops below MonoBehaviour and Component. DeclaredOnly lists each level's fields
        // once, including private fields of base classes. The filter keeps public or
        // [SerializeField] fields that are neither [NonSerialized] nor readonly.
        for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                    yield return f;
    }
}
