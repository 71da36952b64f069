/// <summary>
/// Writes one element with two integer attributes, both set to zero by the constructor. They are
/// formatted with ToString and no culture argument.
/// </summary>
class Counters
{
    private int firstValue;
    private int secondValue;
    public Counters(ChartModel a)
    {
        firstValue = 0;
        secondValue = 0;
    }

    public void WriteCounters(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 60036));
        a.WriteAttributeString(ResourceStrings.DecodeString("", 61692), firstValue.ToString());
        a.WriteAttributeString(ResourceStrings.DecodeString("", 63003), secondValue.ToString());
        a.WriteEndElement();
    }
}
