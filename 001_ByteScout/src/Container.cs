/// <summary>
/// Wraps a PDF dictionary as an action node whose Kind is Container. Bind builds a new copy tied to
/// a given context, and GetConfig returns the wrapped dictionary object itself rather than a copy.
/// </summary>
internal class Container : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.Container;
		}
	}

	internal Container(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("", 58869), new PdfName(ResourceStrings.DecodeString("", 63118)));
		copy.Set(ResourceStrings.DecodeString("", 60033), new PdfName(ResourceStrings.DecodeString("", 61148)));
		// The as-cast gives null both for a missing entry and for a value that is not a
		// dictionary, so in either case the copy gets no font entry.
		PdfDictionary2 fonts = this.dictionary[ResourceStrings.DecodeString("", 61148)] as PdfDictionary2;
		if (fonts != null)
		{
			copy.Set(ResourceStrings.DecodeString("", 61148), FontDictionaryCopier.CopyFonts(fonts));
		}
		Container result = new Container(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("", 58926)] != null)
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
}
