/// <summary>
/// Static helpers that move four print-related yes/no settings between XML attributes and objects.
/// ReadExtendedOptions scans the current element's attributes and assigns matching values onto the
/// worksheet's PrintOptions, using ColorUtility.ParseYesNo. Unknown names are ignored, and the
/// reader is returned to the element afterwards. WriteExtendedOptions writes one element with an
/// attribute for each true option, or nothing when all four are false.
/// </summary>
internal class BooleanOptionsXml
{
    public static void ReadExtendedOptions(global::System.Xml.XmlReader reader, Worksheet worksheet)
    {
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == ResourceStrings.DecodeString("", 63171))
            {
                // Each matching attribute overwrites its PrintOptions property; properties with no
                // attribute keep whatever value they already had.
                worksheet.PrintOptions.ShowHeader = ColorUtility.ParseYesNo(reader.Value);
            }
            else if (name == ResourceStrings.DecodeString("", 63193))
            {
                worksheet.PrintOptions.ShowFooter = ColorUtility.ParseYesNo(reader.Value);
            }
            else if (name == ResourceStrings.DecodeString("", 58685))
            {
                worksheet.PrintOptions.AutoFit = ColorUtility.ParseYesNo(reader.Value);
            }
            else if (name == ResourceStrings.DecodeString("", 59777))
            {
                worksheet.PrintOptions.ShowGridlines = ColorUtility.ParseYesNo(reader.Value);
            }
        }

        // Returns the reader from the attributes to the element so later reading starts from the
        // element position.
        reader.MoveToElement();
    }

    public static void WriteExtendedOptions(global::System.Xml.XmlWriter writer, ExportOptions options)
    {
        // With all four options false no element is written, so the default state leaves nothing
        // in the output.
        if (!options.ShowHeader && !options.AutoFit && !options.ShowGridlines && !options.ShowFooter)
        {
            return;
        }

        writer.WriteStartElement(ResourceStrings.DecodeString("", 59500));
        if (options.ShowHeader)
        {
            // Each true option gets an attribute with the same decoded value; false options are
            // simply left out.
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 60375), ResourceStrings.DecodeString("", 62456));
        }

        if (options.ShowFooter)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62259), ResourceStrings.DecodeString("", 62456));
        }

        if (options.AutoFit)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 59700), ResourceStrings.DecodeString("", 62456));
        }

        if (options.ShowGridlines)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63477), ResourceStrings.DecodeString("", 62456));
        }

        writer.WriteEndElement();
    }

    public BooleanOptionsXml()
    {
    }
}
