/// <summary>
/// Holds five StyleBlock values and two flags. It can be built empty, from the border properties of
/// a Cell, SheetColumn, StyledRange or BorderFormat2, or by parsing an XML element. The four object
/// constructors map the sides the same way: bottom to BorderStyle, diagonal to FillStyle, right to
/// TitleStyle, left to AxisStyle, top to LegendStyle, with diagonal-up and diagonal-down going to
/// ShowTitle and ShowGrid. WriteXml emits one element with two attributes and five children, each
/// filled by StyleBlock.WriteBorderXml. Equality, hashing and Clone all cover all seven fields.
/// </summary>
internal class ChartSettings {
    private StyleBlock borderStyle;
    private StyleBlock fillStyle;
    private StyleBlock titleStyle;
    private StyleBlock axisStyle;
    private StyleBlock legendStyle;
    private bool showTitle;
    private bool showGrid;
    /// <summary>
    /// Every style gets its own new StyleBlock, so no field starts null. The XML constructor runs
    /// this first through this(), so any child element absent from the XML keeps this default.
    /// </summary>
    public ChartSettings() {
        borderStyle = new StyleBlock();
        fillStyle = new StyleBlock();
        titleStyle = new StyleBlock();
        axisStyle = new StyleBlock();
        legendStyle = new StyleBlock();
        showTitle = false;
        showGrid = false;
    }
    /// <summary>
    /// The four object constructors differ only in source type. A change to which side feeds which
    /// field has to be made in all four, including the BorderFormat2 one, whose flag properties
    /// have different names. Otherwise the same borders read from different sources would yield
    /// different settings.
    /// </summary>
    public ChartSettings(Cell cell) {
        borderStyle = new StyleBlock(cell.BottomBorderStyle, cell.BottomBorderColor);
        fillStyle = new StyleBlock(cell.DiagonalBorderStyle, cell.DiagonalBorderColor);
        titleStyle = new StyleBlock(cell.RightBorderStyle, cell.RightBorderColor);
        axisStyle = new StyleBlock(cell.LeftBorderStyle, cell.LeftBorderColor);
        legendStyle = new StyleBlock(cell.TopBorderStyle, cell.TopBorderColor);
        showTitle = cell.DiagonalUp;
        showGrid = cell.DiagonalDown;
    }
    public ChartSettings(SheetColumn column) {
        borderStyle = new StyleBlock(column.BottomBorderStyle, column.BottomBorderColor);
        fillStyle = new StyleBlock(column.DiagonalBorderStyle, column.DiagonalBorderColor);
        titleStyle = new StyleBlock(column.RightBorderStyle, column.RightBorderColor);
        axisStyle = new StyleBlock(column.LeftBorderStyle, column.LeftBorderColor);
        legendStyle = new StyleBlock(column.TopBorderStyle, column.TopBorderColor);
        showTitle = column.DiagonalUp;
        showGrid = column.DiagonalDown;
    }
    public ChartSettings(StyledRange range) {
        borderStyle = new StyleBlock(range.BottomBorderStyle, range.BottomBorderColor);
        fillStyle = new StyleBlock(range.DiagonalBorderStyle, range.DiagonalBorderColor);
        titleStyle = new StyleBlock(range.RightBorderStyle, range.RightBorderColor);
        axisStyle = new StyleBlock(range.LeftBorderStyle, range.LeftBorderColor);
        legendStyle = new StyleBlock(range.TopBorderStyle, range.TopBorderColor);
        showTitle = range.DiagonalUp;
        showGrid = range.DiagonalDown;
    }
    public ChartSettings(BorderFormat2 format) {
        borderStyle = new StyleBlock(format.BottomBorderStyle, format.BottomBorderColor);
        fillStyle = new StyleBlock(format.DiagonalBorderStyle, format.DiagonalBorderColor);
        titleStyle = new StyleBlock(format.RightBorderStyle, format.RightBorderColor);
        axisStyle = new StyleBlock(format.LeftBorderStyle, format.LeftBorderColor);
        legendStyle = new StyleBlock(format.TopBorderStyle, format.TopBorderColor);
        showTitle = format.HasDiagonalUp;
        showGrid = format.HasDiagonalDown;
    }
    /// <summary>
    /// Reads the current element's attributes first, then its child elements. list and palette are
    /// only passed on to the StyleBlock reader constructor.
    /// </summary>
    public ChartSettings(OrderedNamedColorList list, System.Xml.XmlReader reader, System.Drawing.Color[] palette) : this() {
        while (reader.MoveToNextAttribute()) {
            string name = reader.Name;
            // A flag becomes true only when the value equals that one decoded string; any other
            // value gives false. An absent attribute leaves the false set by this().
            if (name == ResourceStrings.DecodeString("", 58286)) {
                ShowTitle = reader.Value == ResourceStrings.DecodeString("", 58562);
            } else if (name == ResourceStrings.DecodeString("", 61452)) {
                ShowGrid = reader.Value == ResourceStrings.DecodeString("", 58562);
            }
        }
        // Moves the reader from the last attribute back to the element node. This is needed before
        // IsEmptyElement and Depth can report the element's own values.
        reader.MoveToElement();
        // A self-closing element has no children. Reading on would step past it into following
        // content, so the defaults are kept and the method returns.
        if (reader.IsEmptyElement) {
            return;
        }
        // Every node below the start depth is visited. The loop ends on the node that brings the
        // reader back to this depth, which is the element's end tag, so following siblings are not
        // consumed.
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth) {
            if (!reader.IsStartElement()) {
                continue;
            }
            string localName = reader.LocalName;
            // Unknown child names are ignored. A repeated name replaces the earlier StyleBlock, so
            // the last one wins.
            if (localName == ResourceStrings.DecodeString("", 57943)) {
                AxisStyle = new StyleBlock(reader, list, palette);
            } else if (localName == ResourceStrings.DecodeString("", 61950)) {
                TitleStyle = new StyleBlock(reader, list, palette);
            } else if (localName == ResourceStrings.DecodeString("", 58189)) {
                LegendStyle = new StyleBlock(reader, list, palette);
            } else if (localName == ResourceStrings.DecodeString("", 62524)) {
                BorderStyle = new StyleBlock(reader, list, palette);
            } else if (localName == ResourceStrings.DecodeString("", 59084)) {
                FillStyle = new StyleBlock(reader, list, palette);
            }
        }
    }
    /// <summary>
    /// Each style goes through Duplicate instead of being shared by assignment. If Duplicate
    /// returns something that is not a StyleBlock, the as cast leaves that field of the clone null.
    /// </summary>
    public object Clone() {
        return new ChartSettings(){borderStyle = borderStyle.Duplicate() as StyleBlock, fillStyle = fillStyle.Duplicate() as StyleBlock, titleStyle = titleStyle.Duplicate() as StyleBlock, axisStyle = axisStyle.Duplicate() as StyleBlock, legendStyle = legendStyle.Duplicate() as StyleBlock, showTitle = showTitle, showGrid = showGrid};
    }
    /// <summary>
    /// XORs the seven hashes. Matching flags cancel: bool hashes are 1 and 0, so (true, true) gives
    /// 1^1 = 0, the same as (false, false).
    /// </summary>
    public override int GetHashCode() {
        return borderStyle.GetHashCode() ^ fillStyle.GetHashCode() ^ titleStyle.GetHashCode() ^ axisStyle.GetHashCode() ^ legendStyle.GetHashCode() ^ showTitle.GetHashCode() ^ showGrid.GetHashCode();
    }
    /// <summary>
    /// Only right is cast to object, so the first test is a reference comparison and does not call
    /// this operator again; the null tests use the same trick. After that, equality needs every
    /// StyleBlock pair to match under StyleBlock's own == and both flags to match.
    /// </summary>
    public static bool operator ==(ChartSettings left, ChartSettings right) {
        if (left == (object)right) {
            return true;
        }
        if ((object)left == null || (object)right == null) {
            return false;
        }
        return left.borderStyle == right.borderStyle && left.fillStyle == right.fillStyle && left.titleStyle == right.titleStyle && left.axisStyle == right.axisStyle && left.legendStyle == right.legendStyle && left.showTitle == right.showTitle && left.showGrid == right.showGrid;
    }
    public static bool operator !=(ChartSettings left, ChartSettings right) {
        return !(left == right);
    }
    /// <summary>
    /// After the type check this defers to the operator, so any object that is not a ChartSettings
    /// gives false.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }
        ChartSettings other = obj as ChartSettings;
        if ((object)other == null) {
            return false;
        }
        return this == other;
    }
    public StyleBlock BorderStyle {
        get {
            return borderStyle;
        }
        set {
            borderStyle = value;
        }
    }
    public StyleBlock FillStyle {
        get {
            return fillStyle;
        }
        set {
            fillStyle = value;
        }
    }
    public StyleBlock TitleStyle {
        get {
            return titleStyle;
        }
        set {
            titleStyle = value;
        }
    }
    public StyleBlock AxisStyle {
        get {
            return axisStyle;
        }
        set {
            axisStyle = value;
        }
    }
    public StyleBlock LegendStyle {
        get {
            return legendStyle;
        }
        set {
            legendStyle = value;
        }
    }
    public bool ShowTitle {
        get {
            return showTitle;
        }
        set {
            showTitle = value;
        }
    }
    public bool ShowGrid {
        get {
            return showGrid;
        }
        set {
            showGrid = value;
        }
    }
    /// <summary>
    /// Both flag attributes are written before any child, because XmlWriter accepts attributes only
    /// before content. The children follow in the order axis, title, legend, border, fill, and the
    /// outer element is closed last.
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter writer) {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59311));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 63430), ColorUtility.FormatXmlBool(ShowTitle));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60286), ColorUtility.FormatXmlBool(ShowGrid));
        writer.WriteStartElement(ResourceStrings.DecodeString("", 57797));
        AxisStyle.WriteBorderXml(writer);
        writer.WriteEndElement();
        writer.WriteStartElement(ResourceStrings.DecodeString("", 63269));
        TitleStyle.WriteBorderXml(writer);
        writer.WriteEndElement();
        writer.WriteStartElement(ResourceStrings.DecodeString("", 63542));
        LegendStyle.WriteBorderXml(writer);
        writer.WriteEndElement();
        writer.WriteStartElement(ResourceStrings.DecodeString("", 62902));
        BorderStyle.WriteBorderXml(writer);
        writer.WriteEndElement();
        writer.WriteStartElement(ResourceStrings.DecodeString("", 62000));
        FillStyle.WriteBorderXml(writer);
        writer.WriteEndElement();
        writer.WriteEndElement();
    }
}
