/*
 * Reads and writes a sheet's format attributes. Default column width is kept in 1/256 units in
 * characterLimit, and default row height is kept in twentieths in ReservedRowLimit.
 */
using System;
using System.Globalization;
using System.Xml;

internal class SheetFormatXml
{
    /// <summary>
    /// Both width attributes set characterLimit, so whichever comes later wins, and a result of
    /// zero keeps the current value. The first must be an integer, for example 8 becomes 2048. The
    /// second accepts fractions, for example 8.43 rounds to 2158. A row height of 15 becomes 300.
    /// </summary>
    public static void ReadSheetFormat(XmlReader reader, Worksheet sheet)
    {
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == ResourceStrings.DecodeString("", 60978))
            {
                uint baseWidth = uint.Parse(reader.Value, CultureInfo.InvariantCulture);
                baseWidth = (uint)Math.Round(baseWidth * 256d);
                if (baseWidth != 0u)
                {
                    sheet.characterLimit = baseWidth;
                }
            }
            else if (name == ResourceStrings.DecodeString("", 58478))
            {
                uint defaultWidth = (uint)Math.Round(double.Parse(reader.Value, CultureInfo.InvariantCulture) * 256d);
                if (defaultWidth != 0u)
                {
                    sheet.characterLimit = defaultWidth;
                }
            }
            else if (name == ResourceStrings.DecodeString("", 61525))
            {
                uint rowHeight = (uint)Math.Round(double.Parse(reader.Value, CultureInfo.InvariantCulture) * 20d);
                if (rowHeight != 0u)
                {
                    sheet.ReservedRowLimit = rowHeight;
                }
            }
        }
        reader.MoveToElement();
    }

    /// <summary>
    /// Width is left out when it equals 8, which is a CharacterLimit of 2048. Row height is always
    /// written, for example a ReservedRowLimit of 300 is written as 15.
    /// </summary>
    public static void WriteSheetFormat(XmlWriter writer, Worksheet sheet)
    {
        double defaultWidth = sheet.CharacterLimit / 256d;
        double rowHeight = sheet.ReservedRowLimit / 20d;
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59907));
        if (defaultWidth != 8d)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63346), defaultWidth.ToString(CultureInfo.InvariantCulture));
        }
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 57754), rowHeight.ToString(CultureInfo.InvariantCulture));
        writer.WriteEndElement();
    }
}
