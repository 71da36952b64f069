/*
 * Represents one cached value read from an item element: a kind taken from its type attribute and
 * the text of its value child. WriteItem produces that shape from a boxed value, so reading and
 * writing use the same type strings.
 */
using System;
using System.Xml;

internal class Item
{
	string _text;
	/// <summary>
	/// Option0 is the default kind, kept when the type attribute is absent, empty or not
	/// recognised.
	/// </summary>
	Hint _kind = Hint.Option0;

	public Item(XmlReader reader)
	{
		if (reader != null)
		{
			ReadItem(reader);
		}
	}

	public Hint Kind
	{
		get
		{
			return _kind;
		}
	}
	public string Text
	{
		get
		{
			return _text;
		}
	}


	/// <summary>
	/// Writes one cached value the way ReadItem reads it back: an item element whose type
	/// attribute tells numbers, booleans, errors and empty values from strings (the default), and
	/// the value's text in a child element. Errors are written as their error texts.
	/// </summary>
	public static void WriteItem(XmlWriter writer, object value)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 61591));
		string text;
		if (value == null)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58169), ResourceStrings.DecodeString("", 61968));
			writer.WriteEndElement();
			return;
		}
		if (value is double)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58169), ResourceStrings.DecodeString("", 58833));
			// Invariant culture keeps the decimal point fixed, so 1.5 is written as 1.5 on any
			// locale.
			text = ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		else if (value is bool)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58169), ResourceStrings.DecodeString("", 63719));
			text = ColorUtility.FormatXmlBool((bool)value);
		}
		else if (value is FormulaError)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58169), ResourceStrings.DecodeString("", 62139));
			// The error code is cast to its byte value and mapped through GetBorderGlyph to get
			// the text that is written.
			text = ColorIndexCodes.GetBorderGlyph((byte)(FormulaError)value);
		}
		else
		{
			text = value.ToString();
		}
		writer.WriteElementString(ResourceStrings.DecodeString("", 59955), text);
		writer.WriteEndElement();
	}

	private void ReadItem(XmlReader reader)
	{
		string typeString = reader.GetAttribute(ResourceStrings.DecodeString("", 58169));

		if (typeString != null && typeString.Length > 0)
		{
			// The type strings match those that WriteItem writes: error gives Option2, number
			// Option1, boolean Option3 and empty Option4. Any other string is read as a string
			// value.
			if (typeString == ResourceStrings.DecodeString("", 62139))
			{
				_kind = Hint.Option2;
			}
			else if (typeString == ResourceStrings.DecodeString("", 58833))
			{
				_kind = Hint.Option1;
			}
			else if (typeString == ResourceStrings.DecodeString("", 63719))
			{
				_kind = Hint.Option3;
			}
			else if (typeString == ResourceStrings.DecodeString("", 61968))
			{
				_kind = Hint.Option4;
			}
			else
			{
				_kind = Hint.Option0;
			}
		}


		if (!reader.IsEmptyElement)
		{
			int definedNameDepth = reader.Depth;

			while (reader.Read() && reader.Depth > definedNameDepth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59955))
				{
					// With several value children the last one wins. Without any, _text stays
					// null, as it does for an empty value written by WriteItem.
					_text = reader.ReadString();
				}
			}
		}
	}
}
