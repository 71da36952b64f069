/*
 * Converts one conditional-style rule between XML and a StyleKey. ReadFilter takes the scope,
 * comparison kind, hidden flag and three indices from attributes, then up to two text values from
 * child elements. WriteFilter always emits the scope, emits indices only when set, adds the Top10-
 * or CellIs-specific attributes, and then writes FormatCode and Caption as child elements. Both
 * paths use -1 as the unset marker for row and sheet indices, so an index that is missing when
 * read is also left out when written.
 */
using System.Xml;
internal class FilterSerializer
{
	public static StyleKey ReadFilter(XmlReader reader)
	{
		// Returns null when the reader is not on the expected element, so callers must handle a
		// null result.
		bool isMatch = reader.LocalName == ResourceStrings.DecodeString("", 62333);
		if (!isMatch)
		{
			return null;
		}
		// Emptiness and depth are captured before the attribute loop because MoveToNextAttribute
		// leaves the reader on an attribute node, where IsEmptyElement is false and Depth is one
		// level deeper.
		bool hasContent = !reader.IsEmptyElement;
		// These defaults apply to any attribute that is absent or holds an unrecognised value:
		// Less, CellIs, not hidden, and -1 for each index.
		ValueKind kind = ValueKind.Less;
		Comparison2 scope = Comparison2.CellIs;
		int row = -0x1;
		int column = -0x1;
		bool hidden = false;
		int sheet = -0x1;
		string firstText = string.Empty;
		string secondText = string.Empty;
		int depth = reader.Depth;
		while (reader.MoveToNextAttribute())
		{
			switch (reader.Name)
			{
			case "r":
				// int.Parse uses the current culture and throws on text that is not an integer;
				// the same holds for the other two index attributes.
				row = int.Parse(reader.Value);
				continue;
			case "t":
				// The hash only narrows the candidates, and each case then compares the full
				// string. A value that shares a hash with a listed one but differs in text falls
				// through and leaves kind unchanged.
				switch (Fnv1aHasher.ComputeHash(reader.Value))
				{
				case 796199151u:
					if (!(reader.Value == "dotted"))
					{
						continue;
					}
					kind = ValueKind.Equal;
					continue;
				case 100431299u:
					if (!(reader.Value == "hair"))
					{
						continue;
					}
					kind = ValueKind.Greater;
					continue;
				case 73682142u:
					if (!(reader.Value == "right"))
					{
						continue;
					}
					kind = ValueKind.GreaterOrEqual;
					continue;
				case 2767062895u:
					if (!(reader.Value == "thick"))
					{
						continue;
					}
					kind = ValueKind.Less;
					continue;
				case 3269608361u:
					if (!(reader.Value == "medium"))
					{
						continue;
					}
					kind = ValueKind.Between;
					continue;
				case 2005685378u:
					if (!(reader.Value == "hairline"))
					{
						continue;
					}
					kind = ValueKind.LessOrEqual;
					continue;
				case 3490498198u:
					if (!(reader.Value == "thin"))
					{
						continue;
					}
					kind = ValueKind.NotBetween;
					continue;
				case 612744126u:
					if (!(reader.Value == "mediumDashDotDot"))
					{
						continue;
					}
					kind = ValueKind.NotEqual;
					continue;
				default:
					continue;
				}
			case "s":
				// This uses the same hash-then-compare dispatch as kind; any value that matches no
				// case keeps scope at CellIs.
				switch (Fnv1aHasher.ComputeHash(reader.Value))
				{
				case 3410090135u:
					if (!(reader.Value == "medium"))
					{
						continue;
					}
					scope = Comparison2.ContainsBlanks;
					continue;
				case 365616972u:
					if (!(reader.Value == "default"))
					{
						continue;
					}
					scope = Comparison2.NotContainsBlanks;
					continue;
				case 662617215u:
					if (!(reader.Value == ResourceStrings.DecodeString("", 60057)))
					{
						continue;
					}
					scope = Comparison2.DuplicateValues;
					continue;
				case 2552726746u:
					if (!(reader.Value == "double"))
					{
						continue;
					}
					scope = Comparison2.DataBar;
					continue;
				case 3474305003u:
					if (!(reader.Value == "dotted"))
					{
						continue;
					}
					scope = Comparison2.Expression;
					continue;
				case 2082474394u:
					if (!(reader.Value == "hair"))
					{
						continue;
					}
					scope = Comparison2.ColorScale;
					continue;
				case 3493159709u:
					if (!(reader.Value == "thick"))
					{
						continue;
					}
					scope = Comparison2.DoesNotContain;
					continue;
				case 3661928773u:
					if (!(reader.Value == "mediumDashed"))
					{
						continue;
					}
					scope = Comparison2.CellIs;
					continue;
				case 990514377u:
					if (!(reader.Value == "dashDot"))
					{
						continue;
					}
					scope = Comparison2.BeginsWith;
					continue;
				case 3340196871u:
					if (!(reader.Value == "dashDot"))
					{
						continue;
					}
					scope = Comparison2.Contains;
					continue;
				case 1744439176u:
					if (!(reader.Value == "dashDotDot"))
					{
						continue;
					}
					scope = Comparison2.EndsWith;
					continue;
				case 1933945660u:
					if (!(reader.Value == "dashed"))
					{
						continue;
					}
					scope = Comparison2.UniqueValues;
					continue;
				case 81930181u:
					if (!(reader.Value == "hairline"))
					{
						continue;
					}
					scope = Comparison2.Top10;
					continue;
				case 3981359424u:
					if (!(reader.Value == "medium"))
					{
						continue;
					}
					scope = Comparison2.IconSet;
					continue;
				default:
					continue;
				}
			case "indexed":
				hidden = ColorUtility.ParseYesNo(reader.Value);
				continue;
			case "themeTint":
				column = int.Parse(reader.Value);
				continue;
			case "colorStyle":
				sheet = int.Parse(reader.Value);
				continue;
			default:
				continue;
			}
		}
		if (hasContent)
		{
			// Read advances from the last attribute into the element's content, and the loop ends
			// at its end tag, whose depth equals the captured one.
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement() || !(reader.LocalName == ResourceStrings.DecodeString("", 63718)))
				{
					continue;
				}
				// The first non-empty text fills firstText, and every later matching child
				// overwrites secondText; for example, children "a", "b" and "c" give "a" and "c".
				// A child with empty text leaves firstText empty, so the next child fills it
				// instead.
				if (firstText != string.Empty)
				{
					secondText = reader.ReadString();
				}
				else
				{
					firstText = reader.ReadString();
				}
			}
		}
		return new StyleKey(scope, kind, firstText, secondText)
		{
			rowIndex = row,
			isHidden = hidden,
			columnIndex = column,
			sheetIndex = sheet
		};
	}

	public static void WriteFilter(XmlWriter writer, StyleKey style)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 59357));
		// This stays empty when Scope matches no case below, and the scope attribute is then
		// written with an empty value.
		string scopeText = "";
		switch (style.Scope)
		{
		case Comparison2.CellIs:
			scopeText = ResourceStrings.DecodeString("", 60513);
			break;
		case Comparison2.Expression:
			scopeText = ResourceStrings.DecodeString("", 62393);
			break;
		case Comparison2.ColorScale:
			scopeText = ResourceStrings.DecodeString("", 61953);
			break;
		case Comparison2.DataBar:
			scopeText = ResourceStrings.DecodeString("", 62653);
			break;
		case Comparison2.Top10:
			scopeText = ResourceStrings.DecodeString("", 60673);
			break;
		case Comparison2.IconSet:
			scopeText = ResourceStrings.DecodeString("", 58343);
			break;
		case Comparison2.UniqueValues:
			scopeText = ResourceStrings.DecodeString("", 63582);
			break;
		case Comparison2.DuplicateValues:
			scopeText = ResourceStrings.DecodeString("", 59649);
			break;
		case Comparison2.Contains:
			scopeText = ResourceStrings.DecodeString("", 58375);
			break;
		case Comparison2.DoesNotContain:
			scopeText = ResourceStrings.DecodeString("", 63578);
			break;
		case Comparison2.BeginsWith:
			scopeText = ResourceStrings.DecodeString("", 58233);
			break;
		case Comparison2.EndsWith:
			scopeText = ResourceStrings.DecodeString("", 63129);
			break;
		case Comparison2.ContainsBlanks:
			scopeText = ResourceStrings.DecodeString("", 63008);
			break;
		case Comparison2.NotContainsBlanks:
			scopeText = ResourceStrings.DecodeString("", 60745);
			break;
		}
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 62527), scopeText);
		// Only non-negative indices are written, matching the -1 default that ReadFilter gives
		// when the attribute is absent.
		if (style.rowIndex > -0x1)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63374), style.rowIndex.ToString());
		}
		if (style.sheetIndex > -0x1)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61730), style.sheetIndex.ToString());
		}
		// The hidden flag and columnIndex are written only for Top10 rules, and the kind attribute
		// only for CellIs rules; other scopes drop them.
		if (style.Scope == Comparison2.Top10)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61581), ColorUtility.FormatXmlBool(style.isHidden));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 60017), style.columnIndex.ToString());
		}
		if (style.Scope == Comparison2.CellIs)
		{
			string kindText = "";
			switch (style.Kind)
			{
			case ValueKind.Less:
				kindText = ResourceStrings.DecodeString("", 60925);
				break;
			case ValueKind.Equal:
				kindText = ResourceStrings.DecodeString("", 62188);
				break;
			case ValueKind.GreaterOrEqual:
				kindText = ResourceStrings.DecodeString("", 57596);
				break;
			case ValueKind.Between:
				kindText = ResourceStrings.DecodeString("", 58187);
				break;
			case ValueKind.Greater:
				kindText = ResourceStrings.DecodeString("", 62513);
				break;
			case ValueKind.NotBetween:
				kindText = ResourceStrings.DecodeString("", 60257);
				break;
			case ValueKind.LessOrEqual:
				kindText = ResourceStrings.DecodeString("", 62094);
				break;
			case ValueKind.NotEqual:
				kindText = ResourceStrings.DecodeString("", 59977);
				break;
			}
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63184), kindText);
		}
		// FormatCode and then Caption each become a child element of the same name, skipped when
		// null or empty. If only Caption is set, a single child is written, and ReadFilter would
		// read it back as firstText.
		if (style.FormatCode != null && style.FormatCode != "")
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 58218));
			writer.WriteValue(style.FormatCode);
			writer.WriteEndElement();
		}
		if (style.Caption != null && style.Caption != "")
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 58218));
			writer.WriteValue(style.Caption);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}
}
