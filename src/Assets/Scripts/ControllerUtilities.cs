/*
 * Converts between the app's controller types and the GarbenixEGMapper SDK's values, and answers
 * questions about controller layouts. Button enums map to SDK control IDs and back, single
 * pressed-button masks map to button types, and the SDK's module geography becomes a
 * ControllerGeometryModel that the geometry checks can compare and validate. Side, display and
 * mappability helpers classify ControllerButtonType values for the mapping UI, deferring
 * assignability and mappability rules to DALDELIOUtils through the control ID. Every member is
 * static and no state is kept.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// PROJECT SPECIFIC
public class ControllerUtilities
{
    /// <summary>
    /// These constants re-export ids from DALDELIOConstants under this class's names; the values
    /// themselves are defined there.
    /// </summary>
    public const uint UnassignedControlId = DALDELIOConstants.CONTROL_ID_MASK_BUTTON_INACTIVE;
    public const uint MotorLeftControlId = DALDELIOConstants.CONTROL_ID_MOTOR_LEFT;
    public const uint MotorRightControlId = DALDELIOConstants.CONTROL_ID_MOTOR_RIGHT;
    public const uint TriggerLeftControlId = DALDELIOConstants.CONTROL_ID_AXIS_LEFT_TRIGGER;
    public const uint TriggerRightControlId = DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_TRIGGER;
    public const uint MinistickLeftXControlId = DALDELIOConstants.CONTROL_ID_AXIS_LEFT_MINISTICK_X;
    public const uint MinistickLeftYControlId = DALDELIOConstants.CONTROL_ID_AXIS_LEFT_MINISTICK_Y;
    public const uint MinistickRightXControlId = DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_MINISTICK_X;
    public const uint MinistickRightYControlId = DALDELIOConstants.CONTROL_ID_AXIS_RIGHT_MINISTICK_Y;

    /// <summary>
    /// Two geometries are the same only when they hold the same modules at the same array indexes,
    /// so identical modules stored in a different order compare unequal.
    /// </summary>
    public static bool IsGeometryTheSame(ControllerGeometryModel geometry1, ControllerGeometryModel geometry2)
    {
        // A length mismatch ends the check at once, which also keeps the loop below from indexing
        // past the end of the shorter array.
        if (geometry1.Modules.Length != geometry2.Modules.Length)
        {
            return false;
        }

        for (int i = 0; i < geometry1.Modules.Length; i++)
        {
            // ModuleEqual compares only ID and position, so modules that differ in anything else
            // still count as equal here.
            if (!ModuleEqual(geometry1.Modules[i], geometry2.Modules[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// An empty Modules array passes as valid, because the loop never runs.
    /// </summary>
    public static bool IsGeometryValid(ControllerGeometryModel geometryModel)
    {
        for (int i = 0; i < geometryModel.Modules.Length; i++)
        {
            // One module with an undefined ID or a Disabled position is enough to reject the whole
            // geometry.
            if (geometryModel.Modules[i].ModuleID == (uint)GarbenixEGMapper.TM_ESWAP_PRO_MODULE_TYPE.ESWAPMODULE_MDLID_UNDEFINED
                || geometryModel.Modules[i].Position == SpecificPosition.Disabled
            )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Equality rests on ModuleID and Position alone; any other data a module carries is ignored.
    /// </summary>
    public static bool ModuleEqual(ControllerModuleModel module1, ControllerModuleModel module2)
    {
        return module1.ModuleID == module2.ModuleID && module1.Position == module2.Position;
    }

    public static bool AreControlStatesEqual(
        ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON state0,
        ref GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_BUTTON state1
        )
    {
        // Only these three fields decide equality; any other field of the two mappings is ignored.
        return (
               state0.ControlId == state1.ControlId
            && state0.PhysicalInButtonControlId == state1.PhysicalInButtonControlId
            && state0.LogicalOutMappingId == state1.LogicalOutMappingId
            );
    }

    /// <summary>
    /// Coordinates are compared exactly, with no tolerance.
    /// </summary>
    public static bool ArePointsEqual(ref GarbenixEGMapper.TM_POINT_2D point0, ref GarbenixEGMapper.TM_POINT_2D point1)
    {
        return (point0.xValue == point1.xValue && point0.yValue == point1.yValue);
    }

    // Get corresponding control ID for controller button
    // Identifier here refers to the control's id. This information can be found in the XML representation of the device
    public static uint GetControlIDForButtonType(ControllerButtonType button)
    {
        // The 22 physical buttons here are the same ones GetButtonTypeForControlID handles, so
        // each of them round-trips through that method.
        switch (button)
        {
            case ControllerButtonType.Circle: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_CIRCLE;
            case ControllerButtonType.Cross: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_CROSS;
            case ControllerButtonType.Square: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_SQUARE;
            case ControllerButtonType.Triangle: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_TRIANGLE;
            case ControllerButtonType.DPad_Down: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_DOWN;
            case ControllerButtonType.DPad_Left: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_LEFT;
            case ControllerButtonType.DPad_Right: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_RIGHT;
            case ControllerButtonType.DPad_Up: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_UP;
            case ControllerButtonType.L1: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_L1;
            case ControllerButtonType.L2: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_L2;
            case ControllerButtonType.L3: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_L3;
            case ControllerButtonType.R1: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_R1;
            case ControllerButtonType.R2: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_R2;
            case ControllerButtonType.R3: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_R3;
            case ControllerButtonType.M1: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M1;
            case ControllerButtonType.M2: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M2;
            case ControllerButtonType.M3: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M3;
            case ControllerButtonType.M4: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M4;
            case ControllerButtonType.M5: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M5;
            case ControllerButtonType.M6: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M6;
            case ControllerButtonType.Options: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_OPTIONS;
            case ControllerButtonType.Share: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_SHARE;
            // Disabled is not a physical control, so it takes the SDK's mapping ID for a disabled
            // mapping rather than an EWHEEL control ID.
            case ControllerButtonType.Disabled: return (uint)GarbenixEGMapper.TM_MAPPING_ID.DISABLED;
            default: return (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_MAX_CONTROLS_COUNT; // since it is invalid it should be the total control count i.e. invalid for out of range for indicating an error.
        }
    }

    // This API is mainly used in the OnButtonDataAvailable for deciding which flags does the bitmask correspond to.
    // The bitmask returned from TM_GetButtonDataAvailableForEWheelPro for identifying buttons press/release
    public static ControllerButtonType GetButtonTypeForControlID(uint controlID)
    {
        // Any ID outside these 22 cases, including the values returned for Disabled and for
        // unlisted types, comes back as Unknown unless it happens to equal one of the listed IDs.
        switch (controlID)
        {
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_CIRCLE: return ControllerButtonType.Circle;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_CROSS: return ControllerButtonType.Cross;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_SQUARE: return ControllerButtonType.Square;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_TRIANGLE: return ControllerButtonType.Triangle;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_DOWN: return ControllerButtonType.DPad_Down;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_LEFT: return ControllerButtonType.DPad_Left;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_RIGHT: return ControllerButtonType.DPad_Right;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_DPAD_UP: return ControllerButtonType.DPad_Up;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_L1: return ControllerButtonType.L1;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_L2: return ControllerButtonType.L2;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_L3: return ControllerButtonType.L3;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_R1: return ControllerButtonType.R1;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_R2: return ControllerButtonType.R2;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_R3: return ControllerButtonType.R3;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M1: return ControllerButtonType.M1;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M2: return ControllerButtonType.M2;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M3: return ControllerButtonType.M3;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M4: return ControllerButtonType.M4;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M5: return ControllerButtonType.M5;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_M6: return ControllerButtonType.M6;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_OPTIONS: return ControllerButtonType.Options;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_CONTROL_ID.EWHEEL_CONTROL_ID_SHARE: return ControllerButtonType.Share;
            default: return ControllerButtonType.Unknown;
        }
    }

    // The bitmask returned by TM_GetButtonDataAvailableForEWheelPro for knowing which buttons are currently pressed
    public static ControllerButtonType GetButtonTypeForBitmask(uint bitmask)
    {
        // The whole value is compared for equality rather than tested bit by bit, so only a value
        // equal to exactly one constant yields a button. A caller holding a combined mask must
        // split it into single constants first. M1 to M6, Options and Share have no case and yield
        // Unknown.
        switch (bitmask)
        {
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_CIRCLE: return ControllerButtonType.Circle;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_CROSS: return ControllerButtonType.Cross;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_SQUARE: return ControllerButtonType.Square;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_TRIANGLE: return ControllerButtonType.Triangle;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_DPAD_DOWN: return ControllerButtonType.DPad_Down;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_DPAD_LEFT: return ControllerButtonType.DPad_Left;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_DPAD_RIGHT: return ControllerButtonType.DPad_Right;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_DPAD_UP: return ControllerButtonType.DPad_Up;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_L1: return ControllerButtonType.L1;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_L2: return ControllerButtonType.L2;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_L3: return ControllerButtonType.L3;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_R1: return ControllerButtonType.R1;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_R2: return ControllerButtonType.R2;
            case (uint)GarbenixEGMapper.TM_EWHEEL_PRO_BITMASK.EWHEEL_BITMASK_R3: return ControllerButtonType.R3;
            default: return ControllerButtonType.Unknown;
        }
    }

    /// <summary>
    /// Each of the three geography fields is stored at the array index given by its
    /// TM_ESWAP_PRO_SIDE value and gets a fixed screen position: right to CenterRight, left to
    /// CenterLeft, upper left to TopLeft.
    /// </summary>
    public static void ConvertToGeometry(GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography, out ControllerGeometryModel geometry)
    {
        // The array is sized by ESWAP_PRO_MODULES_COUNT. Any slot not written below stays null.
        ControllerModuleModel[] modules = new ControllerModuleModel[DALDELIOUtils.ESWAP_PRO_MODULES_COUNT];

        // Convert.ToUInt16 throws OverflowException if a module type lies outside 0 to 65535. The
        // result is then widened to uint for the model.
        uint moduleID = Convert.ToUInt16(geography.RightModuleType);
        modules[(int)GarbenixEGMapper.TM_ESWAP_PRO_SIDE.ESWAPPRO_SIDE_RIGHT] = new ControllerModuleModel(moduleID, SpecificPosition.CenterRight);

        moduleID = Convert.ToUInt16(geography.LeftModuleType);
        modules[(int)GarbenixEGMapper.TM_ESWAP_PRO_SIDE.ESWAPPRO_SIDE_LEFT] = new ControllerModuleModel(moduleID, SpecificPosition.CenterLeft);

        moduleID = Convert.ToUInt16(geography.UpperLeftModuleType);
        modules[(int)GarbenixEGMapper.TM_ESWAP_PRO_SIDE.ESWAPPRO_SIDE_UPPER_LEFT] = new ControllerModuleModel(moduleID, SpecificPosition.TopLeft);

        geometry = new ControllerGeometryModel(modules);
    }

    /// <summary>
    /// Only these three positions count as right side; every other position, Disabled included, is
    /// neither right nor left.
    /// </summary>
    public static bool IsPositionRightSide(SpecificPosition positon)
    {
        return positon == SpecificPosition.BottomRight || positon == SpecificPosition.CenterRight ||
               positon == SpecificPosition.TopRight;
    }

    /// <summary>
    /// This mirrors IsPositionRightSide with the three left positions.
    /// </summary>
    public static bool IsPositionLeftSide(SpecificPosition positon)
    {
        return positon == SpecificPosition.BottomLeft || positon == SpecificPosition.CenterLeft ||
               positon == SpecificPosition.TopLeft;
    }

    // MAPPING CONTROLLERS

    public static string GetDisplayString(ControllerButtonType buttonType)
    {
        // Only the shoulder and M buttons have short labels; every other type, face buttons and
        // D-pad included, shows "?".
        switch (buttonType)
        {
            case ControllerButtonType.L1: return "L1";
            case ControllerButtonType.L2: return "L2";
            case ControllerButtonType.L3: return "L3";
            case ControllerButtonType.R1: return "R1";
            case ControllerButtonType.R2: return "R2";
            case ControllerButtonType.R3: return "R3";
            case ControllerButtonType.M1: return "M1";
            case ControllerButtonType.M2: return "M2";
            case ControllerButtonType.M3: return "M3";
            case ControllerButtonType.M4: return "M4";
            case ControllerButtonType.M5: return "M5";
            case ControllerButtonType.M6: return "M6";
            default: return "?";
        }
    }

    /// <summary>
    /// This is the plain complement of IsBackSide, so Unknown, Disabled and every type not listed
    /// there count as front side.
    /// </summary>
    public static bool IsFrontSide(ControllerButtonType buttonType)
    {
        return !IsBackSide(buttonType);
    }

    /// <summary>
    /// Exactly six types are treated as back side: L2, R2 and M1 to M4. M5, M6, L1, R1, L3 and R3
    /// are front side.
    /// </summary>
    public static bool IsBackSide(ControllerButtonType buttonType)
    {
        return
    buttonType == ControllerButtonType.L2 ||
    buttonType == ControllerButtonType.R2 ||
    buttonType == ControllerButtonType.M1 ||
    buttonType == ControllerButtonType.M2 ||
    buttonType == ControllerButtonType.M3 ||
    buttonType == ControllerButtonType.M4;
    }

    // Can be assigned from another button or another button can be assigned to it
    public static bool IsAssignable(ControllerButtonType buttonType)
    {
        // The button is turned into its control ID first, so a type with no control ID is checked
        // using the out-of-range value from GetControlIDForButtonType's default case.
        return DALDELIOUtils.IsControlOnlyAssignable(GetControlIDForButtonType(buttonType));
    }

    public static List<ControllerButtonType> GetMappableTypes()
    {
        List<ControllerButtonType> types = new List<ControllerButtonType>();

        // Every enum value is tried, Unknown and Disabled included; DALDELIOUtils decides on the
        // control ID which ones are kept, and the list keeps the enum's declaration order.
        foreach (ControllerButtonType type in Enum.GetValues(typeof(ControllerButtonType)))
        {
            if (DALDELIOUtils.IsControlMappable(GetControlIDForButtonType(type)))
            {
                types.Add(type);
            }
        }

        // When no type qualifies, the method returns null instead of an empty list, so callers
        // must check for null before iterating.
        if (types.Count > 0)
        {
            return types;
        }

        return null;
    }
}
