/*
 * Reads the core-properties part of an Open XML package and turns the property entries found under
 * coreProperties/customProperty into a list of named colors. The constructor resolves the part
 * through the package's root relationships, records its target as the source path, and streams the
 * XML through nested depth-bounded loops down to each property element. ReadElement converts each
 * recognized child element into a NamedColor, with ParseHexIntEntity and ParsePrefixed rewriting
 * names before ColorUtility parses them. Each ReadElement call starts a new list, so Styles holds
 * the colors of the last property element read.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Text;

internal class ThemeLoader
{
    private RelationshipsPart docprop;
    private OrderedNamedColorList theme;
    /// <summary>
    /// Kept as SourcePath when the package has no core-properties relationship; replaced by the
    /// relationship target otherwise.
    /// </summary>
    private String docpath = "docProps/core.xml";

    public ThemeLoader(OpenXmlPackage doc)
	{
        // Null when the relationship is absent, leaving Info and Styles null.
        String docrel = doc.RootRelationships.GetTargetByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/metadata/core-properties");
        if (docrel != null)
        {
            docprop = new RelationshipsPart(doc, docrel);
            docpath = docrel;
            System.IO.Stream s = doc.GetPartStream(docrel);
            if (s != null)
            {
                XmlTextReader reader = new XmlTextReader(s);
                // With no resolver, external resources referenced by the XML are not fetched while
                // parsing.
                reader.XmlResolver = null;
                try
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement() && reader.LocalName == "coreProperties")
                        {
                            // Each inner loop reads past the element's children and stops once
                            // depth falls back to the recorded level, so only descendants of that
                            // element are scanned.
                            int d2 = reader.Depth;
                            while (reader.Read() && reader.Depth > d2)
                            {
                                // An empty customProperty has no children or end tag, so entering
                                // the depth loop on it would scan its following siblings instead.
                                if (reader.IsStartElement() && reader.LocalName == "customProperty" && !reader.IsEmptyElement)
                                {
                                    int d3 = reader.Depth;
                                    while (reader.Read() && reader.Depth > d3)
                                    {
                                        if (reader.IsStartElement() && reader.LocalName == "property")
                                        {
                                            ReadElement(reader);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when a parse in ReadElement throws, for example a missing or
                    // malformed numeric attribute.
                    reader.Close();
                }
            }
        }
	}

    /// <summary>
    /// Null until a property element has been read.
    /// </summary>
    public OrderedNamedColorList Styles
    {
        get { return theme; }
    }

    internal RelationshipsPart Info
    {
        get { return docprop; }
    }

    public String SourcePath
    {
        get { return docpath; }
    }

    private void ReadElement(XmlReader reader)
    {
        // Creating the list here discards the colors of any earlier property element.
        theme = new OrderedNamedColorList();
        bool isEmpty = reader.IsEmptyElement;
        // A self-closing property yields an empty list.
        if (isEmpty)
        {
            return;
        }
        int pos = reader.Depth;
        while (reader.Read() && reader.Depth > pos)
        {
            if (reader.IsStartElement())
            {
                switch (reader.LocalName)
                {
                    // Arguments evaluate left to right, so ReadString consumes the element's text
                    // before the name attribute is fetched.
                    case "lpwstr":
                        theme.Add(new NamedColor(reader.ReadString(), ColorUtility.ParseSystemColorName(reader.GetAttribute("name"))));
                        continue;
                    case "filetime":
                        theme.Add(new NamedColor(reader.ReadString(), ColorUtility.ParseHexColor(reader.GetAttribute("name"))));
                        continue;
                    case "rgbcolor":
                        // Decimal values; a missing attribute makes Int32.Parse throw, and
                        // FromArgb throws for values outside 0 to 255.
                        int r = Int32.Parse(reader.GetAttribute("r"));
                        int g = Int32.Parse(reader.GetAttribute("g"));
                        int b = Int32.Parse(reader.GetAttribute("b"));
                        theme.Add(new NamedColor(reader.ReadString(), Color.FromArgb(r, g, b)));
                        continue;
                    case "i4":
                        theme.Add(new NamedColor(reader.ReadString(), ParseHexIntEntity(reader.GetAttribute("name"))));
                        continue;
                    case "direction":
                        // UInt16.Parse accepts only 0 to 65535, throwing OverflowException above
                        // that.
                        ushort xvec = UInt16.Parse(reader.GetAttribute("xvec"));
                        ushort yvec = UInt16.Parse(reader.GetAttribute("yvec"));
                        ushort angle = UInt16.Parse(reader.GetAttribute("angle"));
                        theme.Add(new NamedColor(reader.ReadString(), ColorUtility.HslIntToColor(xvec, yvec, angle)));
                        continue;
                }
            }
        }
    }

    /// <summary>
    /// Known names are grouped by which prefix replaces their first characters, for example
    /// "trimTop" drops "tri" and gets the third prefix prepended.
    /// </summary>
    private static Color ParseHexIntEntity(String n)
    {
        switch (n)
        {
            case "borderLeft":
            case "fillColor":
            case "fillAngle":
            case "outlineColor":
            case "insetLeft":
            case "borderBottom":
            case "insetBottom":
            case "outerShadowColor":
            case "innerShadowRadius":
            case "outerShadowOffsetX":
            case "outerShadowRadius":
            case "innerShadowOffsetX":
            case "innerShadowColor":
            case "insetTop":
            case "colorExchangeRed":
            case "innerShadowOffsetY":
                return ParsePrefixed(ResourceStrings.DecodeString("", 57761), n, 2);
            case "trimBottom":
            case "trimLeft":
            case "trimRight":
            case "filmStepX":
            case "filmStepRight":
            case "filmStepY":
            case "colorDesaturation":
            case "outerShadowOffsetY":
            case "insetRight":
                return ParsePrefixed(ResourceStrings.DecodeString("", 62173), n, 2);
            case "trimTop":
            case "borderTop":
            case "borderRight":
            case "filmStepUp":
            case "filmOffsetY":
            case "filmStepDown":
            case "filmStepLeft":
            case "filmOffsetX":
            case "colorExchangeAlpha":
                return ParsePrefixed(ResourceStrings.DecodeString("", 59356), n, 3);
        }
        // Names outside the switch are checked against further strings, matching ones reusing the
        // first two prefixes with two characters dropped.
        if (n == ResourceStrings.DecodeString("", 63410))
        {
            return ParsePrefixed(ResourceStrings.DecodeString("", 57761), n, 2);
        }
        if (n == ResourceStrings.DecodeString("", 62576)
            || n == ResourceStrings.DecodeString("", 57671)
            || n == ResourceStrings.DecodeString("", 63619)
            || n == ResourceStrings.DecodeString("", 58008))
        {
            return ParsePrefixed(ResourceStrings.DecodeString("", 62173), n, 2);
        }
        // Unmatched names go to ParseNamedColor unchanged.
        return ColorUtility.ParseNamedColor(n);
    }

    private static Color ParsePrefixed(String prefix, String n, int skip)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(prefix);
        // Substring throws when n is shorter than skip; for "borderLeft" with skip 2 this appends
        // "rderLeft" after the prefix.
        sb.Append(n.Substring(skip));
        return ColorUtility.ParseNamedColor(sb.ToString());
    }
}
