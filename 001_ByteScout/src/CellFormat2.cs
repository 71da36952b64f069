/*
 * Holds one cell style entry made of five parts (a layout, a brush, a fill, a font and a toggle
 * set named Border) plus a number format id and a flag. It moves that entry between XML, a
 * BorderFormat2 snapshot and the cell, column, range and format objects it can be built from. The
 * reader constructor starts from defaults and lets ReadXml lay a base entry, then the element's
 * own attributes and children, on top. Equality compares all seven values, so separate objects
 * with matching parts are equal. WriteXml turns the parts kept in shared collections into their
 * indexes there.
 */
using System;
using System.Xml;

// Cell style entry with alignment, fill, border, font and number format
internal class CellFormat2 : ICloneable
{
    #region Constructors

    /// <summary>
    /// Default entry: fresh parts, number format 0 and the flag off; ReadXml builds on these
    /// values.
    /// </summary>
    public CellFormat2() :
        this(new AlignmentSettings(), new ChartSettings(), new BorderSettings(), new Font2(), 0, new ToggleSettings(), false)
    {
    }

    /// <summary>
    /// The layout, brush, fill and toggle parts are built from the cell, the font object is taken
    /// from the cell as it is, and the number format and flag come from the cell's border format.
    /// </summary>
    public CellFormat2(Cell cell) :
        this(new AlignmentSettings(cell), new ChartSettings(cell), new BorderSettings(cell), cell.fontFormat,
             cell.borderFormat.NumberFormatId, new ToggleSettings(cell), cell.borderFormat.Flag)
    {
    }

    public CellFormat2(SheetColumn column) :
        this(new AlignmentSettings(column), new ChartSettings(column), new BorderSettings(column), column.fontFormat,
             column.borderFormat.NumberFormatId, new ToggleSettings(column), column.borderFormat.Flag)
    {
    }

    public CellFormat2(BorderFormat2 format, Font2 font) :
        this(new AlignmentSettings(format), new ChartSettings(format), new BorderSettings(format), font,
             format.NumberFormatId, new ToggleSettings(format), format.Flag)
    {
    }

    public CellFormat2(StyledRange range) :
        this(new AlignmentSettings(range), new ChartSettings(range), new BorderSettings(range), range.font,
             range.borderFormat.NumberFormatId, new ToggleSettings(range), range.borderFormat.Flag)
    {
    }

    /// <summary>
    /// Stores every part as given without copying; the fill slot takes a BorderSettings and the
    /// Border slot a ToggleSettings.
    /// </summary>
    public CellFormat2(AlignmentSettings layout, ChartSettings brush, BorderSettings fill, Font2 font,
                       ushort numberFormatId, ToggleSettings border, bool flag)
    {
        _layout = layout;
        _brush = brush;
        _fill = fill;
        _font = font;
        _numberFormatId = numberFormatId;
        _border = border;
        _flag = flag;
    }

    /// <summary>
    /// ReadXml expects the reader positioned on the style element, since it reads that element's
    /// attributes and then its children.
    /// </summary>
    public CellFormat2(StylesPart styles, XmlReader reader) : this()
    {
        ReadXml(styles, reader);
    }

    #endregion

    #region Copy and compare

    /// <summary>
    /// Clones the four settings parts and rebuilds the font from its fields, so later edits made
    /// through the source do not reach this entry.
    /// </summary>
    public void CopyFrom(CellFormat2 source)
    {
        _layout = source.Layout.Clone() as AlignmentSettings;
        _brush = source.Brush.Clone() as ChartSettings;
        _fill = source.Fill.Clone() as BorderSettings;
        Font2 font = source.Font;
        _font = new Font2(font.Name, font.Size, font.Color, font.Bold, font.Italic, font.UnderlineStyle, font.Strikeout);
        _numberFormatId = source.NumberFormatId;
        _border = source.Border.Clone() as ToggleSettings;
    }

    public override int GetHashCode()
    {
        // XOR of the seven member hashes, so entries equal under == hash alike as long as each
        // member's hash agrees with its own ==.
        return _layout.GetHashCode() ^ _brush.GetHashCode() ^ _fill.GetHashCode() ^ _font.GetHashCode() ^
               _numberFormatId.GetHashCode() ^ _border.GetHashCode() ^ _flag.GetHashCode();
    }

    public static bool operator ==(CellFormat2 left, CellFormat2 right)
    {
        // Casting one side to object makes this a reference test, which keeps the operator from
        // calling itself and makes two nulls equal.
        if (left == (object)right)
            return true;
        // Exactly one side is null here, so they differ.
        if ((object)left == null || (object)right == null)
            return false;
        return left._layout == right._layout
            && left._brush == right._brush
            && left._fill == right._fill
            && left._font == right._font
            && left._numberFormatId == right._numberFormatId
            && left._border == right._border
            && left._flag == right._flag;
    }

    public static bool operator !=(CellFormat2 left, CellFormat2 right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        // A non-CellFormat2 argument gives null from as, so Equals returns false for other types.
        CellFormat2 other = obj as CellFormat2;
        if ((object)other == null)
            return false;
        return this == other;
    }

    #endregion

    #region ICloneable Methods

    public object Clone()
    {
        // Only the layout is cloned; the brush, fill, font, border, number format and flag are
        // passed along as they are.
        return new CellFormat2(_layout.Clone() as AlignmentSettings, _brush, _fill, _font, _numberFormatId, _border, _flag);
    }

    #endregion

    #region Properties and data

    public Font2 Font
    {
        get { return _font; }
        set { _font = value; }
    }

    public ChartSettings Brush
    {
        get { return _brush; }
        set { _brush = value; }
    }

    public BorderSettings Fill
    {
        get { return _fill; }
        set { _fill = value; }
    }

    public AlignmentSettings Layout
    {
        get { return _layout; }
        set { _layout = value; }
    }

    public ToggleSettings Border
    {
        get { return _border; }
        set { _border = value; }
    }

    public ushort NumberFormatId
    {
        get { return _numberFormatId; }
        set { _numberFormatId = value; }
    }

    /// <summary>
    /// Builds a new BorderFormat2 on every read, so setting values on the returned object does not
    /// change this entry.
    /// </summary>
    public BorderFormat2 Snapshot
    {
        get { return CreateSnapshot(); }
    }

    AlignmentSettings _layout;
    ChartSettings _brush;
    BorderSettings _fill;
    Font2 _font;
    ushort _numberFormatId;
    ToggleSettings _border;
    /// <summary>
    /// Written out only when set, and read back through ColorUtility.ParseYesNo.
    /// </summary>
    bool _flag;

    #endregion

    #region XML

    public void WriteXml(XmlWriter writer, NodeIndex fonts, BorderSettingsCollection fills, ChartSettingsList brushes)
    {
        // Attributes are all written before the child elements, as XmlWriter requires.
        writer.WriteStartElement(ResourceStrings.DecodeString("", 57469));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 63234), NumberFormatId.ToString());
        // The font is written as its id in the NodeIndex, while fill and brush are written as
        // their positions in the given collections, which ReadXml maps back through styles.Fills
        // and styles.Borders.
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 58038), fonts.GetId(Font).ToString());
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60246), fills.IndexOf(Fill).ToString());
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60072), brushes.IndexOf(Brush).ToString());
        // One attribute carries its own fixed value; the next five share a single fixed value.
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 59898), ResourceStrings.DecodeString("", 60855));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 57574), ResourceStrings.DecodeString("", 59236));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 59213), ResourceStrings.DecodeString("", 59236));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 61023), ResourceStrings.DecodeString("", 59236));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60664), ResourceStrings.DecodeString("", 59236));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 63449), ResourceStrings.DecodeString("", 59236));
        // Written only for a non-zero number format id, so format 0 leaves this attribute out.
        if (NumberFormatId != 0)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 61865), ResourceStrings.DecodeString("", 59236));
        if (_flag)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57367), ResourceStrings.DecodeString("", 59236));
        // The layout and toggle parts write their own child elements inside this one.
        Layout.WriteXml(writer);
        Border.WriteXml(writer);
        writer.WriteEndElement();
    }

    private BorderFormat2 CreateSnapshot()
    {
        // Maps the parts onto the flat record: the toggle set gives locked and hidden, the layout
        // gives alignment, wrap, rotation, indent, shrink and direction, the brush's five styles
        // become the left, right, top, bottom and diagonal borders, and the fill gives pattern and
        // colours.
        return new BorderFormat2(default(BiffVersion))
        {
            IsLocked = Border.Visible,
            IsHidden = Border.Enabled,
            Flag = _flag,
            HorizontalAlignment = Layout.Mode,
            VerticalAlignment = Layout.Alignment,
            WrapText = Layout.Visible,
            Rotation = Layout.Weight,
            IndentLevel = Layout.Level,
            ShrinkToFit = Layout.Enabled,
            TextDirection = Layout.Format,
            LeftBorderStyle = Brush.AxisStyle.Style,
            LeftBorderColor = Brush.AxisStyle.Color,
            RightBorderStyle = Brush.TitleStyle.Style,
            RightBorderColor = Brush.TitleStyle.Color,
            TopBorderStyle = Brush.LegendStyle.Style,
            TopBorderColor = Brush.LegendStyle.Color,
            BottomBorderStyle = Brush.BorderStyle.Style,
            BottomBorderColor = Brush.BorderStyle.Color,
            DiagonalBorderStyle = Brush.FillStyle.Style,
            DiagonalBorderColor = Brush.FillStyle.Color,
            HasDiagonalUp = Brush.ShowTitle,
            HasDiagonalDown = Brush.ShowGrid,
            FillPattern = Fill.Pattern,
            ForegroundColor = Fill.ForeColor,
            BackgroundColor = Fill.BackColor,
            NumberFormatId = NumberFormatId
        };
    }

    private static bool IsTrue(string value)
    {
        // Only these two exact spellings count as true; any other text, including null, counts as
        // false.
        return value == ResourceStrings.DecodeString("", 57584) || value == ResourceStrings.DecodeString("", 63715);
    }

    private void ReadXml(StylesPart styles, XmlReader reader)
    {
        // A base entry, if named, is applied first so the attributes below can override its parts.
        string baseId = reader.GetAttribute(ResourceStrings.DecodeString("", 57445));
        if (baseId != null && styles.CellFormats != null)
        {
            // Parsed outside the try block below, so a malformed base id propagates out of the
            // constructor.
            ushort index = ushort.Parse(baseId);
            // An index past the end of the list is ignored, leaving the defaults; the clone is
            // cloned again inside CopyFrom.
            if (index < styles.CellFormats.Count)
                CopyFrom(styles.CellFormats[index].Clone() as CellFormat2);
        }

        // Each part counts as applied unless its attribute says otherwise, so a missing attribute
        // keeps the part.
        bool applyLayout = true;
        bool applyBrush = true;
        bool applyFill = true;
        bool applyFont = true;
        bool applyNumberFormat = true;
        bool applyBorder = true;
        string name;
        while (reader.MoveToNextAttribute())
        {
            // A bad number or an out-of-range index skips only this attribute, keeping the value
            // the part already had.
            try
            {
                name = reader.Name;
                // The first six names set apply switches; the rest pick a brush, fill or font by
                // index from the styles part, set the number format or set the flag.
                if (name == ResourceStrings.DecodeString("", 58604))
                    applyLayout = IsTrue(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 61461))
                    applyBrush = IsTrue(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 57992))
                    applyFill = IsTrue(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 60645))
                    applyFont = IsTrue(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 59608))
                    applyNumberFormat = IsTrue(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 62086))
                    applyBorder = IsTrue(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 58514))
                    Brush = styles.Borders[ushort.Parse(reader.Value)];
                else if (name == ResourceStrings.DecodeString("", 60440))
                    Fill = styles.Fills[ushort.Parse(reader.Value)];
                else if (name == ResourceStrings.DecodeString("", 61144))
                    Font = styles.Fonts[ushort.Parse(reader.Value)];
                else if (name == ResourceStrings.DecodeString("", 63549))
                    NumberFormatId = ushort.Parse(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 59578))
                    _flag = ColorUtility.ParseYesNo(reader.Value);
            }
            catch (Exception)
            {
            }
        }

        // The attribute loop left the reader on an attribute, while IsEmptyElement and Depth
        // describe the element itself.
        reader.MoveToElement();
        if (!reader.IsEmptyElement)
        {
            // Reading stops once depth falls back to the style element's own level, which is the
            // reader on its end tag.
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement())
                {
                    name = reader.LocalName;
                    if (name == ResourceStrings.DecodeString("", 62891))
                        Layout = new AlignmentSettings(reader);
                    else if (name == ResourceStrings.DecodeString("", 63369))
                        Border = new ToggleSettings(reader);
                }
            }
        }

        // Runs after the children are read, so a false apply switch overrides both the base entry
        // and any child element; for example, a switch set false replaces a base entry's layout
        // with a default one.
        if (!applyLayout)
            Layout = new AlignmentSettings();
        if (!applyBrush)
            Brush = new ChartSettings();
        if (!applyFill)
            Fill = new BorderSettings();
        // Falls back to a font with a fixed name and size 10.
        if (!applyFont)
            Font = new Font2(ResourceStrings.DecodeString("", 57946), 10f);
        if (!applyNumberFormat)
            NumberFormatId = 0;
        if (!applyBorder)
            Border = new ToggleSettings();
    }

    #endregion
}
