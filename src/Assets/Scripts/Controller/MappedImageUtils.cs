/*
 * Remaps d-pad control IDs 8 to 11 for a module rotated by 45, 135, 225 or 315 degrees, so that a
 * control is looked up under the ID it has inside the rotated module.
 * MappedImageComposer.GetPosition calls it with each module's angle truncated to int. Any other
 * angle, and any ID outside 8 to 11, is returned unchanged. The 225 table maps each ID to itself.
 */
using UnityEngine;

public class MappedImageUtils
{
    // UTILITY
    // dpad input code
    public static uint GetDpadControlID(uint queryControlID, int angle)
    {
        switch (angle) {
        case 45:
            return GetDpad45ID (queryControlID);
        case 135:
            return GetDpad135ID (queryControlID);
        case 225:
            return GetDpad225ID (queryControlID);
        case 315:
            return GetDpad315ID (queryControlID);
        default:
            break;
        }
        return queryControlID;
    }
    /// <summary>
    /// Swaps the pairs 11 and 10, and 9 and 8, so applying it twice returns the original ID.
    /// </summary>
    static uint GetDpad45ID(uint queryControlID)
    {
        switch (queryControlID) {
        case 11:
            return 10;
        case 9:
            return 8;
        case 8:
            return 9;
        case 10:
            return 11;
        default:
            break;
        }
        return queryControlID;
    }
    /// <summary>
    /// Cycles 11 to 9, 9 to 10, 10 to 8 and 8 to 11.
    /// </summary>
    static uint GetDpad135ID(uint queryControlID)
    {
        switch (queryControlID) {
        case 11:
            return 9;
        case 9:
            return 10;
        case 8:
            return 11;
        case 10:
            return 8;
        default:
            break;
        }
        return queryControlID;
    }
    static uint GetDpad225ID(uint queryControlID)
    {
        switch (queryControlID) {
        case 11:
            return 11;
        case 9:
            return 9;
        case 8:
            return 8;
        case 10:
            return 10;
        default:
            break;
        }
        return queryControlID;
    }
    /// <summary>
    /// The inverse of the 135 table: for example, 135 maps 11 to 9 and this maps 9 back to 11.
    /// </summary>
    static uint GetDpad315ID(uint queryControlID)
    {
        switch (queryControlID) {
        case 11:
            return 8;
        case 9:
            return 11;
        case 8:
            return 10;
        case 10:
            return 9;
        default:
            break;
        }
        return queryControlID;
    }
}
