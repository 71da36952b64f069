using System;

/// <summary>
/// Represents label associated with page.
/// </summary>
internal class PageLabel
{
	/// <summary>
	/// Holds the label's entries; PageIndex lives outside it and becomes the number tree key when
	/// the label is added to a collection.
	/// </summary>
	private readonly PdfDictionary2 dict;
	private int pageIndex;

	/// <summary>
	/// Gets or sets the numbering style of the label.
	/// </summary>
	public ModeKind Destination
	{
		// A missing or non-name entry yields whatever NameToModeKind returns for null.
		get { return PdfEnumMapper.NameToModeKind(dict[StringTable.Get(278724)] as PdfName); }
		set { dict.Set(StringTable.Get(278726), PdfEnumMapper.ModeKindToName(value)); }
	}

	/// <summary>
	/// Gets or sets the prefix of the label.
	/// </summary>
	public string Title
	{
		get
		{
			// A missing or non-string prefix reads as an empty string, never null.
			PdfString prefix = dict[StringTable.Get(278720)] as PdfString;
			if (null == prefix)
				return "";
			return prefix.GetText();
		}
		set
		{
			// Null is stored as an empty string so the getter round-trips it.
			if (null == value)
				value = "";
			dict.Set(StringTable.Get(278722), new PdfString(value, false));
		}
	}

	/// <summary>
	/// Gets or sets the number of the first page in the range.
	/// </summary>
	public int StartNumber
	{
		get
		{
			// A missing entry reads as 1, so a label without a start number counts from 1.
			PdfNumber stNumber = dict[StringTable.Get(278748)] as PdfNumber;
			if (null == stNumber)
				return 1;
			return (int)stNumber.GetValue();
		}
		set
		{
			// Values below 1 are clamped to 1 rather than rejected, unlike the constructors, which
			// throw.
			if (value < 1)
				value = 1;
			dict.Set(StringTable.Get(278751), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Gets or sets the zero-based page index in the pages collection.
	/// </summary>
	public int PageIndex
	{
		get { return pageIndex; }
		set
		{
			// Negative indexes are clamped to 0, while the constructors throw for them.
			if (value < 0)
				value = 0;
			pageIndex = value;
		}
	}

	/// <summary>
	/// Constructs PageLabel element with the specified numbering.
	/// </summary>
	/// <param name="pageIndex">Zero-based page index in the pages collection.</param>
	/// <param name="style">The numbering style.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public PageLabel(int pageIndex, ModeKind style)
	{
		if (0 > pageIndex)
			throw new IndexOutOfRangeException();

		this.pageIndex = pageIndex;
		dict = new PdfDictionary2();
		dict.Set(StringTable.Get(278746), PdfEnumMapper.ModeKindToName(style));
	}

	/// <summary>
	/// Constructs PageLabel element with the specified numbering and start page number.
	/// </summary>
	/// <param name="pageIndex">Zero-based page index in the pages collection.</param>
	/// <param name="style">The numbering style.</param>
	/// <param name="startPageNumber">Number of the first page in the range.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public PageLabel(int pageIndex, ModeKind style, int startPageNumber)
	{
		if (0 > pageIndex)
			throw new IndexOutOfRangeException();
		if (startPageNumber < 1) throw new ArgumentOutOfRangeException(StringTable.Get(278740));

		this.pageIndex = pageIndex;
		dict = new PdfDictionary2();
		dict.Set(StringTable.Get(278569), PdfEnumMapper.ModeKindToName(style));
		dict.Set(StringTable.Get(278571), new PdfNumber(startPageNumber));
	}

	/// <summary>
	/// Constructs PageLabel element with the specified prefix.
	/// </summary>
	/// <param name="pageIndex">Zero-based page index in the pages collection.</param>
	/// <param name="prefix">Prefix that appears before the page number. 
	///								May be null or an empty string.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public PageLabel(int pageIndex, string prefix)
	{
		if (0 > pageIndex)
			throw new IndexOutOfRangeException();
		if (null == prefix)
			prefix = String.Empty;

		this.pageIndex = pageIndex;
		dict = new PdfDictionary2();
		dict.Set(StringTable.Get(278566), new PdfString(prefix, false));
	}

	/// <summary>
	/// Constructs PageLabel element with the specified numbering and prefix.
	/// </summary>
	/// <param name="pageIndex">Zero-based page index in the pages collection.</param>
	/// <param name="style">The numbering style.</param>
	/// <param name="prefix">Prefix that appears before the page number. 
	///								May be null or an empty string.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public PageLabel(int pageIndex, ModeKind style, string prefix)
	{
		if (0 > pageIndex)
			throw new IndexOutOfRangeException();
		if (null == prefix)
			prefix = String.Empty;

		this.pageIndex = pageIndex;
		dict = new PdfDictionary2();
		dict.Set(StringTable.Get(278560), PdfEnumMapper.ModeKindToName(style));
		dict.Set(StringTable.Get(278562), new PdfString(prefix, false));
	}

	/// <summary>
	/// Constructs PageLabel element with the specified numbering, prefix and start page number.
	/// </summary>
	/// <param name="pageIndex">Zero-based page index in the pages collection.</param>
	/// <param name="style">The numbering style.</param>
	/// <param name="prefix">Prefix that appears before the page number. 
	///								May be null or an empty string.</param>
	/// <param name="startPageNumber">Number of the first page in the range.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public PageLabel(int pageIndex, ModeKind style, string prefix, int startPageNumber)
	{
		if (0 > pageIndex)
			throw new IndexOutOfRangeException();
		if (null == prefix)
			prefix = String.Empty;
		if (startPageNumber < 1) throw new ArgumentOutOfRangeException(StringTable.Get(278588));

		this.pageIndex = pageIndex;
		dict = new PdfDictionary2();
		dict.Set(StringTable.Get(278577), PdfEnumMapper.ModeKindToName(style));
		dict.Set(StringTable.Get(278579), new PdfString(prefix, false));
		dict.Set(StringTable.Get(278541), new PdfNumber(startPageNumber));
	}

	/// <summary>
	/// Wraps an existing dictionary without copying it, so later setters change the caller's
	/// dictionary.
	/// </summary>
	internal PageLabel(int pageIndex, PdfDictionary2 dict)
	{
		if (0 > pageIndex)
			throw new IndexOutOfRangeException();
		this.pageIndex = pageIndex;
		this.dict = dict;
	}

	/// <summary>
	/// Copies only the four known entries; any other keys in the source are dropped.
	/// </summary>
	internal static PdfDictionary2 CloneDictionary(PdfDictionary2 src)
	{
		PdfDictionary2 dest = new PdfDictionary2();

		PdfName numStyle = src[StringTable.Get(278536)] as PdfName;
		if (null != numStyle)
			dest.Set(StringTable.Get(278536), numStyle.Clone());
		PdfName otherName = src[StringTable.Get(278533)] as PdfName;
		if (null != otherName)
			dest.Set(StringTable.Get(278533), otherName.Clone());
		PdfString lblPrefix = src[StringTable.Get(278535)] as PdfString;
		if (null != lblPrefix)
			dest.Set(StringTable.Get(278535), lblPrefix.Clone());
		PdfNumber stNumber = src[StringTable.Get(278529)] as PdfNumber;
		if (null != stNumber)
			dest.Set(StringTable.Get(278529), stNumber.Clone());

		return dest;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dict;
	}

	/// <summary>
	/// The copy shares no entries with this label, so editing one leaves the other unchanged.
	/// </summary>
	internal PageLabel Clone()
	{
		return new PageLabel(pageIndex, CloneDictionary(GetDictionary()));
	}
}
