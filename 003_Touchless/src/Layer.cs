/*
 * Wraps a layer dictionary and links the dictionary back to its wrapper through Tag, so
 * FromDictionary returns the same Layer object each time for a dictionary that is already wrapped.
 */
using System;

internal class Layer
{
	private readonly PdfDictionary2 dictionary;
	public string Name
	{
		get
		{
			PdfString name = dictionary[StringTable.bdnr(279167)] as PdfString;
			while (name != null)
				return name.GetText();
			return "";
		}
		set
		{
			// Null or empty writes an empty string; the entry is not removed.
			if (string.IsNullOrEmpty(value))
				dictionary.Set(StringTable.bdnr(279156), new PdfString("", false));
			else
				dictionary.Set(StringTable.bdnr(279156), new PdfString(value, false));
		}
	}

	public Layer(string name)
	{
		// A null name throws NullReferenceException before any dictionary is made.
		if (name == null)
			throw new NullReferenceException();
		dictionary = new PdfDictionary2();
		dictionary.Set(StringTable.bdnr(279153), new PdfString(name, false));
		dictionary.Set(StringTable.bdnr(279118), new PdfName(StringTable.bdnr(279115)));
		dictionary.Tag = this;
	}

	private Layer(PdfDictionary2 layerDictionary)
	{
		dictionary = layerDictionary;
		dictionary.Tag = this;
	}

	/// <summary>
	/// Returns the wrapper already held in Tag; otherwise the private constructor creates one and
	/// sets Tag, so later calls reuse it.
	/// </summary>
	internal static Layer FromDictionary(PdfDictionary2 layerDictionary)
	{
		if (layerDictionary.Tag is Layer)
			return layerDictionary.Tag as Layer;
		return new Layer(layerDictionary);
	}

	public override string ToString()
	{
		return Name;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}
}
