/// <summary>
/// Seven independent boolean switches for series labels and the legend: legend, value, category,
/// series name, bubble size, percent and leader lines. All start false and the setters store values
/// without checks, so any combination is possible. ChartSeries creates one instance per series and
/// exposes it through a getter only.
/// </summary>
internal class DisplayFlags {
    private bool showLegend;
    private bool showValue;
    private bool showCategory;
    private bool showSeriesName;
    private bool showBubbleSize;
    private bool showPercent;
    private bool showLeaderLines;
    public bool ShowLegend {
        get {
            return showLegend;
        }
        set {
            showLegend = value;
        }
    }
    public bool ShowValue {
        get {
            return showValue;
        }
        set {
            showValue = value;
        }
    }
    public bool ShowCategory {
        get {
            return showCategory;
        }
        set {
            showCategory = value;
        }
    }
    public bool ShowSeriesName {
        get {
            return showSeriesName;
        }
        set {
            showSeriesName = value;
        }
    }
    public bool ShowBubbleSize {
        get {
            return showBubbleSize;
        }
        set {
            showBubbleSize = value;
        }
    }
    public bool ShowPercent {
        get {
            return showPercent;
        }
        set {
            showPercent = value;
        }
    }
    public bool ShowLeaderLines {
        get {
            return showLeaderLines;
        }
        set {
            showLeaderLines = value;
        }
    }
}
