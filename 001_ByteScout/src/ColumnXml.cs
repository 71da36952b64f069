/*
 * Converts anchor attributes between XML and anchor objects. The two readers walk the attributes
 * of the element the XmlReader is positioned on and parse the recognised ones into position,
 * scale, extent, offset and hidden values, then build a RowAnchor or a ColumnAnchor from them. The
 * writer emits one element for an Anchor3. Attributes that are absent keep a default of zero or
 * false, and attributes that match no known name are ignored.
 */
using System.Xml;

/// <summary>
/// The class holds no state; each method works on the reader or writer passed in, at its current
/// position.
/// </summary>
internal class ColumnXml
{
    #region Read selection

    /// <summary>
    /// Read the anchor attributes of the current element.
    /// </summary>
    /// <param name="reader">The XML Reader.</param>
    /// <returns>The row anchor.</returns>
    public static RowAnchor ReadColumnInfo(XmlReader reader)
    {
        // These are the defaults used when the matching attribute is absent; if an attribute
        // repeats, the later value overwrites the earlier one.
        uint position = 0;
        short scale = 0;
        uint extent = 0;
        uint offset = 0;
        bool isHidden = false;

        if (reader.HasAttributes)
        {
            // MoveToNextAttribute returns false after the last attribute, which ends the loop; a
            // non-numeric or out-of-range value makes Parse throw, so no anchor is returned.
            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "activeCell":
                        position = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
                        break;
                    case "activeCellId":
                        scale = short.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
                        break;
                    case "sqref":
                        extent = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
                        break;
                    case "pane":
                        offset = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
                        break;
                    case "showRuler":
                        isHidden = ColorUtility.ParseYesNo(reader.Value);
                        break;
                }
            }
            // Moves the reader back from the last attribute to the element node, so the caller's
            // next Read continues from the element rather than from inside its attributes.
            reader.MoveToElement();
        }

        // The constructor takes offset before extent and scale, which differs from the order the
        // locals are declared in.
        return new RowAnchor(position, offset, extent, scale, isHidden);
    }

    #endregion Read selection

    /// <summary>
    /// Read the span attributes of the current element.
    /// </summary>
    /// <param name="reader">The XML Reader.</param>
    /// <returns>The column anchor.</returns>
    public static ColumnAnchor ReadColumnSpan(XmlReader reader)
    {
        uint position = 0;
        short scale = 0;
        uint extent = 0;
        uint offset = 0;
        bool isHidden = false;

        // No HasAttributes check is needed here: on an element without attributes
        // MoveToNextAttribute returns false at once, and MoveToElement then leaves the reader
        // where it was.
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            // The chain stops at the first name that matches; a name that matches none of them is
            // skipped without error.
            if (name == ResourceStrings.DecodeString("", 60260))
                position = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
            else if (name == ResourceStrings.DecodeString("", 57529))
                scale = short.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
            else if (name == ResourceStrings.DecodeString("", 63313))
                extent = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
            else if (name == ResourceStrings.DecodeString("", 61915))
                offset = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer);
            else if (name == ResourceStrings.DecodeString("", 59281))
                isHidden = ColorUtility.ParseYesNo(reader.Value);
        }
        reader.MoveToElement();

        return new ColumnAnchor(position, offset, extent, scale, isHidden);
    }

    /// <summary>
    /// Write an anchor element with its attributes.
    /// </summary>
    /// <param name="writer">The XML Writer.</param>
    /// <param name="anchor">The anchor to write.</param>
    public static void WriteColumnData(XmlWriter writer, Anchor3 anchor)
    {
        // Position is always written, while offset is written only when it is non-zero.
        writer.WriteStartElement(ResourceStrings.DecodeString("", 63390));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 62253), anchor.Position.ToString());

        if (anchor.Offset != 0)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 61996), anchor.Offset.ToString());

        // The extents 255 and 65535 are each written as fixed text instead of a number; any other
        // extent, including zero, is written as its decimal string.
        if (anchor.Extent == 255)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57865), ResourceStrings.DecodeString("", 60398));
        else if (anchor.Extent == 65535)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57865), ResourceStrings.DecodeString("", 59372));
        else
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57865), anchor.Extent.ToString());

        // Scale is written only when it equals 1, so any other scale, including zero, is left out.
        if (anchor.Scale == 1)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 59477), anchor.Scale.ToString());

        // bool.ToString yields "True", and the attribute is written only when the anchor is
        // hidden.
        if (anchor.IsHidden)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62670), anchor.IsHidden.ToString());

        writer.WriteEndElement();
    }
}
