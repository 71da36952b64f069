/// <summary>
/// Wraps a PDF dictionary and exposes typed accessors over its entries: a lazily loaded store whose
/// name is read, a rotation converted through AnnotationConverters, an image stream, and a
/// two-number array read as an X and Y scale pair. The public constructor builds a new dictionary
/// seeded with a DocumentSource's PDF object and a boolean set to true, while the internal one
/// wraps an existing dictionary. Getters fall back to defaults (empty name, null image, 1) when an
/// entry is missing or has another type, and GetProperties returns the live dictionary that every
/// setter writes into.
/// </summary>
internal class ResourceProperties
{
	private readonly PdfDictionary2 properties;
	/// <summary>
	/// Filled on the first SourceName read through LoadStore; it stays null if no dictionary entry
	/// is found, so each later read repeats the lookup.
	/// </summary>
	private DocumentStore store;
	public string SourceName
	{
		get
		{
			if (store == null)
			{
				LoadStore();
			}
			if (store == null)
			{
				return "";
			}
			return store.Name;
		}
	}
	public PageRotation Tint
	{
		get
		{
			return AnnotationConverters.NumberToRotation(properties[ResourceStrings.DecodeString("", 63357)] as PdfNumber);
		}
		set
		{
			properties.Set(ResourceStrings.DecodeString("", 63608), AnnotationConverters.RotationToNumber(value));
		}
	}
	public PdfImage Outline
	{
		get
		{
			PdfStream stream = properties[ResourceStrings.DecodeString("", 62373)] as PdfStream;
			if (stream == null)
			{
				return null;
			}
			return new PdfImage(stream);
		}
		set
		{
			properties.Set(ResourceStrings.DecodeString("", 63052), value.GetPdfStream());
		}
	}
	internal float ScaleX
	{
		get
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 60940)] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			// An array whose length is not 2 is replaced in the dictionary by [1 1], so this
			// getter repairs the entry as a side effect and reports 1.
			if (array.Count != 2)
			{
				PdfArray newArray = new PdfArray();
				properties.Set(ResourceStrings.DecodeString("", 60940), newArray);
				newArray.Add(new PdfNumber((double)1f));
				newArray.Add(new PdfNumber((double)1f));
				return 1f;
			}
			PdfNumber number = array[0] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 60695)] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				properties.Set(ResourceStrings.DecodeString("", 60695), array);
				array.Add(new PdfNumber((double)value));
				array.Add(new PdfNumber((double)1f));
			}
			// Swaps only slot 0, keeping the Y value at index 1; for example, [3 4] set to 5
			// becomes [5 4].
			array.RemoveAt(0);
			array.InsertAt(0, new PdfNumber((double)value));
		}
	}
	internal float ScaleY
	{
		get
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 62814)] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			if (array.Count != 2)
			{
				array = new PdfArray();
				properties.Set(ResourceStrings.DecodeString("", 62814), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)1f));
				return 1f;
			}
			PdfNumber number = array[1] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 62162)] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				properties.Set(ResourceStrings.DecodeString("", 62162), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)value));
			}
			// Drops the Y value and appends the new one, which returns to index 1 only while the
			// array holds two items; for example, [3 4] set to 6 becomes [3 6].
			array.RemoveAt(1);
			array.Add(new PdfNumber((double)value));
		}
	}
	public ResourceProperties(string name)
	{
		// A null name is stored as an empty string before the DocumentSource is built.
		if (name == null)
		{
			name = "";
		}
		store = new DocumentSource(name);
		properties = new PdfDictionary2();
		properties.Set(ResourceStrings.DecodeString("", 60336), store.ToPdfObject());
		properties.Set(ResourceStrings.DecodeString("", 58623), new PdfBoolean(true));
	}
	internal ResourceProperties(PdfDictionary2 dictionary)
	{
		// A null dictionary is replaced by an empty one, so the accessors can always index into
		// it.
		properties = dictionary ?? new PdfDictionary2();
	}
	internal PdfDictionary2 GetProperties()
	{
		return properties;
	}
	private void LoadStore()
	{
		PdfDictionary2 dictionary = properties[ResourceStrings.DecodeString("", 60877)] as PdfDictionary2;
		if (dictionary != null)
		{
			store = new DocumentStore(dictionary);
		}
	}
}
