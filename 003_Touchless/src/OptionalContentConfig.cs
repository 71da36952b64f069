/// <summary>
/// Wraps a configuration dictionary. The string properties read and write text entries, and Usage
/// maps a name through PdfEnumMapper. Layers, Intents and Order build their wrappers on first
/// access over arrays, and any array that is missing is created and stored in the dictionary at
/// that point.
/// </summary>
internal class OptionalContentConfig
{
	private readonly PdfDictionary2 dictionary;
	private LayerCollection layers;
	private LayerCollection intents;
	private ObjectList order;

	public string Name
	{
		get
		{
			PdfString name = dictionary[StringTable.bdnr(279132)] as PdfString;
			while (name != null)
				return name.GetText();
			return "";
		}
		set
		{
			// Null or empty removes the entry, unlike Layer.Name, and the getter then returns an
			// empty string.
			if (string.IsNullOrEmpty(value))
				dictionary.Remove(StringTable.bdnr(279129));
			else
				dictionary.Set(StringTable.bdnr(279129), new PdfString(value, false));
		}
	}

	public string Intent
	{
		get
		{
			PdfString intent = dictionary[StringTable.bdnr(279126)] as PdfString;
			while (intent != null)
				return intent.GetText();
			return "";
		}
		set
		{
			if (string.IsNullOrEmpty(value))
				dictionary.Remove(StringTable.bdnr(279470));
			else
				dictionary.Set(StringTable.bdnr(279470), new PdfString(value, false));
		}
	}

	public PdfRectangle Usage
	{
		// An entry that is missing or is not a PdfName reaches the mapper as null.
		get { return PdfEnumMapper.NameToStyleKind(dictionary[StringTable.bdnr(279462)] as PdfName); }
		set { dictionary.Set(StringTable.bdnr(279480), PdfEnumMapper.StyleKindToName(value)); }
	}

	public LayerCollection Layers
	{
		get
		{
			if (layers == null)
				LoadLayers();
			return layers;
		}
	}

	public LayerCollection Intents
	{
		get
		{
			if (intents == null)
				LoadIntents();
			return intents;
		}
	}

	public ObjectList Order
	{
		get
		{
			if (order == null)
				LoadOrder();
			return order;
		}
	}

	internal OptionalContentConfig()
	{
	}

	internal OptionalContentConfig(PdfDictionary2 configDictionary)
	{
		dictionary = configDictionary;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}

	private void LoadLayers()
	{
		PdfArray array = dictionary[StringTable.bdnr(279474)] as PdfArray;
		// The while runs at most once and acts as an if: the new array is stored in the dictionary
		// first, so the collection and the dictionary share it and later Add calls land in the
		// dictionary.
		while (array == null)
		{
			array = new PdfArray();
			dictionary.Set(StringTable.bdnr(279474), array);
			break;
		}
		layers = new LayerCollection(array);
	}

	private void LoadIntents()
	{
		// Same pattern as LoadLayers for another array, which is also wrapped in a
		// LayerCollection.
		PdfArray array = dictionary[StringTable.bdnr(279437)] as PdfArray;
		while (array == null)
		{
			array = new PdfArray();
			dictionary.Set(StringTable.bdnr(279437), array);
			break;
		}
		intents = new LayerCollection(array);
	}

	private void LoadOrder()
	{
		// Same create-and-store pattern, with the array wrapped in an ObjectList instead.
		PdfArray array = dictionary[StringTable.bdnr(279433)] as PdfArray;
		while (array == null)
		{
			array = new PdfArray();
			dictionary.Set(StringTable.bdnr(279433), array);
			break;
		}
		order = new ObjectList(array);
	}
}
