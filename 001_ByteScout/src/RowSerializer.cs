/*
 * Converts a group of style rules between XML and a StyleKeySequence. A space-separated attribute
 * becomes its Cells collection, and each matching child element is one rule handled by
 * FilterSerializer.
 */
using System;
using System.Xml;
internal class RowSerializer
{
	public static StyleKeySequence ReadRow(XmlReader reader)
	{
		bool isEmpty = reader.IsEmptyElement;
		// Null is returned both for an empty element and for one with a different name, so callers
		// cannot tell the two apart.
		if (!isEmpty)
		{
			if (reader.LocalName == ResourceStrings.DecodeString("", 60221))
			{
				StyleKeySequence row = new StyleKeySequence();
				CellRange2Collection ranges = new CellRange2Collection();
				bool hasContent = !reader.IsEmptyElement;
				int depth = reader.Depth;
				while (reader.MoveToNextAttribute())
				{
					if (reader.Name == ResourceStrings.DecodeString("", 62098))
					{
						// Splitting on single spaces means doubled spaces yield empty parts, and
						// each one is still passed to CellRange2.
						string[] parts = reader.Value.Split(new char[0x1] { ' ' });
						for (int i = 0x0; i < parts.Length; i++)
						{
							ranges.Add(new CellRange2(parts[i]));
						}
					}
				}
				row.Cells = ranges;
				if (!hasContent)
				{
					return row;
				}
				while (reader.Read() && reader.Depth > depth)
				{
					if (!reader.IsStartElement() || !(reader.LocalName == ResourceStrings.DecodeString("", 61629)))
					{
						continue;
					}
					row.Add(FilterSerializer.ReadFilter(reader));
				}
				return row;
			}
		}
		return null;
	}

	public static void WriteRow(XmlWriter writer, StyleKeySequence row)
	{
		// Nothing is written when the sequence holds no rules, even if Cells has ranges.
		if (row.Count > 0x0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60782));
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int i;
			for (i = 0x0; i < row.Cells.Count; i++)
			{
				builder.Append(row.Cells[i].FormatCell());
				// The separator goes only between items: three cells give first, separator,
				// second, separator, third.
				if (i + 0x1 >= row.Cells.Count)
				{
					continue;
				}
				builder.Append(ResourceStrings.DecodeString("", 60462));
			}
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 62775), builder.ToString());
			for (int j = 0x0; j < row.Count; j++)
			{
				FilterSerializer.WriteFilter(writer, row[j]);
			}
			writer.WriteEndElement();
		}
	}
}
