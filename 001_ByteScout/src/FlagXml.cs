using System.Xml;

internal class FlagXml
{
    #region Read pane

    /// <summary>
    /// Read the attributes of the current element and tell whether the flag is set.
    /// </summary>
    /// <param name="reader">The XML Reader.</param>
    /// <returns>False if the state attribute is frozen; otherwise true.</returns>
    public static bool ReadFlagAttributes(XmlReader reader)
    {
        bool result = true;
        if (reader.HasAttributes)
        {
            while (reader.MoveToNextAttribute())
            {
                if (reader.Name == "state" && reader.Value == "frozen")
                {
                    result = false;
                    break;
                }
            }
            reader.MoveToElement();
        }
        return result;
    }

    #endregion Read pane

    #region Write pane

    /// <summary>
    /// Write a pane XML element, unless the workbook recalculates automatically.
    /// </summary>
    /// <param name="writer">The XML Writer.</param>
    /// <param name="workbook">The workbook that owns the element.</param>
    public static void WriteOptionalElement(XmlWriter writer, Workbook workbook)
    {
        if (!workbook.AutoRecalculate)
        {
            writer.WriteStartElement("pane");
            writer.WriteAttributeString("state", "frozen");
            writer.WriteEndElement();
        }
    }

    #endregion Write pane
}
