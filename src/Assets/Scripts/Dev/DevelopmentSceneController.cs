/*
 * Loads a mocked controller image into MappedImageComposer and, once that load calls back, sets up
 * MapCaptionsManager on it. The mocked device contributes only its product code, and the mocked
 * geometry contributes three modules. CaptionsDisplayRules, defined here too, maps each of four
 * display quadrants to a DisplayArea, and PointDisplayArea looks up that area for a single point.
 */
using System.Collections.Generic;
using UnityEngine;
using static Utils.DelegateUtils;

public class DevelopmentSceneController : MonoBehaviour
{
    public MappedImageComposer mappedImageComposer;
    public MapCaptionsManager mapCaptionsManager;

    // Use this for initialization
    private void Start ()
    {
        //IMAGE MAPPER DEV TEST
        TestImageMapper();
    }

    /// <summary>
    /// Captions setup is left to the ImageMapperLoaded callback, so it runs only after the composer
    /// reports that its load is done.
    /// </summary>
    private void TestImageMapper()
    {
        Debug.Log("TestImageMapper");

        BaseDeviceModel dev = MockedDevice();
        ControllerGeometryModel geo = MockedGeometry();

        mappedImageComposer.Load(dev.ProductCode, geo, ImageSide.Front, MappedImageType.Full, new CallbackBlock(ImageMapperLoaded), false, false);
    }

    private void ImageMapperLoaded()
    {
        Debug.Log("ImageMapperLoaded");

        TestMapCaptions();
    }

    private void TestMapCaptions()
    {
        Debug.Log("TestMapCaptions");

        // Each of the twelve pairs maps a button to itself: L1, R1, L3, R3, four face buttons and
        // four D-pad directions.
        ControlPair[] executionReplaceables = new ControlPair[]
        {
            new ControlPair(ControllerButtonType.L1, ControllerButtonType.L1),
            new ControlPair(ControllerButtonType.R1, ControllerButtonType.R1),
            new ControlPair(ControllerButtonType.L3, ControllerButtonType.L3),
            new ControlPair(ControllerButtonType.R3, ControllerButtonType.R3),
            new ControlPair(ControllerButtonType.Cross, ControllerButtonType.Cross),
            new ControlPair(ControllerButtonType.Circle, ControllerButtonType.Circle),
            new ControlPair(ControllerButtonType.Triangle, ControllerButtonType.Triangle),
            new ControlPair(ControllerButtonType.Square, ControllerButtonType.Square),
            new ControlPair(ControllerButtonType.DPad_Down, ControllerButtonType.DPad_Down),
            new ControlPair(ControllerButtonType.DPad_Left, ControllerButtonType.DPad_Left),
            new ControlPair(ControllerButtonType.DPad_Right, ControllerButtonType.DPad_Right),
            new ControlPair(ControllerButtonType.DPad_Up, ControllerButtonType.DPad_Up)
        };

        // Quadrants 1 and 2 place captions on the right, and quadrants 3 and 4 place them on the
        // left.
        CaptionsDisplayRules displayRulesQuad = new CaptionsDisplayRules(DisplayArea.PositionRight, DisplayArea.PositionRight, DisplayArea.PositionLeft, DisplayArea.PositionLeft);

        mapCaptionsManager.Setup(mappedImageComposer, executionReplaceables, displayRulesQuad, Vector2.zero, CaptionLineStyle.Regular, CaptionsDisplayType.OnlyChanged, null);
    }

    BaseDeviceModel MockedDevice()
    {
        // TestImageMapper reads only the ProductCode of this model.
        return new BaseDeviceModel(11100, 1, "TestController", true, 0);
    }

    ControllerGeometryModel MockedGeometry()
    {
        return new ControllerGeometryModel(new ControllerModuleModel[]{
            new ControllerModuleModel(0, SpecificPosition.BottomRight),
            new ControllerModuleModel(0, SpecificPosition.BottomLeft),
            new ControllerModuleModel(1, SpecificPosition.TopLeft),
        });
    }
}

public struct CaptionsDisplayRules
{
    /// <summary>
    /// The constructor fills this with four pairs in quadrant order 1 to 4; a default struct leaves
    /// it null.
    /// </summary>
    public KeyValuePair<DisplayQuadrant, DisplayArea>[] Rules { get; private set; }

    public CaptionsDisplayRules(DisplayArea q1Pos, DisplayArea q2Pos, DisplayArea q3Pos, DisplayArea q4Pos)
    {
        Rules = new KeyValuePair<DisplayQuadrant, DisplayArea>[4];

        KeyValuePair<DisplayQuadrant, DisplayArea> pair = new KeyValuePair<DisplayQuadrant, DisplayArea>(DisplayQuadrant.Quadrant1, q1Pos);
        Rules[0] = pair;
        pair = new KeyValuePair<DisplayQuadrant, DisplayArea>(DisplayQuadrant.Quadrant2, q2Pos);
        Rules[1] = pair;
        pair = new KeyValuePair<DisplayQuadrant, DisplayArea>(DisplayQuadrant.Quadrant3, q3Pos);
        Rules[2] = pair;
        pair = new KeyValuePair<DisplayQuadrant, DisplayArea>(DisplayQuadrant.Quadrant4, q4Pos);
        Rules[3] = pair;
    }

    /// <summary>
    /// Scans the rules in order and returns the first match, or PositionNone if there is none. On a
    /// default struct, Rules?.Length is null, the comparison is false and the loop is skipped. With
    /// the dev rules, Quadrant3 checks indexes 0 to 2 and returns PositionLeft.
    /// </summary>
    public DisplayArea PointDisplayArea(DisplayQuadrant pointQuadrant)
    {
        int rulesIndex = 0;
        while(rulesIndex < Rules?.Length)
        {
            if (Rules[rulesIndex].Key == pointQuadrant)
            {
                return Rules[rulesIndex].Value;
            }
            rulesIndex++;
        }

        return DisplayArea.PositionNone;
    }
}
