/// <summary>
/// Builds a separate copy of an annotation dictionary. ExportProperties clones only a fixed list of
/// ten entries, skips any that are absent, and then passes the appearance sub-dictionary, if there
/// is one, to ExportAppearance. That helper keeps three entries. It turns each stream into the
/// result of ImageContent.Decode, and each nested dictionary into a dictionary of its decoded
/// stream states.
/// </summary>
static class AnnotationSerializer
	{
		internal static PdfDictionary2 ExportProperties(PdfDictionary2 source)
		{
			PdfDictionary2 result = new PdfDictionary2();
			string[] array = new string[]
			{
				StringTable.GetString(280254),
				StringTable.GetString(280251),
				StringTable.GetString(280243),
				StringTable.GetString(280200),
				StringTable.GetString(280193),
				StringTable.GetString(280220),
				StringTable.GetString(280222),
				StringTable.GetString(280216),
				StringTable.GetString(280215),
				StringTable.GetString(280209)
			};
			string[] keys = array;
			int num = 0;
			while (true)
			{
				bool flag = num < keys.Length;
				if (!flag)
				{
					break;
				}
				PdfObject value = source[keys[num]];
				bool flag2 = value != null;
				if (flag2)
				{
					result.Set(keys[num], value.Clone());
				}
				num++;
			}
			// The appearance entry is rebuilt by ExportAppearance rather than cloned, so its
			// streams come out decoded.
			PdfDictionary2 appearance = source[StringTable.GetString(280300)] as PdfDictionary2;
			bool flag3 = appearance != null;
			if (flag3)
			{
				result.Set(StringTable.GetString(280300), AnnotationSerializer.ExportAppearance(appearance));
			}
			return result;
		}

		private static PdfDictionary2 ExportAppearance(PdfDictionary2 source)
		{
			PdfDictionary2 result = new PdfDictionary2();
			string[] array = new string[]
			{
				StringTable.GetString(280303),
				StringTable.GetString(280297),
				StringTable.GetString(280299)
			};
			string[] keys = array;
			for (int num = 0; num < keys.Length; num++)
			{
				PdfObject value = source[keys[num]];
				PdfStream2 stream = value as PdfStream2;
				// The stream test comes first, so a stream never reaches the dictionary branch;
				// values of any other type, and absent ones, are left out.
				if (stream != null)
				{
					result.Set(keys[num], ImageContent.Decode(stream));
				}
				else if (value is PdfDictionary2)
				{
					// Non-stream states are dropped, and the states dictionary is stored even if
					// it ends up empty.
					PdfDictionary2 states = new PdfDictionary2();
					string[] stateKeys = (value as PdfDictionary2).GetKeys();
					for (int i = 0; i < stateKeys.Length; i++)
					{
						PdfStream2 stateStream = (value as PdfDictionary2)[stateKeys[i]] as PdfStream2;
						if (stateStream != null)
						{
							states.Set(stateKeys[i], ImageContent.Decode(stateStream));
						}
					}
					result.Set(keys[num], states);
				}
			}
			return result;
		}
	}
