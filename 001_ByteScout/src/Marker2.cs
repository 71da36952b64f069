/// <summary>
/// Wraps a PDF dictionary as an action node whose Kind is Outlines. Bind writes two fixed name
/// entries, carries one entry over as the same object, and clones two optional entries into a new
/// Marker2 for the given context.
/// </summary>
internal class Marker2 : ActionBase
{
	private PdfDictionary2 dictionary;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.Outlines;
		}
	}

	internal Marker2(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("", 62383), new PdfName(ResourceStrings.DecodeString("", 60636)));
		copy.Set(ResourceStrings.DecodeString("", 63565), new PdfName(ResourceStrings.DecodeString("", 61139)));
		PdfObject target = this.dictionary[ResourceStrings.DecodeString("", 62348)];
		if (target != null)
		{
			// Unlike the entries cloned below, this one is set without Clone, so the copy and the
			// source hold the same object.
			copy.Set(ResourceStrings.DecodeString("", 62348), target);
		}
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("", 57449),
			ResourceStrings.DecodeString("", 57611)
		};
		for (int i = 0; i < array.Length; i++)
		{
			PdfObject value = this.dictionary[array[i]];
			if (value != null)
			{
				copy.Set(array[i], value.Clone());
			}
		}
		Marker2 result = new Marker2(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("", 59462)] != null)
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
