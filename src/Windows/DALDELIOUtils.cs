/*
 * Builds the request structs that the GarbenixEGMapper types use to set controller mappings, and
 * reads mapping states back into request or UI form. Callers either build requests from editor
 * points (Vector2 curves, a vibration level, a button pair), or take a stored ProfileConfig
 * mapping state and turn it into motor, trigger and ministick requests. The GetRelevant helpers
 * cut each fixed-size state array down to its used count before anything else reads it. The
 * MappingEqual overloads compare states layer by layer, from the whole state down to single
 * points. The geography methods check which modules sit in the three slots (upper-left, left,
 * right) and whether that layout is accepted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DALDELIOUtils
{
    /// <summary>
    /// Matches the three module slot fields (UpperLeftModuleType, LeftModuleType, RightModuleType)
    /// that the geography methods below read.
    /// </summary>
    public const int ESWAP_PRO_MODULES_COUNT = 3;

    /// <summary>
    /// Upper limits that IsGeographySupported passes to GeographyMeetsCountRestriction: at most one
    /// d-pad module, one fighting-button module and two thumbstick modules across the three slots.
    /// </summary>
    private const uint kMaxDpadModulesAllowed = 1;

    private const uint kMaxFightingModulesAllowed = 1;

    private const uint kMaxMinisticksAllowed = 2;

    /// <summary>
    /// Copies the first four points into curve points A to D, in order. The array needs at least
    /// four entries. Each float is cast to uint, so fractions are dropped: (12.7, 200.2) becomes
    /// (12, 200).
    /// </summary>
    private static void PopulateAxisStatePoints(ref Vector2[] points, ref GarbenixEGMapper.TM_AXIS_MAPPING_STATE state)
    {
        state.PointA.xValue = (uint)points[0].x;
        state.PointA.yValue = (uint)points[0].y;
        state.PointB.xValue = (uint)points[1].x;
        state.PointB.yValue = (uint)points[1].y;
        state.PointC.xValue = (uint)points[2].x;
        state.PointC.yValue = (uint)points[2].y;
        state.PointD.xValue = (uint)points[3].x;
        state.PointD.yValue = (uint)points[3].y;
    }

    /// <summary>
    /// Builds two requests from one curve, x axis first and then y axis, for the stick chosen by
    /// isLeftMinistick. Both axes request the first and second half of the axis, and each half gets
    /// the same four-point state, so the stick responds the same way in all four directions.
    /// </summary>
    public static void PopulateMinistickAxisMappingRequest(ref Vector2[] points, bool isLeftMinistick, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] requests)
    {
        GarbenixEGMapper.TM_AXIS_MAPPING_STATE state = default(GarbenixEGMapper.TM_AXIS_MAPPING_STATE);
        PopulateAxisStatePoints(ref points, ref state);
        // x axis
        GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST xAxisRequest;
        xAxisRequest = default(GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST);
        xAxisRequest.ControlId = (isLeftMinistick ? DALDELIOConstants.CONTROL_ID_AXIS_LEFT_MINISTICK_X : DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_MINISTICK_X);
        xAxisRequest.AxisMapRequestBitMask |= DALDELIOConstants.AXIS_MAP_REQUEST_FIRST_HALF_AXIS;
        xAxisRequest.AxisMapRequestBitMask |= DALDELIOConstants.AXIS_MAP_REQUEST_SECOND_HALF_AXIS;
        // Two entries, one for each half named in the bitmask above; the same copy of the struct
        // is used for both.
        xAxisRequest.AxisMappingState = new GarbenixEGMapper.TM_AXIS_MAPPING_STATE[] { state, state };
        // y axis
        GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST yAxisRequest;
        yAxisRequest = default(GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST);
        yAxisRequest.ControlId = (isLeftMinistick ? DALDELIOConstants.CONTROL_ID_AXIS_LEFT_MINISTICK_Y : DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_MINISTICK_Y);
        yAxisRequest.AxisMapRequestBitMask |= DALDELIOConstants.AXIS_MAP_REQUEST_FIRST_HALF_AXIS;
        yAxisRequest.AxisMapRequestBitMask |= DALDELIOConstants.AXIS_MAP_REQUEST_SECOND_HALF_AXIS;
        yAxisRequest.AxisMappingState = new GarbenixEGMapper.TM_AXIS_MAPPING_STATE[] { state, state };
        // Callers can expect index 0 to be the x request and index 1 to be the y request.
        requests = new GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[2];
        requests[0] = xAxisRequest;
        requests[1] = yAxisRequest;
    }

    /// <summary>
    /// Turns a stored per-axis state back into a request for that same control. It reads
    /// AxisMappingState[0] and [1] as the two halves, so the state must hold at least two entries.
    /// </summary>
    public static void PopulateMinistickAxisMappingRequest(ref GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST request)
    {
        request = default(GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST);
        request.ControlId = state.ControlId;
        request.AxisMapRequestBitMask |= DALDELIOConstants.AXIS_MAP_REQUEST_FIRST_HALF_AXIS;
        request.AxisMapRequestBitMask |= DALDELIOConstants.AXIS_MAP_REQUEST_SECOND_HALF_AXIS;
        request.AxisMappingState = new GarbenixEGMapper.TM_AXIS_MAPPING_STATE[] { state.AxisMappingState[0], state.AxisMappingState[1] };
    }

    /// <summary>
    /// A trigger has only one direction, so unlike the ministick it sends a single curve under the
    /// trigger-axis bit, and the mask is assigned rather than OR'd.
    /// </summary>
    public static void PopulateTriggerAxisMappingRequest(ref Vector2[] points, bool isLeftTrriger, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST request)
    {
        GarbenixEGMapper.TM_AXIS_MAPPING_STATE state = default(GarbenixEGMapper.TM_AXIS_MAPPING_STATE);
        PopulateAxisStatePoints(ref points, ref state);
        request = default(GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST);
        request.ControlId = (isLeftTrriger ? DALDELIOConstants.CONTROL_ID_AXIS_LEFT_TRIGGER : DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_TRIGGER);
        request.AxisMapRequestBitMask = DALDELIOConstants.AXIS_MAP_REQUEST_TRIGGER_AXIS;
        request.AxisMappingState = new GarbenixEGMapper.TM_AXIS_MAPPING_STATE[] { state };
    }

    /// <summary>
    /// AxisMappingState is an array, so the request shares the state's array instead of holding its
    /// own copy; a change to one is seen through the other.
    /// </summary>
    public static void PopulateTriggerAxisMappingRequest(ref GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST mapping)
    {
        mapping = default(GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST);
        mapping.ControlId = state.ControlId;
        mapping.AxisMapRequestBitMask = DALDELIOConstants.AXIS_MAP_REQUEST_TRIGGER_AXIS;
        mapping.AxisMappingState = state.AxisMappingState;
    }

    /// <summary>
    /// Builds a straight-line motor curve from (0,0) to (v,v), where v is the requested vibration
    /// limited to 0..255. For example, vibration 300 becomes the point (255,255), and vibration 128
    /// becomes (128,128).
    /// </summary>
    public static void PopulateMotorMappingRequest(uint vibration, uint controlID, out GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST mapping)
    {
        GarbenixEGMapper.TM_POINT_2D pointA;
        pointA = default(GarbenixEGMapper.TM_POINT_2D);
        pointA.xValue = 0;
        pointA.yValue = 0;
        // The uint is turned into a float for Mathf.Clamp and then cast back. Only the upper bound
        // can take effect, because a uint is never negative.
        uint vibrationClamped = (uint)Mathf.Clamp(vibration, 0f, 255f);
        GarbenixEGMapper.TM_POINT_2D pointB;
        pointB = default(GarbenixEGMapper.TM_POINT_2D);
        pointB.xValue = vibrationClamped;
        pointB.yValue = vibrationClamped;
        mapping = default(GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST);
        mapping.ControlId = controlID;
        mapping.PointA = pointA;
        mapping.PointB = pointB;
    }

    /// <summary>
    /// Reads only the first motor curve of the state, so MotorMappingStates must have at least one
    /// entry; ConvertProfileToMotorMappingRequests checks this before calling.
    /// </summary>
    public static void PopulateMotorMappingRequest(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST mapping)
    {
        mapping = default(GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST);
        mapping.ControlId = state.ControlId;
        mapping.PointA = state.MotorMappingStates[0].PointA;
        mapping.PointB = state.MotorMappingStates[0].PointB;
    }

    /// <summary>
    /// Turns a physical-to-logical button pair into a device mapping keyed by the physical
    /// control's ID. When the physical button is one that can only be assigned (IDs M1 through F2),
    /// the physical and logical IDs are stored the other way round, while ControlId keeps the
    /// original physical ID.
    /// </summary>
    public static GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON ConvertToButtonMapping(ControllerButtonType physicalInButton, ControllerButtonType logicalOutButton)
    {
        uint physicalInButtonControlID = ControllerUtilities.GetControlIDForButtonType(physicalInButton);
        uint logicalOutButtonControlID = ControllerUtilities.GetControlIDForButtonType(logicalOutButton);
        // Keeps the original physical ID both as the key and as the temporary value for the swap
        // below.
        uint controlId = physicalInButtonControlID;
        if (IsControlOnlyAssignable(physicalInButtonControlID))
        {
            // swap values
            physicalInButtonControlID = logicalOutButtonControlID;
            // Example: physical M1 to logical A gives ControlId=M1, PhysicalIn=A, LogicalOut=M1.
            // ConvertButtonMappings reverses this.
            logicalOutButtonControlID = controlId;
        }
        return new GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON
        {
            ControlId = controlId,
            PhysicalInButtonControlId = physicalInButtonControlID,
            LogicalOutMappingId = logicalOutButtonControlID
        };
    }

    /// <summary>
    /// Turns device button mappings into a list of distinct (physical, logical) ControlPairs for
    /// display. Entries whose control or logical target is Options or Share are skipped, as are
    /// controls with no known button type. When nothing matches, the result is an empty array.
    /// </summary>
    public static void ConvertButtonMappings(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] buttonMappingStates, out ControlPair[] pairs)
    {
        pairs = null;
        List<ControlPair> pairList = new List<ControlPair>();
        for (int i = 0; i < buttonMappingStates.Length; i++)
        {
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON buttonState = buttonMappingStates[i];
            // Both IDs are checked, so a mapping that points onto Options or Share is dropped as
            // well, not just one keyed on them.
            if (!IsControlUnchangeable(buttonState.ControlId) && !IsControlUnchangeable(buttonState.LogicalOutMappingId))
            {
                ControllerButtonType controlType = ControllerUtilities.GetButtonTypeForControlID(buttonState.ControlId);
                ControllerButtonType physicalButton = ControllerUtilities.GetButtonTypeForControlID(buttonState.PhysicalInButtonControlId);
                ControllerButtonType logicalButton = ControllerUtilities.GetButtonTypeForControlID(buttonState.LogicalOutMappingId);
                if (controlType != ControllerButtonType.Unknown)
                {
                    // Reverses the swap made in ConvertToButtonMapping. For ControlId=M1,
                    // PhysicalIn=A, LogicalOut=M1, this gives physical M1 and logical A again.
                    if (IsControlOnlyAssignable(buttonState.ControlId))
                    {
                        logicalButton = physicalButton;
                        physicalButton = controlType;
                    }
                    bool found = false;
                    // A linear search drops repeat pairs, so every pair appears once, in the order
                    // it first showed up.
                    for (int c = 0; c < pairList.Count; c++)
                    {
                        if (pairList[c].physicalType == physicalButton && pairList[c].logicalType == logicalButton)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        pairList.Add(new ControlPair(physicalButton, logicalButton));
                    }
                }
            }
        }
        pairs = pairList?.ToArray();
    }



    /// <summary>
    /// Gives null when the profile is null, when it has no motor mappings, or when no entry passes
    /// the filter; otherwise it gives one request for each left or right motor state that holds at
    /// least one curve.
    /// </summary>
    public static void ConvertProfileToMotorMappingRequests(ProfileConfig profileConfig, out GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST[] requests)
    {
        requests = null;
        if (profileConfig == null)
        {
            return;
        }
        if (profileConfig.MappingState.NumMotorMappings > 0)
        {
            List<GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST> requestList = new List<GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST>();
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state = profileConfig.MappingState;
            GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE[] motorMappingStates;
            // Gives only the first NumMotorMappings entries. This is never null here, because the
            // count was checked to be above zero.
            GetRelevantMotorMappings(ref state, out motorMappingStates);
            for (int i = 0; i < motorMappingStates.Length; i++)
            {
                GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE motorState = motorMappingStates[i];
                // The length check comes first because PopulateMotorMappingRequest reads
                // MotorMappingStates[0].
                if (motorState.MotorMappingStates.Length > 0 && IsControlMotor(motorState.ControlId))
                {
                    GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_REQUEST request;
                    PopulateMotorMappingRequest(ref motorState, out request);
                    requestList.Add(request);
                }
            }
            if (requestList?.Count > 0)
            {
                requests = requestList.ToArray();
            }
        }
    }

    /// <summary>
    /// Same pattern as the motor version, but it keeps only axis states for the left or right
    /// trigger, and it also treats a null axis array as empty.
    /// </summary>
    public static void ConvertProfileToTriggerAxisMappingRequests(ProfileConfig profileConfig, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] requests)
    {
        requests = null;
        if (profileConfig == null)
        {
            return;
        }
        if (profileConfig.MappingState.NumAxisMappings > 0)
        {
            List<GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST> requestList = new List<GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST>();
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state = profileConfig.MappingState;
            GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE[] axisMappingStates;
            GetRelevantAxisMappings(ref state, out axisMappingStates);
            for (int i = 0; i < ((axisMappingStates != null) ? axisMappingStates.Length : 0); i++)
            {
                GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE axisState = axisMappingStates[i];
                if (axisState.AxisMappingState.Length > 0 && IsControlTrigger(axisState.ControlId))
                {
                    GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST request;
                    PopulateTriggerAxisMappingRequest(ref axisState, out request);
                    requestList.Add(request);
                }
            }
            if (requestList?.Count > 0)
            {
                requests = requestList.ToArray();
            }
        }
    }

    /// <summary>
    /// Same as the trigger version, but it keeps the four ministick axis controls, giving one
    /// request per axis entry rather than one per stick.
    /// </summary>
    public static void ConvertProfileToMinistickAxisMappingRequests(ProfileConfig profileConfig, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST[] requests)
    {
        requests = null;
        if (profileConfig == null)
        {
            return;
        }
        if (profileConfig.MappingState.NumAxisMappings > 0)
        {
            List<GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST> requestList = new List<GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST>();
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state = profileConfig.MappingState;
            GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE[] axisMappingStates;
            GetRelevantAxisMappings(ref state, out axisMappingStates);
            for (int i = 0; i < ((axisMappingStates != null) ? axisMappingStates.Length : 0); i++)
            {
                GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE axisState = axisMappingStates[i];
                // The check only asks for one entry, while PopulateMinistickAxisMappingRequest
                // reads indices 0 and 1.
                if (axisState.AxisMappingState.Length > 0 && IsControlMinistick(axisState.ControlId))
                {
                    GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_REQUEST request;
                    PopulateMinistickAxisMappingRequest(ref axisState, out request);
                    requestList.Add(request);
                }
            }
            if (requestList?.Count > 0)
            {
                requests = requestList.ToArray();
            }
        }
    }

    /// <summary>
    /// The range check includes both ends: it is true for every ID from CONTROL_ID_BUTTON_M1 up to
    /// CONTROL_ID_BUTTON_F2. These controls are stored with physical and logical swapped (see
    /// ConvertToButtonMapping).
    /// </summary>
    public static bool IsControlOnlyAssignable(uint controlID)
    {
        if (controlID >= DALDELIOConstants.CONTROL_ID_BUTTON_M1)
        {
            return controlID <= DALDELIOConstants.CONTROL_ID_BUTTON_F2;
        }
        return false;
    }

    /// <summary>
    /// A control is mappable only when it is below CONTROL_ID_BUTTON_MAX and is neither an
    /// assign-only ID nor Options/Share.
    /// </summary>
    public static bool IsControlMappable(uint controlID)
    {
        if (!IsControlOnlyAssignable(controlID) && !IsControlUnchangeable(controlID))
        {
            return controlID < DALDELIOConstants.CONTROL_ID_BUTTON_MAX;
        }
        return false;
    }

    /// <summary>
    /// Options and Share are the only controls treated as unchangeable; the button conversions and
    /// filters skip them.
    /// </summary>
    public static bool IsControlUnchangeable(uint controlID)
    {
        if (controlID != DALDELIOConstants.CONTROL_ID_BUTTON_OPTIONS)
        {
            return controlID == DALDELIOConstants.CONTROL_ID_BUTTON_SHARE;
        }
        return true;
    }

    public static bool IsControlMotor(uint controlID)
    {
        if (controlID != DALDELIOConstants.CONTROL_ID_MOTOR_LEFT)
        {
            return controlID == DALDELIOConstants.CONTROL_ID_MOTOR_RIGHT;
        }
        return true;
    }

    public static bool IsControlTrigger(uint controlID)
    {
        if (controlID != DALDELIOConstants.CONTROL_ID_AXIS_LEFT_TRIGGER)
        {
            return controlID == DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_TRIGGER;
        }
        return true;
    }

    public static bool IsControlMinistick(uint controlID)
    {
        if ((controlID == DALDELIOConstants.CONTROL_ID_AXIS_LEFT_MINISTICK_X || controlID == DALDELIOConstants.CONTROL_ID_AXIS_LEFT_MINISTICK_Y || controlID == DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_MINISTICK_X) || controlID == DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_MINISTICK_Y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// IsModuleOfPhysicalIDDisconnected checks the same four d-pad IDs separately rather than
    /// calling this method.
    /// </summary>
    public static bool IsControlDpad(uint controlID)
    {
        if ((controlID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_DOWN || controlID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_LEFT || controlID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_UP) || controlID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_RIGHT)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Like GetRelevantButtonMappings, but it drops Options and Share entries. It gives null rather
    /// than an empty array when nothing remains, so callers must check for null.
    /// </summary>
    public static void GetMappableButtonMappings(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappingStates)
    {
        GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappings = null;
        GetRelevantButtonMappings(ref state, out mappings);
        List<GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON> buttons = new List<GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON>();
        for (int i = 0; i < ((mappings != null) ? mappings.Length : 0); i++)
        {
            if (!IsControlUnchangeable(mappings[i].ControlId))
            {
                buttons.Add(mappings[i]);
            }
        }
        if (buttons.Count > 0)
        {
            mappingStates = buttons.ToArray();
        }
        else
        {
            mappingStates = null;
        }
    }

    /// <summary>
    /// The state arrays are fixed size, and only the first NumButtonsMappings entries are in use.
    /// Take copies just those entries, and stops at the array's length if the count is larger. A
    /// count of zero gives null.
    /// </summary>
    public static void GetRelevantButtonMappings(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON[] mappingStates)
    {
        mappingStates = null;
        if (state.NumButtonsMappings > 0)
        {
            int count = (int)state.NumButtonsMappings;
            mappingStates = state.ButtonMappingStates.Take(count).ToArray();
        }
    }

    public static void GetRelevantAxisMappings(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE[] mappingStates)
    {
        mappingStates = null;
        if (state.NumAxisMappings > 0)
        {
            int count = (int)state.NumAxisMappings;
            mappingStates = state.AxisMappingStates.Take(count).ToArray();
        }
    }

    public static void GetRelevantMotorMappings(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state, out GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE[] mappingStates)
    {
        mappingStates = null;
        if (state.NumMotorMappings > 0)
        {
            int count = (int)state.NumMotorMappings;
            mappingStates = state.MotorMappingStates.Take(count).ToArray();
        }
    }

    /// <summary>
    /// Returns the first button mapping keyed by controlID among the used entries, or null if there
    /// is none.
    /// </summary>
    private static void GetControlMapping(uint controlID, ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState, out GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON? map)
    {
        map = null;
        for (int i = 0; i < mappingState.NumButtonsMappings; i++)
        {
            if (mappingState.ButtonMappingStates[i].ControlId == controlID)
            {
                map = mappingState.ButtonMappingStates[i];
                break;
            }
        }
    }

    /// <summary>
    /// Compares two whole mapping states one entry at a time, in the same order, so the same
    /// mappings stored in a different order count as unequal. While
    /// PersistentPanelController.controllerWasDisconnected is set, a product code mismatch is
    /// ignored.
    /// </summary>
    public static bool MappingEqual(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state1, ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE state2)
    {
        if (state1.ProductCode != state2.ProductCode && !PersistentPanelController.controllerWasDisconnected)
        {
            return false;
        }
        if (state1.NumButtonsMappings != state2.NumButtonsMappings)
        {
            // With the flag set and state2 holding no buttons, the states count as equal at once,
            // and axes and motors are never compared.
            if (state2.NumButtonsMappings == 0 && PersistentPanelController.controllerWasDisconnected)
                return true;
            return false;
        }
        for (int i = 0; i < state1.NumButtonsMappings; i++)
        {
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON buttonState = state1.ButtonMappingStates[i];
            GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON otherButtonState = state2.ButtonMappingStates[i];
            if (!MappingEqual(ref buttonState, ref otherButtonState))
            {
                return false;
            }
        }
        if (state1.NumAxisMappings != state2.NumAxisMappings)
        {
            return false;
        }
        for (int j = 0; j < state1.NumAxisMappings; j++)
        {
            GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE axisState = state1.AxisMappingStates[j];
            GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE otherAxisState = state2.AxisMappingStates[j];
            if (!MappingEqual(ref axisState, ref otherAxisState))
            {
                return false;
            }
        }
        if (state1.NumMotorMappings != state2.NumMotorMappings)
        {
            return false;
        }

        for (int i = 0; i < state1.NumMotorMappings; i++)
        {
            GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE motorState = state1.MotorMappingStates[i];
            GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE otherMotorState = state2.MotorMappingStates[i];
            if (!MappingEqual(ref motorState, ref otherMotorState))
            {
                return false;
            }
        }
        // Deadzone differences are only logged and do not change the result.
        if (state1.RightSquareDeadzone != state2.RightSquareDeadzone)
            Debug.Log("Jordan right is not equal");
        if (state1.LeftSquareDeadzone != state2.LeftSquareDeadzone)
            Debug.Log("Jordan left is not equal");

        return true;
    }

    public static bool MappingEqual(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON state1, ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON state2)
    {
        if (state1.ControlId == state2.ControlId && state1.PhysicalInButtonControlId == state2.PhysicalInButtonControlId)
        {
            return state1.LogicalOutMappingId == state2.LogicalOutMappingId;
        }
        return false;
    }

    /// <summary>
    /// Control IDs must match. Then only the first NumAxisMappingStates curves of state1 are
    /// compared, at the same positions in state2; state2's own count is not checked.
    /// </summary>
    public static bool MappingEqual(ref GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE state1, ref GarbenixEGMapper.TM_DEVICE_CONTROL_AXIS_MAPPING_STATE state2)
    {
        if (state1.ControlId != state2.ControlId)
        {
            return false;
        }
        for (int i = 0; i < state1.NumAxisMappingStates; ++i)
        {
            GarbenixEGMapper.TM_AXIS_MAPPING_STATE newstate1 = state1.AxisMappingState[i];
            GarbenixEGMapper.TM_AXIS_MAPPING_STATE newstate2 = state2.AxisMappingState[i];
            if (!MappingEqual(ref newstate1, ref newstate2))
                return false;
        }
        return true;

    }

    /// <summary>
    /// Equal only when all four curve points A to D match in both x and y.
    /// </summary>
    public static bool MappingEqual(ref GarbenixEGMapper.TM_AXIS_MAPPING_STATE state1, ref GarbenixEGMapper.TM_AXIS_MAPPING_STATE state2)
    {
        return MappingEqual(ref state1.PointA, ref state2.PointA) && MappingEqual(ref state1.PointB, ref state2.PointB) && MappingEqual(ref state1.PointC, ref state2.PointC) && MappingEqual(ref state1.PointD, ref state2.PointD);
    }

    /// <summary>
    /// Same rules as the axis overload: matching ControlId, then state1's first
    /// NumMotorMappingStates curves compared at the same positions.
    /// </summary>
    public static bool MappingEqual(ref GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE state1, ref GarbenixEGMapper.TM_DEVICE_CONTROL_MOTOR_MAPPING_STATE state2)
    {
        if (state1.ControlId != state2.ControlId)
        {
            return false;
        }

        for (int i = 0; i < state1.NumMotorMappingStates; ++i)
        {
            GarbenixEGMapper.TM_MOTOR_MAPPING_STATE newstate1 = state1.MotorMappingStates[i];
            GarbenixEGMapper.TM_MOTOR_MAPPING_STATE newstate2 = state2.MotorMappingStates[i];
            if (!MappingEqual(ref newstate1, ref newstate2))
                return false;
        }
        return true;

    }

    public static bool MappingEqual(ref GarbenixEGMapper.TM_MOTOR_MAPPING_STATE state1, ref GarbenixEGMapper.TM_MOTOR_MAPPING_STATE state2)
    {
        return MappingEqual(ref state1.PointA, ref state2.PointA) && MappingEqual(ref state1.PointB, ref state2.PointB);
    }

    /// <summary>
    /// Exact match on both x and y; this is the level every other MappingEqual overload comes down
    /// to.
    /// </summary>
    public static bool MappingEqual(ref GarbenixEGMapper.TM_POINT_2D point1, ref GarbenixEGMapper.TM_POINT_2D point2)
    {
        if (point1.xValue == point2.xValue)
        {
            return point1.yValue == point2.yValue;
        }
        return false;
    }

    /// <summary>
    /// Equal only when every one of the three slots holds the same module type.
    /// </summary>
    public static bool GeographyEqual(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geo1, ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geo2)
    {
        if (geo1.UpperLeftModuleType == geo2.UpperLeftModuleType && geo1.LeftModuleType == geo2.LeftModuleType)
        {
            return geo1.RightModuleType == geo2.RightModuleType;
        }

        return false;
    }

    /// <summary>
    /// geographyIsValid is true only when the wrapper reports a valid geography and that layout
    /// also passes IsGeographySupported. The geography itself is returned either way.
    /// </summary>
    public static void GetOpenedDeviceGeography(out bool geographyIsValid, out GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        bool geographyValid;
        DALDELIOWrapper.OpenedDeviceGetGeography(out geography, out geographyValid);
        if (geographyValid)
            geographyIsValid = IsGeographySupported(ref geography);
        else
            geographyIsValid = false;
    }

    /// <summary>
    /// A layout is supported when no slot is empty or unidentified and the count limits hold.
    /// Example: thumbsticks in all three slots makes three thumbsticks, which is over the limit of
    /// two, so it is rejected; two thumbsticks and one d-pad are accepted.
    /// </summary>
    public static bool IsGeographySupported(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        return IsGeographyComplete(ref geography) && GeographyMeetsCountRestriction(ref geography, DALDELIOConstants.MODULE_TYPE_DPAD_4_WAY, kMaxDpadModulesAllowed) && GeographyMeetsCountRestriction(ref geography, DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS, kMaxFightingModulesAllowed) && GeographyMeetsCountRestriction(ref geography, DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON, kMaxMinisticksAllowed);
    }

    public static bool HasFightingModuleConnected(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        if (geography.UpperLeftModuleType == DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS)
        {
            return true;
        }
        if (geography.LeftModuleType == DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS)
        {
            return true;
        }
        if (geography.RightModuleType == DALDELIOConstants.MODULE_TYPE_FIGHT_BUTTONS)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the upper-left or the left slot holds a thumbstick module.
    /// </summary>
    public static bool HasLeftMinistickModuleConnected(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        if (geography.UpperLeftModuleType != DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON)
        {
            return geography.LeftModuleType == DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON;
        }
        return true;
    }

    /// <summary>
    /// True when the right slot holds a thumbstick, or when both left-side slots do. Example:
    /// upper-left thumbstick, left thumbstick, right d-pad gives true for both left and right;
    /// upper-left thumbstick, left d-pad, right fight buttons gives left only.
    /// </summary>
    public static bool HasRightMinistickModuleConnected(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        if (geography.RightModuleType != DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON && (geography.UpperLeftModuleType != DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON || geography.LeftModuleType != DALDELIOConstants.MODULE_TYPE_ANALOG_THUMBSTICK_AND_PUSHBUTTON))
        {
            return false;
        }
        return true;
    }

    public static bool HasDpadModuleConnected(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        if (geography.UpperLeftModuleType == DALDELIOConstants.MODULE_TYPE_DPAD_4_WAY)
        {
            return true;
        }
        if (geography.LeftModuleType == DALDELIOConstants.MODULE_TYPE_DPAD_4_WAY)
        {
            return true;
        }
        if (geography.RightModuleType == DALDELIOConstants.MODULE_TYPE_DPAD_4_WAY)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when physicalID belongs to a module that is not installed: L3 needs a left stick, R3 a
    /// right stick, F1/F2 a fighting module, and the four d-pad buttons a d-pad. Any other ID gives
    /// false.
    /// </summary>
    public static bool IsModuleOfPhysicalIDDisconnected(uint physicalID, ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        if (physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_L3 && !HasLeftMinistickModuleConnected(ref geography))
        {
            return true;
        }
        if (physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_R3 && !HasRightMinistickModuleConnected(ref geography))
        {
            return true;
        }
        if ((physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_F1 || physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_F2) && !HasFightingModuleConnected(ref geography))
        {
            return true;
        }
        if (((physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_DOWN || physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_LEFT || physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_RIGHT) || physicalID == DALDELIOConstants.CONTROL_ID_BUTTON_DPAD_UP) && !HasDpadModuleConnected(ref geography))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Complete means none of the three slots reports an unidentified or empty module type.
    /// </summary>
    private static bool IsGeographyComplete(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        if (geography.RightModuleType != DALDELIOConstants.MODULE_TYPE_UNIDENTIFIED && geography.RightModuleType != DALDELIOConstants.MODULE_TYPE_EMPTY && geography.LeftModuleType != DALDELIOConstants.MODULE_TYPE_UNIDENTIFIED && geography.LeftModuleType != DALDELIOConstants.MODULE_TYPE_EMPTY && geography.UpperLeftModuleType != DALDELIOConstants.MODULE_TYPE_UNIDENTIFIED)
        {
            return geography.UpperLeftModuleType != DALDELIOConstants.MODULE_TYPE_EMPTY;
        }
        return false;
    }

    /// <summary>
    /// Counts how many of the three slots hold moduleType and passes when that count is at most
    /// maxAllowed. Example: two d-pads against a limit of 1 gives a count of 2, so it fails.
    /// </summary>
    private static bool GeographyMeetsCountRestriction(ref GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography, uint moduleType, uint maxAllowed)
    {
        uint moduleTypeCount = 0;
        if (geography.RightModuleType == moduleType)
        {
            moduleTypeCount++;
        }
        if (geography.LeftModuleType == moduleType)
        {
            moduleTypeCount++;
        }
        if (geography.UpperLeftModuleType == moduleType)
        {
            moduleTypeCount++;
        }
        if (moduleTypeCount <= maxAllowed)
        {
            return true;
        }
        return false;
    }
}
