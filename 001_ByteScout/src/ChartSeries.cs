/// <summary>
/// Holds one chart series: the cell ranges for values, categories and names, and the style state
/// used to draw it. Assigning Kind applies kind-specific defaults to the marker, border, size and
/// smoothing, IsShown switches between Bubble and Bubble3DEffect, and IsDefaultStyle compares the
/// current style with what the kind implies. The Kind setter resets the border colour and can
/// replace an unstyled marker, so set Kind before customising either.
/// </summary>
internal class ChartSeries {
    private uint leftPosition;
    private uint topPosition;
    private ChartType kind;
    private CellRange values;
    private CellRange categories;
    private CellRange names;
    private FillFormat fill;
    private string title;
    /// <summary>
    /// Tracks the 3D bubble state: the Kind setter sets it only for Bubble3DEffect, and the IsShown
    /// setter keeps it and Kind in step.
    /// </summary>
    private bool isSelected;
    private bool isShown;
    /// <summary>
    /// Starts at zero; the Kind setter turns zero into 25 for exploded pies, and the Size setter
    /// rejects negatives.
    /// </summary>
    private int size;
    private bool isSmoothed;
    /// <summary>
    /// Border, marker, flags and shadow holder are created with the series, so their getters never
    /// return null.
    /// </summary>
    private BorderFormat border = new BorderFormat();
    private MarkerOptions marker = new MarkerOptions();
    private DisplayFlags flags = new DisplayFlags();
    /// <summary>
    /// Starts at 1; ChartSeriesCollection.Add sets 2 for the later series of volume stock charts.
    /// </summary>
    private byte order = 1;
    private OptionsHolder shadow = new OptionsHolder();
    /// <summary>
    /// Only values is set here; categories and names stay null until assigned, and their setters
    /// then refuse null.
    /// </summary>
    public ChartSeries(CellRange values) {
        this.values = values;
    }
    public ChartSeries(CellRange values, CellRange categories) {
        this.values = values;
        this.categories = categories;
    }
    public ChartSeries(CellRange values, CellRange categories, CellRange names) {
        this.values = values;
        this.categories = categories;
        this.names = names;
    }
    internal uint LeftPosition {
        get {
            return leftPosition;
        }
        set {
            leftPosition = value;
        }
    }
    internal uint TopPosition {
        get {
            return topPosition;
        }
        set {
            topPosition = value;
        }
    }
    public ChartType Kind {
        get {
            return kind;
        }
        set {
            // Recomputed on each assignment, so moving to any other kind clears the 3D bubble
            // flag.
            isShown = value == ChartType.Bubble3DEffect;
            switch (value) {
                case ChartType.XYScatter:
                    // The marker is replaced only while it has no style, so a style chosen earlier
                    // survives; a size set on an unstyled marker is lost, because the new marker
                    // is a 7-point square.
                    if (marker.Style == Bytescout.Spreadsheet.Charts.MarkerStyle.None) {
                        marker = new MarkerOptions(Bytescout.Spreadsheet.Charts.MarkerStyle.Square, 7);
                    }
                    // Plain scatter hides the border line, which is the state IsDefaultStyle
                    // checks for XYScatter.
                    border.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                    break;
                case ChartType.PieExploded:
                case ChartType.Pie3DExploded:
                    // A nonzero size is kept; only zero becomes 25.
                    if (size == 0) {
                        size = 25;
                    }
                    break;
                case ChartType.XYScatterLines:
                case ChartType.RadarMarkers:
                    if (marker.Style == Bytescout.Spreadsheet.Charts.MarkerStyle.None) {
                        marker = new MarkerOptions(Bytescout.Spreadsheet.Charts.MarkerStyle.Square, 7);
                    }
                    break;
                case ChartType.XYScatterSmooth:
                    if (marker.Style == Bytescout.Spreadsheet.Charts.MarkerStyle.None) {
                        marker = new MarkerOptions(Bytescout.Spreadsheet.Charts.MarkerStyle.Square, 7);
                    }
                    // No case sets this back to false, so switching away from a smooth kind leaves
                    // the series smoothed.
                    isSmoothed = true;
                    break;
                case ChartType.XYScatterSmoothNoMarkers:
                    isSmoothed = true;
                    break;
            }
            // Runs for every kind and resets any earlier border colour to black, which
            // IsDefaultStyle expects for most kinds.
            border.LineColor = System.Drawing.Color.Black;
            kind = value;
        }
    }
    public CellRange Values {
        get {
            return values;
        }
        set {
            if (value == null) throw new System.ArgumentNullException();
            values = value;
        }
    }
    public CellRange Categories {
        get {
            return categories;
        }
        set {
            if (value == null) throw new System.ArgumentNullException();
            categories = value;
        }
    }
    public CellRange Names {
        get {
            return names;
        }
        set {
            if (value == null) throw new System.ArgumentNullException();
            names = value;
        }
    }
    public FillFormat Fill {
        get {
            return fill;
        }
        set {
            fill = value;
        }
    }
    public string Title {
        get {
            return title;
        }
        set {
            title = value;
        }
    }
    internal BorderFormat Border {
        get {
            return border;
        }
    }
    internal MarkerOptions Marker {
        get {
            return marker;
        }
    }
    public OptionsHolder Shadow {
        get {
            // Created on the first read only, copying the border's colour and width at that
            // moment; later border changes are not copied over here.
            if (shadow.Options == null) {
                shadow.Options = new OutlineStyle();
                shadow.Options.Color = border.LineColor;
                shadow.Options.Width = border.WidthPoints;
            }
            return shadow;
        }
    }
    public int MarkerSize {
        get {
            return marker.Size;
        }
        // Writes into the current marker object, whose setter allows 2 to 72; a later Kind change
        // can swap that object for a new one.
        set {
            marker.Size = value;
        }
    }
    public Bytescout.Spreadsheet.Charts.MarkerStyle MarkerStyle {
        get {
            return marker.Style;
        }
        // Any style other than None stops the Kind setter from replacing the marker.
        set {
            marker.Style = value;
        }
    }
    public DisplayFlags Flags {
        get {
            return flags;
        }
    }
    public bool IsSelected {
        get {
            return isSelected;
        }
        set {
            isSelected = value;
        }
    }
    public bool IsShown {
        get {
            return isShown;
        }
        set {
            // Only bubble kinds react: true turns Bubble into Bubble3DEffect and false turns it
            // back. Any other kind, or a value that already matches, leaves both fields unchanged.
            // Kind is written directly, so the Kind setter's defaults are not applied.
            if (kind == ChartType.Bubble && value) {
                kind = ChartType.Bubble3DEffect;
                isShown = value;
            } else if (kind == ChartType.Bubble3DEffect && !value) {
                kind = ChartType.Bubble;
                isShown = value;
            }
        }
    }
    public int Size {
        get {
            return size;
        }
        set {
            // Zero is allowed; only negatives throw.
            if (value < 0) {
                throw new System.ArgumentOutOfRangeException();
            }
            size = value;
        }
    }
    public bool IsSmoothed {
        get {
            return isSmoothed;
        }
        set {
            isSmoothed = value;
        }
    }
    internal byte Order {
        get {
            return order;
        }
        set {
            order = value;
        }
    }
    /// <summary>
    /// Compares marker and border with the style the kind implies and returns false for any kind
    /// not listed. Example for LineMarkers: no marker with a continuous black hairline border gives
    /// true, and so does a 7-point square marker, but a 9-point square gives false.
    /// </summary>
    internal bool IsDefaultStyle() {
        switch (kind) {
            case ChartType.XYScatter:
                // Scatter checks only the square marker and the hidden line; border weight and
                // colour are ignored.
                if (marker.Style != Bytescout.Spreadsheet.Charts.MarkerStyle.Square || marker.Size != 7 || border.LineStyle != Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone) return false;
                return true;
            case ChartType.LineMarkers:
            case ChartType.LineMarkersStacked:
            case ChartType.LineMarkersStacked100:
                // Line-with-marker kinds accept either no marker or the 7-point square; any other
                // marker fails.
                if (marker.Style != Bytescout.Spreadsheet.Charts.MarkerStyle.None && (marker.Style != Bytescout.Spreadsheet.Charts.MarkerStyle.Square || marker.Size != 7)) return false;
                if (border.LineStyle != Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous || border.Weight != BorderWeight.Hairline || border.LineColor != System.Drawing.Color.Black) return false;
                return true;
            case ChartType.XYScatterSmooth:
            case ChartType.XYScatterLines:
            case ChartType.RadarMarkers:
                // These kinds need the 7-point square that the Kind setter puts on an unstyled
                // marker, so no marker fails.
                if (marker.Style != Bytescout.Spreadsheet.Charts.MarkerStyle.Square || marker.Size != 7) return false;
                if (border.LineStyle != Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous || border.Weight != BorderWeight.Hairline || border.LineColor != System.Drawing.Color.Black) return false;
                return true;
            case ChartType.Pie3D: case ChartType.Line3D: case ChartType.Column3D: case ChartType.Area3D:
            case ChartType.Radar: case ChartType.Doughnut:
            case ChartType.Area: case ChartType.Line: case ChartType.Pie: case ChartType.Bubble:
            case ChartType.ColumnClustered: case ChartType.ColumnStacked: case ChartType.ColumnStacked100:
            case ChartType.Column3DClustered: case ChartType.Column3DStacked: case ChartType.Column3DStacked100:
            case ChartType.BarClustered: case ChartType.BarStacked: case ChartType.BarStacked100:
            case ChartType.Bar3DClustered: case ChartType.Bar3DStacked: case ChartType.Bar3DStacked100:
            case ChartType.LineStacked: case ChartType.LineStacked100:
            case ChartType.PieOfPie: case ChartType.PieExploded: case ChartType.Pie3DExploded: case ChartType.BarOfPie:
            case ChartType.XYScatterSmoothNoMarkers: case ChartType.XYScatterLinesNoMarkers:
            case ChartType.AreaStacked: case ChartType.AreaStacked100: case ChartType.Area3DStacked: case ChartType.Area3DStacked100:
            case ChartType.DoughnutExploded: case ChartType.RadarFilled:
            case ChartType.Surface: case ChartType.SurfaceWireframe: case ChartType.SurfaceTopView: case ChartType.SurfaceTopViewWireframe:
            case ChartType.Bubble3DEffect:
            case ChartType.StockHLC: case ChartType.StockOHLC: case ChartType.StockVHLC: case ChartType.StockVOHLC:
            case ChartType.CylinderColClustered: case ChartType.CylinderColStacked: case ChartType.CylinderColStacked100:
            case ChartType.CylinderBarClustered: case ChartType.CylinderBarStacked: case ChartType.CylinderBarStacked100: case ChartType.CylinderCol:
            case ChartType.ConeColClustered: case ChartType.ConeColStacked: case ChartType.ConeColStacked100:
            case ChartType.ConeBarClustered: case ChartType.ConeBarStacked: case ChartType.ConeBarStacked100: case ChartType.ConeCol:
            case ChartType.PyramidColClustered: case ChartType.PyramidColStacked: case ChartType.PyramidColStacked100:
            case ChartType.PyramidBarClustered: case ChartType.PyramidBarStacked: case ChartType.PyramidBarStacked100: case ChartType.PyramidCol:
                // All remaining listed kinds need no marker plus a continuous, hairline, black
                // border.
                if (marker.Style != Bytescout.Spreadsheet.Charts.MarkerStyle.None) return false;
                if (border.LineStyle != Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous || border.Weight != BorderWeight.Hairline || border.LineColor != System.Drawing.Color.Black) return false;
                return true;
            default:
                return false;
        }
    }
}
