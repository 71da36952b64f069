/*
 * Converts one record to and from an XML element, with each attribute and element name taken from
 * ResourceStrings.DecodeString. Reading copies recognised attributes into the record and splits
 * one space-separated attribute into a collection of cell ranges. It then scans child elements for
 * note text. Writing emits the same data as attributes plus an optional note child element,
 * skipping values that are null, empty or zero.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

internal class RecordSerializer
{
    public static Record ReadRecord(XmlReader reader)
    {
        Record record = new Record();

        {
            // If the current element's name does not match, a fresh record is returned and the
            // reader is not moved.
            if (reader.LocalName == ResourceStrings.DecodeString("", 61650))
            {
                {
                    // Attributes whose names match none of the branches below are skipped without
                    // error.
                    while (reader.MoveToNextAttribute())
                    {
                        string attributeName = reader.Name;

                        {
                            string name = attributeName;
                            CellRange2Collection owner;

                            if (name == ResourceStrings.DecodeString("", 61163))
                            {
                                record.Label = reader.Value;
                            }
                            else if (name == ResourceStrings.DecodeString("", 57873))
                            {
                                record.Value = reader.Value;
                            }
                            else if (name == ResourceStrings.DecodeString("", 62326))
                            {
                                record.Category = reader.Value;
                            }
                            else if (name == ResourceStrings.DecodeString("", 62589))
                            {
                                record.Description = reader.Value;
                            }
                            else if (name == ResourceStrings.DecodeString("", 59193))
                            {
                                // With the invariant culture and integer style, "42" becomes 42,
                                // and surrounding whitespace is accepted. Negative, non-numeric or
                                // too-large values throw FormatException or OverflowException out
                                // of this method.
                                record.Number = uint.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                            }
                            else if (name == ResourceStrings.DecodeString("", 63204))
                            {
                                // Splitting on a single space turns "A B" into two parts, while a
                                // double space also yields an empty part that is still passed to
                                // the CellRange2 constructor.
                                string[] parts = reader.Value.Split(new char[] { ' ' });
                                owner = new CellRange2Collection();

                                for (int i = 0; i < parts.Length; i++)
                                {
                                    owner.Add(new CellRange2(parts[i]));
                                }

                                // Assigning the newly built collection replaces whatever the
                                // record held before.
                                record.Owner = owner;
                            }
                        }
                    }

                    // The reader must return from the last attribute to the element itself so that
                    // IsEmptyElement and Depth describe the element.
                    reader.MoveToElement();

                    if (!reader.IsEmptyElement)
                    {
                        int depth = reader.Depth;
                        while (reader.Read() && reader.Depth > depth)
                        {
                            if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59265))
                            {
                                // ReadString collects the element's text content. If several
                                // matching children appear, the last one's text wins.
                                record.Note = reader.ReadString();
                            }
                        }
                    }
                }
            }
        }

        return record;
    }

    public static void WriteRecord(XmlWriter writer, Record record)
    {
        {
            // The element is opened first and every attribute is written before the note child,
            // because XmlWriter cannot add attributes once element content has started.
            writer.WriteStartElement(ResourceStrings.DecodeString("", 57988));
            {
                CellRange2Collection owner = record.Owner;

                if (owner != null)
                {
                    if (record.Owner.Count > 0)
                    {
                        StringBuilder builder = new StringBuilder();

                        for (int i = 0; i < record.Owner.Count; i++)
                        {
                            builder.Append(record.Owner[i].FormatCell());
                            // The separator goes only between entries, so three ranges produce
                            // first, separator, second, separator, third, with nothing trailing.
                            if ((i + 1) < record.Owner.Count)
                            {
                                builder.Append(ResourceStrings.DecodeString("", 59246));
                            }
                        }

                        writer.WriteAttributeString(ResourceStrings.DecodeString("", 61012), builder.ToString());
                    }
                }
            }

            if (record.Label != null && record.Label != string.Empty)
            {
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 60091), record.Label);
            }

            if (record.Value != null && record.Value != string.Empty)
            {
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 58270), record.Value);
            }

            if (record.Category != null && record.Category != string.Empty)
            {
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 58825), record.Category);
            }

            if (record.Description != null && record.Description != string.Empty)
            {
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 61287), record.Description);
            }

            // A Number of zero is not written, so it is indistinguishable from a missing attribute
            // when read back.
            if (record.Number != 0u)
            {
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 60622), record.Number.ToString());
            }

            if (record.Note != null && record.Note != string.Empty)
            {
                writer.WriteStartElement(ResourceStrings.DecodeString("", 61441));

                writer.WriteString(record.Note);

                writer.WriteEndElement();
            }
        }

        // This closes the element opened at the start, so each call writes exactly one element,
        // with the note nested inside it.
        writer.WriteEndElement();
    }

    public RecordSerializer()
    {
    }
}
