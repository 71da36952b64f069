/// <summary>
/// Holds one slot of an object table: a flags byte, two integer coordinates and a PdfObject that is
/// filled in later. ToString shows the cached object's text, or an empty string while nothing is
/// loaded.
/// </summary>
internal class CellEntry {
    private byte flags;
    private int row;
    private int column;
    private PdfObject value;

    public byte Flags {
        get {
            return flags;
        }
        set {
            flags = value;
        }
    }

    public int Row {
        get {
            return row;
        }
        set {
            row = value;
        }
    }

    public int Column {
        get {
            return column;
        }
        set {
            column = value;
        }
    }

    public PdfObject Value {
        get {
            return this.value;
        }
        set {
            this.value = value;
        }
    }

    /// <summary>
    /// Two-argument entries start with flags 1, which ReadCell loads directly instead of taking the
    /// flags-2 object-stream path.
    /// </summary>
    public CellEntry(int a, int b) {
        row = a;
        column = b;
        flags = 1;
    }

    public CellEntry(byte a, int b, int c) {
        flags = a;
        row = b;
        column = c;
    }

    public override string ToString() {
        if (value != null) {
            return value.ToString();
        }
        return "";
    }
}
