/// <summary>
/// Holds a fill colour and a line format; the colour starts empty, the line starts null, and both
/// are set without checks.
/// </summary>
internal class FillFormat {
    private System.Drawing.Color color;
    private LineFormat line;
    public System.Drawing.Color Color {
        get {
            return color;
        }
        set {
            color = value;
        }
    }
    public LineFormat Line {
        get {
            return line;
        }
        set {
            line = value;
        }
    }
}
