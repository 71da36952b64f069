/// <summary>
/// Wraps a style dictionary and exposes a rotation, two colours and three text entries. Getters
/// convert the stored PDF objects. Setters write back, or remove the entry when given null for a
/// colour, or null or empty text for a string. Unlike ScaleState and StrokeState, it raises no
/// change events. CloneStyle makes a detached copy from eight cloned keys plus three keys whose
/// stream values are passed through PageTemplate.ReencodeContent.
/// </summary>
internal class TextStyle
{
	private readonly PdfDictionary2 properties;

	public PageRotation Margin
	{
		get
		{
			return AnnotationConverters.NumberToRotation(properties[ResourceStrings.DecodeString("", 62235)] as PdfNumber);
		}
		set
		{
			properties.Set(ResourceStrings.DecodeString("", 62058), AnnotationConverters.RotationToNumber(value));
		}
	}

	public ColorModel Fill
	{
		get
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 60930)] as PdfArray;
			// An empty array is treated like a missing one and returns null, so an empty component
			// list never reaches the converter.
			if (array != null && array.Count != 0)
			{
				return AnnotationConverters.ColorComponentsToColor(array);
			}
			return null;
		}
		set
		{
			if (value == null)
			{
				properties.Remove(ResourceStrings.DecodeString("", 61997));
			}
			else
			{
				properties.Set(ResourceStrings.DecodeString("", 61997), AnnotationConverters.ColorToComponents(value));
			}
		}
	}

	public ColorModel Stroke
	{
		get
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 60072)] as PdfArray;
			// Same rule as Fill: a missing or empty array reads as no colour.
			if (array != null && array.Count != 0)
			{
				return AnnotationConverters.ColorComponentsToColor(array);
			}
			return null;
		}
		set
		{
			if (value == null)
			{
				properties.Remove(ResourceStrings.DecodeString("", 58606));
			}
			else
			{
				properties.Set(ResourceStrings.DecodeString("", 58606), AnnotationConverters.ColorToComponents(value));
			}
		}
	}

	public string Title
	{
		get
		{
			PdfString text = properties[ResourceStrings.DecodeString("", 61926)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			// Missing or non-string entries read as "". The setter removes the entry for "", so
			// empty text and absence are the same state.
			return "";
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				properties.Remove(ResourceStrings.DecodeString("", 58106));
			}
			else
			{
				properties.Set(ResourceStrings.DecodeString("", 58106), new PdfString(value));
			}
		}
	}

	public string Caption
	{
		get
		{
			PdfString text = properties[ResourceStrings.DecodeString("", 57673)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			// Same round trip as Title: "" on read means no entry, and setting "" or null removes
			// it.
			return "";
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				properties.Remove(ResourceStrings.DecodeString("", 63621));
			}
			else
			{
				properties.Set(ResourceStrings.DecodeString("", 63621), new PdfString(value));
			}
		}
	}

	public string Tooltip
	{
		get
		{
			PdfString text = properties[ResourceStrings.DecodeString("", 58411)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			// Same round trip as Title: "" on read means no entry, and setting "" or null removes
			// it.
			return "";
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				properties.Remove(ResourceStrings.DecodeString("", 57382));
			}
			else
			{
				properties.Set(ResourceStrings.DecodeString("", 57382), new PdfString(value));
			}
		}
	}

	internal TextStyle()
	{
		properties = new PdfDictionary2();
	}

	internal TextStyle(PdfDictionary2 properties)
	{
		this.properties = properties;
	}

	internal PdfDictionary2 GetProperties()
	{
		return properties;
	}

	internal static PdfDictionary2 CloneStyle(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] array = new string[8]
		{
			ResourceStrings.DecodeString("", 60803),
			ResourceStrings.DecodeString("", 63049),
			ResourceStrings.DecodeString("", 58334),
			ResourceStrings.DecodeString("", 60155),
			ResourceStrings.DecodeString("", 58488),
			ResourceStrings.DecodeString("", 61058),
			ResourceStrings.DecodeString("", 63239),
			ResourceStrings.DecodeString("", 61351)
		};
		string[] keys = array;
		foreach (string key in keys)
		{
			// These eight keys are cloned as they are; missing ones are left out.
			PdfObject value = source[key];
			if (value != null)
			{
				result.Set(key, value.Clone());
			}
		}
		array = new string[3]
		{
			ResourceStrings.DecodeString("", 57449),
			ResourceStrings.DecodeString("", 58855),
			ResourceStrings.DecodeString("", 61627)
		};
		string[] streamKeys = array;
		foreach (string text in streamKeys)
		{
			// Values under these keys that are not streams are not copied at all. Streams are not
			// cloned; the result holds whatever ReencodeContent returns for them.
			PdfStream stream = source[text] as PdfStream;
			if (stream != null)
			{
				result.Set(text, PageTemplate.ReencodeContent(stream));
			}
		}
		return result;
	}
}
