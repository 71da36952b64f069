/// <summary>
/// Marker style and size for a series; the parameterless form gives no marker at size 5.
/// </summary>
internal class MarkerOptions {
    private Bytescout.Spreadsheet.Charts.MarkerStyle style;
    private int size;
    public MarkerOptions(Bytescout.Spreadsheet.Charts.MarkerStyle markerType, int size) {
        style = markerType;
        this.size = size;
    }
    internal MarkerOptions() : this(Bytescout.Spreadsheet.Charts.MarkerStyle.None, 5) {
    }
    public Bytescout.Spreadsheet.Charts.MarkerStyle Style {
        get {
            return style;
        }
        set {
            style = value;
        }
    }
    public int Size {
        get {
            return size;
        }
        set {
            // Only this setter checks the 2 to 72 range. The constructor takes any size, so the
            // defaults of 5 and 7 pass unchecked.
            if (value < 2 || value > 72) {
                throw new System.ArgumentOutOfRangeException();
            }
            size = value;
        }
    }
}
