/// <summary>
/// Colour and width for an outline, with the width starting at 0.25; ChartSeries.Shadow seeds both
/// from the series border.
/// </summary>
internal class OutlineStyle {
    private System.Drawing.Color color;
    public System.Drawing.Color Color {
        get {
            return color;
        }
        set {
            color = value;
        }
    }
    public float Width {
        get {
            return width;
        }
        set {
            width = value;
        }
    }
    private float width = 0.25f;
}
