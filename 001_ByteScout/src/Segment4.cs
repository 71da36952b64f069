/// <summary>
/// Holds one table entry: a kind, an offset, a length and the cached object. ResourceBuilder reads
/// kind 2 as an object held in another stream, whose object number is in Offset. The two-argument
/// constructor sets kind 1. ToString shows the cached object's text, or an empty string if nothing
/// is loaded.
/// </summary>
internal class Segment4 {
    private byte kind;
    private int offset;
    private int length;
    private PdfObject content;

    public byte Kind {
        get { return kind; }
        set { kind = value; }
    }

    public int Offset {
        get { return offset; }
        set { offset = value; }
    }

    public int Length {
        get { return length; }
        set { length = value; }
    }

    public PdfObject Value {
        get { return content; }
        set { content = value; }
    }

    public Segment4(int offset, int length) {
        this.offset = offset;
        this.length = length;
        kind = 1;
    }

    public Segment4(byte kind, int offset, int length) {
        this.kind = kind;
        this.offset = offset;
        this.length = length;
    }

    public override string ToString() {
        if (content != null) {
            return content.ToString();
        }

        return "";
    }
}
