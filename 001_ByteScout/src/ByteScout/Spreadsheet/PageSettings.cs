/*
 * Holds one page-setup record made of an integer id, a default flag, an ImagePart and two
 * rectangles. It is built either from a ChartImage or by parsing an XML element whose attributes
 * give the id and flag and whose children supply the ImagePart and rectangles. WriteXml writes the
 * record back, and ReadRectangle and WriteRectangle convert rectangles to and from side
 * attributes.
 */
using System;

using System.Xml;
using System.Drawing;
using System.Globalization;

namespace Bytescout.Spreadsheet
{
    class PageSettings
    {
        #region Fields

        int id;
        bool isDefault;
        ImagePart options;
        RectangleF printArea;
        RectangleF bounds;

        #endregion
        #region Constructors

        public PageSettings(ChartImage image)
        {
            // The float resolution is truncated to an int, so 96.7 becomes 96.
            id = (int)image.Image.VerticalResolution;
            isDefault = false;
            options = new ImagePart();
            printArea = new RectangleF((float)image.TopMargin, (float)image.LeftMargin, (float)image.BottomMargin, (float)image.RightMargin);
            bounds = new RectangleF();
        }

        public PageSettings(XmlReader reader, OpenXmlPackage package)
        {
            // GetAttribute does not move the reader, so both attributes are read from the start
            // element before the child walk begins.
            string attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 63700));
            if (attribute != null)
            {
                // Int32.Parse throws on text that is not an integer or is outside the Int32 range,
                // so a malformed id aborts construction.
                Id = Int32.Parse(attribute, CultureInfo.InvariantCulture);
            }

            attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 57889));
            if (attribute != null)
            {
                // Boolean.Parse accepts only "true" or "false" in any case, with surrounding
                // whitespace allowed, and throws FormatException for values such as "1".
                IsDefault = Boolean.Parse(attribute);
            }

            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;

                // The walk stops once the reader is back at the record's own depth, that is, at
                // its end tag, and children matching no name are passed over.
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.IsStartElement())
                    {
                        string name = reader.LocalName;

                        if (name == ResourceStrings.DecodeString("", 62601))
                        {
                            Options = new ImagePart(reader, package);
                        }
                        else if (name == ResourceStrings.DecodeString("", 62868))
                        {
                            PrintArea = ReadRectangle(reader);
                        }
                        else if (name == ResourceStrings.DecodeString("", 63214))
                        {
                            // Advances one node first, so the rectangle comes from the attributes
                            // of the node after this start element, not from the element itself.
                            reader.Read();
                            Bounds = ReadRectangle(reader);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Resolution in dpi.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }

        public ImagePart Options
        {
            get { return options; }
            set { options = value; }
        }

        public RectangleF PrintArea
        {
            get { return printArea; }
            set { printArea = value; }
        }

        public RectangleF Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        #region Helpers

        /// <summary>
        /// Writes the record as one element holding a default attribute only when isDefault is
        /// true, the ImagePart through WriteImage with the given name, a print-area child, and a
        /// nested pair of elements with no attributes.
        /// </summary>
        public void WriteXml(XmlWriter writer, string name)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 62539));
            if (isDefault)
            {
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 63545), ResourceStrings.DecodeString("", 58703));
            }

            options.WriteImage(name, writer);

            writer.WriteStartElement(ResourceStrings.DecodeString("", 61788));
            if (!printArea.IsEmpty)
            {
                WriteRectangle(printArea, writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement(ResourceStrings.DecodeString("", 61657));
            writer.WriteStartElement(ResourceStrings.DecodeString("", 57850));
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Sides are written as invariant-culture numbers, so the decimal separator is always a
        /// period; Bottom and Right come from Y + Height and X + Width.
        /// </summary>
        void WriteRectangle(RectangleF rectangle, XmlWriter writer)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 61001), rectangle.Bottom.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 59672), rectangle.Left.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62859), rectangle.Right.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 58112), rectangle.Top.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads the side attributes of the current element into a rectangle, with any missing side
        /// left at 0.
        /// </summary>
        RectangleF ReadRectangle(XmlReader reader)
        {
            string name;
            string val;

            float top = 0.0f;
            float right = 0.0f;
            float bottom = 0.0f;
            float left = 0.0f;

            // When no attribute remains, the reader stays on the last attribute, so the caller's
            // next Read continues after the owning element.
            while (reader.MoveToNextAttribute())
            {
                name = reader.Name;
                val = reader.Value;

                // A value such as "25%" becomes "25" before parsing, though Single.Parse still
                // throws on text that is not a number.
                int pos = val.IndexOf('%');
                if (pos != -1)
                {
                    val = val.Substring(0, pos);
                }

                if (name == ResourceStrings.DecodeString("", 63641))
                {
                    left = Single.Parse(val, CultureInfo.InvariantCulture);
                    continue;
                }

                if (name == ResourceStrings.DecodeString("", 63312))
                {
                    top = Single.Parse(val, CultureInfo.InvariantCulture);
                    continue;
                }

                if (name == ResourceStrings.DecodeString("", 60971))
                {
                    right = Single.Parse(val, CultureInfo.InvariantCulture);
                    continue;
                }

                if (name == ResourceStrings.DecodeString("", 58169))
                {
                    bottom = Single.Parse(val, CultureInfo.InvariantCulture);
                    continue;
                }
            }

            // Width and height are clamped at zero, so left 10, right 30, top 40 and bottom 15
            // give a rectangle at (10, 40) sized 20 by 0.
            return new RectangleF(left, top, Math.Max(right - left, 0), Math.Max(bottom - top, 0));
        }
        #endregion
    }
}
