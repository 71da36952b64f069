/// <summary>
/// Pairs a foreground and background colour with a fill pattern and gives the scheme value
/// equality: two schemes are equal when both Color values and the pattern match, and the hash
/// combines the same three parts. Defaults are the system window-text and window colours with a
/// solid pattern.
/// </summary>
internal class ColorScheme {
    public ColorValue ForegroundColor {
        get {
            return foregroundColor;
        }
        set {
            foregroundColor = value;
        }
    }
    public ColorValue BackgroundColor {
        get {
            return backgroundColor;
        }
        set {
            backgroundColor = value;
        }
    }
    public FillPattern Pattern {
        get {
            return pattern;
        }
        set {
            pattern = value;
        }
    }
    /// <summary>
    /// Uses only the Color parts, not ColorIndex, which matches what == compares.
    /// </summary>
    public override int GetHashCode() {
        return foregroundColor.Color.GetHashCode() ^ backgroundColor.Color.GetHashCode() ^ pattern.GetHashCode();
    }
    public static bool operator == (ColorScheme left, ColorScheme right) {
        if ((object)left == null) {
            if ((object)right == null) return true;
            return false;
        }
        if ((object)right == null) return false;
        // Casting one side to object forces a reference check instead of calling this operator
        // again.
        if (left == (object)right) return true;
        // Colour indexes are not compared, so schemes differing only in index are equal.
        if (left.foregroundColor.Color == right.foregroundColor.Color && left.backgroundColor.Color == right.backgroundColor.Color && left.pattern == right.pattern) return true;
        return false;
    }
    public static bool operator != (ColorScheme left, ColorScheme right) {
        return !(left == right);
    }
    public override bool Equals(object obj) {
        if (obj == null) return false;
        ColorScheme scheme = obj as ColorScheme;
        if ((object)scheme == null) return false;
        return this == scheme;
    }
    private ColorValue foregroundColor = new ColorValue(System.Drawing.SystemColors.WindowText, -4105);
    private ColorValue backgroundColor = new ColorValue(System.Drawing.SystemColors.Window, -4105);
    private FillPattern pattern = FillPattern.Solid;
}
