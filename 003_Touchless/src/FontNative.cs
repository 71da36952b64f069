using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows script engine (usp10) as FontChecks uses it: splitting text into runs, shaping and
/// placing glyphs, justifying, breaking and drawing them. Every call returns an HRESULT, 0 on
/// success.
/// </summary>
internal static class FontNative
{
	/// <summary>
	/// SCRIPT_CONTROL: itemizing options, a field of bits; all zero asks for the defaults.
	/// </summary>
	public struct ScriptControl
	{
		public uint Bits;
	}

	/// <summary>
	/// SCRIPT_STATE: the bidi state of a run, a 16-bit field whose low five bits are the embedding
	/// level.
	/// </summary>
	public struct ScriptState
	{
		public ushort Bits;

		public byte BidiLevel
		{
			get { return (byte)(this.Bits & 0x1F); }
			set { this.Bits = (ushort)((this.Bits & ~0x1F) | (value & 0x1F)); }
		}
	}

	/// <summary>
	/// SCRIPT_ANALYSIS: the script of a run (low ten bits), its direction and layout flags, and its
	/// state.
	/// </summary>
	public struct ShapeParams
	{
		public ushort Bits;

		public ScriptState State;

		public ushort Script
		{
			get { return (ushort)(this.Bits & 0x3FF); }
			set { this.Bits = (ushort)((this.Bits & ~0x3FF) | (value & 0x3FF)); }
		}

		public bool IsRightToLeft
		{
			get { return (this.Bits & 0x400) != 0; }
			set { this.Bits = (ushort)(value ? (this.Bits | 0x400) : (this.Bits & ~0x400)); }
		}

		/// <summary>
		/// Glyph arrays come back in logical (character) order rather than visual order.
		/// </summary>
		public bool LogicalOrder
		{
			get { return (this.Bits & 0x4000) != 0; }
			set { this.Bits = (ushort)(value ? (this.Bits | 0x4000) : (this.Bits & ~0x4000)); }
		}
	}

	/// <summary>
	/// SCRIPT_ITEM: a run of text, from the character it starts at.
	/// </summary>
	public struct RunInfo
	{
		public int CharPosition;

		public ShapeParams Analysis;
	}

	/// <summary>
	/// SCRIPT_VISATTR: the visual attributes of one glyph (justification class, cluster start,
	/// diacritic, zero width).
	/// </summary>
	public struct GlyphInfo
	{
		public ushort Bits;
	}

	/// <summary>
	/// GOFFSET: the offset of one glyph from its advance position.
	/// </summary>
	public struct ClusterInfo
	{
		public int OffsetX;

		public int OffsetY;
	}

	/// <summary>
	/// ABC: the widths of a run, before, over and after its glyphs.
	/// </summary>
	public struct LayoutInfo
	{
		public int A;

		public uint B;

		public int C;
	}

	/// <summary>
	/// SCRIPT_LOGATTR: the break and cursor attributes of one character.
	/// </summary>
	public struct ItemInfo
	{
		public byte Bits;
	}

	/// <summary>
	/// SCRIPT_PROPERTIES: what the engine knows of one script; the low 16 bits of the first field
	/// are its language.
	/// </summary>
	public struct FaceInfo
	{
		public uint Bits;

		public uint MoreBits;

		public ushort LanguageId
		{
			get { return (ushort)(this.Bits & 0xFFFF); }
		}
	}

	/// <summary>
	/// SCRIPT_FONTPROPERTIES: the special glyphs of a font; Size must hold the size of the structure
	/// before the call.
	/// </summary>
	public struct FontMetrics
	{
		public int Size;

		public ushort BlankGlyph;

		public ushort DefaultGlyph;

		public ushort InvalidGlyph;

		public ushort KashidaGlyph;

		public int KashidaWidth;
	}

	[DllImport("usp10", EntryPoint = "ScriptItemize")]
	public static extern uint ScriptItemize([MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxItems, ref ScriptControl control, ref ScriptState state, [In, Out] RunInfo[] items, ref int itemCount);

	[DllImport("usp10", EntryPoint = "ScriptLayout")]
	public static extern uint ScriptLayout(int runs, [In] byte[] levels, [In, Out] int[] visualToLogical, [In, Out] int[] logicalToVisual);

	[DllImport("usp10", EntryPoint = "ScriptGetFontProperties")]
	public static extern uint ScriptGetFontProperties(IntPtr dc, ref IntPtr cache, ref FontMetrics properties);

	[DllImport("usp10", EntryPoint = "ScriptGetCMap")]
	public static extern uint ScriptGetCMap(IntPtr dc, ref IntPtr cache, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, uint flags, [In, Out] ushort[] glyphs);

	[DllImport("usp10", EntryPoint = "ScriptShape")]
	public static extern uint ScriptShape(IntPtr dc, ref IntPtr cache, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxGlyphs, ref ShapeParams analysis, [In, Out] ushort[] glyphs, [In, Out] ushort[] clusters, [In, Out] GlyphInfo[] attributes, ref int glyphCount);

	[DllImport("usp10", EntryPoint = "ScriptIsComplex")]
	public static extern uint ScriptIsComplex([MarshalAs(UnmanagedType.LPWStr)] string text, int length, uint flags);

	[DllImport("usp10", EntryPoint = "ScriptGetProperties")]
	public static extern uint ScriptGetProperties(ref IntPtr properties, ref int count);

	[DllImport("usp10", EntryPoint = "ScriptPlace")]
	public static extern uint ScriptPlace(IntPtr dc, ref IntPtr cache, [In] ushort[] glyphs, int glyphCount, [In] GlyphInfo[] attributes, ref ShapeParams analysis, [In, Out] int[] advances, [In, Out] ClusterInfo[] offsets, ref LayoutInfo widths);

	[DllImport("usp10", EntryPoint = "ScriptJustify")]
	public static extern uint ScriptJustify([In] GlyphInfo[] attributes, [In] int[] advances, int glyphCount, int dx, int minKashida, [In, Out] int[] justified);

	[DllImport("usp10", EntryPoint = "ScriptBreak")]
	public static extern uint ScriptBreak([MarshalAs(UnmanagedType.LPWStr)] string text, int length, ref ShapeParams analysis, [In, Out] ItemInfo[] attributes);

	[DllImport("usp10", EntryPoint = "ScriptTextOut")]
	public static extern uint ScriptTextOut(IntPtr dc, ref IntPtr cache, int x, int y, uint options, IntPtr clip, ref ShapeParams analysis, IntPtr reserved, int reservedCount, [In] ushort[] glyphs, int glyphCount, [In] int[] advances, [In] int[] justified, [In] ClusterInfo[] offsets);
}
