/*
 * Holds one border edge's line style and color for a spreadsheet cell format. The XML constructor
 * reads a border-edge element: it maps the style attribute onto LineStyle and takes the color from
 * a color child through ColorUtility. WriteBorderXml writes the same two pieces back out.
 * Instances compare and hash by value on both fields, so two blocks with equal style and color
 * count as the same even when they are different objects.
 */
using System;

using System.Drawing;
using Bytescout.Spreadsheet.Constants;
using System.Xml;

internal class StyleBlock
{
    public StyleBlock()
    {
        // Empty color plus None style is the default state that the XML constructor starts from,
        // so absent or unknown input falls back to these values.
        _lineStyle = LineStyle.None;
        _color = System.Drawing.Color.Empty;
    }
    public StyleBlock(LineStyle _lineStyle, Color _color)
    {
        this._lineStyle = _lineStyle;
        this._color = _color;
    }
    /// <summary>
    /// Expects the reader to be positioned on the border-edge element or on one of its attributes;
    /// sharedStyles and theme are only passed through to ColorUtility.
    /// </summary>
    public StyleBlock(XmlReader r, OrderedNamedColorList sharedStyles, Color[] theme):this()
    {
        // A missing attribute or an unrecognized value leaves the style at None, as set by the
        // chained constructor.
        string localName = r.GetAttribute("style");
        if (localName != null)
        {
            switch (localName)
            {
                case "dashDot":
                    _lineStyle = LineStyle.ThinDashDotted;
                    break;

                case "dashDotDot":
                    _lineStyle = LineStyle.ThinDashDotDoted;
                    break;

                case "medium":
                    _lineStyle = LineStyle.Medium;
                    break;

                case "slantDashDot":
                    _lineStyle = LineStyle.SlantedMediumDashDotted;
                    break;

                case "thick":
                    _lineStyle = LineStyle.Thick;
                    break;

                case "double":
                    _lineStyle = LineStyle.Double;
                    break;
                case "hair":
                    _lineStyle = LineStyle.Hair;
                    break;

                case "dash":
                    _lineStyle = LineStyle.Dashed;
                    break;
                case "dot":
                    _lineStyle = LineStyle.Dotted;
                    break;
                case "mediumDashDot":
                    _lineStyle = LineStyle.MediumDashDotted;
                    break;
                case "mediumDashDotDot":
                    _lineStyle = LineStyle.MediumDashDotDotted;
                    break;
                case "mediumDashed":
                    _lineStyle = LineStyle.MediumDashed;
                    break;

                case "none":
                    _lineStyle = Bytescout.Spreadsheet.Constants.LineStyle.None;
                    break;

                case "thin":
                    _lineStyle = LineStyle.Thin;
                    break;

                default:
                    break;
            }
        }


        // Returns to the element node in case the reader sits on an attribute, so that
        // IsEmptyElement and Depth describe the element itself.
        r.MoveToElement();
        if (!r.IsEmptyElement)
        {
            // Reading stops once the depth falls back to the element's own level, which consumes
            // its end tag and leaves the reader there for the caller; a self-closing element is
            // left where it is.
            int depth = r.Depth;
            while (r.Read() && r.Depth > depth)
            {
                if (r.IsStartElement())
                {
                    switch (r.LocalName)
                    {
                        case "color":
                            {
                                Color color = ColorUtility.ReadColorElement(r, sharedStyles, theme);
                                // An Empty result keeps the earlier color, so with several color
                                // children the last non-empty one wins.
                                if (color != System.Drawing.Color.Empty)
                                {
                                    _color = color;
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }

    public object Duplicate()
    {
        // Both fields are value types, so the copy shares no state with this block.
        return new StyleBlock(_lineStyle, _color);
    }

    public override int GetHashCode()
    {
        // XOR of the two field hashes gives blocks that are equal under == the same hash.
        return _lineStyle.GetHashCode() ^ _color.GetHashCode();
    }

    public static bool operator ==(StyleBlock left, StyleBlock right)
    {
        // The object cast makes this a reference comparison rather than a recursive call into this
        // operator; it also makes two nulls equal.
        if ((left == (object)right))
        {
            return true;
        }
        // Only a pair with exactly one null side reaches this check, and such a pair is unequal.
        if ((((object)left == null)) || ((object)right == null))
            return false;

        // Color equality follows System.Drawing rules, which compare how a color was created as
        // well as its ARGB value.
        if ((left._color == right._color) && (left._lineStyle == right._lineStyle))
            return true;
        return false;
    }

    public static bool operator !=(StyleBlock left, StyleBlock right)
    {
        return ((left == right) == false);

    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        if (obj as StyleBlock == null)//if object is not a StyleBlock or null
            return false;
        else
            return (this == (StyleBlock)obj);
    }

    LineStyle _lineStyle;
    public LineStyle Style
    {
        get { return _lineStyle; }
        set { _lineStyle = value; }
    }

    Color _color;
    public Color Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public override string ToString()
    {
        // For example, a red thin border gives "Red - Thin".
        return _color.Name.ToString() + " - " + _lineStyle.ToString();
    }

    /// <summary>
    /// Writes into an element that the caller has already opened; the style attribute goes first
    /// because XmlWriter does not accept attributes after child content has been written.
    /// </summary>
    public void WriteBorderXml(XmlWriter w)
    {
        // None emits neither the attribute nor the color, which leaves the caller's element empty,
        // and the XML constructor reads such an element back as None.
        if (Style == Bytescout.Spreadsheet.Constants.LineStyle.None)
            return;

        string styleName = "";
        switch (Style)
        {
            case Bytescout.Spreadsheet.Constants.LineStyle.ThinDashDotted:
                styleName = "dashDot";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.ThinDashDotDoted:
                styleName = "dashDotDot";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Dashed:
                styleName = "dash";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Dotted:
                styleName = "dot";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Double:
                styleName = "double";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Hair:
                styleName = "hair";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Medium:
                styleName = "medium";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.MediumDashDotted:
                styleName = "mediumDashDot";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.MediumDashDotDotted:
                styleName = "mediumDashDotDot";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.MediumDashed:
                styleName = "mediumDashed";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.SlantedMediumDashDotted:
                styleName = "slantDashDot";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Thick:
                styleName = "thick";
                break;

            case Bytescout.Spreadsheet.Constants.LineStyle.Thin:
                styleName = "thin";
                break;
        }
        w.WriteAttributeString("style", styleName);

        ColorUtility.WriteColorElement(Color, w);
    }
}
