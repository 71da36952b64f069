/// <summary>
/// Groups page margins, a label position defaulting to OutsideEnd and an enabled flag that starts
/// false; the margins object is created once and exposed through a getter only.
/// </summary>
internal class LayoutSettings {
    private bool isEnabled;
    public PageMargins Margins {
        get {
            return margins;
        }
    }
    public LabelPosition Position {
        get {
            return position;
        }
        set {
            position = value;
        }
    }
    public bool IsEnabled {
        get {
            return isEnabled;
        }
        set {
            isEnabled = value;
        }
    }
    private PageMargins margins = new PageMargins();
    private LabelPosition position = LabelPosition.OutsideEnd;
}
