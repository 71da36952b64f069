/// <summary>
/// Wraps a PDF dictionary as an action node whose Kind is RefreshTable. Bind builds a new
/// dictionary with two fixed name entries and clones in whichever of four optional entries the
/// source holds. It then wraps the result in a new Group2 for the given context and passes the
/// existing children along only when one more key is present in the source. GetConfig returns the
/// wrapped dictionary.
/// </summary>
internal class Group2 : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.RefreshTable;
		}
	}

	internal Group2(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("栎桚桲梱槠歎歼毸殺毌毞檚毦毐", 58402), new PdfName(ResourceStrings.DecodeString("椤椂椄椘欎欘殔毰毂殠殴歀歎檌毕毂檠毞殌毌", 62367)));
		copy.Set(ResourceStrings.DecodeString("栎栍栆桰栃栆歞归丂歆歋", 58035), new PdfName(ResourceStrings.DecodeString("欏桱毵毎毈殨洎櫂歷櫝歓殐", 59360)));
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("檸検椂毰歌檲", 61398),
			ResourceStrings.DecodeString("橂檈欘歬檂", 58621),
			ResourceStrings.DecodeString("歎洖檚毌殌毦檆歍歋毈毌毊", 63213),
			ResourceStrings.DecodeString("橐橮檆欔檒毪橒毶檢檰檆毘欈毄", 57603)
		};
		foreach (string text in array)
		{
			PdfObject value = this.dictionary[text];
			if (value != null)
			{
				copy.Set(text, value.Clone());
			}
		}
		Group2 result = new Group2(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("毴毀殐歠歍櫀毺殒毼橘歞檌歠歨", 59366)] != null)
		{
			for (int i = 0; i < this.Children.Count; i++)
			{
				result.Children.Add(this.Children[i]);
			}
		}
		return result;
	}

	internal override PdfDictionary2 GetConfig()
	{
		return this.dictionary;
	}
}
