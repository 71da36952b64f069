/*
 * Converts the attributes of an OpenXML pageSetup element to and from an ExportOptions object.
 * ReadPageSetupAttributes parses each attribute into an options property and also loads the
 * printer settings binary part that the attribute references. SavePrinterSettingsPart stores that
 * binary under a unique entry name and returns the name. WritePageSetupAttributes takes that name
 * as d and links it by relationship id, so the save must run first. The writer omits attributes
 * that hold default values.
 */
using System;
using System.IO;
using System.Xml;

internal class PrinterSettingsSerializer
{
    /// <summary>
    /// The same relationship type is used both for the package root relationship and for the
    /// sheet's relationship to the printer settings part.
    /// </summary>
    public const string PrinterSettingsRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings";

    /// <summary>
    /// Unknown attributes are ignored. A numeric value that is not an integer, or that is out of
    /// range for its target type, makes the Parse call throw.
    /// </summary>
    public static void ReadPageSetupAttributes(OpenXmlPackage a, RelationshipsPart b, System.Xml.XmlReader c, ExportOptions d)
    {
        while (c.MoveToNextAttribute())
        {
            string n = c.Name;
            string p;
            switch (n)
            {
                case "blackAndWhite":
                    d.IsBold = ColorUtility.ParseYesNo(c.Value);
                    break;
                case "cellComments":
                    p = c.Value;
                    // Any value other than the two compared strings, including unexpected text,
                    // becomes NoComments.
                    if (p == ResourceStrings.DecodeString("", 63283))
                    {
                        d.FillMode = CellErrorsMode.InPlace;
                    }
                    else if (p == ResourceStrings.DecodeString("", 59931))
                    {
                        d.FillMode = CellErrorsMode.SheetEnd;
                    }
                    else
                    {
                        d.FillMode = CellErrorsMode.NoComments;
                    }
                    break;
                case "copies":
                    // Copies is parsed as ushort, so a value above 65535 throws instead of being
                    // clamped.
                    d.LineWeight = ushort.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "draft":
                    d.IsUnderlined = ColorUtility.ParseYesNo(c.Value);
                    break;
                case "errors":
                    p = c.Value;
                    // Any unrecognised errors value falls back to Displayed, which the writer
                    // treats as the default and omits.
                    if (p == "blank")
                    {
                        d.BorderStyle = LineStyle3.Blank;
                    }
                    else if (p == "dash")
                    {
                        d.BorderStyle = LineStyle3.Dash;
                    }
                    else if (p == "error")
                    {
                        d.BorderStyle = LineStyle3.NotAvailable;
                    }
                    else
                    {
                        d.BorderStyle = LineStyle3.Displayed;
                    }
                    break;
                case "firstPageNumber":
                    d.Angle = short.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "horizontalDpi":
                    d.TopOffset = ushort.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "verticalDpi":
                    d.LeftOffset = ushort.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "paperWidth":
                    {
                        // Only values from 1 to 65534 are stored directly, for example "210" gives
                        // 210. The value 4294967292 is stored as 65532, and the writer turns that
                        // back into "false". Zero, negative numbers, 65535 and other large values
                        // leave Width unchanged.
                        long f = long.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                        if (f > 0L && f < 65535L)
                        {
                            d.Width = (ushort)f;
                        }
                        if (f == 4294967292L)
                        {
                            d.Width = 65532;
                        }
                        break;
                    }
                case "paperHeight":
                    {
                        // Same rules as paperWidth, applied to Height.
                        long g = long.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                        if (g > 0L && g < 65535L)
                        {
                            d.Height = (ushort)g;
                        }
                        if (g == 4294967292L)
                        {
                            d.Height = 65532;
                        }
                        break;
                    }
                case "printerSettings":
                    {
                        string h;
                        System.IO.Stream i;
                        // The attribute value is a relationship id. Its target has forward slashes
                        // turned into backslashes before the package stream is looked up. If no
                        // stream is found, LayoutSettings is left as it was.
                        h = b[c.Value].Target.Replace("/", "\\");
                        i = a.GetPartStream(h);
                        if (i == null)
                        {
                            break;
                        }

                        // The whole part is copied into a buffer sized from the stream length.
                        byte[] q = new byte[i.Length];
                        i.Read(q, 0, (int)i.Length);
                        d.LayoutSettings = new EmbeddedBinaryPart(q, true);
                        break;
                    }
                case "orientation":
                    p = c.Value;
                    // Values other than portrait or landscape leave Orientation unchanged.
                    if (p == "portrait")
                    {
                        d.Orientation = PageOrientation.Portrait;
                    }
                    else if (p == "landscape")
                    {
                        d.Orientation = PageOrientation.Landscape;
                    }
                    break;
                case "pageOrder":
                    p = c.Value;
                    if (p == "downThenOver")
                    {
                        d.Alignment = SheetOption.DownThenOver;
                    }
                    else if (p == "overThenDown")
                    {
                        d.Alignment = SheetOption.OverThenDown;
                    }
                    break;
                case "paperSize":
                    {
                        // Zero and values above 256 are clamped to 256, so "300" becomes 256 and
                        // "9" stays 9, before being cast to the enum.
                        ushort k = ushort.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                        if (k == 0 || k > 256)
                        {
                            k = 256;
                        }
                        d.PaperSize = (ColorIndex)k;
                        break;
                    }
                case "scale":
                    d.Zoom = ushort.Parse(c.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "useFirstPageNumber":
                    d.IsCompressed = ColorUtility.ParseYesNo(c.Value);
                    break;
            }
        }

        // Returns the reader from the attributes to the element node, so the caller can go on
        // reading from the element.
        c.MoveToElement();
    }

    /// <summary>
    /// Writes a part only when LayoutSettings exists and holds at least one byte. Otherwise it
    /// returns null, and WritePageSetupAttributes then writes no printerSettings attribute.
    /// </summary>
    public static string SavePrinterSettingsPart(OpenXmlPackage a, PackageXmlWriter b, ExportOptions c)
    {
        EmbeddedBinaryPart h;
        h = c.LayoutSettings;
        if (h != null)
        {
            {
                int i = c.LayoutSettings.Data.Length;
                if (i != 0)
                {
                    string k = "WorksheetPrinterSettings#";
                    string d = k;
                    string f;
                    // Tries numbered names until one is free. If entries 1 and 2 already exist,
                    // the loop stops at "WorksheetPrinterSettings3".
                    int g = 0;
                    do
                    {
                        g++;
                        f = d.Replace("#", g.ToString());
                    } while (b.FindEntryStream(f) != null);
                    b.BeginEntry(f);
                    b.WriteBytes(c.LayoutSettings.Data);
                    // The root relationship points to "../printerSettings/" plus the entry's file
                    // name. The full entry name is returned for the caller to pass on as d.
                    a.RootRelationships.Add("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings", "../printerSettings/" + System.IO.Path.GetFileName(f));
                    return f;
                }
            }
        }
        return null;
    }

    public static void WritePageSetupAttributes(RelationshipsPart a, System.Xml.XmlWriter b, ExportOptions c, string d)
    {
        System.Xml.XmlWriter o = b;
        string p = "pageSetup";
        o.WriteStartElement(p);
        // Boolean flags are written only when true, as "1".
        if (c.IsBold == true)
        {
            b.WriteAttributeString("blackAndWhite", "1");
        }

        if (c.FillMode != CellErrorsMode.NoComments)
        {
            switch (c.FillMode)
            {
                case CellErrorsMode.SheetEnd:
                    b.WriteAttributeString("cellComments", ResourceStrings.DecodeString("", 63270));
                    break;
                case CellErrorsMode.InPlace:
                    b.WriteAttributeString("cellComments", ResourceStrings.DecodeString("", 60093));
                    break;
            }
        }

        // Copies is written only above 1 and is capped at 32767, so a LineWeight of 40000 is
        // written as "32767".
        if (c.LineWeight > 1)
        {
            if (c.LineWeight > 32767)
            {
                b.WriteAttributeString("copies", "32767");
            }
            else
            {
                b.WriteAttributeString("copies", c.LineWeight.ToString());
            }
        }

        if (c.IsUnderlined == true)
        {
            b.WriteAttributeString("draft", "1");
        }

        // Displayed is the default and is omitted, and any value not listed in the switch also
        // writes nothing.
        if (c.BorderStyle != LineStyle3.Displayed)
        {
            switch (c.BorderStyle)
            {
                case LineStyle3.Blank:
                    b.WriteAttributeString("errors", "blank");
                    break;
                case LineStyle3.Dash:
                    b.WriteAttributeString("errors", "dash");
                    break;
                case LineStyle3.NotAvailable:
                    b.WriteAttributeString("errors", "error");
                    break;
            }
        }

        // firstPageNumber is written only when the useFirstPageNumber flag is set and the value is
        // greater than 1.
        if (c.IsCompressed && c.Angle > 1)
        {
            b.WriteAttributeString("firstPageNumber", c.Angle.ToString());
        }

        if (c.TopOffset > 1)
        {
            b.WriteAttributeString("horizontalDpi", c.TopOffset.ToString());
        }

        if (c.LeftOffset > 1)
        {
            b.WriteAttributeString("verticalDpi", c.LeftOffset.ToString());
        }

        // Only Portrait and Landscape write an attribute; any other value omits orientation.
        switch (c.Orientation)
        {
            case PageOrientation.Portrait:
                b.WriteAttributeString("orientation", "portrait");
                break;
            case PageOrientation.Landscape:
                b.WriteAttributeString("orientation", "landscape");
                break;
        }

        // Letter is treated as the default and omitted; other sizes are written as their numeric
        // enum value.
        if (c.PaperSize != ColorIndex.Letter)
        {
            b.WriteAttributeString("paperSize", ((ushort)c.PaperSize).ToString());
        }

        // A scale of 100 is treated as the default and omitted.
        if (c.Zoom != 100)
        {
            b.WriteAttributeString("scale", c.Zoom.ToString());
        }

        if (c.IsCompressed == true)
        {
            b.WriteAttributeString("useFirstPageNumber", "1");
        }

        // Zero means unset and is omitted. The 65532 value produced when reading 4294967292 is
        // written as "false", and any other value is written as a number.
        if (c.Width > 0)
        {
            if (c.Width == 65532)
            {
                b.WriteAttributeString("paperWidth", "false");
            }
            else
            {
                b.WriteAttributeString("paperWidth", c.Width.ToString());
            }
        }

        if (c.Height > 0)
        {
            if (c.Height == 65532)
            {
                b.WriteAttributeString("paperHeight", "false");
            }
            else
            {
                b.WriteAttributeString("paperHeight", c.Height.ToString());
            }
        }

        // The relationship is added to the sheet's relationships with target d. The id returned by
        // Add becomes the attribute value, which ReadPageSetupAttributes later resolves through
        // the same lookup.
        if (c.LayoutSettings != null && c.LayoutSettings.Data.Length != 0 && d != null && d.Length > 0)
        {
            string n = a.Add("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings", d);
            b.WriteAttributeString("printerSettings", n);
        }

        b.WriteEndElement();
    }
}
