/*
 * Builds a PDF dictionary for a document being read, and writes any such dictionary in PDF syntax
 * while reporting byte positions in the output. The reader-based constructor fills a fresh
 * dictionary with fixed name entries, an empty array, a subject field of the certificate held by a
 * PdfKeyDerivation, and a zero-filled byte placeholder. The four-argument constructor runs that
 * constructor first and then adds up to three optional strings. WriteDictionary is static and
 * receives its dictionary from the caller, for example through GetDictionary.
 */
using System.IO;
using System.Text;

internal class PdfEncryptionDictionary
{
	private readonly PdfDictionary2 dictionary;

	internal PdfEncryptionDictionary(PdfDocumentReader reader)
	{
		this.dictionary = new PdfDictionary2();
		this.dictionary.Set(ResourceStrings.DecodeString("㯨หCRS冟憤컥뜈쫦忼ﯜ빐픢멜诱", 59020), new PdfName(ResourceStrings.DecodeString("㯨ห雰阴쯷뜾쪅忧ﮦ빮핺믾说먨踂샀쥞镬", 58019)));
		this.dictionary.Set(ResourceStrings.DecodeString("㯨ห劶阾쯵늆쫎忄ﮊ빴핽믶诰먪跀샂", 61641), new PdfName(ResourceStrings.DecodeString("㯨ห劯阼쯮늄쪐", 61084)));
		this.dictionary.Set(ResourceStrings.DecodeString("", 61904), new PdfName(ResourceStrings.DecodeString("", 62342)));
		this.dictionary.Set(ResourceStrings.DecodeString("㯨ห劺阴쯊늑쫂忣ﮌ믅䍚", 61750), new PdfArray());
		// Used here only for its SigningCertificate and for the length of its encoded output.
		PdfKeyDerivation derivation = new PdfKeyDerivation(reader.Catalog, reader.Pages, null, ResourceStrings.DecodeString("㯨ห劸阾쯲닉쪅忻", 57410), true);
		string text = PdfKeyDerivation.GetSubjectFields(derivation.SigningCertificate).GetField(ResourceStrings.DecodeString("㯨ห劸阶쯵늆쪏忣ﯣ빾픰", 63612));
		this.dictionary.Set(ResourceStrings.DecodeString("㯨ห雰阴쯷뜾쪅忧ﮦ빮핺믾说먨踂샀쥞镬", 58339), new PdfString(Encoding.Default.GetBytes(text), false));
		// Zero bytes with the same length as one encoded output produced now, which reserves that
		// much room in the dictionary.
		byte[] placeholder = new byte[derivation.GetEncoded(null, System.DateTime.Now, null).Length];
		this.dictionary.Set(ResourceStrings.DecodeString("㯨ห劰阐쯥늄쪜忥ﯫ빶픅", 63165), new PdfString(placeholder, true));
	}

	internal PdfEncryptionDictionary(PdfDocumentReader reader, string firstValue, string secondValue, string thirdValue)
		: this(reader)
	{
		// Null or empty arguments leave the dictionary as the base constructor built it.
		if (thirdValue != null && thirdValue != "")
		{
			this.dictionary.Set(ResourceStrings.DecodeString("㯨ห艭阦쯯", 57574), new PdfString(thirdValue));
		}
		if (firstValue != null && firstValue != "")
		{
			this.dictionary.Set(ResourceStrings.DecodeString("㯨ห劺阼쯲늆쪏", 63457), new PdfString(firstValue));
		}
		if (secondValue != null && secondValue != "")
		{
			this.dictionary.Set(ResourceStrings.DecodeString("㯨ห収阤쯨늄쪃忴ﮎ빼픅", 60547), new PdfString(secondValue));
		}
	}

	/// <summary>
	/// Keeps the given object itself, so changes made through GetDictionary reach the caller's
	/// dictionary.
	/// </summary>
	internal PdfEncryptionDictionary(PdfDictionary2 dictionary)
	{
		this.dictionary = dictionary;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return this.dictionary;
	}

	internal static int WriteDictionary(WriteContext context, PdfDictionary2 dictionary, out int[] offsets)
	{
		// Stays -1 if the first tracked key is absent. offsets[0] and offsets[3] are never written
		// here and stay 0.
		int result = -1;
		offsets = new int[4];
		Stream output = context.output;
		// 60 and 62 are '<' and '>', so the output opens with << and closes with >>. 32 is a space
		// and 10 a newline.
		output.WriteByte(60);
		output.WriteByte(60);
		string[] array = dictionary.GetKeys();
		int num = array.Length;
		for (int i = 0; i < num; i++)
		{
			string text = array[i];
			PdfName.WriteName(output, text);
			output.WriteByte(32);
			PdfObject obj = dictionary[text];
			// For this key the position is taken after the name and space but before the value,
			// and 30 spaces follow the value.
			if (text == ResourceStrings.DecodeString("㯨ห劺阺쯻늄", 61357))
			{
				result = (int)output.Position;
			}
			else if (text == ResourceStrings.DecodeString("㯨ห労阴쯨늄쪅", 60885))
			{
				offsets[1] = (int)output.Position;
			}
			if (obj is PdfDictionary2 || obj is PdfStream)
			{
				// Until context.ready is set, a nested dictionary or stream is written as the
				// indirect reference "Depth 0 R" instead of inline.
				if (context.ready)
				{
					obj.Accept(context);
				}
				else
				{
					DataFormatting.WriteDouble(obj.Depth, output);
					output.WriteByte(32);
					output.WriteByte(48);
					output.WriteByte(32);
					output.WriteByte(82);
				}
			}
			else if (text == ResourceStrings.DecodeString("㯨ห労阴쯨늄쪅", 60885))
			{
				PdfEncryption filter = context.filter;
				// The filter is cleared only while this value is written and is then restored, so
				// this value alone goes out without the context's filter.
				context.filter = null;
				obj.Accept(context);
				context.filter = filter;
			}
			else
			{
				obj.Accept(context);
			}
			if (text == ResourceStrings.DecodeString("㯨ห劺阺쯻늄", 61357))
			{
				for (int j = 0; j < 30; j++)
				{
					output.WriteByte(32);
				}
			}
			else if (text == ResourceStrings.DecodeString("㯨ห労阴쯨늄쪅", 60885))
			{
				// offsets[1] and offsets[2] therefore bracket exactly the written value of this
				// key.
				offsets[2] = (int)output.Position;
			}
			// Entries are separated by newlines, with none before the closing >>.
			if (i != num - 1)
			{
				output.WriteByte(10);
			}
		}
		output.WriteByte(62);
		output.WriteByte(62);
		return result;
	}
}
