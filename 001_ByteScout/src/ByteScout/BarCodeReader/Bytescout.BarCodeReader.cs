/*
 * Declares the enumerations the barcode reader shares, plus one interface for image filter
 * options. ColorConversionMode and ImageProcessingFilterType choose how an image is processed, and
 * AAMVAVersion, ComplianceType, Country, Ethnicity, EyeColor and HairColor describe
 * identity-document fields. Most of those field enums attach a short code in an Abbreviation
 * attribute, and some also attach readable text in a Description attribute.
 */
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Bytescout.BarCodeReader
{
	#region ColorConversionMode

	internal enum ColorConversionMode
	{
		ImageBlocks = 0,
		Image = 1,
		Enhancing = 2,
		NoiseFilter = 3,
		Smoothed = 4,
		GridFiltering = 5,
		Threshold = 6,
		Legacy = 7
	}

	#endregion

	#region Enums
	
	/// <summary>
	/// The byte base type keeps each value within one byte. The listed versions run 0 to 9 in
	/// order, and Future is set apart at 99, so comparing the numbers ranks Future above every
	/// listed version.
	/// </summary>
	public enum AAMVAVersion : byte
	{
		PreStandard = 0,
		Aamva2000 = 1,
		Aamva2003 = 2,
		Aamva2005 = 3,
		Aamva2009 = 4,
		Aamva2010 = 5,
		Aamva2011 = 6,
		Aamva2012 = 7,
		Aamva2013 = 8,
		Aamva2016 = 9,
		Future = 99
	}

	public enum ComplianceType
	{
		[Description("Materially Compliant")] MateriallyCompliant = 0,
		[Description("Fully Compliant")] FullyCompliant = 1,
		[Description("Non-Compliant")] NonCompliant = 2
	}

	public enum Country
	{
		/// <summary>
		/// United States of America
		/// </summary>
		[Abbreviation("US"), Description("United States of America")]
		Usa = 0,
		/// <summary>
		/// Canada
		/// </summary>
		[Abbreviation("CA")] Canada = 1,
		/// <summary>
		/// Mexico
		/// </summary>
		[Abbreviation("MX")] Mexico = 2
	}

	public enum Ethnicity
	{
		/// <summary>
		/// The codes differ in length ("H", "O" and "W" against two-letter codes), so matching must
		/// compare the whole string and not assume a fixed width.
		/// </summary>
		[Abbreviation("AI"), Description("Alaskan or American Indian")] AlaskanAmericanIndian = 0,
		[Abbreviation("AP"), Description("Asian or Pacific Islander")] AsianPacificIslander = 1,
		[Abbreviation("BK")] Black = 2,
		[Abbreviation("H"), Description("Hispanic Origin")] HispanicOrigin = 3,
		[Abbreviation("O"), Description("Non-Hispanic")] NonHispanic = 4,
		[Abbreviation("W")] White = 5
	}

	public enum EyeColor
	{
		/// <summary>
		/// "BLK", "BRO" and "GRY" also appear in HairColor with different numbers, for example
		/// Black is 0 here and 1 there, so a lookup by code must know which enum it targets.
		/// </summary>
		[Abbreviation("BLK")] Black = 0,
		[Abbreviation("BLU")] Blue = 1,
		[Abbreviation("BRO")] Brown = 2,
		[Abbreviation("DIC")] Dichromatic = 3,
		[Abbreviation("GRY")] Gray = 4,
		[Abbreviation("GRN")] Green = 5,
		[Abbreviation("HAZ")] Hazel = 6,
		[Abbreviation("MAR")] Maroon = 7,
		[Abbreviation("PNK")] Pink = 8
	}

	public enum HairColor
	{
		[Abbreviation("BAL")] Bald = 0,
		[Abbreviation("BLK")] Black = 1,
		[Abbreviation("BLN")] Blond = 2,
		[Abbreviation("BRO")] Brown = 3,
		[Abbreviation("GRY")] Gray = 4,
		[Abbreviation("RED"), Description("Red/Auburn")] RedAuburn = 5,
		[Abbreviation("SDY")] Sandy = 6,
		[Abbreviation("WHI")] White = 7
	}
	
	#endregion
	
	#region ImageProcessing Filters

	internal enum ImageProcessingFilterType
	{
		Median = 0,
		Blur = 1,
		Contrast = 2,
		Scale = 3,
		CropDark = 4,
		CropLight = 5,
		Gamma = 6,
		Negate = 7
	}
	
	/// <summary>
	/// Clone returns the interface type, so a filter's settings can be copied without knowing the
	/// concrete options class; SerializeForProfile yields them as a loose object array.
	/// </summary>
	internal interface IImageProcessingFilterOptions
	{
		IImageProcessingFilterOptions Clone();
		object[] SerializeForProfile();
	}
	
	#endregion
}
