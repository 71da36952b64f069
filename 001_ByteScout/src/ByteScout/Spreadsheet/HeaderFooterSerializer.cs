/*
 * Copies header and footer text between worksheet XML and print settings. ReadHeaderFooter walks
 * the children of the element the reader is on and stores two recognised child texts in
 * sheet.PrintOptions. WriteHeaderFooter emits an enclosing element with one attribute and a child
 * for each non-empty ExportOptions string.
 */
using System;

using System.Xml;

namespace Bytescout.Spreadsheet
{
    class HeaderFooterSerializer
    {
        public static void ReadHeaderFooter(XmlReader reader, Worksheet sheet)
        {
            // Returns from an attribute to its owning element, so the IsEmptyElement and Depth
            // checks below apply to the element itself.
            reader.MoveToElement();

            // An empty element has no children and no end tag, so reading on would walk into the
            // following sibling content.
            if (reader.IsEmptyElement)
            {
                return;
            }

            int depth = reader.Depth;

            bool hasNode = reader.Read();
            while (hasNode && reader.Depth > depth)
            {
                if (reader.IsStartElement())
                {
                    string name = reader.LocalName;

                    if (name == ResourceStrings.DecodeString("", 60059))
                    {
                        sheet.PrintOptions.Header = reader.ReadElementContentAsString();
                        // ReadElementContentAsString already leaves the reader on the node after
                        // the element, so skipping the Read below keeps that node from being lost.
                        continue;
                    }

                    if (name == ResourceStrings.DecodeString("", 61515))
                    {
                        sheet.PrintOptions.Footer = reader.ReadElementContentAsString();
                        continue;
                    }
                }

                hasNode = reader.Read();
            }
        }

        public static void WriteHeaderFooter(XmlWriter writer, ExportOptions options)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 61163));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 61424), ResourceStrings.DecodeString("", 61559));

            // Header and footer are each optional, and an empty string produces no child element
            // at all.
            if (options.Header != String.Empty)
            {
                writer.WriteStartElement(ResourceStrings.DecodeString("", 61101));
                writer.WriteString(options.Header);
                writer.WriteEndElement();
            }

            if (options.Footer != String.Empty)
            {
                writer.WriteStartElement(ResourceStrings.DecodeString("", 59611));
                writer.WriteString(options.Footer);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
    }
}
