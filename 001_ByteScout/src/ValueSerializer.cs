/// <summary>
/// Reads one attribute of the current element into a worksheet's Comments as a new ValueContent,
/// and writes a ValueContent's Value back as a single attribute. Comments is replaced only when the
/// matching attribute is present.
/// </summary>
class ValueSerializer
{
    public static void ReadValue(System.Xml.XmlReader a, Worksheet b)
    {
        while (a.MoveToNextAttribute())
        {
            if (a.Name == ResourceStrings.DecodeString("", 63501))
            {
                b.Comments = new ValueContent(a.Value);
            }
        }
        a.MoveToElement();
    }

    public static void WriteValue(System.Xml.XmlWriter a, ValueContent b)
    {
        // Value is converted with ToString, so it must not be null.
        System.String c = b.Value.ToString();
        a.WriteStartElement(ResourceStrings.DecodeString("", 57867));
        a.WriteAttributeString(ResourceStrings.DecodeString("", 61813), c);
        a.WriteEndElement();
    }

    public ValueSerializer()
    {
    }
}
