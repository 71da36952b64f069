/*
 * Holds two 66-entry color tables and converts between colors and the palette index numbers used
 * by the rest of the code. In each table entries 0–7 repeat entries 8–15, and entries 64 and 65
 * hold the system WindowText and Window colors. Color-to-index methods first try an exact match,
 * including fixed codes for several system colors, and then fall back to the entry with the least
 * summed R, G and B difference. Index-to-color methods handle special codes such as 67, 77–81 and
 * 32767, map anything out of range to black, and otherwise read a table. OffsetColor and
 * ToIndexCode use the same table shifted by 7.
 */
using System;
using System.Drawing;

internal class PaletteColors
{
	/// <summary>
	/// Assigns the named colors before building the arrays, because the arrays read them. A field
	/// read before its assignment would still be Color.Empty. Black is set by its field
	/// initializer, which runs before this body.
	/// </summary>
	static PaletteColors()
	{
		White = Color.White;
		Red = Color.Red;
		Lime = Color.Lime;
		Blue = Color.Blue;
		Yellow = Color.Yellow;
		Magenta = Color.Magenta;
		Aqua = Color.Aqua;
		Maroon = Color.Maroon;
		Green = Color.Green;
		Navy = Color.Navy;
		Olive = Color.Olive;
		Purple = Color.Purple;
		Teal = Color.Teal;
		Silver = Color.Silver;
		Gray = Color.Gray;
		Fuchsia = Color.Fuchsia;
		Periwinkle = Color.FromArgb(153, 153, 255);
		Plum = Color.FromArgb(153, 51, 102);
		Rose = Color.FromArgb(255, 128, 128);
		OceanBlue = Color.FromArgb(0, 102, 204);
		DarkPurple = Color.FromArgb(102, 0, 102);
		IvoryYellow = Color.FromArgb(255, 255, 204);
		PaleCyan = Color.FromArgb(204, 255, 255);
		PaleLavender = Color.FromArgb(204, 204, 255);
		SkyBlue = Color.FromArgb(0, 204, 255);
		PaleGreen = Color.FromArgb(204, 255, 204);
		LightYellow = Color.FromArgb(255, 255, 153);
		LightSkyBlue = Color.FromArgb(153, 204, 255);
		PinkRose = Color.FromArgb(255, 153, 204);
		Lavender = Color.FromArgb(204, 153, 255);
		Peach = Color.FromArgb(255, 204, 153);
		RoyalBlue = Color.FromArgb(51, 102, 255);
		Turquoise = Color.FromArgb(51, 204, 204);
		YellowGreen = Color.FromArgb(153, 204, 0);
		Gold = Color.FromArgb(255, 204, 0);
		Orange = Color.FromArgb(255, 153, 0);
		DarkOrange = Color.FromArgb(255, 102, 0);
		SlateBlue = Color.FromArgb(102, 102, 153);
		MediumGray = Color.FromArgb(150, 150, 150);
		DarkTeal = Color.FromArgb(0, 51, 102);
		SeaGreen = Color.FromArgb(51, 153, 102);
		DarkGreen = Color.FromArgb(0, 51, 0);
		DarkOlive = Color.FromArgb(51, 51, 0);
		Brown = Color.FromArgb(153, 51, 0);
		Mauve = Color.FromArgb(153, 51, 102);
		Indigo = Color.FromArgb(51, 51, 153);
		DarkGray = Color.FromArgb(51, 51, 51);
		DefaultPalette = new Color[]{
			Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Aqua, Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Aqua, Color.Maroon, Color.Green, Color.Navy, Color.Olive, Color.Purple, Color.Teal, Color.Silver, Color.Gray, Periwinkle, Plum, IvoryYellow, PaleCyan, DarkPurple, Rose, OceanBlue, PaleLavender, Color.Navy, Color.Fuchsia, Color.Yellow, Color.Aqua, Color.Purple, Color.Maroon, Color.Teal, Color.Blue, SkyBlue, PaleCyan,
			PaleGreen, LightYellow, LightSkyBlue, PinkRose, Lavender, Peach, RoyalBlue, Turquoise, YellowGreen, Gold, Orange, DarkOrange, SlateBlue, MediumGray, DarkTeal, SeaGreen, DarkGreen, DarkOlive, Brown, Mauve, Indigo, DarkGray, SystemColors.WindowText, SystemColors.Window
		};
		AlternatePalette = new Color[]{
			Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Aqua, Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Aqua, Color.Maroon, Color.Green, Color.Navy, Color.Olive, Color.Purple, Color.Teal, Color.Silver, Color.Gray, Color.FromArgb(128, 128, 255), Color.FromArgb(128, 32, 96), Color.FromArgb(255, 255, 192), Color.FromArgb(160, 224, 240), Color.FromArgb(96, 0, 128), Rose, Color.FromArgb(0, 128, 192), Color.FromArgb(192, 192, 255), Color.Navy, Color.Fuchsia, Color.Yellow, Color.Aqua, Color.Purple, Color.Maroon, Color.Teal, Color.Blue, Color.FromArgb(0, 207, 255),
			Color.FromArgb(105, 255, 255), Color.FromArgb(224, 255, 224), Color.FromArgb(255, 255, 128), Color.FromArgb(166, 202, 240), Color.FromArgb(221, 156, 179), Color.FromArgb(179, 143, 238), Color.FromArgb(227, 227, 227), Color.FromArgb(42, 111, 249), Color.FromArgb(63, 184, 205), Color.FromArgb(72, 132, 54), Color.FromArgb(149, 140, 65), Color.FromArgb(142, 94, 66), Color.FromArgb(160, 98, 122), Color.FromArgb(98, 79, 172), MediumGray, Color.FromArgb(29, 47, 222), Color.FromArgb(40, 102, 118), Color.FromArgb(0, 69, 0), Color.FromArgb(69, 62, 1), Color.FromArgb(106, 40, 19), Color.FromArgb(133, 57, 106), Color.FromArgb(74, 50, 133), Color.FromArgb(66, 66, 66), SystemColors.WindowText, SystemColors.Window
		};
		// The matcher is built from DefaultPalette after that array exists, and SystemColorIndex
		// depends on it.
		DefaultMatcher = new ColorPalette2(DefaultPalette);
	}

	public static byte NearestPaletteIndex(Color color)
	{
		// An exact hit through the matcher or the system colors wins outright.
		int index = PaletteColors.SystemColorIndex(color);
		if (index > -1)
		{
			return (byte)index;
		}
		int best = 0;
		// 800 is larger than the greatest possible distance, 3 × 255 = 765, so the first entry
		// examined always becomes the initial best. Alpha is ignored.
		int bestDistance = 800;
		// The search starts at 8, so the result is never 0–7. For example (250, 0, 0) matches Red
		// at distance 5 and returns 10, not 2. The strict comparison keeps the lower index on
		// ties. Entries 64 and 65 take part with their current system color values.
		for (byte i = 8; i < (byte)PaletteColors.DefaultPalette.Length; i += 1)
		{
			int distance = Math.Abs(color.R - PaletteColors.DefaultPalette[i].R) + Math.Abs(color.G - PaletteColors.DefaultPalette[i].G) + Math.Abs(color.B - PaletteColors.DefaultPalette[i].B);
			if (bestDistance > distance)
			{
				bestDistance = distance;
				best = i;
			}
		}
		return (byte)best;
	}

	/// <summary>
	/// Here the palette supplies the colors for indices 8 and up. The fallback first searches the
	/// eight base entries and returns 0–7, then searches the palette and returns i + 8. Because the
	/// comparison is strict, a palette entry only replaces a base entry when it is closer. The loop
	/// bound is cast to byte, so the palette length has to fit in a byte.
	/// </summary>
	public static byte NearestIndexInPalette(Color color, Color[] palette)
	{
		int index = PaletteColors.FindPaletteIndex(color, palette);
		if (index > -1)
		{
			return (byte)index;
		}
		int best = 0;
		int bestDistance = 800;
		for (byte i = 0; i < 8; i += 1)
		{
			int distance = Math.Abs(color.R - PaletteColors.DefaultPalette[i].R) + Math.Abs(color.G - PaletteColors.DefaultPalette[i].G) + Math.Abs(color.B - PaletteColors.DefaultPalette[i].B);
			if (bestDistance > distance)
			{
				bestDistance = distance;
				best = i;
			}
		}
		for (byte i = 0; i < (byte)palette.Length; i += 1)
		{
			int distance = Math.Abs(color.R - palette[i].R) + Math.Abs(color.G - palette[i].G) + Math.Abs(color.B - palette[i].B);
			if (bestDistance > distance)
			{
				bestDistance = distance;
				best = i + 8;
			}
		}
		return (byte)best;
	}

	/// <summary>
	/// Works the same as NearestIndexInPalette but reads its colors through a ColorPalette2. An
	/// exact match reported by the matcher is shifted by 8.
	/// </summary>
	internal static byte NearestIndexInMatcher(Color color, ColorPalette2 matcher)
	{
		int index = PaletteColors.FindMatcherIndex(color, matcher);
		if (index > -1)
		{
			return (byte)index;
		}
		int best = 0;
		int bestDistance = 800;
		for (byte i = 0; i < 8; i += 1)
		{
			int distance = Math.Abs(color.R - PaletteColors.DefaultPalette[i].R) + Math.Abs(color.G - PaletteColors.DefaultPalette[i].G) + Math.Abs(color.B - PaletteColors.DefaultPalette[i].B);
			if (bestDistance > distance)
			{
				bestDistance = distance;
				best = i;
			}
		}
		for (byte i = 0; i < matcher.Length; i += 1)
		{
			int distance = Math.Abs(color.R - matcher[i].R) + Math.Abs(color.G - matcher[i].G) + Math.Abs(color.B - matcher[i].B);
			if (bestDistance > distance)
			{
				bestDistance = distance;
				best = i + 8;
			}
		}
		return (byte)best;
	}

	/// <summary>
	/// Color's == operator also compares how a color was created, so only the system color itself
	/// matches here, not an ARGB copy of it. A matcher result below 8 is moved to its duplicate in
	/// 8–15, so for example 2 becomes 10.
	/// </summary>
	internal static int SystemColorIndex(Color color)
	{
		if (color == SystemColors.WindowText)
		{
			return 64;
		}
		if (color == SystemColors.Window)
		{
			return 65;
		}
		int index = PaletteColors.DefaultMatcher.IndexOfColor(color);
		if (index <= -1)
		{
			return index;
		}
		if (index < 8)
		{
			return index + 8;
		}
		return index;
	}

	/// <summary>
	/// The fixed codes 64, 65, 67, 80 and 81 are checked first. After that, ToArgb compares values
	/// only. The custom palette is searched before the base eight, so a color present in both
	/// reports the custom index i + 8. The result is -1 when nothing matches.
	/// </summary>
	internal static int FindPaletteIndex(Color color, Color[] palette)
	{
		if (color == SystemColors.WindowText)
		{
			return 64;
		}
		if (color == SystemColors.Window)
		{
			return 65;
		}
		if (color == SystemColors.ButtonFace)
		{
			return 67;
		}
		if (color == SystemColors.Info)
		{
			return 80;
		}
		if (color == SystemColors.InfoText)
		{
			return 81;
		}
		for (byte i = 0; i < (byte)palette.Length; i += 1)
		{
			if (color.ToArgb() == palette[i].ToArgb())
			{
				return i + 8;
			}
		}
		for (byte i = 0; i < 8; i += 1)
		{
			if (color.ToArgb() == PaletteColors.DefaultPalette[i].ToArgb())
			{
				return i;
			}
		}
		return -1;
	}

	internal static int FindMatcherIndex(Color color, ColorPalette2 matcher)
	{
		if (color == SystemColors.WindowText)
		{
			return 64;
		}
		if (color == SystemColors.Window)
		{
			return 65;
		}
		if (color == SystemColors.ButtonFace)
		{
			return 67;
		}
		if (color == SystemColors.Info)
		{
			return 80;
		}
		if (color == SystemColors.InfoText)
		{
			return 81;
		}
		// A matcher hit is shifted by 8 because the matcher's entries stand for indices 8 and up.
		int index = matcher.IndexOfColor(color);
		if (index > -1)
		{
			return index + 8;
		}
		for (byte i = 0; i < 8; i += 1)
		{
			if (color.ToArgb() == PaletteColors.DefaultPalette[i].ToArgb())
			{
				return i;
			}
		}
		return -1;
	}

	public static Color FromIndex(ushort index)
	{
		return PaletteColors.LookupColor(index, true);
	}

	/// <summary>
	/// The special codes are tested before the range check, so 67, 77–81 and 32767 never reach a
	/// table. Other values of 66 or more give black, for example 70. Below 66, useDefault chooses
	/// which table to read, and both tables have 66 entries.
	/// </summary>
	internal static Color LookupColor(ushort index, bool useDefault)
	{
		if (index == 77)
		{
			return SystemColors.WindowText;
		}
		if (index == 78)
		{
			return SystemColors.Window;
		}
		if (index == 79)
		{
			return Color.Black;
		}
		if (index == 80)
		{
			return SystemColors.Info;
		}
		if (index == 81)
		{
			return SystemColors.InfoText;
		}
		if (index == 32767)
		{
			return SystemColors.WindowText;
		}
		if (index == 67)
		{
			return SystemColors.ButtonFace;
		}
		if (index >= PaletteColors.DefaultPalette.Length)
		{
			return Color.Black;
		}
		if (!useDefault)
		{
			return PaletteColors.AlternatePalette[index];
		}
		return PaletteColors.DefaultPalette[index];
	}

	internal static Color LookupColorInPalette(ushort index, Color[] palette)
	{
		if (index == 77)
		{
			return SystemColors.WindowText;
		}
		if (index == 78)
		{
			return SystemColors.Window;
		}
		if (index == 79)
		{
			return Color.Black;
		}
		if (index == 80)
		{
			return SystemColors.Info;
		}
		if (index == 81)
		{
			return SystemColors.InfoText;
		}
		if (index == 32767)
		{
			return SystemColors.WindowText;
		}
		if (index == 67)
		{
			return SystemColors.ButtonFace;
		}
		if (index >= PaletteColors.DefaultPalette.Length)
		{
			return Color.Black;
		}
		// Indices 8–63 are read from the caller's palette at index − 8, so index 63 needs a
		// palette of at least 56 entries. Indices 0–7, 64 and 65 come from DefaultPalette.
		if (index > 7 && index < 64)
		{
			return palette[index - 8];
		}
		return PaletteColors.DefaultPalette[index];
	}

	/// <summary>
	/// Maps code c to DefaultPalette[c + 7] after its special cases. For example −7 gives entry 0
	/// (black), 3 gives entry 10 (red) and 58 gives entry 65 (Window). Codes below −7 or above 58
	/// give black. Code 57 is caught explicitly, but entry 64 would give the same WindowText.
	/// </summary>
	internal static Color OffsetColor(short code)
	{
		if (code == -4105)
		{
			return SystemColors.WindowText;
		}
		if (code == 0)
		{
			return Color.Black;
		}
		if (code == 57)
		{
			return SystemColors.WindowText;
		}
		if (code < -7 || code >= PaletteColors.DefaultPalette.Length - 7)
		{
			return Color.Black;
		}
		return PaletteColors.DefaultPalette[code + 7];
	}

	/// <summary>
	/// Works as the inverse of OffsetColor, except that WindowText and Window get 77 and 78 instead
	/// of 57 and 58. An exact match at index i returns i − 7, and indices below 8 were already
	/// shifted up by SystemColorIndex. If the matcher reports 2 for red, that becomes 10, then 10 −
	/// 7 = 3, which OffsetColor maps back to entry 10. The nearest-color fallback searches from
	/// entry 8 on, so its result lies in 1–58.
	/// </summary>
	internal static byte ToIndexCode(Color color)
	{
		if (color == SystemColors.WindowText)
		{
			return 77;
		}
		if (color == SystemColors.Window)
		{
			return 78;
		}
		int index = PaletteColors.SystemColorIndex(color);
		if (index > -1 && index < 66)
		{
			return (byte)(index - 7);
		}
		int best = 0;
		int bestDistance = 800;
		for (byte i = 8; i < (byte)PaletteColors.DefaultPalette.Length; i += 1)
		{
			int distance = Math.Abs(color.R - PaletteColors.DefaultPalette[i].R) + Math.Abs(color.G - PaletteColors.DefaultPalette[i].G) + Math.Abs(color.B - PaletteColors.DefaultPalette[i].B);
			if (bestDistance > distance)
			{
				bestDistance = distance;
				best = i;
			}
		}
		return (byte)(best - 7);
	}

	public static Color Black = Color.Black;

	public static Color White;

	public static Color Red;

	public static Color Lime;

	public static Color Blue;

	public static Color Yellow;

	public static Color Magenta;

	public static Color Aqua;

	public static Color Maroon;

	public static Color Green;

	public static Color Navy;

	public static Color Olive;

	public static Color Purple;

	public static Color Teal;

	public static Color Silver;

	public static Color Gray;

	public static Color Fuchsia;

	public static Color Periwinkle;

	public static Color Plum;

	public static Color Rose;

	public static Color OceanBlue;

	public static Color DarkPurple;

	public static Color IvoryYellow;

	public static Color PaleCyan;

	public static Color PaleLavender;

	public static Color SkyBlue;

	public static Color PaleGreen;

	public static Color LightYellow;

	public static Color LightSkyBlue;

	public static Color PinkRose;

	public static Color Lavender;

	public static Color Peach;

	public static Color RoyalBlue;

	public static Color Turquoise;

	public static Color YellowGreen;

	public static Color Gold;

	public static Color Orange;

	public static Color DarkOrange;

	public static Color SlateBlue;

	public static Color MediumGray;

	public static Color DarkTeal;

	public static Color SeaGreen;

	public static Color DarkGreen;

	public static Color DarkOlive;

	public static Color Brown;

	public static Color Mauve;

	public static Color Indigo;

	public static Color DarkGray;

	/// <summary>
	/// Both palettes are filled only by the static constructor and are indexed directly by the
	/// lookup methods, so their length and layout must stay in step.
	/// </summary>
	internal static Color[] DefaultPalette;

	internal static Color[] AlternatePalette;

	internal static ColorPalette2 DefaultMatcher;
}
