/// <summary>
/// Describes a line by weight, colour and style. The constructor sets weight and colour, the style
/// starts Solid, and all three can be changed later without checks.
/// </summary>
internal class LineFormat {
    /// <summary>
    /// The only constructor overwrites these initial values, so they never show.
    /// </summary>
    private double weight = 1;
    private System.Drawing.Color color = System.Drawing.Color.Black;
    private Bytescout.Spreadsheet.Charts.ChartLineStyle lineStyle = Bytescout.Spreadsheet.Charts.ChartLineStyle.Solid;
    internal LineFormat(double weight, System.Drawing.Color c) {
        this.weight = weight;
        color = c;
    }
    public double Weight {
        get {
            return weight;
        }
        set {
            weight = value;
        }
    }
    public System.Drawing.Color Color {
        get {
            return color;
        }
        set {
            color = value;
        }
    }
    public Bytescout.Spreadsheet.Charts.ChartLineStyle LineStyle {
        get {
            return lineStyle;
        }
        set {
            lineStyle = value;
        }
    }
}
