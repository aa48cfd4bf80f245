/*
 * Describes an app theme as a text color plus a background that is either a plain color or a named
 * sprite. Each constructor accepts only the theme types that fit its background kind, with Custom
 * allowed in both, and throws ArgumentOutOfRangeException for any other type. AppBackgroundIsImage
 * tells the two kinds apart by whether a sprite name is stored. IsInvalid is true only for the
 * Unknown type.
 */
using System;
using UnityEngine;

public struct ThemeModel
{
	private ThemeTypeEnum themeType;
	private Color appBackgroundColor;
	private string appBackgroundSpriteName;
	private Color textColor;

	public ThemeModel(Color bgColor, Color textColor, ThemeTypeEnum themeType)
	{
		bool hasExpectedType = themeType == ThemeTypeEnum.Green ||
		                       themeType == ThemeTypeEnum.Blue ||
		                       themeType == ThemeTypeEnum.Purple ||
		                       themeType == ThemeTypeEnum.PaleBlue ||
		                       themeType == ThemeTypeEnum.DarkGrey ||
		                       themeType == ThemeTypeEnum.Custom;
		if (!hasExpectedType)
		{
			throw new ArgumentOutOfRangeException();
		}

		this.themeType = themeType;
		appBackgroundColor = bgColor;
		// With no sprite name, AppBackgroundIsImage is false, so the color background is used.
		appBackgroundSpriteName = null;
		this.textColor = textColor;
	}

	public ThemeModel(string bgSpriteName, Color textColor, ThemeTypeEnum themeType)
	{
		bool hasExpectedType = themeType == ThemeTypeEnum.Abstract ||
		                       themeType == ThemeTypeEnum.Galaxy ||
		                       themeType == ThemeTypeEnum.Blobs ||
		                       themeType == ThemeTypeEnum.Fur ||
		                       themeType == ThemeTypeEnum.Ocean ||
		                       themeType == ThemeTypeEnum.Custom;
		if (!hasExpectedType)
		{
			throw new ArgumentOutOfRangeException();
		}

		this.themeType = themeType;
		// White is used for image themes, matching the white tint ThemeManager applies, so the
		// sprite shows in its own colors.
		appBackgroundColor = Color.white;
		// A null bgSpriteName makes AppBackgroundIsImage false even for an image theme, and the
		// background then falls back to the white color set above.
		appBackgroundSpriteName = bgSpriteName;
		this.textColor = textColor;
	}

	public bool IsInvalid()
	{
		return themeType == ThemeTypeEnum.Unknown;
	}

	public bool AppBackgroundIsImage
	{
		get { return appBackgroundSpriteName != null; }
	}

	public ThemeTypeEnum ThemeType
	{
		get { return themeType; }
	}

	public Color TextColor
	{
		get { return textColor; }
	}

	public Color AppBackgroundColor
	{
		get { return appBackgroundColor; }
	}

	public string AppBackgroundSpriteName
	{
		get { return appBackgroundSpriteName; }
	}
}
