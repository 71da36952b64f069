/// <summary>
/// Per-series options with range rules. Transparency is clamped to 10–90, Size must be 0–500 and
/// Spacing 0–300 or the setter throws, and the border object exists only while HasBorder is true.
/// Defaults are transparency 50, size 150 and spacing 100.
/// </summary>
internal class SeriesOptions {
    private int offset;
    private bool isVisible;
    private bool hasBorder;
    private bool isLocked;
    private ChartTheme theme;
    private BorderHolder border;
    public int Transparency {
        get {
            return transparency;
        }
        set {
            // Out-of-range input is clamped, not rejected: 95 stores 90 and 3 stores 10.
            if (value > 90) transparency = 90;
            else if (value < 10) transparency = 10;
            else transparency = value;
        }
    }
    public int Offset {
        get {
            return offset;
        }
        set {
            offset = value;
        }
    }
    public int Size {
        get {
            return size;
        }
        set {
            if (value < 0 || value > 500) {
                throw new System.ArgumentOutOfRangeException();
            }
            size = value;
        }
    }
    public bool HasBorder {
        get {
            return hasBorder;
        }
        set {
            // Turning HasBorder off discards the holder, so its settings are lost and Border
            // returns null; turning it on again creates a fresh holder.
            if (value && border == null) border = new BorderHolder();
            else if (!value && border != null) border = null;
            hasBorder = value;
        }
    }
    public BorderHolder Border {
        get {
            return border;
        }
    }
    public bool IsVisible {
        get {
            return isVisible;
        }
        set {
            isVisible = value;
        }
    }
    public int Spacing {
        get {
            return spacing;
        }
        set {
            if (value < 0 || value > 300) {
                throw new System.ArgumentOutOfRangeException();
            }
            spacing = value;
        }
    }
    public bool IsLocked {
        get {
            return isLocked;
        }
        set {
            isLocked = value;
        }
    }
    public ChartTheme Theme {
        get {
            return theme;
        }
        set {
            theme = value;
        }
    }
    private int transparency = 50;
    private int size = 150;
    private int spacing = 100;
}
