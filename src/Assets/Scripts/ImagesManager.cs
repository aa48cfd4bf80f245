/*
 * Looks up theme, controller, module and icon sprites from arrays assigned in the Unity inspector,
 * and builds the lowercase names those sprites must carry. Lookups scan their array linearly and
 * return the first sprite whose name matches, or null. The static instance is set in Awake, so
 * other scripts can reach the component only after that has run.
 */
using System;
using UnityEngine;

public class ImagesManager : MonoBehaviour
{
    // EWheel 
    private const string kSizeSmallPrefix = "_small";
    private const string kSizeBigPrefix = "_big";
    private const string kSideFrontPrefix = "_front";
    private const string kSideBackPrefix = "_back";
    private const string kSideLeftPrefix = "_left";
    private const string kSideRightPrefix = "_right";
    private const string kZoomedPrefix = "_zoom";

    public const string kIconExclamationMark = "icon_exclamation_mark";

    public Sprite[] themeSprites;
    public Sprite[] controllerSprites;
    public Sprite[] moduleSprites;
    
    public Sprite[] iconSprites;

    public Sprite[] controlIconSprites;
    public Sprite[] captionControlIconSprites;

    /// <summary>
    /// This is assigned in Awake; if more than one ImagesManager exists, the last to wake wins.
    /// </summary>
    public static ImagesManager instance;

    // Called once when the script is attached
    private void Awake()
    {
        instance = this;
    }

    public Sprite GetThemeSprite(ThemeModel theme)
    {
        if (!theme.AppBackgroundIsImage)
        {
            return null;
        }

        for (int i = 0; i < themeSprites.Length; i++)
        {
            // Only the sprite's name is lowercased, so the theme's sprite name must already be
            // lowercase to match.
            string topBgTag = theme.AppBackgroundSpriteName;

            if (topBgTag.Equals(themeSprites[i].name.ToLower()))
            {
                return themeSprites[i];
            }
        }

        return null;
    }

    // PROJECT SPECIFIC
    // Gets the filename w/o extension for the wheel image based on product code, side, size, and zoom factor,
    public static string GetControllerImageName(string productCode, ImageSide side, ImageSize size, bool isZoomed)
    {
        // For example, "123" with Front, Big and not zoomed gives "123_front_big". Side None adds
        // no side part.
        string name = productCode;
        if (side != ImageSide.None)
        {
            name += ControllerImageNameSidePrefix(side);
        }

        // Small adds no size part, Big adds "_big", and any other size adds "_small".
        if (size != ImageSize.Small)
        {
            name += (size == ImageSize.Big) ? kSizeBigPrefix : kSizeSmallPrefix;
        }

        if (isZoomed)
        {
            name += kZoomedPrefix;
        }

        // Lowercasing the whole name here matches GetControllerImage, which lowercases each sprite
        // name before comparing.
        return name.ToLower();
    }

    // PROJECT SPECIFIC
    public Sprite GetControllerImage(string productCode, ImageSide side, ImageSize size, bool isZoomed = false)
    {
        if (string.IsNullOrEmpty(productCode))
        {
            return null;
        }

        string imageName = GetControllerImageName(productCode, side, size, isZoomed);
        for (int i = 0; i < controllerSprites.Length; i++)
        {
            string spriteName = controllerSprites[i].name.ToLower();
            if (imageName.Equals(spriteName))
            {
                return controllerSprites[i];
            }
        }

        return null;
    }

    #region E-SWAP_PRO

    // PROJECT SPECIFIC
    private static string ControllerImageNameSidePrefix(ImageSide side)
    {
        // Sides other than the four listed return null, and concatenating null appends nothing.
        switch (side)
        {
            case ImageSide.Front:
                return kSideFrontPrefix;
            case ImageSide.Back:
                return kSideBackPrefix;
            case ImageSide.Left:
                return kSideLeftPrefix;
            case ImageSide.Right:
                return kSideRightPrefix;
        }

        return null;
    }

    // PROJECT SPECIFIC
    // Gets the filename w/o extension for the module image based on module Id.
    public static string GetControllerModuleImageName(string moduleID)
    {
        // For example, module ID "7" gives "module_7".
        return string.Format("module_{0}", moduleID).ToLower();
    }

    public Sprite GetModuleSprite(string moduleID)
    {
        if (string.IsNullOrEmpty(moduleID))
        {
            return null;
        }

        string imageName = GetControllerModuleImageName(moduleID);
        for (int i = 0; i < moduleSprites.Length; i++)
        {
            string spriteName = moduleSprites[i].name.ToLower();
            if (imageName.Equals(spriteName))
            {
                return moduleSprites[i];
            }
        }

        return null;
    }

    #endregion

    public Sprite GetIcon(string name)
    {
        if (iconSprites != null)
        {
            for (int i = 0; i < iconSprites.Length; i++)
            {
                // Unlike the theme, controller and module lookups, this compares names exactly, so
                // case must match.
                if (name.Equals(iconSprites[i].name))
                {
                    return iconSprites[i];
                }
            }
        }

        return null;
    }

	public Sprite GetControlIcon(ControllerButtonType controlType)
	{
		if (controlIconSprites != null)
		{
            // Control icon sprites are named by the button's decimal control ID. Types without a
            // real control ID use the out-of-range ID, which finds a sprite only if one carries
            // that name.
            uint controlID = ControllerUtilities.GetControlIDForButtonType(controlType);
            string controlIDStr = string.Format("{0}", controlID);

			for (int i = 0; i < controlIconSprites.Length; i++)
			{
				if (controlIDStr.Equals(controlIconSprites[i].name))
				{
					return controlIconSprites[i];
				}
			}
		}
		return null;
	}

    public Sprite GetControlIconCaption(ControllerButtonType controlType)
    {
        if (captionControlIconSprites != null)
        {
            uint controlID = ControllerUtilities.GetControlIDForButtonType(controlType);
            string controlIDStr = string.Format("{0}", controlID);

            for (int i = 0; i < captionControlIconSprites.Length; i++)
            {
                if (controlIDStr.Equals(captionControlIconSprites[i].name))
                {
                    return captionControlIconSprites[i];
                }
            }
        }
        return null;
    }
}
