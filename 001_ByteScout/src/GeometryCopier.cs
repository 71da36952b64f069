/// <summary>
/// Builds a new dictionary from a source in two passes. First it clones five fixed keys as they
/// are. Then it rebuilds six fixed array keys. Each of those arrays is replaced by a new array of
/// its dictionary elements, and each element is passed through AppearanceCopier.CopyAppearance, so
/// only that method's eleven keys survive in each element.
/// </summary>
internal class GeometryCopier
{
	internal static PdfDictionary2 CopyGeometry(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] array = new string[5]
		{
			ResourceStrings.DecodeString("", 61465),
			ResourceStrings.DecodeString("", 62552),
			ResourceStrings.DecodeString("", 57764),
			ResourceStrings.DecodeString("", 59747),
			ResourceStrings.DecodeString("", 58725)
		};
		string[] keys = array;
		foreach (string key in keys)
		{
			PdfObject value = source[key];
			if (value != null)
			{
				result.Set(key, value.Clone());
			}
		}
		array = new string[6]
		{
			ResourceStrings.DecodeString("", 59756),
			ResourceStrings.DecodeString("", 60528),
			ResourceStrings.DecodeString("", 60541),
			ResourceStrings.DecodeString("", 63680),
			ResourceStrings.DecodeString("", 62551),
			ResourceStrings.DecodeString("", 62421)
		};
		string[] arrayKeys = array;
		foreach (string text in arrayKeys)
		{
			// A key that is missing or holds a non-array value is skipped, and nothing is written
			// for it.
			PdfArray items = source[text] as PdfArray;
			if (items == null)
			{
				continue;
			}
			PdfArray copy = new PdfArray();
			for (int j = 0; j < items.Count; j++)
			{
				PdfDictionary2 item = items[j] as PdfDictionary2;
				// Elements that are not dictionaries are dropped, so the copy can be shorter, e.g.
				// [dict, number, dict] becomes two entries. An array with no dictionaries is still
				// written, as an empty array.
				if (item != null)
				{
					copy.Add(AppearanceCopier.CopyAppearance(item));
				}
			}
			result.Set(text, copy);
		}
		return result;
	}

	public GeometryCopier()
	{
	}
}
