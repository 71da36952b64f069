/*
 * Holds one font's attributes and converts them between three forms. The fields are filled from a
 * Font2 object or from the child elements of an XML font element, and WriteXml writes them back
 * out as XML. Equality and hashing use all ten attribute fields, so instances built from different
 * sources match when their values agree. BuildStyleString turns the attributes into an opening or
 * a closing run of \*...\* tokens, and Describe joins the two runs around a {0} slot.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class ElementTarget
{
	private bool _Bold;
	private int _CharSet;
	private Color _Color;
	private int _Family;
	private bool _Italic;
	private string _Name = "";
	/// <summary>
	/// Defaults to 10 with an empty name; the XML constructor sets these again before Reset, so
	/// elements missing from the XML keep them.
	/// </summary>
	private double _SizeInPixels = 10;
	private bool _Strikethrough;
	private FontUnderlineStyle _UnderlineStyle;
	private VerticalAlignRun _VerticalAlignment;

	public ElementTarget(Font2 fontInfo)
	{
		_Bold = fontInfo.Bold;
		_CharSet = fontInfo.CharSet;
		_Color = fontInfo.Color;
		_Family = fontInfo.Family;
		_Italic = fontInfo.Italic;
		_Name = fontInfo.Name;
		_Strikethrough = fontInfo.Strikeout;
		_SizeInPixels = fontInfo.Size;
		_UnderlineStyle = fontInfo.UnderlineStyle;

		// Maps the super/subscript setting to a run alignment; any other value becomes baseline,
		// which WriteXml then leaves out.
		if (fontInfo.SuperSubScript == FontCharSet.Subscript)
		{
			_VerticalAlignment = VerticalAlignRun.subscript;
		}
		else if (fontInfo.SuperSubScript == FontCharSet.Superscript)
		{
			_VerticalAlignment = VerticalAlignRun.superscript;
		}
		else
		{
			_VerticalAlignment = VerticalAlignRun.baseline;
		}
	}

	/// <summary>
	/// The reader must be on a font element; blankReader is used only for color parsing.
	/// </summary>
	public ElementTarget(XmlReader reader, OrderedNamedColorList blankReader)
	{
		_Name = "";
		_SizeInPixels = 10;
		Reset(reader, blankReader);
	}

	public override int GetHashCode()
	{
		// XORs the hashes of the same ten fields that == compares, so instances that compare equal
		// always hash alike, as dictionary keys require.
		return _Bold.GetHashCode() ^ _CharSet.GetHashCode() ^ _Color.GetHashCode() ^ _Family.GetHashCode() ^ _Italic.GetHashCode() ^ _Name.GetHashCode() ^ _Strikethrough.GetHashCode() ^ _SizeInPixels.GetHashCode() ^ _UnderlineStyle.GetHashCode() ^ _VerticalAlignment.GetHashCode();
	}

	public static bool operator ==(ElementTarget left, ElementTarget right)
	{
		// Casting one side to object makes this a reference comparison rather than a recursive
		// call to this operator; it also makes two nulls equal.
		if (left == (object)right)
		{
			return true;
		}

		if ((object)left == null || (object)right == null)
		{
			return false;
		}

		return (left._Bold == right._Bold && left._CharSet == right._CharSet &&
			left._Color == right._Color && left._Family == right._Family && left._Italic == right._Italic &&
			left._Name == right._Name && left._Strikethrough == right._Strikethrough && left._SizeInPixels == right._SizeInPixels &&
			left._UnderlineStyle == right._UnderlineStyle && left._VerticalAlignment == right._VerticalAlignment);
	}

	public static bool operator !=(ElementTarget left, ElementTarget right)
	{
		return !(left == right);
	}

	/// <summary>
	/// Delegates to ==, returning false for null or for objects of another type.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		ElementTarget objFont = obj as ElementTarget;

		if ((object)objFont == null)
			return false;

		return ((this == objFont) ? true : false);
	}

	public string Describe()
	{
		string fontStart = BuildStyleString(true);
		string fontEnd = BuildStyleString(false);

		// The {0} between the parts is left as a slot to be filled later; for a bold font the
		// result is the opening tokens, then {0}, then the closing tokens.
		return fontStart + "{0}" + fontEnd;
	}

	public void WriteXml(XmlWriter xw)
	{
		// The element name comes from a resource string; b, i and strike are written only when
		// set, while sz, color, name and family are always written.
		xw.WriteStartElement(ResourceStrings.DecodeString("", 63712));

		if (_Bold)
		{
			xw.WriteStartElement("b");
			xw.WriteEndElement();
		}

		if (_Italic)
		{
			xw.WriteStartElement("i");
			xw.WriteEndElement();
		}

		if (_Strikethrough)
		{
			xw.WriteStartElement("strike");
			xw.WriteEndElement();
		}

		xw.WriteStartElement("sz");
		// Invariant culture keeps '.' as the decimal mark, so 10.5 is written as 10.5 on any
		// machine.
		xw.WriteAttributeString("val", _SizeInPixels.ToString(CultureInfo.InvariantCulture));
		xw.WriteEndElement();

		ColorUtility.WriteColorElement(_Color, xw);

		xw.WriteStartElement("name");
		xw.WriteAttributeString("val", _Name);
		xw.WriteEndElement();

		xw.WriteStartElement("family");
		xw.WriteAttributeString("val", _Family.ToString());
		xw.WriteEndElement();

		// A zero charset is left out, which is the value Reset leaves when no charset element is
		// read.
		if (_CharSet != 0)
		{
			xw.WriteStartElement("charset");
			xw.WriteAttributeString("val", _CharSet.ToString());
			xw.WriteEndElement();
		}

		if (_UnderlineStyle != FontUnderlineStyle.None)
		{
			xw.WriteStartElement("u");
			// The enum name is written with its first letter lowered, so Single becomes single.
			xw.WriteAttributeString("val", ColorUtility.LowerFirstLetter(_UnderlineStyle.ToString()));
			xw.WriteEndElement();
		}

		if (_VerticalAlignment != VerticalAlignRun.baseline)
		{
			xw.WriteStartElement("vertAlign");
			xw.WriteAttributeString("val", _VerticalAlignment.ToString());
			xw.WriteEndElement();
		}

		xw.WriteEndElement();
	}

	private void Reset(XmlReader reader, OrderedNamedColorList blankReader)
	{
		// A self-closed element has no children, so every field keeps its default and the reader
		// is not advanced.
		bool isEmptyElement = reader.IsEmptyElement;

		if (isEmptyElement)
		{
			return;
		}

		int initialDepth = reader.Depth;
		//read font definition
		while (reader.Read() && reader.Depth > initialDepth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}

			string val;

			switch (reader.LocalName)
			{
				case "b":
					{
						// The element's presence alone means true; a val attribute, when given,
						// overrides it through ParseYesNo. The i and strike cases below follow the
						// same rule.
						_Bold = true;

						val = reader.GetAttribute("val");

						if (val != null)
						{
							_Bold = ColorUtility.ParseYesNo(val);
						}

						break;
					}
				case "i":
					{
						_Italic = true;

						val = reader.GetAttribute("val");

						if (val != null)
						{
							_Italic = ColorUtility.ParseYesNo(val);
						}

						break;
					}
				case "strike":
					{
						_Strikethrough = true;

						val = reader.GetAttribute("val");

						if (val != null)
						{
							_Strikethrough = ColorUtility.ParseYesNo(val);
						}

						break;
					}
				case "color":
					{
						_Color = ColorUtility.ReadColorElement(reader, blankReader, null);
						break;
					}
				case "sz":
					{
						val = reader.GetAttribute("val");

						if (val != null)
						{
							_SizeInPixels = Double.Parse(val, CultureInfo.InvariantCulture);
						}

						break;
					}
				case "name":
					{
						val = reader.GetAttribute("val");

						if (val != null)
						{
							_Name = val;
						}

						break;
					}
				case "charset":
					{
						val = reader.GetAttribute("val");

						if (val != null)
						{
							_CharSet = int.Parse(val);
						}

						break;
					}
				case "family":
					{
						val = reader.GetAttribute("val");

						if (val != null)
						{
							_Family = int.Parse(val);
						}

						break;
					}
				case "u":
					{
						// An underline element without val means a single underline.
						_UnderlineStyle = FontUnderlineStyle.Single;

						val = reader.GetAttribute("val");

						if (val != null)
						{
							_UnderlineStyle = ColorUtility.ParseUnderlineStyle(val);
						}

						break;
					}
				case "vertAlign":
					{
						_VerticalAlignment = VerticalAlignRun.baseline;

						val = reader.GetAttribute("val");

						if (val != null)
						{
							_VerticalAlignment = ColorUtility.ParseVerticalAlignRun(val);
						}

						break;
					}
			}
		}
	}

	public string BuildStyleString(bool start)
	{
		StringList twoPartFormat = new StringList();

		if (start)
		{
			// For red 255, green 0, blue 0 and name Arial this yields
			// \*R255\*\*G0\*\*B0\*\*FC"Arial"\*.
			string output = string.Format(CultureInfo.InvariantCulture, @"\*R{0}\*\*G{1}\*\*B{2}\*\*FC{3}\*",
				_Color.R, _Color.G, _Color.B, "\"" + _Name + "\"", (float)_SizeInPixels);

			if (_CharSet != 0)
			{
				output = output + ResourceStrings.DecodeString("", 59423) + _CharSet.ToString();
			}

			output += "\\*"; // ends the format
			twoPartFormat.Add(output);
		}
		else
		{
			// The closing run starts with a resource string in place of the color and name block.
			twoPartFormat.Add(ResourceStrings.DecodeString("", 57725));
		}

		if (_Bold)
		{
			twoPartFormat.Add(@"\*b{0}\*");
		}

		if (_Italic)
		{
			twoPartFormat.Add(@"\*i{0}\*");
		}

		if (_Strikethrough)
			twoPartFormat.Add(@"\*e{0}\*");

		if (_UnderlineStyle != FontUnderlineStyle.None)
		{
			if (_UnderlineStyle == FontUnderlineStyle.Single || _UnderlineStyle == FontUnderlineStyle.SingleAccounting)
			{
				// Single and single-accounting underlines share the u token; every other style
				// uses u2.
				twoPartFormat.Add(@"\*u{0}\*");
			}
			else
			{
				twoPartFormat.Add(@"\*u2{0}\*");
			}
		}

		if (_VerticalAlignment != VerticalAlignRun.baseline)
		{
			if (_VerticalAlignment == VerticalAlignRun.subscript)
			{
				twoPartFormat.Add(@"\*l{0}\*");
			}
			else if (_VerticalAlignment == VerticalAlignRun.superscript)
			{
				twoPartFormat.Add(@"\*r{0}\*");
			}
		}

		if (start == false)
		{
			// Reversing puts the closing tokens in the opposite order to the opening ones. For
			// bold plus italic the closing run reads i, b, then the resource token, nested like
			// tags.
			twoPartFormat.Reverse();
		}

		StringBuilder sb = new StringBuilder();
		foreach (string s in twoPartFormat)
		{
			sb.Append(s);
		}

		string onePartStart = sb.ToString();

		if (start)
		{
			return string.Format(onePartStart, "");
		}

		// Each {0} becomes empty in the opening run but becomes .*? in the closing run. That text
		// is the lazy any-characters wildcard of regular-expression syntax. For bold, the closing
		// token becomes \*b.*?\*.
		return string.Format(onePartStart, @".*?");
	}
}
