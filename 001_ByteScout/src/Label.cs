/// <summary>
/// Wraps a PDF dictionary as an action node whose Kind is ExtensionDictionary. Bind gives the copy
/// two fixed name entries and clones of up to two optional entries, then wraps it in a new Label
/// for the given context.
/// </summary>
internal class Label : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.ExtensionDictionary;
		}
	}

	internal Label(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("檪檴橸櫌歠橍櫈櫣歭櫠歄櫂歄歌", 62226), new PdfName(ResourceStrings.DecodeString("橲櫏歴橰橑毽櫒橗櫉毵檾殴歔", 62313)));
		copy.Set(ResourceStrings.DecodeString("檡歑檍櫌橊毱橱橜毢毴毬毲櫐", 57356), new PdfName(ResourceStrings.DecodeString("橚殘歛橬檭橔歆檙橒毎毛橔橱", 60796)));
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("梉梲橾櫜檭檡橤櫑橌橇檰梿檨殍", 58942),
			ResourceStrings.DecodeString("檯檤歔檻歔櫍櫅歓殞櫓歖歇檍殀檃", 60500)
		};
		foreach (string text in array)
		{
			// The indexer result is checked for null, so a key missing from the source is simply
			// left out of the copy.
			PdfObject value = this.dictionary[text];
			if (value != null)
			{
				copy.Set(text, value.Clone());
			}
		}
		Label result = new Label(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("橢橼橣橐檸橔毝比歯橰橣橻歶", 57395)] != null)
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
