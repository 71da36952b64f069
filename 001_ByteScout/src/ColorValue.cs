/// <summary>
/// Stores a colour together with a palette index. Setting Color recomputes the index through
/// PaletteColors, setting ColorIndex looks the colour up, and setting Argb changes only the colour.
/// </summary>
internal class ColorValue {
    private System.Drawing.Color color;
    private int colorIndex;
    internal ColorValue(System.Drawing.Color original, int idx) {
        color = original;
        colorIndex = idx;
    }
    public System.Drawing.Color Color {
        get {
            return color;
        }
        set {
            color = value;
            colorIndex = PaletteColors.ToIndexCode(value);
        }
    }
    public int Argb {
        get {
            return color.ToArgb();
        }
        set {
            color = System.Drawing.Color.FromArgb(value);
        }
    }
    public int ColorIndex {
        get {
            return colorIndex;
        }
        set {
            // -4105 is stored as given and maps to the system window-text colour; any value above
            // 58 throws.
            if (value == -4105) {
                colorIndex = value;
                color = System.Drawing.SystemColors.WindowText;
            } else if (value > 58) {
                throw new Bytescout.Spreadsheet.SpreadsheetChartException(string.Format(StringTable.Text18, value.ToString(), ResourceStrings.DecodeString("", 60568)));
            } else {
                colorIndex = value;
                // Any other value up to 58 is cast to short and resolved through
                // PaletteColors.OffsetColor.
                color = PaletteColors.OffsetColor((short)value);
            }
        }
    }
}
