/// <summary>
/// Chart text label that stores left, top and width as fractions of the chart size from model.Scale
/// and turns them into absolute values on read. In auto mode, setting Text measures the text and
/// centres it horizontally. Setting Left or Top by hand ends auto mode, and nothing turns it back
/// on.
/// </summary>
internal class TextLabel2 : ChartElement {
    private ChartModel model;
    private string text;
    private double left;
    private double top;
    private double width;
    private int rotation;
    private bool visible;
    private Font2 font = new Font2();
    private BorderFormat fill = new BorderFormat();
    private ColorScheme outline = new ColorScheme();
    private bool isAuto = true;
    internal TextLabel2(ChartModel model) {
        this.model = model;
    }
    public override BorderFormat Fill {
        get {
            return fill;
        }
    }
    public override ColorScheme Outline {
        get {
            return outline;
        }
    }
    public override Font2 Font {
        get {
            return font;
        }
    }
    public override double Left {
        get {
            return left * model.Scale.XSize;
        }
        set {
            // Stored as a fraction and pulled back so the label does not run past the right edge:
            // with width 0.3, a requested fraction of 0.8 becomes 0.7.
            left = value / model.Scale.XSize;
            if (left + width > 1) left = 1 - width;
            isAuto = false;
        }
    }
    public int Rotation {
        get {
            return rotation;
        }
        set {
            if (value < -90 || value > 90) {
                throw new Bytescout.Spreadsheet.SpreadsheetChartException(string.Format(StringTable.Text18, value.ToString(), ResourceStrings.DecodeString("", 60875)));
            }
            rotation = value;
        }
    }
    public override string Text {
        get {
            return text;
        }
        set {
            text = value;
            if (isAuto) {
                // Measures with the font as it is now, so a later font change does not re-centre
                // the label until Text is set again.
                width = SpreadsheetConversions.MeasureTextWidthPoints(text, font.Font) / model.Scale.XSize;
                // Centring example: a width fraction of 0.4 gives left (1 − 0.4) / 2 = 0.3.
                left = (1 - width) / 2;
            }
        }
    }
    public override double Top {
        get {
            return top * model.Scale.YPosition;
        }
        set {
            top = value / model.Scale.YPosition;
            isAuto = false;
        }
    }
    internal override double Width {
        get {
            return width * model.Scale.XSize;
        }
    }
    internal override bool IsAuto {
        get {
            return isAuto;
        }
    }
    public override bool Visible {
        get {
            return visible;
        }
        set {
            visible = value;
        }
    }
    internal override string SheetName {
        get {
            return model.Worksheet.Locale.Name;
        }
    }
}
