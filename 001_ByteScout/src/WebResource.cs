/*
 * Represents an output-intents action built from a URI or from an existing dictionary. The boolean
 * properties and the Alignment and Mode properties each read and write single bits of one unsigned
 * Flags number through GetFlag and SetFlag, so every setter reads that entry, changes it and
 * writes it back. Options creates a FieldListBuilder on first use, and Label wraps a
 * sub-dictionary in a DocumentStore on first read. Bind makes a context-bound copy, and Propagate
 * passes a new context on to the builder.
 */
using System;

internal class WebResource : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	private FieldListBuilder options;

	/// <summary>
	/// Set by the URI constructor or on the first successful Label read. Once it is set, Label
	/// returns its Name without reading the dictionary again.
	/// </summary>
	private DocumentStore store;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.OutputIntents;
		}
	}

	public FieldListBuilder Options
	{
		get
		{
			if (this.options == null)
			{
				this.options = new FieldListBuilder(this.dictionary[ResourceStrings.DecodeString("櫌殸櫓毎橆檽櫌歇橀歶歰橅歒", 59202)], base.Context, this.dictionary, ResourceStrings.DecodeString("櫌殸櫓毎橆檽櫌歇橀歶歰橅歒", 59202));
			}
			return this.options;
		}
	}

	public string Label
	{
		get
		{
			if (this.store == null)
			{
				PdfDictionary2 source = this.dictionary[ResourceStrings.DecodeString("櫡橡檧橊歘橲檛橤檞檹橧櫑", 58885)] as PdfDictionary2;
				if (source == null)
				{
					// Without the sub-dictionary, Label returns an empty string and leaves store
					// null, so the lookup is repeated on later reads.
					return "";
				}
				this.store = new DocumentStore(source);
			}
			return this.store.Name;
		}
	}

	public bool IsBold
	{
		get
		{
			return this.GetFlag(1);
		}
		set
		{
			this.SetFlag(1, value);
		}
	}

	public bool IsItalic
	{
		get
		{
			return this.GetFlag(2);
		}
		set
		{
			this.SetFlag(2, value);
		}
	}

	public bool IsUnderline
	{
		get
		{
			return this.GetFlag(5);
		}
		set
		{
			this.SetFlag(5, value);
		}
	}

	public bool IsStrikeout
	{
		get
		{
			return this.GetFlag(7);
		}
		set
		{
			this.SetFlag(7, value);
		}
	}

	public bool IsHidden
	{
		get
		{
			return this.GetFlag(8);
		}
		set
		{
			this.SetFlag(8, value);
		}
	}

	public bool IsLocked
	{
		get
		{
			return this.GetFlag(10);
		}
		set
		{
			this.SetFlag(10, value);
		}
	}

	public bool IsDeleted
	{
		get
		{
			return this.GetFlag(11);
		}
		set
		{
			this.SetFlag(11, value);
		}
	}

	public FillMode3 Alignment
	{
		get
		{
			// Bit 4 (mask 8) set means NonZero. Clear means EvenOdd, which is also what a missing
			// Flags entry gives.
			if (this.GetFlag(4))
			{
				return FillMode3.NonZero;
			}
			return FillMode3.EvenOdd;
		}
		set
		{
			if (value == FillMode3.NonZero)
			{
				this.SetFlag(4, true);
				return;
			}
			this.SetFlag(4, false);
		}
	}

	public DocumentMode Mode
	{
		get
		{
			// Bits are checked in the order 9, 6, 3. For example, with both bit 9 and bit 3 set,
			// the result is Normal.
			if (this.GetFlag(9))
			{
				return DocumentMode.Normal;
			}
			if (this.GetFlag(6))
			{
				return DocumentMode.Compatible;
			}
			if (this.GetFlag(3))
			{
				return DocumentMode.PDFX1999;
			}
			return DocumentMode.Undefined;
		}
		set
		{
			// Each handled value sets or clears bits 3 and 6 so that at most one of them is on,
			// and then bit 9 is set only for Normal. An unrecognized value returns early and
			// changes nothing.
			if (value == DocumentMode.Undefined)
			{
				this.SetFlag(3, false);
				this.SetFlag(6, false);
			}
			else if (value == DocumentMode.PDFX1999)
			{
				this.SetFlag(3, true);
				this.SetFlag(6, false);
			}
			else if (value == DocumentMode.Compatible)
			{
				this.SetFlag(3, false);
				this.SetFlag(6, true);
			}
			else if (value == DocumentMode.Normal)
			{
				this.SetFlag(3, false);
				this.SetFlag(6, false);
			}
			else
			{
				return;
			}
			this.SetFlag(9, value == DocumentMode.Normal);
		}
	}

	internal uint Flags
	{
		get
		{
			PdfNumber number = this.dictionary[ResourceStrings.DecodeString("", 59631)] as PdfNumber;
			if (number != null)
			{
				// The stored number is cast straight to uint. A missing or non-numeric entry reads
				// as 0, so every flag reads as false.
				return (uint)number.GetValue();
			}
			return 0U;
		}
		set
		{
			this.dictionary.Set(ResourceStrings.DecodeString("", 57471), new PdfNumber(value));
		}
	}

	public WebResource(Uri uri) : base(null)
	{
		if (uri == null)
		{
			throw new ArgumentNullException();
		}
		this.dictionary = new PdfDictionary2();
		this.dictionary.Set(ResourceStrings.DecodeString("櫥櫘檼毊櫈檋歔殴橅橬檽櫘", 63022), new PdfName(ResourceStrings.DecodeString("歰櫓橑橬橔毜橦檷毟檵橻檥檺", 59315)));
		this.dictionary.Set(ResourceStrings.DecodeString("檵檜歲檠檦檃檺檘歭檽", 63366), new PdfName(ResourceStrings.DecodeString("歬橂檫檎橍歜檽橻檷毜檡橵檭檼殤", 61388)));
		// The store is kept so Label need not rebuild it, and its PDF form is the value written
		// into the dictionary.
		this.store = new UriDocumentStore(uri);
		this.dictionary.Set(ResourceStrings.DecodeString("檡檦毭橼橈檧殀檹毹毭殗", 57464), this.store.ToPdfObject());
	}

	internal WebResource(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("橋檏櫘橰橻毣毸橋垲毾檖檒檅", 60065), new PdfName(ResourceStrings.DecodeString("欷橏檔檖檷歂橎檛檨橫歺橛", 57425)));
		copy.Set(ResourceStrings.DecodeString("殭橽檵橆殣櫔橢橅檟毄檋垵檌", 63303), new PdfName(ResourceStrings.DecodeString("散櫎橀殜毷檌檵橧檉毈檅毸垳", 61248)));
		PdfObject target = this.dictionary[ResourceStrings.DecodeString("橑檊檿檆殴垰殟櫋橭殏欂垯垳", 57363)];
		if (target != null)
		{
			copy.Set(ResourceStrings.DecodeString("橑檊檿檆殴垰殟櫋橭殏欂垯垳", 57363), target);
		}
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("檰櫖檆檙殏毯橩櫠殂毦檑殲", 59689),
			ResourceStrings.DecodeString("検檿正殔櫂檄歍櫉殲檼垰櫉毦", 60915)
		};
		for (int i = 0; i < array.Length; i++)
		{
			PdfObject value = this.dictionary[array[i]];
			if (value != null)
			{
				copy.Set(array[i], value.Clone());
			}
		}
		WebResource result = new WebResource(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("垴櫔檚檻歜橪檹檷歠歓毜", 58981)] != null)
		{
			for (int j = 0; j < this.Children.Count; j++)
			{
				result.Children.Add(this.Children[j]);
			}
		}
		return result;
	}

	internal override void Propagate(Context context)
	{
		base.Propagate(context);
		if (this.options != null)
		{
			this.options.Context = context;
		}
	}

	internal override PdfDictionary2 GetConfig()
	{
		return this.dictionary;
	}

	private bool GetFlag(byte bit)
	{
		// Bits are numbered from 1, so bit 5 tests mask 16. For example, Flags 18 (binary 10010)
		// gives true for bits 2 and 5 only.
		return (this.Flags >> (bit - 1)) % 2U != 0U;
	}

	private void SetFlag(byte bit, bool value)
	{
		if (value)
		{
			this.Flags |= 1U << (bit - 1);
			return;
		}
		// Clearing XORs the mask with all ones to get its complement. For example, bit 4 gives
		// mask 8, and Flags is ANDed with 0xFFFFFFF7.
		this.Flags &= uint.MaxValue ^ 1U << (bit - 1);
	}
}
