/*
 * Holds a metadata action backed by a PDF dictionary, built either from a URI or from an existing
 * dictionary and context. Text reads and writes one string entry as ASCII bytes. Bind makes a
 * context-bound copy with two fixed name entries plus clones of whichever of two optional entries
 * exist, and GetConfig returns the dictionary that Text writes into.
 */
using System;
using System.Text;

internal class Cookie : ActionBase
{
	private readonly PdfDictionary2 dictionary;

	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.Metadata;
		}
	}

	public string Text
	{
		get
		{
			// A missing entry or one that is not a string reads as an empty string, never null.
			PdfString value = this.dictionary[ResourceStrings.DecodeString("橻檴櫃殹檯歚歉檨橤櫡歎檋檧與檜", 61102)] as PdfString;
			if (value != null)
			{
				return value.GetText();
			}
			return "";
		}
		set
		{
			// Null is stored as an empty string. Encoding.ASCII turns any non-ASCII character into
			// '?', so such text does not come back unchanged.
			string text = value;
			if (text == null)
			{
				text = "";
			}
			this.dictionary.Set(ResourceStrings.DecodeString("正橈檦橔殧歮櫍橶櫖欂檳欌檽歈", 60633), new PdfString(Encoding.ASCII.GetBytes(text), false));
		}
	}

	public Cookie(Uri uri) : base(null)
	{
		if (uri == null)
		{
			throw new ArgumentNullException();
		}
		this.dictionary = new PdfDictionary2();
		this.dictionary.Set(ResourceStrings.DecodeString("橻檴櫝檫櫦橮檊毭殕檆檙監櫋歰歆", 60307), new PdfName(ResourceStrings.DecodeString("栻栠栘栘桎歞歸歑櫚檿檰檸櫚毓殺", 62697)));
		this.dictionary.Set(ResourceStrings.DecodeString("橍檪檥橹歭殠檋檮橭檿橰殌檸毂檐檮殺", 60698), new PdfName(ResourceStrings.DecodeString("", 62333)));
		// The key comes from the same decode call as the name stored on the line above. A relative
		// Uri makes AbsoluteUri throw InvalidOperationException before this entry is written.
		this.dictionary.Set(ResourceStrings.DecodeString("", 62333), new PdfString(Encoding.ASCII.GetBytes(uri.AbsoluteUri), false));
	}

	internal Cookie(PdfDictionary2 dictionary, Context context) : base(context)
	{
		this.dictionary = dictionary;
	}

	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(ResourceStrings.DecodeString("檏檝櫘檋櫙欃橨橚欼櫜歎欍檉檖", 61447), new PdfName(ResourceStrings.DecodeString("橐歫橤櫉橺殲歴欬櫩橰歓檴檶橓", 62777)));
		copy.Set(ResourceStrings.DecodeString("歟殮歷橲檢橲橫橙欀橉櫓檌歉橐歌欄", 57368), new PdfName(ResourceStrings.DecodeString("栻栠栘栘桎歞歸歑櫚檿檰檸櫚毓殺", 63480)));
		string[] array = new string[]
		{
			ResourceStrings.DecodeString("栻栠栘栘桎歞歸歑櫚檿檰檸櫚毓殺", 63480),
			ResourceStrings.DecodeString("橁檫歖櫙櫘歔橆毥櫩歋毄檿殞檷", 59022)
		};
		foreach (string text in array)
		{
			PdfObject value = this.dictionary[text];
			// Entries that are absent from the source are skipped rather than written as null.
			if (value != null)
			{
				copy.Set(text, value.Clone());
			}
		}
		Cookie result = new Cookie(copy, context);
		if (this.dictionary[ResourceStrings.DecodeString("檭檝檨櫃檣歑殉檜檹檹歯檺欜櫞檣檶檜檳殽檷檎歌", 58340)] != null)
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
