/*
 * Holds three optional sub-objects and writes them out inside a customSheetView element. The
 * XmlReader constructor fills them from the current element's children. The ChartImage constructor
 * builds two of them directly and leaves the third null. WriteXml writes headerFooter, then
 * printOptions, then a fixed block of child elements whose values do not come from these fields.
 */
using System.Xml;

internal class PageSetupSection
{
    private PageSettings printOptions;
    private CompositeSection headerFooter;
    private BlockConfig printerSettings;

    /// <summary>
    /// Scans every start element below the reader's current element, at any depth. The names
    /// sheetPr, pageSetup and ignoredErrors fill PrintOptions, HeaderFooter and PrinterSettings;
    /// all other names are skipped. An empty element leaves all three fields null.
    /// </summary>
    public PageSetupSection(System.Xml.XmlReader a, OpenXmlPackage b)
    {
        if (!a.IsEmptyElement)
        {
            // The starting depth is saved so the loop stops as soon as the reader reaches this
            // element's end tag, without consuming siblings.
            int c = a.Depth;
            while (a.Read() && a.Depth > c)
            {
                if (!a.IsStartElement())
                {
                    continue;
                }

                switch (a.LocalName)
                {
                    case "sheetPr":
                        PrintOptions = new PageSettings(a, b);
                        break;
                    case "pageSetup":
                        HeaderFooter = new CompositeSection(a);
                        break;
                    case "ignoredErrors":
                        PrinterSettings = new BlockConfig(a, b);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// No printer settings are built on this path.
    /// </summary>
    public PageSetupSection(ChartImage a, int b)
    {
        printOptions = new PageSettings(a);
        headerFooter = new CompositeSection(a, b);
        printerSettings = null;
    }

    public PageSettings PrintOptions
    {
        get { return printOptions; }
        set { printOptions = value; }
    }

    public CompositeSection HeaderFooter
    {
        get { return headerFooter; }
        set { headerFooter = value; }
    }

    public BlockConfig PrinterSettings
    {
        get { return printerSettings; }
        set { printerSettings = value; }
    }

    /// <summary>
    /// The headerFooter and printOptions parts are each skipped when null, and b is passed only to
    /// printOptions.
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter a, string b)
    {
        System.Xml.XmlWriter c = a;
        string d = "customSheetView";
        c.WriteStartElement(d);
        if (headerFooter != null)
        {
            headerFooter.WriteSection(a);
        }

        if (printOptions != null)
        {
            printOptions.WriteXml(a, b);
        }

        // From here on, the elements and attribute values written are constants and do not depend
        // on the fields.
        a.WriteStartElement("pane");
        a.WriteAttributeString("state", "frozen");
        a.WriteStartElement("selection");
        a.WriteEndElement();
        a.WriteStartElement("selection");
        a.WriteAttributeString("activeCell", "A1");
        a.WriteStartElement(ResourceStrings.DecodeString("", 61078));
        a.WriteEndElement();
        a.WriteEndElement();
        a.WriteStartElement("printOptions");
        a.WriteEndElement();
        a.WriteStartElement("pageMargins");
        a.WriteAttributeString("left", "0.75");
        a.WriteStartElement("printOptions");
        a.WriteEndElement();
        a.WriteStartElement(ResourceStrings.DecodeString("", 63501));
        a.WriteAttributeString(ResourceStrings.DecodeString("", 58326), ResourceStrings.DecodeString("", 58700));
        a.WriteEndElement();
        a.WriteStartElement(ResourceStrings.DecodeString("", 59761));
        a.WriteEndElement();
        a.WriteStartElement("pageSetup");
        a.WriteEndElement();
        a.WriteEndElement();
        a.WriteEndElement();
        a.WriteEndElement();
    }
}
