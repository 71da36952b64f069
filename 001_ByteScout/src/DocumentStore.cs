using System.Text;

/// <summary>
/// A file specification: the dictionary (/Type /Filespec) that names a file for an action or an
/// attachment, by its file name (/F, bytes in the system code page), its text file name (/UF)
/// and, for an embedded file, the streams of /EF.
/// </summary>
internal class DocumentStore
{
	private readonly PdfDictionary2 values;

	/// <summary>
	/// The file name (/F), read as bytes in the system default code page.
	/// </summary>
	public string Name
	{
		get
		{
			PdfString text = values["F"] as PdfString;
			if (text == null)
			{
				return "";
			}
			return Encoding.Default.GetString(text.GetBytes());
		}
		internal set
		{
			values.Set("F", new PdfString(Encoding.Default.GetBytes(value), false));
		}
	}

	/// <summary>
	/// The file name as text (/UF); empty when the specification has none.
	/// </summary>
	public string FileName
	{
		get
		{
			PdfString text = values["UF"] as PdfString;
			if (text == null)
			{
				return "";
			}
			return text.GetText();
		}
		internal set
		{
			// Text with characters outside Latin-1 is written as a text string; anything else as
			// bytes in the system default code page, as Name is read back.
			if (ContainsNonLatin(value))
			{
				values.Set("UF", new PdfString(value));
				return;
			}
			values.Set("UF", new PdfString(Encoding.Default.GetBytes(value), false));
		}
	}

	/// <summary>
	/// The embedded file streams (/EF), keyed like the file names.
	/// </summary>
	internal PdfDictionary2 Files
	{
		get
		{
			return values["EF"] as PdfDictionary2;
		}
		set
		{
			values.Set("EF", value);
		}
	}

	/// <summary>
	/// A new specification starts with its type entry set; one read from a document is wrapped as
	/// it is.
	/// </summary>
	internal DocumentStore()
	{
		values = new PdfDictionary2();
		values.Set("Type", new PdfName("Filespec"));
	}

	internal DocumentStore(PdfDictionary2 values)
	{
		this.values = values;
	}

	/// <summary>
	/// True when a character lies outside the single-byte Latin-1 range.
	/// </summary>
	private static bool ContainsNonLatin(string value)
	{
		foreach (char c in value)
		{
			if (c > 255)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The specification's dictionary, to be set as the value of a file entry.
	/// </summary>
	internal PdfDictionary2 ToPdfObject()
	{
		return values;
	}
}
