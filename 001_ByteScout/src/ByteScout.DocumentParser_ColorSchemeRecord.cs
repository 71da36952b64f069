/*
 * Builds 16-byte fill records: two packed colours written at payload offsets 0 and 4, then four
 * 16-bit words that FirstIndex through FourthIndex read back. The three builders share this layout
 * and differ only in where the values come from: fixed system colours, a cell style, or a series
 * colour scheme. Both style-driven builders map a FillPattern to the same pattern number and turn
 * palette indices into record indices by the same rule. BuildFromSeries also handles an index of
 * -4105.
 */
using System;
using System.Drawing;

internal class ColorSchemeRecord : BiffRecord
{
	public Color WindowColor
	{
		get
		{
			return ColorPacker.ReadColor(data, base.End);
		}
	}

	public Color WindowTextColor
	{
		get
		{
			return ColorPacker.ReadColor(data, base.End + 4);
		}
	}

	public ushort FirstIndex => ReadUInt16(8);

	public ushort SecondIndex => ReadUInt16(10);

	public ushort ThirdIndex => ReadUInt16(12);

	public ushort FourthIndex => ReadUInt16(14);

	internal ColorSchemeRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal ColorSchemeRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildDefaultScheme()
	{
		int length = 16;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4106).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		// The words after the colours are pattern 1, flag 1 and indices 78 and 77. BuildFromSeries
		// writes these same words for an unlisted pattern when both of its colour indices are
		// -4105.
		ColorPacker.WriteColor(record, 4, SystemColors.Window);
		ColorPacker.WriteColor(record, 8, SystemColors.WindowText);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 12);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 14);
		BitConverter.GetBytes((ushort)78).CopyTo(record, 16);
		BitConverter.GetBytes((ushort)77).CopyTo(record, 18);
		return record;
	}

	public static byte[] BuildFromCellFormat(ChartStyle style)
	{
		int length = 16;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4106).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		// Both colours pass through PaletteColors.OffsetColor, so the record carries the resolved
		// colours as well as the indices written at the end.
		ColorPacker.WriteColor(record, 4, PaletteColors.OffsetColor(style.ColorIndex));
		ColorPacker.WriteColor(record, 8, PaletteColors.OffsetColor(style.SecondaryColorIndex));
		ushort pattern;
		// Any FillPattern value without a case falls to number 1; None is the only pattern mapped
		// to 0.
		switch (style.Style)
		{
		default:
			pattern = 1;
			break;
		case FillPattern.Up:
			pattern = 8;
			break;
		case FillPattern.Vertical:
			pattern = 6;
			break;
		case FillPattern.None:
			pattern = 0;
			break;
		case FillPattern.SemiGray75:
			pattern = 10;
			break;
		case FillPattern.Checker:
			pattern = 9;
			break;
		case FillPattern.CrissCross:
			pattern = 16;
			break;
		case FillPattern.Down:
			pattern = 7;
			break;
		case FillPattern.Gray16:
			pattern = 17;
			break;
		case FillPattern.Gray25:
			pattern = 4;
			break;
		case FillPattern.Gray50:
			pattern = 2;
			break;
		case FillPattern.Gray75:
			pattern = 3;
			break;
		case FillPattern.Gray8:
			pattern = 18;
			break;
		case FillPattern.Grid:
			pattern = 15;
			break;
		case FillPattern.Horizontal:
			pattern = 5;
			break;
		case FillPattern.LightDown:
			pattern = 13;
			break;
		case FillPattern.LightHorizontal:
			pattern = 11;
			break;
		case FillPattern.LightUp:
			pattern = 14;
			break;
		case FillPattern.LightVertical:
			pattern = 12;
			break;
		}
		BitConverter.GetBytes(pattern).CopyTo(record, 12);
		// The flag word is always 0 here, whereas BuildFromSeries can set bit 0.
		BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
		ushort colorIndex;
		// Indices shift up by 7, with two special cases: 0 becomes 79 and 57 becomes 64. For
		// example, index 10 is written as 17.
		switch (style.ColorIndex)
		{
		default:
			colorIndex = (ushort)(style.ColorIndex + 7);
			break;
		case 0:
			colorIndex = 79;
			break;
		case 57:
			colorIndex = 64;
			break;
		}
		BitConverter.GetBytes(colorIndex).CopyTo(record, 16);
		// Applies the same rule to the secondary index, written as nested conditionals and stored
		// at payload offset 14.
		colorIndex = ((style.SecondaryColorIndex == 0) ? ((ushort)79) : ((style.SecondaryColorIndex != 57) ? ((ushort)(style.SecondaryColorIndex + 7)) : ((ushort)64)));
		BitConverter.GetBytes(colorIndex).CopyTo(record, 18);
		return record;
	}

	public static byte[] BuildFromSeries(ColorScheme scheme)
	{
		int length = 16;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4106).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		ColorPacker.WriteColor(record, 4, scheme.BackgroundColor.Color);
		ColorPacker.WriteColor(record, 8, scheme.ForegroundColor.Color);
		ushort value;
		switch (scheme.Pattern)
		{
		default:
			value = 1;
			break;
		case FillPattern.Up:
			value = 8;
			break;
		case FillPattern.Vertical:
			value = 6;
			break;
		case FillPattern.None:
			value = 0;
			break;
		case FillPattern.SemiGray75:
			value = 10;
			break;
		case FillPattern.Checker:
			value = 9;
			break;
		case FillPattern.CrissCross:
			value = 16;
			break;
		case FillPattern.Down:
			value = 7;
			break;
		case FillPattern.Gray16:
			value = 17;
			break;
		case FillPattern.Gray25:
			value = 4;
			break;
		case FillPattern.Gray50:
			value = 2;
			break;
		case FillPattern.Gray75:
			value = 3;
			break;
		case FillPattern.Gray8:
			value = 18;
			break;
		case FillPattern.Grid:
			value = 15;
			break;
		case FillPattern.Horizontal:
			value = 5;
			break;
		case FillPattern.LightDown:
			value = 13;
			break;
		case FillPattern.LightHorizontal:
			value = 11;
			break;
		case FillPattern.LightUp:
			value = 14;
			break;
		case FillPattern.LightVertical:
			value = 12;
			break;
		}
		BitConverter.GetBytes(value).CopyTo(record, 12);
		value = 0;
		// Bit 0 of the flag word is set only when both colour indices are -4105; any other
		// combination leaves the word at 0.
		if (scheme.BackgroundColor.ColorIndex == -4105 && scheme.ForegroundColor.ColorIndex == -4105)
		{
			value = (ushort)(value | 1);
		}
		BitConverter.GetBytes(value).CopyTo(record, 14);
		// Uses the same shift-by-7 rule as BuildFromCellFormat, plus -4105, which maps to 78 for
		// the background here and 77 for the foreground below.
		switch (scheme.BackgroundColor.ColorIndex)
		{
		default:
			value = (ushort)(scheme.BackgroundColor.ColorIndex + 7);
			break;
		case -4105:
			value = 78;
			break;
		case 0:
			value = 79;
			break;
		case 57:
			value = 64;
			break;
		}
		BitConverter.GetBytes(value).CopyTo(record, 16);
		switch (scheme.ForegroundColor.ColorIndex)
		{
		default:
			value = (ushort)(scheme.ForegroundColor.ColorIndex + 7);
			break;
		case -4105:
			value = 77;
			break;
		case 0:
			value = 79;
			break;
		case 57:
			value = 64;
			break;
		}
		BitConverter.GetBytes(value).CopyTo(record, 18);
		return record;
	}
}
