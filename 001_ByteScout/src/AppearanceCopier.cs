/// <summary>
/// Builds a new dictionary that holds clones of up to eleven fixed keys from the source. Keys that
/// are missing or null in the source are left out rather than set, so a source with none of them
/// gives an empty result. The source itself is only read.
/// </summary>
internal class AppearanceCopier
{
	internal static PdfDictionary2 CopyAppearance(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] array = new string[11]
		{
			ResourceStrings.DecodeString("", 61910),
			ResourceStrings.DecodeString("", 60430),
			ResourceStrings.DecodeString("", 57757),
			ResourceStrings.DecodeString("", 62227),
			ResourceStrings.DecodeString("", 61246),
			ResourceStrings.DecodeString("", 59317),
			ResourceStrings.DecodeString("", 61048),
			ResourceStrings.DecodeString("", 62205),
			ResourceStrings.DecodeString("", 63650),
			ResourceStrings.DecodeString("", 62680),
			ResourceStrings.DecodeString("", 63086)
		};
		string[] keys = array;
		foreach (string key in keys)
		{
			PdfObject value = source[key];
			// Only non-null values are cloned, so an absent entry stays absent in the result.
			if (value != null)
			{
				result.Set(key, value.Clone());
			}
		}
		return result;
	}

	public AppearanceCopier()
	{
	}
}
