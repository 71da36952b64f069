/// <summary>
/// Canvas that also builds a form stream over its own content stream at construction. The form
/// dictionary gets two fixed name entries, a box from 0,0 to Width,Height, the canvas resource root
/// and, when one is supplied, a six-number matrix. Save registers the form as an XObject resource
/// through the options and passes the resolved result, with the given stream, to an
/// XObjectOperator. ReencodeContent builds a standalone copy of a form-like stream from fresh
/// content bytes plus cloned or copied dictionary entries.
/// </summary>
internal class PageTemplate : PdfCanvas
{
	private PdfStream _form;

	public PageTemplate(float width, float height)
		: base(width, height)
	{
		InitializeForm(null);
	}

	internal PageTemplate(float width, float height, float[] matrix)
		: base(width, height)
	{
		InitializeForm(matrix);
	}

	internal PageTemplate(System.IO.MemoryStream stream, FileOptions options, float width, float height)
		: base(stream, options, width, height)
	{
		InitializeForm(null);
	}

	internal void Save(System.IO.MemoryStream stream, FileOptions options)
	{
		new XObjectOperator(options.Resolve(ResourceKind.XObject, _form)).DecodeFromStream(stream);
	}

	internal static PdfStream ReencodeContent(PdfStream source)
	{
		// Rewinds the source content before reading because its position may be at the end after
		// writing; afterwards both the source and the copy are left positioned at their ends.
		System.IO.MemoryStream content = source.GetContentStream();
		byte[] buffer = new byte[content.Length];
		content.Position = 0L;
		content.Read(buffer, 0, buffer.Length);
		System.IO.MemoryStream copy = new System.IO.MemoryStream();
		copy.Write(buffer, 0, buffer.Length);
		PdfDictionary2 sourceDictionary = source.Dictionary;
		PdfDictionary2 dictionary = new PdfDictionary2();
		// Entries under these nine keys are cloned only when present, so absent keys stay absent
		// in the new dictionary.
		string[] keys = new string[9] { ResourceStrings.DecodeString("", 58841), ResourceStrings.DecodeString("", 61159), ResourceStrings.DecodeString("", 58909), ResourceStrings.DecodeString("", 59603), ResourceStrings.DecodeString("", 57520), ResourceStrings.DecodeString("", 61258), ResourceStrings.DecodeString("", 62083), ResourceStrings.DecodeString("", 60728), ResourceStrings.DecodeString("", 59159) };
		for (int i = 0; i < keys.Length; i++)
		{
			PdfObject value = sourceDictionary[keys[i]];
			if (value != null)
			{
				dictionary.Set(keys[i], value.Clone());
			}
		}
		// The resources and store entries are copied only when they are dictionaries, through
		// their own copiers rather than Clone.
		PdfDictionary2 resources = sourceDictionary[ResourceStrings.DecodeString("", 61138)] as PdfDictionary2;
		if (resources != null)
		{
			dictionary.Set(ResourceStrings.DecodeString("", 61138), ResourceDictionaryCopier.CopyResources(resources));
		}
		PdfDictionary2 store = sourceDictionary[ResourceStrings.DecodeString("", 58921)] as PdfDictionary2;
		if (store != null)
		{
			dictionary.Set(ResourceStrings.DecodeString("", 58921), StoreCopier.CloneStore(store));
		}
		PdfObject first = sourceDictionary[ResourceStrings.DecodeString("", 58682)];
		if (first != null)
		{
			dictionary.Set(ResourceStrings.DecodeString("", 58682), first.Clone());
		}
		PdfObject second = sourceDictionary[ResourceStrings.DecodeString("", 58668)];
		if (second != null)
		{
			dictionary.Set(ResourceStrings.DecodeString("", 58668), second.Clone());
		}
		return new PdfStream(dictionary, copy);
	}

	internal PdfStream GetDocument()
	{
		return _form;
	}

	private void InitializeForm(float[] matrix)
	{
		_form = new PdfStream(new PdfDictionary2(), ContentStream);
		_form.Dictionary.Set(ResourceStrings.DecodeString("", 57896), new PdfName(ResourceStrings.DecodeString("", 62584)));
		_form.Dictionary.Set(ResourceStrings.DecodeString("", 59839), new PdfName(ResourceStrings.DecodeString("", 60076)));
		PdfArray box = new PdfArray();
		box.Add(new PdfNumber(0.0));
		box.Add(new PdfNumber(0.0));
		box.Add(new PdfNumber(Width));
		box.Add(new PdfNumber(Height));
		_form.Dictionary.Set(ResourceStrings.DecodeString("", 62125), box);
		_form.Dictionary.Set(ResourceStrings.DecodeString("", 63355), Resources.Root);
		PdfArray matrixArray = new PdfArray();
		// A non-null matrix must hold at least six values; only indices 0 to 5 are read, and a
		// null matrix leaves the entry unset.
		if (matrix != null)
		{
			matrixArray.Add(new PdfNumber(matrix[0]));
			matrixArray.Add(new PdfNumber(matrix[1]));
			matrixArray.Add(new PdfNumber(matrix[2]));
			matrixArray.Add(new PdfNumber(matrix[3]));
			matrixArray.Add(new PdfNumber(matrix[4]));
			matrixArray.Add(new PdfNumber(matrix[5]));
			_form.Dictionary.Set(ResourceStrings.DecodeString("", 58730), matrixArray);
		}
	}
}
