/*
 * Writes and reads a worksheet's column-definitions element. WriteCols builds a ColumnDefinition
 * for each sheet column and keeps those with a range. When the sheet has a sheet-wide column
 * style, it adds a trailing definition that runs to column 16384. ReadCols parses every child
 * definition, then applies them from last to first. A definition ending at 16384 sets sheet
 * defaults rather than per-column settings.
 */
using System;
using System.Xml;

internal class ColsXml
{
    public static void WriteCols(OpenXmlPackage package, XmlWriter writer, Worksheet sheet)
    {
        ColumnDefinitionCollection definitions = new ColumnDefinitionCollection();
        for (int index = 0; index < sheet.Columns.Count; index++)
        {
            ColumnDefinition definition = new ColumnDefinition(package, sheet, sheet.Columns[index]);
            if (definition.MinIndex != -1 && definition.MaxIndex != -1)
            {
                definitions.Add(definition);
            }
        }

        if (sheet.DefinedName != null && sheet.DefinedNameRef != null)
        {
            int startIndex;
            if (definitions.Count > 0)
            {
                // The trailing definition starts one past the last kept column, for example after
                // MaxIndex 5 it starts at 6, or at column 1 when none were kept.
                startIndex = definitions[definitions.Count - 1].MaxIndex + 1;
            }
            else
            {
                startIndex = 1;
            }
            definitions.Add(new ColumnDefinition(package, sheet, startIndex));
        }

        // With no definitions, nothing is written, not even an empty element.
        if (definitions.Count <= 0)
        {
            return;
        }

        // CharacterLimit holds widths in 1/256 units, so 2048 gives a default width of 8.
        double defaultWidth = sheet.CharacterLimit / 256d;
        writer.WriteStartElement(ResourceStrings.DecodeString("", 62355));
        for (int index = 0; index < definitions.Count; index++)
        {
            ColumnDefinition definition = definitions[index];
            // When the last definition reaches 16384, every definition is written. Otherwise only
            // those with a non-default width, the hidden flag or a positive style index are
            // written.
            if (definitions[definitions.Count - 1].MaxIndex == 16384
                || Math.Abs(definition.Width - defaultWidth) > 0.0001
                || definition.Hidden
                || definition.StyleIndex > 0)
            {
                definition.WriteXml(writer);
            }
        }
        writer.WriteEndElement();
    }

    public static void ReadCols(OpenXmlPackage package, XmlReader reader, Worksheet sheet)
    {
        ColumnDefinitionCollection definitions = new ColumnDefinitionCollection();
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59380))
                {
                    definitions.Add(new ColumnDefinition(package, reader));
                }
            }
        }

        // Going in reverse lets the 16384 definition, which WriteCols always places last, set
        // CharacterLimit before the earlier definitions compare their widths with it.
        for (int index = definitions.Count - 1; index >= 0; index--)
        {
            ColumnDefinition definition = definitions[index];
            if (definition.MaxIndex == 16384)
            {
                if (!definition.HasCustomWidth)
                {
                    // For example, a width of 9.5 becomes a CharacterLimit of 2432.
                    sheet.CharacterLimit = (uint)Math.Round(definition.Width * 256d);
                }
                if (definition.StyleIndex >= 0)
                {
                    CellFormat2 format = null;
                    try
                    {
                        format = package.Styles.CellFormats[definition.StyleIndex];
                    }
                    catch (Exception)
                    {
                    }
                    if (format != null)
                    {
                        // A style index outside the format list is ignored, and the sheet-wide
                        // style stays unchanged.
                        sheet.DefinedNameRef = format.Snapshot;
                        sheet.DefinedName = format.Font;
                    }
                }
                continue;
            }

            // The custom-width flag is recomputed from the sheet default, overriding whatever was
            // read from the XML.
            if (sheet.CharacterLimit == (uint)Math.Round(definition.Width * 256d))
            {
                definition.HasCustomWidth = false;
            }
            else
            {
                definition.HasCustomWidth = true;
            }
            definition.ApplyToSheet(sheet);
        }
    }
}
