/*
 * Converts one sheet entry between XML and a WorksheetOptions. ReadSheet takes values from the
 * current element's attributes, following a relationship id into another package part, and then
 * scans child elements for a label and a DrawingAnchor. WriteSheet writes those values back as an
 * element with one nested child.
 */
using System;

using System.Xml;
using System.Globalization;

namespace Bytescout.Spreadsheet
{
    class SheetSerializer
    {
        public static WorksheetOptions ReadSheet(OpenXmlPackage package, RelationshipsPart relationships, XmlReader reader)
        {
            var sheet = new WorksheetOptions();

            while (reader.MoveToNextAttribute())
            {
                string name = reader.Name;

                if (name == ResourceStrings.DecodeString("", 59587))
                {
                    // The attribute holds a relationship id, and its Target, after one substring
                    // is replaced, becomes the package path whose stream is parsed into Format.
                    sheet.Formula = relationships[reader.Value];
                    var path = sheet.Formula.Target.Replace(ResourceStrings.DecodeString("", 63214), ResourceStrings.DecodeString("", 59017));
                    var stream = package.GetPartStream(path);
                    if (stream == null)
                    {
                        // A part absent from the package ends reading with an
                        // OpenXMLParserException that names the path.
                        throw new OpenXMLParserException(string.Format(ResourceStrings.DecodeString("", 59885), path));
                    }
                    var partReader = new XmlTextReader(stream);
                    // Clearing XmlResolver keeps the part reader from fetching external resources
                    // such as DTDs.
                    partReader.XmlResolver = null;
                    sheet.Format = new DocumentProperties(partReader);
                }
                else if (name == ResourceStrings.DecodeString("", 62205))
                {
                    sheet.Title2 = reader.Value;
                }
                else if (name == ResourceStrings.DecodeString("", 59859))
                {
                    // NumberStyles.None allows only digits, so "3" parses while "-3", "+3" or " 3"
                    // throw FormatException.
                    sheet.Index2 = Int32.Parse(reader.Value, NumberStyles.None, CultureInfo.InvariantCulture);
                }
            }
            // Attribute nodes sit one level deeper than their element, so without this the
            // captured depth would be one too large and the child walk would stop at once.
            reader.MoveToElement();

            var depth = reader.Depth;

            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 60646))
                {
                    while (reader.MoveToNextAttribute())
                    {
                        if (reader.LocalName == ResourceStrings.DecodeString("", 58327))
                        {
                            sheet.Label = reader.Value;
                        }
                    }
                }

                // The attribute loop above leaves the reader on an attribute, and IsStartElement
                // moves back to the owning element through MoveToContent, so this check sees that
                // same element again.
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == ResourceStrings.DecodeString("", 58286))
                    {
                        sheet.Validation = new DrawingAnchor(package, reader);
                    }
                }
            }

            return sheet;
        }

        /// <summary>
        /// Formula and Validation must already be set, since their members are used directly, and
        /// the nested element holds Label followed by the anchor's WriteFromTo output.
        /// </summary>
        public static void WriteSheet(XmlWriter writer, WorksheetOptions sheet)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 60899));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 58461), sheet.Index2.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 60452), sheet.Formula.Id);
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 58439), sheet.Title2);
            writer.WriteStartElement(ResourceStrings.DecodeString("", 62408));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62637), sheet.Label);
            sheet.Validation.WriteFromTo(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
