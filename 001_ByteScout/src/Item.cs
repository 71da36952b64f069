using System;
using System.Xml;

internal class Item
{
	string _text;
	Hint _kind = Hint.String;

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


	private void ReadItem(XmlReader reader)
	{
		string typeString = reader.GetAttribute(ResourceStrings.DecodeString("", 58169));

		if (typeString != null && typeString.Length > 0)
		{
			if (typeString == ResourceStrings.DecodeString("", 62139))
			{
				_kind = Hint.Error;
			}
			else if (typeString == ResourceStrings.DecodeString("", 58833))
			{
				_kind = Hint.Number;
			}
			else if (typeString == ResourceStrings.DecodeString("", 63719))
			{
				_kind = Hint.Boolean;
			}
			else if (typeString == ResourceStrings.DecodeString("", 61968))
			{
				_kind = Hint.Empty;
			}
			else
			{
				_kind = Hint.String;
			}
		}


		if (!reader.IsEmptyElement)
		{
			int definedNameDepth = reader.Depth;

			while (reader.Read() && reader.Depth > definedNameDepth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59955))
				{
					_text = reader.ReadString();
				}
			}
		}
	}
}
