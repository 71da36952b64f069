/*
 * Wraps the Windows text-shaping (Uniscribe) and GDI/user32 calls behind structs that unpack the
 * native bit-packed fields, and builds PDF font objects on top of interchangeable font backends.
 * PdfFont2 constructors and factories ask FontLoader for a FontBackend: an EmbeddedFont for
 * TrueType or OpenType data, an EmbeddedFont2 for other font data, or a SimpleFont for a standard
 * font. After that, PdfFont2 forwards every measurement to its backend together with its own
 * current size. FontBackend.CreateBackend picks a composite or simple backend for an existing font
 * dictionary, or reuses one already stored in the dictionary's Tag. The only shared state is
 * FontLoader's family-name cache, which is built once under a lock.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Managed mirrors of packed Uniscribe structures: each keeps the native bitfields in one or two
/// integers and reads them through mask tests, and the usp10.dll imports below take these structs
/// directly.
/// </summary>
internal class UniscribeInterop
{
	/// <summary>
	/// The low 16 bits hold a language id and the flags start at bit 16; there are no setters, so a
	/// default value has every flag off and language 0.
	/// </summary>
	public struct ScriptControl
	{
		private uint flags;

		public int DefaultLanguage { get { return (int)flags & 0xffff; } }

		public bool ContextDigits { get { return (flags & 0x10000) != 0; } }

		public bool InvertPreBoundDir { get { return (flags & 0x20000) != 0; } }

		public bool InvertPostBoundDir { get { return (flags & 0x40000) != 0; } }

		public bool LinkStringBefore { get { return (flags & 0x80000) != 0; } }

		public bool LinkStringAfter { get { return (flags & 0x100000) != 0; } }

		public bool NeutralOverride { get { return (flags & 0x200000) != 0; } }

		public bool NumericOverride { get { return (flags & 0x400000) != 0; } }

		public bool LegacyBidiClass { get { return (flags & 0x800000) != 0; } }

		public bool MergeNeutralItems { get { return (flags & 0x1000000) != 0; } }
	}

	public struct ScriptState
	{
		public ushort Bits;

		/// <summary>
		/// The setter subtracts the old 5-bit level and adds the new one, so the value must fit in
		/// 0..31; a larger value would add into the flag bits above.
		/// </summary>
		public byte BidiLevel { get { return (byte)(Bits & 0x1f); }  set { Bits -= BidiLevel; Bits += value; } }

		public bool OverrideDirection { get { return (Bits & 0x20) != 0; } }

		public bool InhibitSymSwap { get { return (Bits & 0x40) != 0; } }

		public bool CharShape { get { return (Bits & 0x80) != 0; }  set { } }

		public bool DigitSubstitute { get { return (Bits & 0x100) != 0; } }

		public bool InhibitLigate { get { return (Bits & 0x200) != 0; } }

		public bool DisplayZwg { get { return (Bits & 0x400) != 0; } }

		public bool ArabicNumContext { get { return (Bits & 0x800) != 0; } }

		public bool GcpClusters { get { return (Bits & 0x1000) != 0; } }
	}

	/// <summary>
	/// An int followed by two 16-bit words keeps each element at 8 bytes, so ScriptItemize can fill
	/// an array of these in place.
	/// </summary>
	public struct ScriptItem
	{
		public int CharPosition;

		private ushort analysisBits;

		private ushort stateBits;

		/// <summary>
		/// Returns a rebuilt copy, so changing the returned value has no effect on the item until
		/// it is assigned back through the setter, which stores both words again.
		/// </summary>
		public UniscribeInterop.ScriptAnalysis Analysis
		{
			get
			{
				UniscribeInterop.ScriptState state = default(UniscribeInterop.ScriptState);
				state.Bits = stateBits;
				UniscribeInterop.ScriptAnalysis analysis = default(UniscribeInterop.ScriptAnalysis);
				analysis.Bits = analysisBits;
				analysis.State = state;
				return analysis;
			}
			set
			{
				analysisBits = value.Bits;
				stateBits = value.State.Bits;
			}
		}
	}

	/// <summary>
	/// Bits holds the script number in its low 10 bits and six flags at 0x400 through 0x8000; the
	/// second word holds the packed ScriptState.
	/// </summary>
	public struct ScriptAnalysis
	{
		public ushort Bits;

		private ushort stateBits;

		/// <summary>
		/// Only the low 10 bits are replaced, so the value must be 0..1023. For example, Bits
		/// 0x0405 (IsRtl set, script 5) set to 7 becomes 0x0405 - 5 + 7 = 0x0407, and the flag is
		/// kept.
		/// </summary>
		public int Script { get { return Bits & 0x3ff; }  set { Bits -= (ushort)Script; Bits += (ushort)value; } }

		public bool IsRtl { get { return (Bits & 0x400) != 0; } }

		public bool IsLayoutRtl { get { return (Bits & 0x800) != 0; } }

		public bool LinkBefore { get { return (Bits & 0x1000) != 0; } }

		public bool LinkAfter { get { return (Bits & 0x2000) != 0; } }

		public bool LogicalOrder
		{
			get
			{
				return (Bits & 0x4000) != 0;
			}
			// The early return matters: the setter flips the bit by adding or subtracting 0x4000,
			// so setting true twice would carry into 0x8000 (NoGlyphIndex) and clear the bit
			// instead.
			set
			{
				if (value == LogicalOrder)
				{
					return;
				}
				if (value)
				{
					Bits += 16384;
				}
				else
				{
					Bits -= 16384;
				}
			}
		}

		public bool NoGlyphIndex { get { return (Bits & 0x8000) != 0; } }

		/// <summary>
		/// State is a copy as well; to change it, build a ScriptState and assign it, which
		/// overwrites the whole second word.
		/// </summary>
		public UniscribeInterop.ScriptState State
		{
			get
			{
				UniscribeInterop.ScriptState state = default(UniscribeInterop.ScriptState);
				state.Bits = stateBits;
				return state;
			}
			set { stateBits = value.Bits; }
		}
	}

	/// <summary>
	/// The low 4 bits give the justification class, and every value 0..15 has a JustificationKind
	/// member, so the cast always gives a named value; three flags follow at bits 4 to 6.
	/// </summary>
	public struct ScriptVisualAttribute
	{
		private ushort flags;

		public UniscribeInterop.JustificationKind Justification { get { return (UniscribeInterop.JustificationKind)(flags & 0xf); } }

		public bool ClusterStart { get { return (flags & 0x10) != 0; } }

		public bool Diacritic { get { return (flags & 0x20) != 0; } }

		public bool ZeroWidth { get { return (flags & 0x40) != 0; } }
	}

	/// <summary>
	/// Du and Dv are other names for OffsetU and OffsetV, so writing through either name changes
	/// the same stored field.
	/// </summary>
	public struct GlyphOffset
	{
		public int OffsetU;

		public int OffsetV;

		public int Du { get { return OffsetU; }  set { OffsetU = value; } }

		public int Dv { get { return OffsetV; }  set { OffsetV = value; } }

		public override string ToString()
		{
			return OffsetU.ToString() + ResourceStrings.DecodeString("", 58551) + OffsetV.ToString();
		}
	}

	/// <summary>
	/// A and C are signed and B is unsigned, as in the ABC widths that Uniscribe fills; the total
	/// advance of a run is A + B + C.
	/// </summary>
	public struct AbcWidths
	{
		public int A;

		public uint B;

		public int C;

		public override string ToString()
		{
			return A.ToString() + ResourceStrings.DecodeString("", 60964) + B.ToString() + ResourceStrings.DecodeString("", 60964) + C.ToString();
		}
	}

	/// <summary>
	/// One byte per character, with five flags in bits 0 to 4 as ScriptBreak fills them.
	/// </summary>
	public struct LogicalAttributes
	{
		private byte flags;

		public bool SoftBreak { get { return (flags & 0x1) != 0; } }

		public bool WhiteSpace { get { return (flags & 0x2) != 0; } }

		public bool CharStop { get { return (flags & 0x4) != 0; } }

		public bool WordStop { get { return (flags & 0x8) != 0; } }

		public bool Invalid { get { return (flags & 0x10) != 0; } }
	}

	/// <summary>
	/// LangId is the low 16 bits of flags; the other flags sit at bits 16 to 19 and 28 to 31, and
	/// extraFlags carries five more in its low bits.
	/// </summary>
	public struct ScriptProperties
	{
		private uint flags;

		private uint extraFlags;

		public int LangId { get { return (int)flags & 0xffff; } }

		public bool Numeric { get { return (flags & 0x10000) != 0; } }

		public bool Complex { get { return (flags & 0x20000) != 0; } }

		public bool NeedsWordBreaking { get { return (flags & 0x40000) != 0; } }

		public bool NeedsCaretInfo { get { return (flags & 0x80000) != 0; } }

		public int CharSet { get { return (int)flags & 0xff00000; } }

		public bool Control { get { return (flags & 0x10000000) != 0; } }

		public bool PrivateUseArea { get { return (flags & 0x20000000) != 0; } }

		public bool NeedsCharacterJustify { get { return (flags & 0x40000000) != 0; } }

		public bool InvalidGlyph { get { return (flags & 0x80000000) != 0; } }

		public bool InvalidLogAttr { get { return (extraFlags & 0x1) != 0; } }

		public bool Cdm { get { return (extraFlags & 0x2) != 0; } }

		public bool AmbiguousCharSet { get { return (extraFlags & 0x4) != 0; } }

		public bool ClusterSizeVaries { get { return (extraFlags & 0x8) != 0; } }

		public bool RejectInvalid { get { return (extraFlags & 0x10) != 0; } }
	}

	/// <summary>
	/// Sequential layout keeps the native field order; Uniscribe expects Size to hold the
	/// structure's size in bytes before ScriptGetFontProperties is called.
	/// </summary>
	[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public struct ScriptFontProperties
	{
		public int Size;

		public ushort BlankGlyph;

		public ushort DefaultGlyph;

		public ushort InvalidGlyph;

		public ushort KashidaGlyph;

		public int KashidaWidth;
	}

	/// <summary>
	/// One member for each value of the 4-bit justification field in ScriptVisualAttribute.
	/// </summary>
	public enum JustificationKind
	{
		Step0 = 0,
		Step1 = 1,
		Step2 = 2,
		Step3 = 3,
		Step4 = 4,
		Step5 = 5,
		Step6 = 6,
		Step7 = 7,
		Step8 = 8,
		Step9 = 9,
		Step10 = 10,
		Step11 = 11,
		Step12 = 12,
		Step13 = 13,
		Step14 = 14,
		Step15 = 15,
	}

	/// <summary>
	/// Distinct single bits, so the values can be combined with OR.
	/// </summary>
	public enum TextOutFlags
	{
		FlagOne = 1,
		FlagTwo = 2,
		FlagFour = 4,
	}

	/// <summary>
	/// p1 is the string length in characters and p2 the capacity of p5; [In, Out] copies the filled
	/// items back, and p6 receives the item count. Every import here returns an HRESULT as uint, to
	/// be compared with the GdiNative result constants.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptItemize")]
	public static extern uint ScriptItemize([MarshalAs(UnmanagedType.LPWStr)] string p0, int p1, int p2, ref UniscribeInterop.ScriptControl p3, ref UniscribeInterop.ScriptState p4, [Out] [In] UniscribeInterop.ScriptItem[] p5, ref int p6);

	/// <summary>
	/// p0 runs with one embedding level byte each in p1; the two int arrays receive the
	/// visual-to-logical and logical-to-visual run orders.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptLayout")]
	public static extern uint ScriptLayout(int p0, [In] byte[] p1, [Out] [In] int[] p2, [Out] [In] int[] p3);

	/// <summary>
	/// In this and the other imports that take a device context with a ref IntPtr, that IntPtr is
	/// Uniscribe's per-font cache: it starts at IntPtr.Zero, is filled by the first call, and must
	/// be passed again with the same font.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptGetFontProperties")]
	public static extern uint ScriptGetFontProperties(IntPtr p0, ref IntPtr p1, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref UniscribeInterop.ScriptFontProperties p2);

	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptGetCMap")]
	public static extern uint ScriptGetCMap(IntPtr p0, ref IntPtr p1, [MarshalAs(UnmanagedType.LPWStr)] string p2, int p3, uint p4, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] ushort[] p5);

	/// <summary>
	/// p3 is the character count and p4 the glyph capacity of p6; p7 receives one cluster index per
	/// character, p8 one attribute per glyph, and p9 the glyph count. A result equal to
	/// ResultScriptNotInFont means the selected font cannot shape this script.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptShape")]
	public static extern uint ScriptShape(IntPtr p0, ref IntPtr p1, [MarshalAs(UnmanagedType.LPWStr)] string p2, int p3, int p4, ref UniscribeInterop.ScriptAnalysis p5, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] ushort[] p6, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] ushort[] p7, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] UniscribeInterop.ScriptVisualAttribute[] p8, ref int p9);

	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptIsComplex")]
	public static extern uint ScriptIsComplex([MarshalAs(UnmanagedType.LPWStr)] string p0, int p1, [MarshalAs(UnmanagedType.U4)] uint p2);

	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptGetProperties")]
	public static extern uint ScriptGetProperties(ref IntPtr p0, ref int p1);

	/// <summary>
	/// Takes the glyphs and attributes from ScriptShape and fills p6 with advance widths, p7 with
	/// glyph offsets, and p8 with the run's ABC totals.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptPlace")]
	public static extern uint ScriptPlace(IntPtr p0, ref IntPtr p1, [MarshalAs(UnmanagedType.LPArray)] ushort[] p2, int p3, [MarshalAs(UnmanagedType.LPArray)] UniscribeInterop.ScriptVisualAttribute[] p4, ref UniscribeInterop.ScriptAnalysis p5, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] int[] p6, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] UniscribeInterop.GlyphOffset[] p7, ref UniscribeInterop.AbcWidths p8);

	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptJustify")]
	public static extern uint ScriptJustify([MarshalAs(UnmanagedType.LPArray)] UniscribeInterop.ScriptVisualAttribute[] p0, [MarshalAs(UnmanagedType.LPArray)] int[] p1, int p2, int p3, int p4, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] int[] p5);

	/// <summary>
	/// The analysis is passed by value here, unlike ScriptShape; p3 receives one LogicalAttributes
	/// entry per character of p0.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptBreak")]
	public static extern uint ScriptBreak([MarshalAs(UnmanagedType.LPWStr)] string p0, int p1, UniscribeInterop.ScriptAnalysis p2, [Out] [In] [MarshalAs(UnmanagedType.LPArray)] UniscribeInterop.LogicalAttributes[] p3);

	/// <summary>
	/// p5 is marshalled as a pointer to a ClipRectHandle, so null passes a null clip rectangle.
	/// </summary>
	[DllImport("usp10.dll", CharSet = CharSet.Unicode, EntryPoint = "ScriptTextOut")]
	public static extern uint ScriptTextOut(IntPtr p0, ref IntPtr p1, int p2, int p3, uint p4, ClipRectHandle p5, UniscribeInterop.ScriptAnalysis p6, IntPtr p7, int p8, [MarshalAs(UnmanagedType.LPArray)] ushort[] p9, int p10, [MarshalAs(UnmanagedType.LPArray)] int[] p11, [MarshalAs(UnmanagedType.LPArray)] int[] p12, [MarshalAs(UnmanagedType.LPArray)] UniscribeInterop.GlyphOffset[] p13);
}

/// <summary>
/// Has no fields, so an instance carries no rectangle; as a class it is marshalled by reference, so
/// passing null gives a null pointer.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal class ClipRectHandle
{
}

internal static class GdiNative
{
	/// <summary>
	/// The codes are uint so they compare directly with the uint results of the Uniscribe imports.
	/// ResultOk (0) and ResultFalse (1) are the only ones here with the high bit clear, that is,
	/// the only non-failure codes.
	/// </summary>
	internal const uint ResultOk = 0u;
	internal const uint ResultAbort = 2147500036u;
	internal const uint ResultAccessDenied = 2147942405u;
	internal const uint ResultFail = 2147500037u;
	internal const uint ResultInvalidHandle = 2147942406u;
	internal const uint ResultInvalidArgument = 2147942487u;
	internal const uint ResultNoInterface = 2147500034u;
	internal const uint ResultNotImplemented = 2147500033u;
	internal const uint ResultOutOfMemory = 2147942414u;
	internal const uint ResultNullPointer = 2147500035u;
	internal const uint ResultUnexpected = 2147549183u;
	internal const uint ResultPending = 2147483658u;
	internal const uint ResultScriptNotInFont = 2147746304u;
	internal const uint ResultFalse = 1u;
	/// <summary>
	/// Bits for DrawText's p4 that are combined with OR. For example, 1 | 4 | 32 = 37 centres one
	/// line both ways; vertical centring applies only with the single-line bit.
	/// </summary>
	internal const int DrawTextCenter = 1;
	internal const int DrawTextVerticalCenter = 4;
	internal const int DrawTextSingleLine = 32;

	/// <summary>
	/// Four ints in the same order as the native RECT, so DrawText can take it by ref.
	/// </summary>
	public struct NativeRect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

		/// <summary>
		/// Rectangle's Right and Bottom are X + Width and Y + Height: (10, 20, 30, 40) gives Right
		/// 40 and Bottom 60, so the right and bottom edges are exclusive as in RECT.
		/// </summary>
		public NativeRect(Rectangle a)
		{
			Left = a.Left;
			Top = a.Top;
			Right = a.Right;
			Bottom = a.Bottom;
		}
	}

	/// <summary>
	/// Every GetDC handle must be returned with ReleaseDC; GetDC(IntPtr.Zero) gives the screen's
	/// device context.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "GetDC")]
	internal static extern IntPtr GetDC(IntPtr p0);

	[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
	internal static extern bool ReleaseDC(IntPtr p0, IntPtr p1);

	[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "DrawText")]
	internal static extern uint DrawText(IntPtr p0, string p1, int p2, ref NativeRect p3, int p4);

	/// <summary>
	/// Returns the object that was selected before, which should be selected back before the
	/// created object is passed to DeleteObject.
	/// </summary>
	[DllImport("gdi32", EntryPoint = "SelectObject")]
	internal static extern IntPtr SelectObject(IntPtr p0, IntPtr p1);

	[DllImport("gdi32", EntryPoint = "DeleteObject")]
	internal static extern bool DeleteObject(IntPtr p0);

	/// <summary>
	/// SetLastError lets Marshal.GetLastWin32Error report why the call returned IntPtr.Zero.
	/// </summary>
	[DllImport("gdi32", EntryPoint = "CreateCompatibleDC", SetLastError = true)]
	internal static extern IntPtr CreateCompatibleDC(IntPtr p0);

	/// <summary>
	/// Both color calls take and return COLORREF values (0x00BBGGRR) and return the previous color.
	/// </summary>
	[DllImport("gdi32", EntryPoint = "SetTextColor")]
	internal static extern int SetTextColor(IntPtr p0, int p1);

	[DllImport("gdi32", EntryPoint = "SetBkColor")]
	internal static extern int SetBkColor(IntPtr p0, int p1);
}

/// <summary>
/// Pairs a FontBackend with a point size and style flags; metrics come from the backend, scaled by
/// size at each call.
/// </summary>
internal class PdfFont2
{
	private FontBackend backend;

	private float size;

	private bool isEmbeddable;

	private bool isSubsettable;

	private bool bold;

	private bool italic;

	/// <summary>
	/// Backing delegate for SizeChanged; only the Size setter raises it, never the constructors or
	/// factories.
	/// </summary>
	private ActionHandler sizeChanged;
	internal event ActionHandler SizeChanged
	{
		// The loop reads the current handler list, combines it with the new one, and stores the
		// result only if no other thread changed the field in between; otherwise it retries with
		// the newer list. Remove works the same way.
		add
		{
			ActionHandler current = sizeChanged;
			ActionHandler previous;
			do
			{
				previous = current;
				ActionHandler combined = (ActionHandler)Delegate.Combine(previous, value);
				current = Interlocked.CompareExchange(ref sizeChanged, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			ActionHandler current = sizeChanged;
			ActionHandler previous;
			do
			{
				previous = current;
				ActionHandler reduced = (ActionHandler)Delegate.Remove(previous, value);
				current = Interlocked.CompareExchange(ref sizeChanged, reduced, previous);
			}
			while (current != previous);
		}
	}

	public string Name { get { return backend.Name; } }

	public bool IsEmbeddable { get { return isEmbeddable; }  internal set { isEmbeddable = value; } }

	public bool IsSubsettable { get { return isSubsettable; }  internal set { isSubsettable = value; } }

	public bool Bold { get { return bold; }  set { bold = value; } }

	public bool Italic { get { return italic; }  set { italic = value; } }

	public float Size
	{
		get
		{
			return size;
		}
		set
		{
			// Zero is accepted and only negative sizes throw; the event fires on every assignment,
			// even when the value is unchanged, and gets the font itself.
			if (value < 0f)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.size = value;
			if (sizeChanged != null)
			{
				sizeChanged(this);
			}
		}
	}

	internal FontBackend Backend { get { return backend; } }

	/// <summary>
	/// a is a family name looked up through LoadSystemFont, which throws FileNotFoundException when
	/// it is not installed. c and d go to the backend and are kept here, and f and g are bold and
	/// italic. The size is checked before any font file is read.
	/// </summary>
	public PdfFont2(string a, float b, bool c, bool d, bool f, bool g)
	{
		if (b < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61938));
		}
		this.backend = FontLoader.LoadSystemFont(a, c, d);
		this.italic = g;
		this.bold = f;
		this.size = b;
		this.isEmbeddable = c;
		this.isSubsettable = d;
	}

	public PdfFont2(string a, float b)
		: this(a, b, false, false, false, false)
	{
	}

	/// <summary>
	/// Here c and d are bold and italic, while the embeddable and subsettable flags are copied from
	/// the standard-font backend.
	/// </summary>
	public PdfFont2(Bytescout.PDF.StandardFonts a, float b, bool c, bool d)
	{
		if (b < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62817));
		}
		this.backend = FontLoader.LoadStandardFont(a, c, d);
		this.size = b;
		this.isEmbeddable = backend.IsEmbeddable;
		this.isSubsettable = backend.IsSubsettable;
		this.bold = c;
		this.italic = d;
	}

	public PdfFont2(Bytescout.PDF.StandardFonts a, float b)
		: this(a, b, false, false)
	{
	}

	/// <summary>
	/// Leaves size at 0 and every flag false; the factories set size and style afterwards.
	/// </summary>
	internal PdfFont2(FontBackend a)
	{
		this.backend = a;
	}

	public float GetLineHeight()
	{
		return backend.GetLineHeight(size);
	}

	/// <summary>
	/// A null or empty string measures 0 without calling the backend.
	/// </summary>
	public float MeasureWidth(string a)
	{
		if (string.IsNullOrEmpty(a))
		{
			return 0f;
		}
		return backend.MeasureString(a, size);
	}

	/// <summary>
	/// a is passed to LoadFont, which reads it as a file path. Assigning Size in the initializer
	/// runs the setter's check again, but no handler is attached yet.
	/// </summary>
	public static PdfFont2 CreateFromName(string a, float b, bool c, bool d)
	{
		if (b < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63713));
		}
		return new PdfFont2(FontLoader.LoadFont(a))
		{
			italic = d,
			bold = c,
			Size = b
		};
	}

	public static PdfFont2 CreateFromNameDefault(string a, float b)
	{
		return CreateFromName(a, b, false, false);
	}

	/// <summary>
	/// CopyTo reads from the stream's current position to its end, so the stream is left at its end
	/// and earlier bytes are not included.
	/// </summary>
	public static PdfFont2 CreateFromStream(Stream a, float b, bool c, bool d)
	{
		if (b < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62203));
		}
		return new PdfFont2(FontLoader.LoadFontFromStream(a))
		{
			italic = d,
			bold = c,
			Size = b
		};
	}

	public static PdfFont2 CreateFromStreamDefault(Stream a, float b)
	{
		return CreateFromStream(a, b, false, false);
	}

	/// <summary>
	/// Gets a resource name for the backend's dictionary from b.Resolve under ResourceKind.Font,
	/// pairs it with the current Size in a SetFontAndSize, and hands the stream a to it.
	/// </summary>
	internal void WriteFontResource(MemoryStream a, FileOptions b)
	{
		new SetFontAndSize(b.Resolve(ResourceKind.Font, backend.GetContext()), Size).DecodeFromStream(a);
	}

	/// <summary>
	/// MemberwiseClone is shallow: the clone shares the backend and the SizeChanged handler list,
	/// so resizing the clone also notifies the original's subscribers.
	/// </summary>
	internal object Clone()
	{
		return this.MemberwiseClone();
	}

	internal float GetCharWidth(char a)
	{
		return backend.GetCharWidth(a, size);
	}
}

/// <summary>
/// Base of every font backend: it owns the PDF font dictionary, and subclasses supply metrics and
/// the conversion between text and glyph strings.
/// </summary>
internal abstract class FontBackend
{
	private readonly PdfDictionary2 dictionary;
	internal abstract string Name { get; }
	internal abstract bool IsEmbeddable { get; }
	internal abstract bool IsSubsettable { get; }
	internal abstract Rectangle BoundingBox { get; }

	internal abstract float GetLineHeight(float p0);

	internal abstract float MeasureString(string p0, float p1);

	internal abstract float MeasureString(PdfString p0, float p1);

	internal abstract float GetCharWidth(char p0, float p1);

	internal abstract bool HasGlyph(char p0);

	internal abstract void Reset();

	internal abstract void RegisterText(string p0);

	internal abstract PdfString ToGlyphs(string p0);

	internal abstract string ToText(PdfString p0);

	/// <summary>
	/// Without a dictionary argument the backend starts with an empty one.
	/// </summary>
	internal FontBackend()
	{
		dictionary = new PdfDictionary2();
	}

	internal FontBackend(PdfDictionary2 a)
	{
		dictionary = a;
	}

	/// <summary>
	/// Any of the four composite-font keys gives a new CompositeFont at once, before Tag is
	/// checked. Otherwise a backend already stored in Tag is reused, and failing that the subtype
	/// name chooses between CompositeFont and SimpleFont.
	/// </summary>
	internal static FontBackend CreateBackend(PdfDictionary2 a)
	{
		if (a[ResourceStrings.DecodeString("", 9311)] is PdfArray || a[ResourceStrings.DecodeString("", 9321)] is PdfNumber || a[ResourceStrings.DecodeString("", 9331)] is PdfNumber || a[ResourceStrings.DecodeString("", 9341)] is PdfBoolean)
		{
			return new CompositeFont(a);
		}
		if (!(a.Tag is FontBackend))
		{
			PdfName subtype = a[ResourceStrings.DecodeString("", 57827)] as PdfName;
			if (subtype != null && subtype.GetName() == ResourceStrings.DecodeString("", 59750))
			{
				return new CompositeFont(a);
			}
			return new SimpleFont(a);
		}
		return a.Tag as FontBackend;
	}

	/// <summary>
	/// Returns the dictionary given to the constructor, or the empty one it created.
	/// </summary>
	internal PdfDictionary2 GetContext()
	{
		return dictionary;
	}
}

/// <summary>
/// Makes the font backends of PdfFont2: a font file or stream (TrueType and OpenType become an
/// EmbeddedFont, anything else is read as a Type 1 font), an installed font found by its family
/// name in the system's font folders, or one of the 14 standard fonts, which is never embedded and
/// takes its widths from the standard metrics (SimpleFont).
/// </summary>
internal static class FontLoader
{
	/// <summary>
	/// Guards the one-time build of systemFonts.
	/// </summary>
	private static readonly object sync = new object();

	/// <summary>
	/// Null until the first GetSystemFonts call; after that it is never rebuilt.
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, string> systemFonts;

	/// <summary>
	/// The argument is read as a file path, and the backend is always created embeddable and
	/// subsettable.
	/// </summary>
	public static FontBackend LoadFont(string path)
	{
		return LoadFontData(File.ReadAllBytes(path), true, true);
	}

	public static FontBackend LoadFontFromStream(Stream stream)
	{
		MemoryStream memoryStream = new MemoryStream();
		stream.CopyTo(memoryStream);
		return LoadFontData(memoryStream.ToArray(), true, true);
	}

	/// <summary>
	/// The installed font of the family name (case is ignored); FileNotFoundException when no
	/// font folder holds one.
	/// </summary>
	public static FontBackend LoadSystemFont(string name, bool embeddable, bool subsettable)
	{
		string path;
		// Trimming and lower-casing match the key form used when the cache is built, so " Arial "
		// and "arial" find the same entry.
		if (!GetSystemFonts().TryGetValue(name.Trim().ToLowerInvariant(), out path))
		{
			throw new FileNotFoundException(name);
		}
		return LoadFontData(File.ReadAllBytes(path), embeddable, subsettable);
	}

	/// <summary>
	/// A standard font as an unembedded Type 1 font dictionary in WinAnsiEncoding (Symbol and
	/// ZapfDingbats keep their built-in encodings). The face is the one the value names; bold and
	/// italic are the PdfFont2's own style flags and change nothing here.
	/// </summary>
	public static FontBackend LoadStandardFont(Bytescout.PDF.StandardFonts font, bool bold, bool italic)
	{
		PdfDictionary2 dictionary = new PdfDictionary2();
		dictionary.Set("Type", new PdfName("Font"));
		dictionary.Set("Subtype", new PdfName("Type1"));
		dictionary.Set("BaseFont", new PdfName(GetStandardFontName(font)));
		if (font != Bytescout.PDF.StandardFonts.Symbol && font != Bytescout.PDF.StandardFonts.ZapfDingbats)
		{
			dictionary.Set("Encoding", new PdfName("WinAnsiEncoding"));
		}
		return new SimpleFont(dictionary);
	}

	/// <summary>
	/// Any value not listed, including one outside the enum, falls to ZapfDingbats.
	/// </summary>
	private static string GetStandardFontName(Bytescout.PDF.StandardFonts font)
	{
		switch (font)
		{
			case Bytescout.PDF.StandardFonts.Courier:
				return "Courier";
			case Bytescout.PDF.StandardFonts.CourierBold:
				return "Courier-Bold";
			case Bytescout.PDF.StandardFonts.CourierBoldOblique:
				return "Courier-BoldOblique";
			case Bytescout.PDF.StandardFonts.CourierOblique:
				return "Courier-Oblique";
			case Bytescout.PDF.StandardFonts.Helvetica:
				return "Helvetica";
			case Bytescout.PDF.StandardFonts.HelveticaBold:
				return "Helvetica-Bold";
			case Bytescout.PDF.StandardFonts.HelveticaBoldOblique:
				return "Helvetica-BoldOblique";
			case Bytescout.PDF.StandardFonts.HelveticaOblique:
				return "Helvetica-Oblique";
			case Bytescout.PDF.StandardFonts.Symbol:
				return "Symbol";
			case Bytescout.PDF.StandardFonts.Times:
				return "Times-Roman";
			case Bytescout.PDF.StandardFonts.TimesBold:
				return "Times-Bold";
			case Bytescout.PDF.StandardFonts.TimesBoldItalic:
				return "Times-BoldItalic";
			case Bytescout.PDF.StandardFonts.TimesItalic:
				return "Times-Italic";
			default:
				return "ZapfDingbats";
		}
	}

	/// <summary>
	/// Only the TrueType/OpenType branch uses the embeddable and subsettable flags; other data goes
	/// to EmbeddedFont2 without them.
	/// </summary>
	private static FontBackend LoadFontData(byte[] data, bool embeddable, bool subsettable)
	{
		if (FontFormatDetector.IsTrueTypeData(data) || FontFormatDetector.IsOpenTypeData(data))
		{
			return new EmbeddedFont(data, embeddable, subsettable, 0u);
		}
		return new EmbeddedFont2(data);
	}

	/// <summary>
	/// Family name (lower case) to file of every TrueType or OpenType font in the font folders,
	/// read once; the first file of a family wins.
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, string> GetSystemFonts()
	{
		// The lock makes concurrent first callers wait for one build instead of scanning the
		// folders twice.
		lock (sync)
		{
			if (systemFonts != null)
			{
				return systemFonts;
			}
			System.Collections.Generic.Dictionary<string, string> fonts = new System.Collections.Generic.Dictionary<string, string>();
			foreach (string folder in GetFontFolders())
			{
				if (!Directory.Exists(folder))
				{
					continue;
				}
				// Subfolders are included; the extension filter avoids reading other files, and
				// the content check below still rejects a misnamed file.
				foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
				{
					string extension = Path.GetExtension(file).ToLowerInvariant();
					if (extension != ".ttf" && extension != ".otf")
					{
						continue;
					}
					try
					{
						byte[] data = File.ReadAllBytes(file);
						if (!FontFormatDetector.IsTrueTypeData(data) && !FontFormatDetector.IsOpenTypeData(data))
						{
							continue;
						}
						// A file that fails to parse throws here and is skipped by the catch, and
						// so does one with no family name.
						string family = new FontSubsetter(data, 0L).FamilyName;
						if (!string.IsNullOrEmpty(family) && !fonts.ContainsKey(family.Trim().ToLowerInvariant()))
						{
							fonts.Add(family.Trim().ToLowerInvariant(), file);
						}
					}
					catch (Exception)
					{
						// A file that does not read as a font is skipped.
					}
				}
			}
			// The result is cached even when it is empty, so fonts installed later are not found
			// until the process restarts.
			systemFonts = fonts;
			return systemFonts;
		}
	}

	/// <summary>
	/// The order decides which file wins for a repeated family: the Windows fonts folder, then
	/// /usr/share/fonts, /usr/local/share/fonts and ~/.fonts. Missing folders are skipped by the
	/// caller.
	/// </summary>
	private static System.Collections.Generic.IEnumerable<string> GetFontFolders()
	{
		string windows = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
		if (!string.IsNullOrEmpty(windows))
		{
			yield return windows;
		}
		yield return "/usr/share/fonts";
		yield return "/usr/local/share/fonts";
		string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		if (!string.IsNullOrEmpty(home))
		{
			yield return Path.Combine(home, ".fonts");
		}
	}
}
