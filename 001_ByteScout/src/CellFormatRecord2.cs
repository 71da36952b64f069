/*
 * Wraps a 24-byte extended-format record: a 4-byte header holding type 224 and body length 20,
 * followed by the body. Its properties read and write font, number format, protection, alignment,
 * border, diagonal and fill fields as bits in Data, in place. A record can be built blank with
 * defaults, wrapped around existing bytes, or built from a BorderFormat2 whose colors are matched
 * to palette indexes. Getters pick one of two bit layouts by fBIFFCompliant, but every setter
 * writes the layout that the compliant getters read.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet.Constants;

internal class CellFormatRecord2
{
	/// <summary>
	/// The wrapping constructor keeps the caller's array and GetData returns the same array.
	/// Property writes therefore land directly in bytes that other code may hold.
	/// </summary>
	internal byte[] Data;

	/// <summary>
	/// When false, getters decode the older layout from other offsets and report fixed defaults for
	/// fields it lacks. Only the byte-array constructor can clear it.
	/// </summary>
	private bool fBIFFCompliant = true;

	/// <summary>
	/// The flags word at offset 8 is set to 65525 for a style record: locked and style bits set,
	/// hidden clear, upper 12 bits all ones. Any other version gets 1, which is locked only. Font
	/// and format indexes start at 0, and the property calls that follow write the compliant
	/// layout.
	/// </summary>
	internal CellFormatRecord2(BiffVersion version)
	{
		int num = 20;
		this.Data = new byte[num + 4];
		BitConverter.GetBytes((ushort)224).CopyTo(this.Data, 0);
		BitConverter.GetBytes((ushort)num).CopyTo(this.Data, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(this.Data, 4);
		BitConverter.GetBytes((ushort)0).CopyTo(this.Data, 6);
		bool flag = version == BiffVersion.StyleXf;
		if (flag)
		{
			BitConverter.GetBytes((ushort)65525).CopyTo(this.Data, 8);
		}
		else
		{
			BitConverter.GetBytes((ushort)1).CopyTo(this.Data, 8);
		}
		this.HorizontalAlignment = Flavor.General;
		this.VerticalAlignment = VerticalAlignment.Bottom;
		this.LeftBorderStyle = LineStyle.None;
		this.RightBorderStyle = LineStyle.None;
		this.TopBorderStyle = LineStyle.None;
		this.BottomBorderStyle = LineStyle.None;
		this.FillPattern = FillPattern.None;
		// Together with the foreground default, this leaves the word at offset 22 as 65 << 7 | 64
		// = 8384.
		this.BackgroundColorIndex = 65;
		this.ForegroundColorIndex = 64;
	}

	/// <summary>
	/// Any version other than 1536 switches the getters to the older layout.
	/// </summary>
	internal CellFormatRecord2(byte[] bytes, ushort version)
	{
		this.fBIFFCompliant = (version == 1536);
		this.Data = bytes;
	}

	/// <summary>
	/// Starts from cell.HeaderData copied to the front of a fresh 24-byte array. Each border color
	/// is mapped to a palette index only when that border has a non-zero style; an unstyled border
	/// gets color index 0.
	/// </summary>
	internal CellFormatRecord2(BorderFormat2 cell, ushort fontIndex, ColorPalette2 palette)
	{
		int num = 20;
		this.Data = new byte[num + 4];
		cell.HeaderData.CopyTo(this.Data, 0);
		if ((byte)cell.LeftBorderStyle != 0)
		{
			this.LeftBorderColor = PaletteColors.NearestIndexInMatcher(cell.LeftBorderColor, palette);
		}
		else
		{
			this.LeftBorderColor = 0;
		}
		if ((byte)cell.RightBorderStyle != 0)
		{
			this.RightBorderColor = PaletteColors.NearestIndexInMatcher(cell.RightBorderColor, palette);
		}
		else
		{
			this.RightBorderColor = 0;
		}
		if ((byte)cell.TopBorderStyle != 0)
		{
			this.TopBorderColor = PaletteColors.NearestIndexInMatcher(cell.TopBorderColor, palette);
		}
		else
		{
			this.TopBorderColor = 0;
		}
		if ((byte)cell.BottomBorderStyle != 0)
		{
			this.BottomBorderColor = PaletteColors.NearestIndexInMatcher(cell.BottomBorderColor, palette);
		}
		else
		{
			this.BottomBorderColor = 0;
		}
		if ((byte)cell.DiagonalBorderStyle != 0)
		{
			this.DiagonalBorderColor = PaletteColors.NearestIndexInMatcher(cell.DiagonalBorderColor, palette);
		}
		else
		{
			this.DiagonalBorderColor = 0;
		}
		// The foreground is remapped only when the current index is 0 or its palette color differs
		// from the cell's. An index that already names the exact color is kept; the background
		// below follows the same rule.
		bool flag6 = this.ForegroundColorIndex == 0 || cell.ForegroundColor != PaletteColors.LookupColorInPalette(this.ForegroundColorIndex, palette.Colors);
		if (flag6)
		{
			this.ForegroundColorIndex = PaletteColors.NearestIndexInMatcher(cell.ForegroundColor, palette);
		}
		bool flag7 = this.BackgroundColorIndex == 0 || cell.BackgroundColor != PaletteColors.LookupColorInPalette(this.BackgroundColorIndex, palette.Colors);
		if (flag7)
		{
			this.BackgroundColorIndex = PaletteColors.NearestIndexInMatcher(cell.BackgroundColor, palette);
		}
		this.FontIndex = fontIndex;
	}

	internal bool IsBiff8
	{
		get
		{
			return this.fBIFFCompliant;
		}
	}

	internal ushort FontIndex
	{
		get
		{
			// Offset 4 is the first body word, directly after the type and length header.
			return BitConverter.ToUInt16(this.Data, 4);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(this.Data, 4);
		}
	}

	internal ushort FormatIndex
	{
		get
		{
			return BitConverter.ToUInt16(this.Data, 6);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(this.Data, 6);
		}
	}

	/// <summary>
	/// IsLocked, IsHidden, IsStyle and Has123Prefix share the word at offset 8, using bits 0 to 3.
	/// Each setter reads the word, sets or clears only its own bit and writes the word back, so the
	/// other flags survive.
	/// </summary>
	internal bool IsLocked
	{
		get
		{
			return (BitConverter.ToUInt16(this.Data, 8) & 1) == 1;
		}
		set
		{
			ushort num = BitConverter.ToUInt16(this.Data, 8);
			uint num2;
			if (value)
			{
				num2 = (num | 1U);
			}
			else
			{
				num2 = (num & 65534U);
			}
			BitConverter.GetBytes((ushort)num2).CopyTo(this.Data, 8);
		}
	}

	internal bool IsHidden
	{
		get
		{
			return (BitConverter.ToUInt16(this.Data, 8) & 2) == 2;
		}
		set
		{
			ushort num = BitConverter.ToUInt16(this.Data, 8);
			uint num2;
			if (value)
			{
				num2 = (num | 2U);
			}
			else
			{
				num2 = (num & 65533U);
			}
			BitConverter.GetBytes((ushort)num2).CopyTo(this.Data, 8);
		}
	}

	internal bool IsStyle
	{
		get
		{
			return (BitConverter.ToUInt16(this.Data, 8) & 4) == 4;
		}
		set
		{
			ushort num = BitConverter.ToUInt16(this.Data, 8);
			uint num2;
			if (value)
			{
				num2 = (num | 4U);
			}
			else
			{
				num2 = (num & 65531U);
			}
			BitConverter.GetBytes((ushort)num2).CopyTo(this.Data, 8);
		}
	}

	internal bool Has123Prefix
	{
		get
		{
			return (BitConverter.ToUInt16(this.Data, 8) & 8) == 8;
		}
		set
		{
			ushort num = BitConverter.ToUInt16(this.Data, 8);
			uint num2;
			if (value)
			{
				num2 = (num | 8U);
			}
			else
			{
				num2 = (num & 65527U);
			}
			BitConverter.GetBytes((ushort)num2).CopyTo(this.Data, 8);
		}
	}

	internal Flavor HorizontalAlignment
	{
		get
		{
			// The low three bits of byte 10; the setter keeps bits 3 to 7.
			return (Flavor)(this.Data[10] & 7);
		}
		set
		{
			int num = this.Data[10] & 248;
			this.Data[10] = (byte)(num | (byte)value);
		}
	}

	internal VerticalAlignment VerticalAlignment
	{
		get
		{
			// Bits 4 to 6 of byte 10 are returned and stored unshifted, so VerticalAlignment
			// values already carry their bits in that position.
			return (VerticalAlignment)(this.Data[10] & 112);
		}
		set
		{
			int num = this.Data[10] & 143;
			this.Data[10] = (byte)(num | (byte)value);
		}
	}

	internal bool WrapText
	{
		get
		{
			return (this.Data[10] & 8) == 8;
		}
		set
		{
			if (value)
			{
				this.Data[10] |= 8;
			}
			else
			{
				this.Data[10] &= 247;
			}
		}
	}

	internal byte Rotation
	{
		get
		{
			if (this.fBIFFCompliant)
			{
				return this.Data[11];
			}
			// In the older layout only the low two bits count: 1 maps to 255, 2 to 90, 3 to 180,
			// and anything else to 0.
			switch (this.Data[11] & 3)
			{
			case 1:
				return 255;
			case 2:
				return 90;
			case 3:
				return 180;
			default:
				return 0;
			}
		}
		set
		{
			this.Data[11] = value;
		}
	}

	internal byte IndentLevel
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			byte result;
			if (flag)
			{
				// The low four bits of byte 12; the older layout always reads 0.
				result = (byte)(this.Data[12] & 15);
			}
			else
			{
				result = 0;
			}
			return result;
		}
		set
		{
			this.Data[12] = (byte)(this.Data[12] & 240 | value);
		}
	}

	internal bool JustifyLastLine
	{
		get
		{
			return this.fBIFFCompliant && (this.Data[10] & 128) == 128;
		}
		set
		{
			if (value)
			{
				this.Data[10] |= 128;
			}
			else
			{
				this.Data[10] &= 127;
			}
		}
	}

	internal bool ShrinkToFit
	{
		get
		{
			return this.fBIFFCompliant && (this.Data[12] & 16) == 16;
		}
		set
		{
			if (value)
			{
				this.Data[12] |= 16;
			}
			else
			{
				this.Data[12] &= 239;
			}
		}
	}

	internal AlignmentFlags TextDirection
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			AlignmentFlags result;
			if (flag)
			{
				// The top two bits of byte 12, unshifted; the older layout always reports Context.
				result = (AlignmentFlags)(this.Data[12] & 192);
			}
			else
			{
				result = AlignmentFlags.Context;
			}
			return result;
		}
		set
		{
			this.Data[12] = (byte)(this.Data[12] & 63 | (byte)value);
		}
	}

	/// <summary>
	/// The dword at offset 14 holds four 4-bit border styles: left in bits 0–3, right 4–7, top
	/// 8–11, bottom 12–15. Left color sits in bits 16–22, right color in 23–29, and the diagonal
	/// flags in 30–31. The older layout takes left from bits 3–5 of the dword at offset 16.
	/// </summary>
	internal LineStyle LeftBorderStyle
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			LineStyle result;
			if (flag)
			{
				result = (LineStyle)(BitConverter.ToUInt32(this.Data, 14) & 15U);
			}
			else
			{
				result = (LineStyle)((BitConverter.ToUInt32(this.Data, 16) & 56U) >> 3);
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 14) & 4294967280U) | (byte)value).CopyTo(this.Data, 14);
		}
	}

	internal LineStyle RightBorderStyle
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			LineStyle result;
			if (flag)
			{
				result = (LineStyle)((byte)((BitConverter.ToUInt32(this.Data, 14) & 240U) >> 4));
			}
			else
			{
				// Older layout: bits 6–8 of the dword at offset 16.
				result = (LineStyle)((byte)((BitConverter.ToUInt32(this.Data, 16) & 448U) >> 6));
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 14) & 4294967055U) | ((uint)((byte)value) << 4)).CopyTo(this.Data, 14);
		}
	}

	internal LineStyle TopBorderStyle
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			LineStyle result;
			if (flag)
			{
				result = (LineStyle)((byte)((BitConverter.ToUInt32(this.Data, 14) & 3840U) >> 8));
			}
			else
			{
				// Older layout: bits 0–2 of the dword at offset 16.
				result = (LineStyle)(BitConverter.ToUInt32(this.Data, 16) & 7U);
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 14) & 4294963455U) | ((uint)((byte)value) << 8)).CopyTo(this.Data, 14);
		}
	}

	internal LineStyle BottomBorderStyle
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			LineStyle result;
			if (flag)
			{
				result = (LineStyle)((byte)((BitConverter.ToUInt32(this.Data, 14) & 61440U) >> 12));
			}
			else
			{
				// Older layout: bits 22–24 of the dword at offset 12.
				result = (LineStyle)((byte)((BitConverter.ToUInt32(this.Data, 12) & 29360128U) >> 22));
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 14) & 4294905855U) | ((uint)((byte)value) << 12)).CopyTo(this.Data, 14);
		}
	}

	internal bool HasDiagonalDown
	{
		get
		{
			// Bit 14 of the word at 16 is bit 30 of the border dword at 14. HasDiagonalUp uses bit
			// 31 the same way, and both read false in the older layout.
			return this.fBIFFCompliant && (BitConverter.ToUInt16(this.Data, 16) & 16384) == 16384;
		}
		set
		{
			ushort num = BitConverter.ToUInt16(this.Data, 16);
			uint num2;
			if (value)
			{
				num2 = (num | 16384U);
			}
			else
			{
				num2 = (num & 49151U);
			}
			BitConverter.GetBytes((ushort)num2).CopyTo(this.Data, 16);
		}
	}

	internal bool HasDiagonalUp
	{
		get
		{
			return this.fBIFFCompliant && (BitConverter.ToUInt16(this.Data, 16) & 32768) == 32768;
		}
		set
		{
			ushort num = BitConverter.ToUInt16(this.Data, 16);
			uint num2;
			if (value)
			{
				num2 = (num | 32768U);
			}
			else
			{
				num2 = (num & 32767U);
			}
			BitConverter.GetBytes((ushort)num2).CopyTo(this.Data, 16);
		}
	}

	/// <summary>
	/// A seven-bit index in bits 16–22 of the dword at 14; for example, index 8 is stored as 8
	/// &lt;&lt; 16. The setter leaves the style nibbles and the right color untouched.
	/// </summary>
	internal byte LeftBorderColor
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			byte result;
			if (flag)
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 14) & 8323072U) >> 16);
			}
			else
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 16) & 8323072U) >> 16);
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 14) & 4286644223U) | ((uint)value << 16)).CopyTo(this.Data, 14);
		}
	}

	internal byte RightBorderColor
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			byte result;
			if (flag)
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 14) & 1065353216U) >> 23);
			}
			else
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 16) & 1065353216U) >> 23);
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 14) & 3229614079U) | ((uint)value << 23)).CopyTo(this.Data, 14);
		}
	}

	/// <summary>
	/// The dword at offset 18 holds top color in bits 0–6, bottom color 7–13, diagonal color 14–20,
	/// diagonal style 21–24, the background-fill flag in bit 25 and the fill pattern code in 26–31.
	/// </summary>
	internal byte TopBorderColor
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			byte result;
			if (flag)
			{
				result = (byte)(BitConverter.ToUInt32(this.Data, 18) & 127U);
			}
			else
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 16) & 65024U) >> 9);
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 18) & 4294967168U) | value).CopyTo(this.Data, 18);
		}
	}

	internal byte BottomBorderColor
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			byte result;
			if (flag)
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 18) & 16256U) >> 7);
			}
			else
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 12) & 4261412864U) >> 25);
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 18) & 4294951039U) | ((uint)value << 7)).CopyTo(this.Data, 18);
		}
	}

	internal byte DiagonalBorderColor
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			byte result;
			if (flag)
			{
				result = (byte)((BitConverter.ToUInt32(this.Data, 18) & 2080768U) >> 14);
			}
			else
			{
				// The older layout has no diagonal color, so the getter reports 64 and
				// DiagonalBorderStyle reports None.
				result = 64;
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 18) & 4292886527U) | ((uint)value << 14)).CopyTo(this.Data, 18);
		}
	}

	internal LineStyle DiagonalBorderStyle
	{
		get
		{
			bool flag = this.fBIFFCompliant;
			LineStyle result;
			if (flag)
			{
				result = (LineStyle)((byte)((BitConverter.ToUInt32(this.Data, 18) & 31457280U) >> 21));
			}
			else
			{
				result = LineStyle.None;
			}
			return result;
		}
		set
		{
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 18) & 4263510015U) | ((uint)((byte)value) << 21)).CopyTo(this.Data, 18);
		}
	}

	internal bool HasBackgroundFill
	{
		get
		{
			return this.fBIFFCompliant && (BitConverter.ToUInt32(this.Data, 18) & 33554432U) == 33554432U;
		}
		set
		{
			uint num = BitConverter.ToUInt32(this.Data, 18);
			uint num2;
			if (value)
			{
				num2 = (num | 33554432U);
			}
			else
			{
				num2 = (num & 4261412863U);
			}
			BitConverter.GetBytes(num2).CopyTo(this.Data, 18);
		}
	}

	/// <summary>
	/// Maps each pattern to its code 1–18; None and any unlisted value give 0. CodeToFillPattern is
	/// the inverse, and codes above 18 read back as None.
	/// </summary>
	internal static byte FillPatternToCode(FillPattern pattern)
	{
		switch (pattern)
		{
		case FillPattern.Solid:
			return 1;
		case FillPattern.Gray50:
			return 2;
		case FillPattern.Gray75:
			return 3;
		case FillPattern.Gray25:
			return 4;
		case FillPattern.Horizontal:
			return 5;
		case FillPattern.Vertical:
			return 6;
		case FillPattern.Down:
			return 7;
		case FillPattern.Up:
			return 8;
		case FillPattern.Checker:
			return 9;
		case FillPattern.CrissCross:
			return 10;
		case FillPattern.LightHorizontal:
			return 11;
		case FillPattern.LightVertical:
			return 12;
		case FillPattern.LightDown:
			return 13;
		case FillPattern.LightUp:
			return 14;
		case FillPattern.Grid:
			return 15;
		case FillPattern.SemiGray75:
			return 16;
		case FillPattern.Gray16:
			return 17;
		case FillPattern.Gray8:
			return 18;
		default:
			return 0;
		}
	}

	internal static FillPattern CodeToFillPattern(uint value)
	{
		FillPattern result;
		switch (value)
		{
		case 0U:
			result = FillPattern.None;
			break;
		case 1U:
			result = FillPattern.Solid;
			break;
		case 2U:
			result = FillPattern.Gray50;
			break;
		case 3U:
			result = FillPattern.Gray75;
			break;
		case 4U:
			result = FillPattern.Gray25;
			break;
		case 5U:
			result = FillPattern.Horizontal;
			break;
		case 6U:
			result = FillPattern.Vertical;
			break;
		case 7U:
			result = FillPattern.Down;
			break;
		case 8U:
			result = FillPattern.Up;
			break;
		case 9U:
			result = FillPattern.Checker;
			break;
		case 10U:
			result = FillPattern.CrissCross;
			break;
		case 11U:
			result = FillPattern.LightHorizontal;
			break;
		case 12U:
			result = FillPattern.LightVertical;
			break;
		case 13U:
			result = FillPattern.LightDown;
			break;
		case 14U:
			result = FillPattern.LightUp;
			break;
		case 15U:
			result = FillPattern.Grid;
			break;
		case 16U:
			result = FillPattern.SemiGray75;
			break;
		case 17U:
			result = FillPattern.Gray16;
			break;
		case 18U:
			result = FillPattern.Gray8;
			break;
		default:
			result = FillPattern.None;
			break;
		}
		return result;
	}

	internal FillPattern FillPattern
	{
		get
		{
			if (this.fBIFFCompliant)
			{
				// The compliant layout keeps the code in the top six bits of the dword at 18; for
				// example, Solid (code 1) becomes 1 << 26. The older layout reads bits 16–21 of
				// the dword at offset 12.
				return CodeToFillPattern((BitConverter.ToUInt32(this.Data, 18) & 4227858432U) >> 26);
			}
			return CodeToFillPattern((BitConverter.ToUInt32(this.Data, 12) & 4128768U) >> 16);
		}
		set
		{
			uint code = FillPatternToCode(value);
			BitConverter.GetBytes((BitConverter.ToUInt32(this.Data, 18) & 67108863U) | (code << 26)).CopyTo(this.Data, 18);
		}
	}

	/// <summary>
	/// The foreground index is bits 0–6 and the background index bits 7–13 of the word at offset
	/// 22. The older layout reads the same bit ranges from the dword at offset 12.
	/// </summary>
	internal byte ForegroundColorIndex
	{
		get
		{
			if (this.fBIFFCompliant)
			{
				return (byte)(BitConverter.ToUInt16(this.Data, 22) & 127);
			}
			return (byte)(BitConverter.ToUInt32(this.Data, 12) & 127U);
		}
		set
		{
			BitConverter.GetBytes((ushort)(BitConverter.ToUInt16(this.Data, 22) & 65408 | value)).CopyTo(this.Data, 22);
		}
	}

	internal byte BackgroundColorIndex
	{
		get
		{
			if (this.fBIFFCompliant)
			{
				return (byte)((BitConverter.ToUInt16(this.Data, 22) & 16256) >> 7);
			}
			return (byte)((BitConverter.ToUInt32(this.Data, 12) & 16256U) >> 7);
		}
		set
		{
			BitConverter.GetBytes((ushort)(BitConverter.ToUInt16(this.Data, 22) & 49279 | value << 7)).CopyTo(this.Data, 22);
		}
	}

	/// <summary>
	/// Concatenates the decimal value of each byte from offset 6 onward with no separator. Bytes 1,
	/// 23 and bytes 12, 3 both give "123", so the text cannot be split back into bytes.
	/// </summary>
	internal string RawDataText
	{
		get
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 6; i < this.Data.Length; i++)
			{
				stringBuilder.Append(this.Data[i]);
			}
			return stringBuilder.ToString();
		}
	}

	internal byte[] GetData()
	{
		return this.Data;
	}
}
