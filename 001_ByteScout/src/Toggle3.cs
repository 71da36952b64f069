/// <summary>
/// Wraps a catalog action dictionary that holds an on/off number entry and a FieldListBuilder over
/// another entry, created on first use. The parameterless constructor starts a dictionary with two
/// fixed name entries, while the internal constructor wraps an existing dictionary with its
/// context. Bind returns a context-bound copy with two fixed names and clones of two optional
/// entries. Propagate passes a new context on to the builder once it exists.
/// </summary>
internal class Toggle3 : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	private FieldListBuilder settings;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.Catalog;
		}
	}

	public bool IsEnabled
	{
		get
		{
			PdfNumber number = this.dictionary[ResourceStrings.DecodeString("檕毛毗欌歭櫈殘橈欼欎檴", 58803)] as PdfNumber;
			// Any nonzero number counts as enabled, so 2 or -1 read as true. A missing or
			// non-numeric entry reads as false.
			return number != null && number.GetValue() != 0.0;
		}
		set
		{
			// Writes always store exactly 1 or 0.
			if (value)
			{
				this.dictionary.Set(ResourceStrings.DecodeString("橀毭橤毹歧檥橧櫀毟橙檖欜", 59423), new PdfNumber(1.0));
				return;
			}
			this.dictionary.Set(ResourceStrings.DecodeString("橀毭橤毹歧檥橧櫀毟橙檖欜", 59423), new PdfNumber(0.0));
		}
	}

	public FieldListBuilder Settings
	{
		get
		{
			if (this.settings == null)
			{
				// The builder gets the entry's current value, which may be null, together with the
				// owning dictionary and the key. It is created once and then reused.
				this.settings = new FieldListBuilder(this.dictionary[ResourceStrings.DecodeString("橍橲檺橌欍橶歂橀檲橰橡檶", 62784)], this.Context, this.dictionary, ResourceStrings.DecodeString("橍橲檺橌欍橶歂橀檲橰橡檶", 62784));
			}
			return this.settings;
		}
	}

	public Toggle3() : base(null)
	{
		this.dictionary = new PdfDictionary2();
		this.dictionary.Set(ResourceStrings.DecodeString("椻橯檱毉橵歇毣歷欒櫸檭歁", 62033), new PdfName(ResourceStrings.DecodeString("橓殭橚岤歎橋欖櫚橷櫌", 57364)));
		this.dictionary.Set(ResourceStrings.DecodeString("橎檍櫉櫌毝毜櫌檶欪毳櫆檶歅橢", 60504), new PdfName(ResourceStrings.DecodeString("櫗橎櫇檜檓欍檼櫄殗殑", 63195)));
	}

	internal Toggle3(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("橆檡橵橉橞歟橘欋橾殝橌檭橞檫", 61033), new PdfName(ResourceStrings.DecodeString("檯殫殂殅檉殉橌歓檮橵櫀橠欆殮", 60438)));
		copy.Set(ResourceStrings.DecodeString("檸檤檶殝檦橿檲毴歿櫄檯殮橸歔", 59764), new PdfName(ResourceStrings.DecodeString("欯毻檬歛橛橺櫜殱殺橼毂檬橦檴橷", 61413)));
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("檵櫜檫檸檩櫘檌殦櫈歶歂檆橳毵", 58533),
			ResourceStrings.DecodeString("橒歋檯殽己檳橦橃檫檧殱歂歓檲", 61933)
		};
		foreach (string text in array)
		{
			PdfObject value = this.dictionary[text];
			if (value != null)
			{
				copy.Set(text, value.Clone());
			}
		}
		Toggle3 result = new Toggle3(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("檥毵檯殹檧檔殗檩歑歀櫄毷檭殌", 62246)] != null)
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
		// The builder is updated only if Settings has already created it. A builder created later
		// reads this.Context when it is built.
		if (this.settings != null)
		{
			this.settings.Context = context;
		}
	}

	internal override PdfDictionary2 GetConfig()
	{
		return this.dictionary;
	}
}
