/*
 * Converts between the text found in spreadsheet XML and in-memory values: colours in several
 * encodings (ARGB hex, six-digit RGB hex, named, system, palette-indexed or theme colours with a
 * tint, and two HSL forms), alignment, border, fill and font enums, cell addresses and ranges,
 * images, and width and EMU units. Reading a colour element flows through ReadColorElement, which
 * picks the base colour from the first attribute and then, if a tint is present, calls
 * AdjustLightness, which round-trips through ColorToHsl and HslToColor on a 0–255 HSL scale. On
 * the write side, WriteColorAttribute emits ARGB hex in the same form the rgb branch of
 * ReadColorElement parses. The only shared state is the static lookup arrays at the end, which the
 * Format methods search as parallel pairs. Unknown input is handled per method: some return a
 * fixed default, others throw.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class ColorUtility
{
	private const double MaxLuminance = 255.0;

	private const double MaxColorValue = 255.0;

	private const double HueTwoThirds = 170.0;

	/// <summary>
	/// Lightens or darkens a colour by a tint in the range -1 to 1, working on the luminance
	/// channel of the 0–255 HSL scale produced by ColorToHsl and keeping hue and saturation.
	/// Luminance is truncated to a whole number before converting back.
	/// </summary>
	public static Color AdjustLightness(Color color, double tint)
	{
		double hue;
		double luminance;
		double saturation;
		ColorUtility.ColorToHsl(color, out hue, out luminance, out saturation);
		// A negative tint scales luminance toward 0: luminance 200 with tint -0.25 gives 200 ×
		// 0.75 = 150.
		if (tint < 0.0)
		{
			luminance = (int)(luminance * (1.0 + tint));
		}
		else
		{
			// A zero or positive tint moves luminance toward 255 by the tint fraction, since the
			// expression equals L × (1 − t) + 255 × t: luminance 100 with tint 0.5 gives 50 +
			// 127.5 = 177.5, truncated to 177.
			luminance = (int)(luminance * (1.0 - tint) + (255.0 - 255.0 * (1.0 - tint)));
		}
		return ColorUtility.HslToColor(hue, luminance, saturation);
	}

	/// <summary>
	/// Converts RGB bytes to hue, luminance and saturation, each on a 0–255 scale rather than
	/// degrees and fractions; a third of the hue circle is 85 and a sixth is 42.5. The +0.5 terms
	/// throughout are rounding offsets.
	/// </summary>
	public static void ColorToHsl(Color color, out double hue, out double luminance, out double saturation)
	{
		double red = color.R;
		double green = color.G;
		double blue = color.B;
		double max = Math.Max(Math.Max(red, green), blue);
		double min = Math.Min(Math.Min(red, green), blue);
		// This is (max + min) / 2 + 0.5, so black gives 0.5 and pure red (255, 0, 0) gives 128.
		luminance = ((max + min) * 255.0 + 255.0) / 510.0;
		// When all channels are equal the colour is a gray, so hue and saturation are set to 0
		// here; this early return also keeps the divisions by (max - min) below from dividing by
		// zero.
		if (Math.Abs(max - min) < double.Epsilon)
		{
			saturation = 0.0;
			hue = 0.0;
			return;
		}
		// Saturation divides the channel spread by (max + min) for dark colours and by (510 − max
		// − min) for light ones, so both halves reach about 255 at full saturation; pure red gives
		// (255 × 255 + 0.5) / 255, about 255.
		if (luminance <= 127.5)
		{
			saturation = ((max - min) * 255.0 + 0.5) / (max + min);
		}
		else
		{
			saturation = ((max - min) * 255.0 + 0.5) / (510.0 - max - min);
		}
		// Each delta measures how far a channel is below the maximum, scaled so a full spread
		// equals 42.5, a sixth of the 255 hue circle.
		double redDelta = ((max - red) * 42.5 + 0.5) / (max - min);
		double greenDelta = ((max - green) * 42.5 + 0.5) / (max - min);
		double blueDelta = ((max - blue) * 42.5 + 0.5) / (max - min);
		// The hue starts from the sector of the largest channel: 0 for red, 85 for green, 170 for
		// blue. Pure green (0, 255, 0) gives 85 + redDelta − blueDelta, and the two deltas are
		// equal, so 85.
		if (Math.Abs(red - max) < double.Epsilon)
		{
			hue = blueDelta - greenDelta;
		}
		else if (Math.Abs(green - max) < double.Epsilon)
		{
			hue = 85.0 + redDelta - blueDelta;
		}
		else
		{
			hue = 170.0 + greenDelta - redDelta;
		}
		// A single wrap brings hue back into 0–255; with red as the maximum and blue above green
		// the difference can be slightly negative.
		if (hue < 0.0)
		{
			hue += 255.0;
		}
		if (hue > 255.0)
		{
			hue -= 255.0;
		}
	}

	/// <summary>
	/// Converts the 0–255 HSL triple from ColorToHsl back to an opaque colour. Hue is shifted by
	/// +85 for red and −85 for blue so each channel reads its own third of the circle from
	/// HueToComponent.
	/// </summary>
	public static Color HslToColor(double hue, double luminance, double saturation)
	{
		double red;
		double green;
		double blue;
		// Zero saturation means a gray, so all three channels take the luminance value directly.
		if (saturation == 0.0)
		{
			red = luminance * 255.0 / 255.0;
			green = red;
			blue = red;
		}
		else
		{
			double upper;
			// upper is the brightest channel level and lower = 2L − upper the darkest; the formula
			// for upper differs on each side of the mid luminance 127.5, mirroring the saturation
			// split in ColorToHsl.
			if (luminance <= 127.5)
			{
				upper = (luminance * (255.0 + saturation) + 0.5) / 255.0;
			}
			else
			{
				upper = luminance + saturation - (luminance * saturation + 0.5) / 255.0;
			}
			double lower = 2.0 * luminance - upper;
			red = (ColorUtility.HueToComponent(lower, upper, hue + 85.0) * 255.0 + 0.5) / 255.0;
			green = (ColorUtility.HueToComponent(lower, upper, hue) * 255.0 + 0.5) / 255.0;
			blue = (ColorUtility.HueToComponent(lower, upper, hue - 85.0) * 255.0 + 0.5) / 255.0;
		}
		// Adding 0.5 before the int cast rounds to the nearest integer; Color.FromArgb throws
		// ArgumentException if a channel ends up outside 0–255.
		return Color.FromArgb((int)(red + 0.5), (int)(green + 0.5), (int)(blue + 0.5));
	}

	/// <summary>
	/// Returns one channel level for a hue on the 0–255 circle, wrapping it once into range. The
	/// level ramps from lower up to upper over 0–42.5, holds at upper until 127.5, ramps back down
	/// until 170 and stays at lower after that. For example, hue 21.25 is half way up the first
	/// ramp and gives about (lower + upper) / 2.
	/// </summary>
	private static double HueToComponent(double lower, double upper, double hue)
	{
		if (hue < 0.0)
		{
			hue += 255.0;
		}
		if (hue > 255.0)
		{
			hue -= 255.0;
		}
		if (hue < 42.5)
		{
			return lower + ((upper - lower) * hue + 0.5) / 42.5;
		}
		if (hue < 127.5)
		{
			return upper;
		}
		if (hue < 170.0)
		{
			return lower + ((upper - lower) * (170.0 - hue) + 0.5) / 42.5;
		}
		return lower;
	}

	/// <summary>
	/// Maps a system colour name to the matching SystemColors value by exact, case-sensitive match.
	/// Null or any unlisted name reaches the throw.
	/// </summary>
	public static Color ParseSystemColorName(string name)
	{
		switch (name)
		{
		case "ControlDark":
			return SystemColors.ControlDark;
		case "ControlLight":
			return SystemColors.ControlLight;
		case "ActiveBorder":
			return SystemColors.ActiveBorder;
		case "ActiveCaption":
			return SystemColors.ActiveCaption;
		case "AppWorkspace":
			return SystemColors.AppWorkspace;
		case "Desktop":
			return SystemColors.Desktop;
		case "ButtonFace":
			return SystemColors.ButtonFace;
		case "ButtonHighlight":
			return SystemColors.ButtonHighlight;
		case "ButtonShadow":
			return SystemColors.ButtonShadow;
		case "GradientActiveCaption":
			return SystemColors.GradientActiveCaption;
		case "GradientInactiveCaption":
			return SystemColors.GradientInactiveCaption;
		case "MenuBar":
			return SystemColors.MenuBar;
		case "MenuHighlight":
			return SystemColors.MenuHighlight;
		// ActiveCaptionText returns SystemColors.ControlText, the same value as the ControlText
		// case below.
		case "ActiveCaptionText":
			return SystemColors.ControlText;
		case "ControlText":
			return SystemColors.ControlText;
		case "GrayText":
			return SystemColors.GrayText;
		case "Highlight":
			return SystemColors.Highlight;
		case "HighlightText":
			return SystemColors.HighlightText;
		case "HotTrack":
			return SystemColors.HotTrack;
		case "InactiveBorder":
			return SystemColors.InactiveBorder;
		case "InactiveCaption":
			return SystemColors.InactiveCaption;
		case "InactiveCaptionText":
			return SystemColors.InactiveCaptionText;
		case "Info":
			return SystemColors.Info;
		case "InfoText":
			return SystemColors.InfoText;
		case "Menu":
			return SystemColors.Menu;
		case "MenuText":
			return SystemColors.MenuText;
		case "ScrollBar":
			return SystemColors.ScrollBar;
		case "Window":
			return SystemColors.Window;
		case "WindowFrame":
			return SystemColors.WindowFrame;
		case "WindowText":
			return SystemColors.WindowText;
		}
		throw new OpenXMLParserException("The color was not recognized.");
	}

	/// <summary>
	/// Looks up a web-style colour name, ignoring case. Empty text and unrecognised names both
	/// return Color.White.
	/// </summary>
	public static Color ParseNamedColor(string name)
	{
		// ToLower uses the current culture, and a null name throws NullReferenceException here
		// before any check.
		string text = name.ToLower();
		if (text.Length == 0)
		{
			return Color.White;
		}
		// The first character picks a small group of candidates, so each lookup compares only
		// names sharing that initial; an initial with no case goes straight to the White fallback.
		switch (text[0])
		{
		case 'a':
			if (text == "aliceblue")
			{
				return Color.AliceBlue;
			}
			if (text == "antiquewhite")
			{
				return Color.AntiqueWhite;
			}
			if (text == "aqua")
			{
				return Color.Aqua;
			}
			if (text == "aquamarine")
			{
				return Color.Aquamarine;
			}
			if (text == "azure")
			{
				return Color.Azure;
			}
			break;
		case 'b':
			if (text == "beige")
			{
				return Color.Beige;
			}
			if (text == "bisque")
			{
				return Color.Bisque;
			}
			if (text == "black")
			{
				return Color.Black;
			}
			if (text == "blanchedalmond")
			{
				return Color.BlanchedAlmond;
			}
			if (text == "blue")
			{
				return Color.Blue;
			}
			if (text == "blueviolet")
			{
				return Color.BlueViolet;
			}
			if (text == "brown")
			{
				return Color.Brown;
			}
			if (text == "burlywood")
			{
				return Color.BurlyWood;
			}
			break;
		case 'c':
			if (text == "cadetblue")
			{
				return Color.CadetBlue;
			}
			if (text == "chartreuse")
			{
				return Color.Chartreuse;
			}
			if (text == "chocolate")
			{
				return Color.Chocolate;
			}
			if (text == "coral")
			{
				return Color.Coral;
			}
			if (text == "cornflowerblue")
			{
				return Color.CornflowerBlue;
			}
			if (text == "cornsilk")
			{
				return Color.Cornsilk;
			}
			if (text == "crimson")
			{
				return Color.Crimson;
			}
			if (text == "cyan")
			{
				return Color.Cyan;
			}
			break;
		case 'd':
			if (text == "darkblue")
			{
				return Color.DarkBlue;
			}
			if (text == "darkcyan")
			{
				return Color.DarkCyan;
			}
			if (text == "darkgoldenrod")
			{
				return Color.DarkGoldenrod;
			}
			if (text == "darkgray")
			{
				return Color.DarkGray;
			}
			if (text == "darkgreen")
			{
				return Color.DarkGreen;
			}
			if (text == "darkkhaki")
			{
				return Color.DarkKhaki;
			}
			if (text == "darkmagenta")
			{
				return Color.DarkMagenta;
			}
			if (text == "darkolivegreen")
			{
				return Color.DarkOliveGreen;
			}
			if (text == "darkorange")
			{
				return Color.DarkOrange;
			}
			if (text == "darkorchid")
			{
				return Color.DarkOrchid;
			}
			if (text == "darkred")
			{
				return Color.DarkRed;
			}
			if (text == "darksalmon")
			{
				return Color.DarkSalmon;
			}
			if (text == "darkseagreen")
			{
				return Color.DarkSeaGreen;
			}
			if (text == "darkslateblue")
			{
				return Color.DarkSlateBlue;
			}
			if (text == "darkslategray")
			{
				return Color.DarkSlateGray;
			}
			if (text == "darkturquoise")
			{
				return Color.DarkTurquoise;
			}
			if (text == "darkviolet")
			{
				return Color.DarkViolet;
			}
			if (text == "deeppink")
			{
				return Color.DeepPink;
			}
			if (text == "deepskyblue")
			{
				return Color.DeepSkyBlue;
			}
			if (text == "dimgray")
			{
				return Color.DimGray;
			}
			if (text == "dodgerblue")
			{
				return Color.DodgerBlue;
			}
			break;
		case 'f':
			if (text == "firebrick")
			{
				return Color.Firebrick;
			}
			if (text == "floralwhite")
			{
				return Color.FloralWhite;
			}
			if (text == "forestgreen")
			{
				return Color.ForestGreen;
			}
			if (text == "fuchsia")
			{
				return Color.Fuchsia;
			}
			break;
		case 'g':
			if (text == "gainsboro")
			{
				return Color.Gainsboro;
			}
			if (text == "ghostwhite")
			{
				return Color.GhostWhite;
			}
			if (text == "gold")
			{
				return Color.Gold;
			}
			if (text == "goldenrod")
			{
				return Color.Goldenrod;
			}
			if (text == "gray")
			{
				return Color.Gray;
			}
			if (text == "green")
			{
				return Color.Green;
			}
			if (text == "greenyellow")
			{
				return Color.GreenYellow;
			}
			break;
		case 'h':
			if (text == "honeydew")
			{
				return Color.Honeydew;
			}
			if (text == "hotpink")
			{
				return Color.HotPink;
			}
			break;
		case 'i':
			if (text == "indianred")
			{
				return Color.IndianRed;
			}
			if (text == "indigo")
			{
				return Color.Indigo;
			}
			if (text == "ivory")
			{
				return Color.Ivory;
			}
			break;
		case 'k':
			if (text == "khaki")
			{
				return Color.Khaki;
			}
			break;
		case 'l':
			if (text == "lavender")
			{
				return Color.Lavender;
			}
			if (text == "lavenderblush")
			{
				return Color.LavenderBlush;
			}
			if (text == "lawngreen")
			{
				return Color.LawnGreen;
			}
			if (text == "lemonchiffon")
			{
				return Color.LemonChiffon;
			}
			if (text == "lightblue")
			{
				return Color.LightBlue;
			}
			if (text == "lightcoral")
			{
				return Color.LightCoral;
			}
			if (text == "lightcyan")
			{
				return Color.LightCyan;
			}
			if (text == "lightgoldenrodyellow")
			{
				return Color.LightGoldenrodYellow;
			}
			if (text == "lightgray")
			{
				return Color.LightGray;
			}
			if (text == "lightgreen")
			{
				return Color.LightGreen;
			}
			if (text == "lightpink")
			{
				return Color.LightPink;
			}
			if (text == "lightsalmon")
			{
				return Color.LightSalmon;
			}
			if (text == "lightseagreen")
			{
				return Color.LightSeaGreen;
			}
			if (text == "lightskyblue")
			{
				return Color.LightSkyBlue;
			}
			if (text == "lightslategray")
			{
				return Color.LightSlateGray;
			}
			if (text == "lightsteelblue")
			{
				return Color.LightSteelBlue;
			}
			if (text == "lightyellow")
			{
				return Color.LightYellow;
			}
			if (text == "lime")
			{
				return Color.Lime;
			}
			if (text == "limegreen")
			{
				return Color.LimeGreen;
			}
			if (text == "linen")
			{
				return Color.Linen;
			}
			break;
		case 'm':
			if (text == "magenta")
			{
				return Color.Magenta;
			}
			if (text == "maroon")
			{
				return Color.Maroon;
			}
			if (text == "mediumaquamarine")
			{
				return Color.MediumAquamarine;
			}
			if (text == "mediumblue")
			{
				return Color.MediumBlue;
			}
			if (text == "mediumorchid")
			{
				return Color.MediumOrchid;
			}
			if (text == "mediumpurple")
			{
				return Color.MediumPurple;
			}
			if (text == "mediumseagreen")
			{
				return Color.MediumSeaGreen;
			}
			if (text == "mediumslateblue")
			{
				return Color.MediumSlateBlue;
			}
			if (text == "mediumspringgreen")
			{
				return Color.MediumSpringGreen;
			}
			if (text == "mediumturquoise")
			{
				return Color.MediumTurquoise;
			}
			if (text == "mediumvioletred")
			{
				return Color.MediumVioletRed;
			}
			if (text == "midnightblue")
			{
				return Color.MidnightBlue;
			}
			if (text == "mintcream")
			{
				return Color.MintCream;
			}
			if (text == "mistyrose")
			{
				return Color.MistyRose;
			}
			if (text == "moccasin")
			{
				return Color.Moccasin;
			}
			break;
		case 'n':
			if (text == "navajowhite")
			{
				return Color.NavajoWhite;
			}
			if (text == "navy")
			{
				return Color.Navy;
			}
			break;
		case 'o':
			if (text == "oldlace")
			{
				return Color.OldLace;
			}
			if (text == "olive")
			{
				return Color.Olive;
			}
			if (text == "olivedrab")
			{
				return Color.OliveDrab;
			}
			if (text == "orange")
			{
				return Color.Orange;
			}
			if (text == "orangered")
			{
				return Color.OrangeRed;
			}
			if (text == "orchid")
			{
				return Color.Orchid;
			}
			break;
		case 'p':
			if (text == "palegoldenrod")
			{
				return Color.PaleGoldenrod;
			}
			if (text == "palegreen")
			{
				return Color.PaleGreen;
			}
			if (text == "paleturquoise")
			{
				return Color.PaleTurquoise;
			}
			if (text == "palevioletred")
			{
				return Color.PaleVioletRed;
			}
			if (text == "papayawhip")
			{
				return Color.PapayaWhip;
			}
			if (text == "peachpuff")
			{
				return Color.PeachPuff;
			}
			if (text == "peru")
			{
				return Color.Peru;
			}
			if (text == "pink")
			{
				return Color.Pink;
			}
			if (text == "plum")
			{
				return Color.Plum;
			}
			if (text == "powderblue")
			{
				return Color.PowderBlue;
			}
			if (text == "purple")
			{
				return Color.Purple;
			}
			break;
		case 'r':
			if (text == "red")
			{
				return Color.Red;
			}
			if (text == "rosybrown")
			{
				return Color.RosyBrown;
			}
			if (text == "royalblue")
			{
				return Color.RoyalBlue;
			}
			break;
		case 's':
			if (text == "saddlebrown")
			{
				return Color.SaddleBrown;
			}
			if (text == "salmon")
			{
				return Color.Salmon;
			}
			if (text == "sandybrown")
			{
				return Color.SandyBrown;
			}
			if (text == "seagreen")
			{
				return Color.SeaGreen;
			}
			if (text == "seashell")
			{
				return Color.SeaShell;
			}
			if (text == "sienna")
			{
				return Color.Sienna;
			}
			if (text == "silver")
			{
				return Color.Silver;
			}
			if (text == "skyblue")
			{
				return Color.SkyBlue;
			}
			if (text == "slateblue")
			{
				return Color.SlateBlue;
			}
			if (text == "slategray")
			{
				return Color.SlateGray;
			}
			if (text == "snow")
			{
				return Color.Snow;
			}
			if (text == "springgreen")
			{
				return Color.SpringGreen;
			}
			if (text == "steelblue")
			{
				return Color.SteelBlue;
			}
			break;
		case 't':
			if (text == "tan")
			{
				return Color.Tan;
			}
			if (text == "teal")
			{
				return Color.Teal;
			}
			if (text == "thistle")
			{
				return Color.Thistle;
			}
			if (text == "tomato")
			{
				return Color.Tomato;
			}
			if (text == "transparent")
			{
				return Color.Transparent;
			}
			if (text == "turquoise")
			{
				return Color.Turquoise;
			}
			break;
		case 'v':
			if (text == "violet")
			{
				return Color.Violet;
			}
			break;
		case 'w':
			if (text == "wheat")
			{
				return Color.Wheat;
			}
			if (text == "white")
			{
				return Color.White;
			}
			if (text == "whitesmoke")
			{
				return Color.WhiteSmoke;
			}
			break;
		case 'y':
			if (text == "yellow")
			{
				return Color.Yellow;
			}
			if (text == "yellowgreen")
			{
				return Color.YellowGreen;
			}
			break;
		}
		return Color.White;
	}

	/// <summary>
	/// Reads the colour of the element the reader is positioned on. Only the first attribute
	/// chooses the colour kind and only the second can be a tint, so attribute order matters. The
	/// reader is returned to the element after each attribute move so the caller can continue from
	/// the same node.
	/// </summary>
	public static Color ReadColorElement(XmlReader reader, OrderedNamedColorList themeColors, Color[] indexedColors)
	{
		// SystemColors.WindowText is the result when there are no attributes or the first one is
		// not recognised; WriteColorAttribute writes this value as auto="true".
		Color color = SystemColors.WindowText;
		if (reader.AttributeCount > 0)
		{
			reader.MoveToAttribute(0);
			string name = reader.Name;
			if (name == "rgb")
			{
				// The value is parsed as one 32-bit hex number in AARRGGBB order, so "FFFF0000" is
				// opaque red. Eight digits with the top bit set parse as a negative int, which
				// FromArgb still reads as the same bytes.
				color = Color.FromArgb(int.Parse(reader.Value, NumberStyles.HexNumber));
			}
			else if (name == "indexed")
			{
				// Without a document palette the index is resolved through
				// PaletteColors.LookupColor; with one, an index outside the array leaves the
				// WindowText default.
				if (indexedColors == null)
				{
					color = PaletteColors.LookupColor(ushort.Parse(reader.Value), true);
				}
				else
				{
					ushort index = ushort.Parse(reader.Value);
					if (index < indexedColors.Length)
					{
						color = indexedColors[index];
					}
				}
			}
			else if (name == "themeColor")
			{
				// A missing theme colour list also leaves the default; ushort.Parse throws on text
				// that is not a number.
				if (themeColors != null)
				{
					NamedColor namedColor = themeColors[ushort.Parse(reader.Value)];
					color = namedColor.Color;
				}
			}
			reader.MoveToElement();
			// A tint still applies when the first attribute was not recognised, adjusting the
			// WindowText default.
			if (reader.AttributeCount > 1)
			{
				reader.MoveToAttribute(1);
				if (reader.Name == "tint")
				{
					// The en-GB number format fixes the period as decimal separator, so "-0.25"
					// parses the same on any machine locale.
					double tint = double.Parse(reader.Value, new CultureInfo("en-GB").NumberFormat);
					color = ColorUtility.AdjustLightness(color, tint);
				}
				reader.MoveToElement();
			}
		}
		return color;
	}

	/// <summary>
	/// Finds the style in BorderStyles and returns the name at the same index in BorderStyleNames.
	/// A style not in the array gets the first name, "rgb".
	/// </summary>
	public static string FormatBorderStyle(Flavor style)
	{
		for (int i = 0; i < ColorUtility.BorderStyles.Length; i++)
		{
			if (style == ColorUtility.BorderStyles[i])
			{
				return ColorUtility.BorderStyleNames[i];
			}
		}
		return ColorUtility.BorderStyleNames[0];
	}

	/// <summary>
	/// Maps exact, case-sensitive strings to Flavor values. Null and unlisted strings return
	/// Flavor.Fill, the same value as "indexed".
	/// </summary>
	public static Flavor ParseBorderStyle(string value)
	{
		switch (value)
		{
		case "CustomColor":
			return Flavor.General;
		case "Color":
			return Flavor.Left;
		case "indexed":
			return Flavor.Fill;
		case "OutlineColor":
			return Flavor.CenterAcrossSelection;
		case "systemColor":
			return Flavor.Center;
		case "Background":
			return Flavor.Right;
		case "LineColor":
			return Flavor.Justify;
		case "themeColor":
			return Flavor.Distributed;
		default:
			return Flavor.Fill;
		}
	}

	/// <summary>
	/// Same parallel-array lookup as FormatBorderStyle over VerticalAlignments and
	/// VerticalAlignmentNames; an unlisted value gets "Justify".
	/// </summary>
	public static string FormatVerticalAlign(VerticalAlignment alignment)
	{
		for (int i = 0; i < ColorUtility.VerticalAlignments.Length; i++)
		{
			if (alignment == ColorUtility.VerticalAlignments[i])
			{
				return ColorUtility.VerticalAlignmentNames[i];
			}
		}
		return ColorUtility.VerticalAlignmentNames[0];
	}

	/// <summary>
	/// Case-sensitive. "Trailing", null and any unlisted text all give VerticalAlignment.Justify,
	/// and "Baseline" gives VerticalAlignment.Distributed.
	/// </summary>
	public static VerticalAlignment ParseVerticalAlign(string value)
	{
		VerticalAlignment result = VerticalAlignment.Justify;
		if (value == "Trailing")
		{
			result = VerticalAlignment.Justify;
		}
		else if (value == "Top")
		{
			result = VerticalAlignment.Top;
		}
		else if (value == "Bottom")
		{
			result = VerticalAlignment.Bottom;
		}
		else if (value == "Center")
		{
			result = VerticalAlignment.Center;
		}
		else if (value == "Baseline")
		{
			result = VerticalAlignment.Distributed;
		}
		return result;
	}

	/// <summary>
	/// Case-sensitive; "Left", null and unlisted text give AlignmentFlags.Context.
	/// </summary>
	public static AlignmentFlags ParseAlignmentFlags(string value)
	{
		AlignmentFlags result = AlignmentFlags.Context;
		if (value == "Left")
		{
			result = AlignmentFlags.Context;
		}
		else if (value == "Justify")
		{
			result = AlignmentFlags.LeftToRight;
		}
		else if (value == "Distributed")
		{
			result = AlignmentFlags.RightToLeft;
		}
		return result;
	}

	/// <summary>
	/// Integer division by 64 keeps only the top two bits of the low byte, so a value of 128
	/// formats as "2", 64 as "1" and anything below 64 as "0".
	/// </summary>
	public static string FormatAlignmentFlags(AlignmentFlags flags)
	{
		return ((byte)flags / 64).ToString();
	}

	/// <summary>
	/// Trims and lower-cases before matching, so " OneCell " is accepted. Unlisted text throws
	/// InvalidCastException, and null throws NullReferenceException from Trim.
	/// </summary>
	public static AnchorEditType ParseAnchorEditType(string value)
	{
		string text = value.Trim().ToLower();
		if (text == "absolute")
		{
			return AnchorEditType.absolute;
		}
		if (text == "onecell")
		{
			return AnchorEditType.oneCell;
		}
		if (text == "twocell")
		{
			return AnchorEditType.twoCell;
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Accepts "true"/"1" and "false"/"0" after trimming and lower-casing, so "TRUE" and " 0 " both
	/// parse. Anything else throws InvalidCastException. This reads the strings FormatXmlBool
	/// writes.
	/// </summary>
	public static bool ParseYesNo(string value)
	{
		string text = value.Trim().ToLower();
		if (text == "true" || text == "1")
		{
			return true;
		}
		if (text == "false" || text == "0")
		{
			return false;
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Matches trimmed, lower-cased text against the Position members; unlisted text throws
	/// InvalidCastException.
	/// </summary>
	public static Position ParseThemeColorIndex(string value)
	{
		string text = value.Trim().ToLower();
		switch (text)
		{
		case "none":
			return Position.None;
		case "both":
			return Position.Both;
		case "fitpageheight":
			return Position.FitPageHeight;
		case "roworcolumn":
			return Position.RowOrColumn;
		case "fitpage":
			return Position.FitPage;
		case "printrow":
			return Position.PrintRow;
		case "all":
			return Position.All;
		case "pagelevel":
			return Position.PageLevel;
		case "printcolumn":
			return Position.PrintColumn;
		case "printpagewidth":
			return Position.PrintPageWidth;
		case "printcolumnonpage":
			return Position.PrintColumnOnPage;
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Builds a colour from integer HSL values using the standard 0–1 HSL algorithm. Results are
	/// truncated, not rounded, to bytes. Example: hue 0, saturation 100000, luminance 50000 gives l
	/// = 0.5, s = 1, upper = 1, lower = 0, and the channels come out as (255, 0, 0).
	/// </summary>
	public static Color HslIntToColor(uint hue, uint saturation, uint luminance)
	{
		// Zero luminance returns black before any other work, whatever the hue and saturation.
		if (luminance == 0u)
		{
			return Color.Black;
		}
		// Hue is divided by 6000 and then by 360, so 2,160,000 is one full turn (1.0); saturation
		// and luminance use 100000 as 1.0.
		double h = hue / 6000.0 / 360.0;
		double s = saturation / 100000.0;
		double l = luminance / 100000.0;
		// Zero saturation is a gray: every channel is 255 × l, truncated.
		if (saturation == 0u)
		{
			return Color.FromArgb((int)(255.0 * l), (int)(255.0 * l), (int)(255.0 * l));
		}
		double[] components = new double[3];
		// Red, green and blue sample the hue circle one third apart; the loop wraps each sample
		// once into 0–1.
		double[] hues = new double[]
		{
			h + 0.3333333333333333,
			h,
			h - 0.3333333333333333
		};
		double upper = (l < 0.5) ? (l * (1.0 + s)) : (l + s - l * s);
		double lower = 2.0 * l - upper;
		for (int i = 0; i < 3; i++)
		{
			if (hues[i] < 0.0)
			{
				hues[i] += 1.0;
			}
			if (hues[i] > 1.0)
			{
				hues[i] -= 1.0;
			}
			// Piecewise ramp over the turn: rising from lower to upper until 1/6, flat at upper
			// until 1/2, falling until 2/3, then lower.
			if (6.0 * hues[i] < 1.0)
			{
				components[i] = lower + (upper - lower) * hues[i] * 6.0;
			}
			else if (2.0 * hues[i] < 1.0)
			{
				components[i] = upper;
			}
			else if (3.0 * hues[i] < 2.0)
			{
				components[i] = lower + (upper - lower) * (0.6666666666666666 - hues[i]) * 6.0;
			}
			else
			{
				components[i] = lower;
			}
		}
		return Color.FromArgb((int)(255.0 * components[0]), (int)(255.0 * components[1]), (int)(255.0 * components[2]));
	}

	/// <summary>
	/// Parses six hex digits as RRGGBB into an opaque colour, so "FF8000" gives (255, 128, 0). Any
	/// other length returns Color.Empty, and non-hex digits make int.Parse throw FormatException.
	/// This reads the form FormatRgbHex writes.
	/// </summary>
	public static Color ParseHexColor(string hex)
	{
		if (hex.Length != 6)
		{
			return Color.Empty;
		}
		string s = hex.Substring(0, 2);
		string s2 = hex.Substring(2, 2);
		string s3 = hex.Substring(4, 2);
		int red = int.Parse(s, NumberStyles.HexNumber);
		int green = int.Parse(s2, NumberStyles.HexNumber);
		int blue = int.Parse(s3, NumberStyles.HexNumber);
		return Color.FromArgb(red, green, blue);
	}

	/// <summary>
	/// Joins a part path with a relative target, consuming each leading "../" by dropping the last
	/// folder of basePath. A leading slash is removed before joining, so the result is always
	/// basePath followed by the remainder. Example: base "xl/worksheets/" with
	/// "../media/image1.png" becomes "xl/media/image1.png".
	/// </summary>
	public static string ResolveRelativePath(string basePath, string relativePath)
	{
		if (relativePath.StartsWith("/"))
		{
			relativePath = relativePath.Substring(1);
		}
		while (relativePath.StartsWith("../"))
		{
			// The first cut removes the trailing slash (or trailing file name), and the second
			// keeps text up to and including the previous slash. basePath must contain a slash at
			// this point, otherwise Substring(0, -1) throws ArgumentOutOfRangeException; that also
			// happens for a further "../" after basePath has become empty.
			basePath = basePath.Substring(0, basePath.LastIndexOf('/'));
			int index = basePath.LastIndexOf('/');
			if (index != -1)
			{
				basePath = basePath.Substring(0, index + 1);
			}
			else
			{
				basePath = "";
			}
			// Substring(2) removes only "..", leaving the slash for the check below to strip.
			relativePath = relativePath.Substring(2);
			if (relativePath.StartsWith("/"))
			{
				relativePath = relativePath.Substring(1);
			}
		}
		return basePath + relativePath;
	}

	/// <summary>
	/// Copies every font of the workbook's font collection into a new list in index order; what the
	/// list does with repeated fonts depends on UniqueItemList3.Add.
	/// </summary>
	public static UniqueItemList3 GetShapeList(CacheEvents source)
	{
		FontCollection fonts = source.Worksheets.Fonts;
		UniqueItemList3 list = new UniqueItemList3();
		for (int i = 0; i < fonts.Count; i++)
		{
			Font2 font = fonts[i];
			list.Add(font);
		}
		return list;
	}

	/// <summary>
	/// The row number is written exactly as given, with no offset; FormatCellRange adds 1 itself
	/// before calling the text form.
	/// </summary>
	public static string FormatCellAddress(int column, int row)
	{
		return ColorUtility.FormatCellAddressText(column, row.ToString());
	}

	public static string FormatCellAddressText(int column, string row)
	{
		return SpreadsheetConversions.ColumnIndexToName(column) + row;
	}

	/// <summary>
	/// Scales width by the workbook's MaxDigitWidth with a small rounding term of 128 /
	/// MaxDigitWidth over 256, then truncates. If Truncate drops fractions, MaxDigitWidth 7 and
	/// width 10 give 128/7 → 18, (2560 + 18) / 256 × 7 ≈ 70.49, so 70.
	/// </summary>
	public static uint PixelsToUnits(double width, Worksheet sheet)
	{
		return (uint)MathUtil.Truncate((256.0 * width + MathUtil.Truncate(128.0 / sheet.Workbook.MaxDigitWidth)) / 256.0 * sheet.Workbook.MaxDigitWidth);
	}

	/// <summary>
	/// Divides units by MaxDigitWidth, and the +0.5 before truncating together with the /100 after
	/// rounds the quotient to two decimal places: 70 units with MaxDigitWidth 7 gives 10.
	/// </summary>
	public static double UnitsToPixels(uint units, Worksheet sheet)
	{
		return MathUtil.Truncate(units / sheet.Workbook.MaxDigitWidth * 100.0 + 0.5) / 100.0;
	}

	/// <summary>
	/// Rows are stored zero-based and written one-based, so first row 0 and last row 4 appear as 1
	/// and 5 around the colon.
	/// </summary>
	public static string FormatCellRange(CellRange3 range)
	{
		return "" + ColorUtility.FormatCellAddressText(range.FirstColumn, (range.FirstRow + 1).ToString()) + ":" + ColorUtility.FormatCellAddressText(range.LastColumn, (range.LastRow + 1).ToString());
	}

	/// <summary>
	/// Lower-cases only the first character with invariant rules, so "Bold" becomes "bold". An
	/// empty string throws IndexOutOfRangeException from text[0].
	/// </summary>
	public static string LowerFirstLetter(string text)
	{
		return char.ToLower(text[0], CultureInfo.InvariantCulture).ToString() + text.Substring(1);
	}

	/// <summary>
	/// Eight uppercase hex digits in AARRGGBB order, such as "FFFF0000" for opaque red, the form
	/// ReadColorElement's rgb branch parses back.
	/// </summary>
	public static string FormatArgbHex(Color color)
	{
		return color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
	}

	/// <summary>
	/// Drops alpha and writes RRGGBB, the six-digit form ParseHexColor accepts.
	/// </summary>
	public static string FormatRgbHex(Color color)
	{
		return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
	}

	/// <summary>
	/// Writes lower-case "true"/"false", both accepted by ParseYesNo.
	/// </summary>
	public static string FormatXmlBool(bool value)
	{
		if (value)
		{
			return "true";
		}
		return "false";
	}

	public static void WriteColorElement(Color color, XmlWriter writer)
	{
		writer.WriteStartElement("color");
		ColorUtility.WriteColorAttribute(color, writer);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes only the colour attribute onto the element the caller has already started;
	/// WriteColorElement wraps it in a color element.
	/// </summary>
	public static void WriteColorAttribute(Color color, XmlWriter writer)
	{
		// Color's == also compares known-colour identity, so only SystemColors.WindowText itself,
		// not an RGB value that happens to match it, is written as auto="true".
		if (color == SystemColors.WindowText)
		{
			writer.WriteAttributeString("auto", "true");
			return;
		}
		writer.WriteAttributeString("rgb", ColorUtility.FormatArgbHex(color));
	}

	/// <summary>
	/// Parallel-array lookup over PatternTypes and PatternTypeNames; an unlisted pattern gets the
	/// first name.
	/// </summary>
	public static string FormatPatternType(FillPattern pattern)
	{
		for (int i = 0; i < ColorUtility.PatternTypes.Length; i++)
		{
			if (pattern == ColorUtility.PatternTypes[i])
			{
				return ColorUtility.PatternTypeNames[i];
			}
		}
		return ColorUtility.PatternTypeNames[0];
	}

	/// <summary>
	/// Exact, case-sensitive match; null and unlisted text give the enum's zero value via
	/// default(FontUnderlineStyle).
	/// </summary>
	public static FontUnderlineStyle ParseUnderlineStyle(string value)
	{
		FontUnderlineStyle result = default(FontUnderlineStyle);
		if (value == "Double")
		{
			result = FontUnderlineStyle.Double;
		}
		else if (value == "DoubleAccounting")
		{
			result = FontUnderlineStyle.DoubleAccounting;
		}
		else if (value == "None")
		{
			result = FontUnderlineStyle.None;
		}
		else if (value == "Single")
		{
			result = FontUnderlineStyle.Single;
		}
		else if (value == "SingleAccounting")
		{
			result = FontUnderlineStyle.SingleAccounting;
		}
		return result;
	}

	/// <summary>
	/// Exact, case-sensitive match; null and unlisted text give the zero value of VerticalAlignRun.
	/// </summary>
	public static VerticalAlignRun ParseVerticalAlignRun(string value)
	{
		VerticalAlignRun result = default(VerticalAlignRun);
		if (value == "baseline")
		{
			result = VerticalAlignRun.baseline;
		}
		else if (value == "superscript")
		{
			result = VerticalAlignRun.superscript;
		}
		else if (value == "subscript")
		{
			result = VerticalAlignRun.subscript;
		}
		return result;
	}

	/// <summary>
	/// Re-encodes the image in memory, as JPEG with ".jpg" when the source format is JPEG and as
	/// PNG with ".png" for every other format, including GIF and BMP. The extension includes the
	/// leading dot, and data is the whole encoded stream.
	/// </summary>
	public static void EncodeImage(Image image, out string extension, out byte[] data)
	{
		ImageFormat format = ImageFormat.Png;
		extension = ".png";
		if (image.RawFormat.Equals(ImageFormat.Jpeg))
		{
			extension = ".jpg";
			format = ImageFormat.Jpeg;
		}
		using (MemoryStream memoryStream = new MemoryStream())
		{
			image.Save(memoryStream, format);
			data = memoryStream.ToArray();
		}
	}

	/// <summary>
	/// Lower-cases and matches "png", "jpg" and "gif"; any other text, including "jpeg", returns
	/// Color2.jpeg, and null throws from ToLower.
	/// </summary>
	public static Color2 ParseDrawingAnchorKind(string value)
	{
		Color2 result = Color2.jpeg;
		string text = value.ToLower();
		if (text == "png")
		{
			result = Color2.png;
		}
		else if (text == "jpg")
		{
			result = Color2.jpg;
		}
		else if (text == "gif")
		{
			result = Color2.gif;
		}
		return result;
	}

	/// <summary>
	/// False for a missing attribute, a null value or an empty value; true only when the value has
	/// at least one character.
	/// </summary>
	public static bool HasNonEmptyValue(XmlAttribute attribute)
	{
		if (attribute == null)
		{
			return false;
		}
		if (attribute.Value == null)
		{
			return false;
		}
		return attribute.Value.Length > 0;
	}

	/// <summary>
	/// Each listed member maps to a fixed string; any other value throws InvalidCastException. The
	/// same pattern is used by the three format methods below.
	/// </summary>
	public static string FormatListKind(LabelPosition kind)
	{
		switch (kind)
		{
		case LabelPosition.Ascending:
			return "ascending";
		case LabelPosition.Descending:
			return "descending";
		case LabelPosition.Alphabetical:
			return "alphabetical";
		case LabelPosition.Total:
			return "total";
		case LabelPosition.ByPosition:
			return "ByPosition";
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Returns the literal words "null", "int", "float" and "object" as text, not null references.
	/// </summary>
	public static string FormatFontSchemeKind(DisplayMode kind)
	{
		switch (kind)
		{
		case DisplayMode.Category:
			return "null";
		case DisplayMode.Value:
			return "int";
		case DisplayMode.Label:
			return "float";
		case DisplayMode.Series:
			return "object";
		default:
			throw new InvalidCastException();
		}
	}

	public static string FormatChartLayoutKind(ChartLayoutKind kind)
	{
		switch (kind)
		{
		case ChartLayoutKind.Cross:
			return "sum";
		case ChartLayoutKind.Inside:
			return "count";
		case ChartLayoutKind.None:
			return "average";
		case ChartLayoutKind.Outside:
			return "diff";
		default:
			throw new InvalidCastException();
		}
	}

	public static string FormatTextDirectionKind(TextDirectionKind kind)
	{
		switch (kind)
		{
		case TextDirectionKind.AutoPage:
			return "autoPage";
		case TextDirectionKind.LayoutRow:
			return "layoutRow";
		case TextDirectionKind.LayoutColumn:
			return "layoutCol";
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Produces "table:" followed by the sheet name and a bracketed range with one-based rows, for
	/// example rows 0 and 4 of sheet Data as "table:Data[..1:..5]" with the column names in place
	/// of the dots. The sheet name is inserted without quoting or escaping.
	/// </summary>
	public static string FormatCellLocation(CellRange range)
	{
		return string.Format("table:{0}[{1}{2}:{3}{4}]", new object[]
		{
			range.Sheet.Name,
			SpreadsheetConversions.ColumnIndexToName(range.FirstColumn),
			range.FirstRow + 1,
			SpreadsheetConversions.ColumnIndexToName(range.LastColumn),
			range.LastRow + 1
		});
	}

	/// <summary>
	/// Multiplies by 9525, so 10 gives 95,250; inputs above about 225,000 overflow int and wrap
	/// silently in the default unchecked context.
	/// </summary>
	public static int PixelsToEmus(int pixels)
	{
		return pixels * 9525;
	}

	/// <summary>
	/// Multiplies by 12700 and truncates, so 1.5 gives 19,050.
	/// </summary>
	public static int PointsToEmus(double points)
	{
		return (int)(points * 12700.0);
	}

	/// <summary>
	/// Splits an A1-style address at its first digit into letters and a number, returning a
	/// zero-based row and the index from ColumnNameToIndex, so "B12" gives row 11. Letters are
	/// upper-cased first, so "b12" is accepted.
	/// </summary>
	public static void ParseCellReference(string address, out int row, out int column)
	{
		int digitIndex = -1;
		for (int i = 0; i < address.Length; i++)
		{
			if (char.IsDigit(address, i))
			{
				digitIndex = i;
				break;
			}
		}
		// An address with no digit leaves digitIndex at -1, and Substring(0, -1) throws
		// ArgumentOutOfRangeException before the check below runs.
		string columnText = address.Substring(0, digitIndex).ToUpper();
		string rowText = address.Substring(digitIndex);
		// A digit was found, so rowText has at least one character; this check mainly rejects
		// addresses that start with a digit, which leave columnText empty.
		if (rowText.Length < 1 || columnText.Length < 1)
		{
			throw new SpreadsheetReferenceException(StringTable.Text11 + "Cannot interpret address " + address + ".");
		}
		// Characters after the digits, as in "B1C", make int.Parse throw FormatException.
		row = int.Parse(rowText) - 1;
		column = SpreadsheetConversions.ColumnNameToIndex(columnText);
	}

	/// <summary>
	/// Paired index by index with PatternTypeNames; both arrays hold 19 entries and must keep equal
	/// length and matching order, since FormatPatternType returns the name at the index where the
	/// pattern is found.
	/// </summary>
	private static FillPattern[] PatternTypes = new FillPattern[]
	{
		FillPattern.None,
		FillPattern.Solid,
		FillPattern.Gray75,
		FillPattern.Gray50,
		FillPattern.Gray25,
		FillPattern.Gray16,
		FillPattern.Gray8,
		FillPattern.Horizontal,
		FillPattern.Vertical,
		FillPattern.Down,
		FillPattern.Up,
		FillPattern.Checker,
		FillPattern.CrissCross,
		FillPattern.LightHorizontal,
		FillPattern.LightVertical,
		FillPattern.LightDown,
		FillPattern.LightUp,
		FillPattern.Grid,
		FillPattern.SemiGray75
	};

	/// <summary>
	/// Entry 0 doubles as the fallback name for patterns not found in PatternTypes.
	/// </summary>
	private static string[] PatternTypeNames = new string[]
	{
		"window",
		"desktop",
		"menuBar",
		"gradientActiveCaption",
		"movingStatus",
		"ActiveBorder",
		"ActiveCaption",
		"AppWorkspace",
		"ButtonFace",
		"ButtonHighlight",
		"ButtonShadow",
		"Control",
		"ControlDark",
		"ControlDarkDark",
		"ControlLight",
		"ControlText",
		"Desktop",
		"GrayText",
		"Highlight"
	};

	/// <summary>
	/// Paired with BorderStyleNames, 8 entries each; FormatBorderStyle relies on matching order and
	/// uses entry 0 as its fallback.
	/// </summary>
	private static Flavor[] BorderStyles = new Flavor[]
	{
		Flavor.General,
		Flavor.Left,
		Flavor.Center,
		Flavor.Right,
		Flavor.Fill,
		Flavor.Justify,
		Flavor.CenterAcrossSelection,
		Flavor.Distributed
	};

	private static string[] BorderStyleNames = new string[]
	{
		"rgb",
		"color",
		"white",
		"gray",
		"lt1",
		"bg2",
		"empty",
		"light"
	};

	/// <summary>
	/// Paired with VerticalAlignmentNames, 5 entries each; FormatVerticalAlign returns the name at
	/// the matching index and entry 0, "Justify", for anything not found.
	/// </summary>
	private static VerticalAlignment[] VerticalAlignments = new VerticalAlignment[]
	{
		VerticalAlignment.Justify,
		VerticalAlignment.Top,
		VerticalAlignment.Bottom,
		VerticalAlignment.Center,
		VerticalAlignment.Distributed
	};

	private static string[] VerticalAlignmentNames = new string[]
	{
		"Justify",
		"Top",
		"Bottom",
		"Center",
		"False"
	};
}
