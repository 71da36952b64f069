/// <summary>
/// Four margin values (top, header, footer, bottom), stored as given with no range checks.
/// IsAutomatic always reports true whatever they hold, and PlotArea sets its own starting values
/// for all four.
/// </summary>
internal class PageMargins {
    private double top;
    private double header;
    private double footer;
    private double bottom;
    public bool IsAutomatic {
        get {
            return true;
        }
    }
    public double Top {
        get {
            return top;
        }
        set {
            top = value;
        }
    }
    public double Header {
        get {
            return header;
        }
        set {
            header = value;
        }
    }
    public double Footer {
        get {
            return footer;
        }
        set {
            footer = value;
        }
    }
    public double Bottom {
        get {
            return bottom;
        }
        set {
            bottom = value;
        }
    }
}
