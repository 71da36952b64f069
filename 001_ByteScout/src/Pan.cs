/*
 * Represents a pages action whose dictionary carries a content object and exposes a StreamParser
 * over it on demand. The public constructor builds the dictionary from a parser and keeps that
 * parser as the child. The internal constructor wraps an existing dictionary and waits to parse
 * until Child is first read. Level, IsPinned, IsHidden and IsSealed map straight onto dictionary
 * entries, and Bind makes a context-bound copy that shares the content object and clones four
 * optional entries.
 */
using System;

internal class Pan : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	/// <summary>
	/// Cached parser. It stays null until LoadChild finds a stream entry, so Child can keep
	/// returning null and tries again on each read.
	/// </summary>
	private StreamParser child;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.Pages;
		}
	}

	public StreamParser Child
	{
		get
		{
			if (this.child == null)
			{
				this.LoadChild();
			}
			return this.child;
		}
	}

	public float Level
	{
		get
		{
			PdfNumber number = this.dictionary[ResourceStrings.DecodeString("檟檉橱橜櫜櫷檗欤檷橍橃欅橫", 59971)] as PdfNumber;
			if (number != null)
			{
				return (float)number.GetValue();
			}
			// A missing or non-numeric entry reads as 1.
			return 1f;
		}
		set
		{
			// Only values from -1 to 1 inclusive are accepted. For example, 1.5 or -2 throws
			// RangeException and leaves the dictionary unchanged.
			if (value < -1f || value > 1f)
			{
				throw new RangeException();
			}
			this.dictionary.Set(ResourceStrings.DecodeString("檟檉橱橜櫜櫷檗欤檷橍橃欅橫", 59729), new PdfNumber((double)value));
		}
	}

	public bool IsPinned
	{
		get
		{
			PdfBoolean flag = this.dictionary[ResourceStrings.DecodeString("檄橀橦欱橰櫲橭欍檷橍橃檰", 61297)] as PdfBoolean;
			// A missing entry or one that is not a boolean reads as false. The same rule holds for
			// IsHidden and IsSealed.
			return flag != null && flag.GetValue();
		}
		set
		{
			this.dictionary.Set(ResourceStrings.DecodeString("檄橀橦欱橰櫲橭欍檷橍橃檰", 60816), new PdfBoolean(value));
		}
	}

	public bool IsHidden
	{
		get
		{
			PdfBoolean flag = this.dictionary[ResourceStrings.DecodeString("櫈橷檰橴櫈櫦檾檷檨", 57600)] as PdfBoolean;
			return flag != null && flag.GetValue();
		}
		set
		{
			this.dictionary.Set(ResourceStrings.DecodeString("櫈橷檰橴櫈櫦檾檷檨", 60957), new PdfBoolean(value));
		}
	}

	public bool IsSealed
	{
		get
		{
			PdfBoolean flag = this.dictionary[ResourceStrings.DecodeString("櫗檶檮檊歡檺歋檞櫎毾橬檷", 63365)] as PdfBoolean;
			return flag != null && flag.GetValue();
		}
		set
		{
			this.dictionary.Set(ResourceStrings.DecodeString("櫗檶檮檊歡檺歋檞櫎毾橬檷", 61261), new PdfBoolean(value));
		}
	}

	public Pan(StreamParser parser) : base(null)
	{
		if (parser == null)
		{
			throw new ArgumentNullException();
		}
		this.dictionary = new PdfDictionary2();
		this.dictionary.Set(ResourceStrings.DecodeString("櫉櫙檍櫏檠歚檡櫌歕檔檽歒櫔", 61422), new PdfName(ResourceStrings.DecodeString("欅橀檒檦櫍橤檽檽歩檦櫓檳檜橸", 59008)));
		this.dictionary.Set(ResourceStrings.DecodeString("欅橀檓檡櫍橤檽檽歳檰歾", 61446), new PdfName(ResourceStrings.DecodeString("檹橧櫍毹橗橖檓檴橨櫑橚橗", 62366)));
		// The parser's content is stored under a key from the same decode call as the name value
		// set just above.
		this.dictionary.Set(ResourceStrings.DecodeString("檹橧櫍毹橗橖檓檴橨櫑橚橗", 62366), parser.GetContent());
		// Caching the caller's parser lets Child return it directly instead of building a new one
		// from the dictionary.
		this.child = parser;
	}

	internal Pan(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("檷橄檌橄歁橂歂橄檑橀櫥欂", 63243), new PdfName(ResourceStrings.DecodeString("橘櫥櫔歌訣櫖欁毭櫌檼欂欀殐", 59319)));
		copy.Set(ResourceStrings.DecodeString("歩毷櫝橏櫠櫳橅殰檰橌櫕橎歀", 60863), new PdfName(ResourceStrings.DecodeString("橷檈櫫殣檚歇檬檒歹檑檪歏", 60245)));
		PdfObject content = this.dictionary[ResourceStrings.DecodeString("橷檈櫫殣檚歇檬檒歹檑檪歏", 60245)];
		if (content != null)
		{
			// The content is set without Clone, so the copy refers to the same content object as
			// the source.
			copy.Set(ResourceStrings.DecodeString("橷檈櫫殣檚歇檬檒歹檑檪歏", 60245), content);
		}
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("檭檨檲橣櫍櫏檉歷橭歖殕歐橍", 61870),
			ResourceStrings.DecodeString("歨橴橹橽檲檙歞橷檨檝歚欞檢", 59603),
			ResourceStrings.DecodeString("檤橼檩殻櫄毑橹橚武毬毾檡檺檣", 61099),
			ResourceStrings.DecodeString("毅檩檡橎歀橮歬檐橙檹檙歉檭毼", 62548)
		};
		for (int i = 0; i < array.Length; i++)
		{
			PdfObject value = this.dictionary[array[i]];
			if (value != null)
			{
				copy.Set(array[i], value.Clone());
			}
		}
		Pan result = new Pan(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("歮檲櫀歏橭檈櫃檽歰歇檾歎毕", 62859)] != null)
		{
			for (int j = 0; j < this.Children.Count; j++)
			{
				result.Children.Add(this.Children[j]);
			}
		}
		return result;
	}

	internal override PdfDictionary2 GetConfig()
	{
		return this.dictionary;
	}

	private void LoadChild()
	{
		// If the entry is missing or is not a stream, child stays null.
		PdfStream stream = this.dictionary[ResourceStrings.DecodeString("檼檽毇毤檮橼欦櫃橡櫅檰歠", 61105)] as PdfStream;
		if (stream != null)
		{
			this.child = new StreamParser(stream);
		}
	}
}
