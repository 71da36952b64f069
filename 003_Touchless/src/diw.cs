/*
 * Represents single graphics operators for a content stream, each able to report its OperatorType
 * and serialize itself into a MemoryStream. Each WriteContent follows one pattern: operands are
 * written in order, each followed by a single space byte (32), and the operator's keyword bytes
 * come last. No leading separator or trailing line break is added. WriteTo never writes directly;
 * it passes the operator to GraphicsWriter.WriteSegment. Color operators carry float components,
 * and name-based operators write their name or tag through PdfName.Write. The marked-content and
 * inline-image operators also serialize PDF objects through a new PdfWriteContext over the same
 * stream.
 */
using System.IO;

/// <summary>
/// Three-component fill color. Components are stored exactly as given, with no range check or
/// clamping, so out-of-range values reach the output unchanged.
/// </summary>
internal struct RgbFillColorOperator : IContentOperator {
    private float red;
    private float green;
    private float blue;
    public RgbFillColorOperator(float red, float green, float blue) {
        this.red = red;
        this.green = green;
        this.blue = blue;
    }
    public OperatorType Type {
        get { return OperatorType.FillColorRgb; }
    }
    public float Red {
        get { return red; }
    }
    public float Green {
        get { return green; }
    }
    public float Blue {
        get { return blue; }
    }
    /// <summary>
    /// Writes red, green and blue in that order, each followed by a space byte, then the two
    /// keyword bytes.
    /// </summary>
    public void WriteContent(MemoryStream stream) {
        TextHelpers.WriteNumber(red, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(green, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(blue, stream);
        stream.WriteByte(32);
        stream.WriteByte(114);
        stream.WriteByte(103);
    }
    /// <summary>
    /// Hands this operator to GraphicsWriter.WriteSegment instead of calling WriteContent itself.
    /// Every type below repeats this pattern.
    /// </summary>
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Four-component stroke color. Its output matches CmykFillColorOperator except for the single
/// keyword byte at the end (75 here, 107 there).
/// </summary>
internal struct CmykStrokeColorOperator : IContentOperator {
    private float cyan;
    private float magenta;
    private float yellow;
    private float black;
    public CmykStrokeColorOperator(float cyan, float magenta, float yellow, float black) {
        this.cyan = cyan;
        this.magenta = magenta;
        this.yellow = yellow;
        this.black = black;
    }
    public OperatorType Type {
        get { return OperatorType.StrokeColorCmyk; }
    }
    public float Cyan {
        get { return cyan; }
    }
    public float Magenta {
        get { return magenta; }
    }
    public float Yellow {
        get { return yellow; }
    }
    public float Black {
        get { return black; }
    }
    /// <summary>
    /// Components go out in cyan, magenta, yellow, black order, so a reader expecting another order
    /// would misassign them.
    /// </summary>
    public void WriteContent(MemoryStream stream) {
        TextHelpers.WriteNumber(cyan, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(magenta, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(yellow, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(black, stream);
        stream.WriteByte(32);
        stream.WriteByte(75);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Four-component fill color. Its only difference from the stroke variant is Type and the final
/// keyword byte.
/// </summary>
internal struct CmykFillColorOperator : IContentOperator {
    private float cyan;
    private float magenta;
    private float yellow;
    private float black;
    public CmykFillColorOperator(float cyan, float magenta, float yellow, float black) {
        this.cyan = cyan;
        this.magenta = magenta;
        this.yellow = yellow;
        this.black = black;
    }
    public OperatorType Type {
        get { return OperatorType.FillColorCmyk; }
    }
    public float Cyan {
        get { return cyan; }
    }
    public float Magenta {
        get { return magenta; }
    }
    public float Yellow {
        get { return yellow; }
    }
    public float Black {
        get { return black; }
    }
    public void WriteContent(MemoryStream stream) {
        TextHelpers.WriteNumber(cyan, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(magenta, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(yellow, stream);
        stream.WriteByte(32);
        TextHelpers.WriteNumber(black, stream);
        stream.WriteByte(32);
        stream.WriteByte(107);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Wraps a ColorBase instead of raw numbers. Type reports Unknown, so code that branches on Type
/// cannot tell this apart from FontResourceOperator.
/// </summary>
internal class ResourceNameOperator : IContentOperator {
    private ColorBase resource;
    public ResourceNameOperator(ColorBase resource) {
        this.resource = resource;
    }
    public OperatorType Type {
        get { return OperatorType.Unknown; }
    }
    public ColorBase Resource {
        get { return resource; }
    }
    public void WriteContent(MemoryStream stream) {
        // The text is resource.ToString(), then a fixed looked-up suffix, then at most one more
        // suffix chosen by the color space name. The four names are tested in order and the first
        // match wins. For example, a Space.Name equal to entry 286393 appends entry 286338. A name
        // matching none of the four gets no second suffix.
        string text = resource.ToString() + StringTable.bdnr(285010);
        string spaceName = resource.Space.Name;
        if (spaceName == StringTable.bdnr(286380)) {
            text += StringTable.bdnr(286341);
        } else if (spaceName == StringTable.bdnr(286375)) {
            text += StringTable.bdnr(286343);
        } else if (spaceName == StringTable.bdnr(286393)) {
            text += StringTable.bdnr(286338);
        } else if (spaceName == StringTable.bdnr(286348)) {
            text += StringTable.bdnr(286364);
        }
        // Encoding.ASCII replaces any character outside ASCII with '?', so such characters in the
        // resource text or suffixes are lost.
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
internal class FontResourceOperator : IContentOperator {
    private ColorBase resource;
    public FontResourceOperator(ColorBase resource) {
        this.resource = resource;
    }
    public OperatorType Type {
        get { return OperatorType.Unknown; }
    }
    public ColorBase Resource {
        get { return resource; }
    }
    /// <summary>
    /// Same structure as ResourceNameOperator, but it uses its own lookup keys for the first
    /// suffix, the four tested names and the appended suffixes. Both classes read
    /// resource.Space.Name, so resource and its Space must be non-null.
    /// </summary>
    public void WriteContent(MemoryStream stream) {
        string text = resource.ToString() + StringTable.bdnr(286360);
        string spaceName = resource.Space.Name;
        if (spaceName == StringTable.bdnr(286362)) {
            text += StringTable.bdnr(286451);
        } else if (spaceName == StringTable.bdnr(286445)) {
            text += StringTable.bdnr(286413);
        } else if (spaceName == StringTable.bdnr(286439)) {
            text += StringTable.bdnr(286408);
        } else if (spaceName == StringTable.bdnr(286458)) {
            text += StringTable.bdnr(286410);
        }
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Paints a shading referred to by name.
/// </summary>
internal struct ShadingPaintOperator : IContentOperator {
    private string name;
    public ShadingPaintOperator(string name) {
        this.name = name;
    }
    public OperatorType Type {
        get { return OperatorType.ShadingPaint; }
    }
    public string Name {
        get { return name; }
    }
    /// <summary>
    /// The name goes through PdfName.Write, then a space byte and two keyword bytes.
    /// </summary>
    public void WriteContent(MemoryStream stream) {
        PdfName.Write(stream, name);
        stream.WriteByte(32);
        stream.WriteByte(115);
        stream.WriteByte(104);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Keeps references to the parameter dictionary and the raw image bytes without copying them.
/// Changes made to either before writing show up in the output.
/// </summary>
internal class InlineImageOperator : IContentOperator {
    private MemoryStream data;
    private PdfDictionary2 parameters;
    public InlineImageOperator(PdfDictionary2 parameters, MemoryStream data) {
        this.parameters = parameters;
        this.data = data;
    }
    public OperatorType Type {
        get {
            return OperatorType.InlineImage;
        }
    }
    /// <summary>
    /// Layout: the begin keyword, a carriage return (13), one line per dictionary entry, then the
    /// data keyword, a space, the raw bytes, a carriage return and the end keyword.
    /// </summary>
    public void WriteContent(MemoryStream stream) {
        stream.WriteByte(66);
        stream.WriteByte(73);
        stream.WriteByte(13);
        string[] keys = parameters.GetKeys();
        // Each key is written as byte 47 followed by its characters. Casting a char to byte keeps
        // only its low 8 bits, so a key containing characters above 255 is written altered.
        for (int i = 0; i < keys.Length; i++) {
            stream.WriteByte(47);
            for (int j = 0; j < keys[i].Length; j++) {
                stream.WriteByte((byte)keys[i][j]);
            }
            stream.WriteByte(32);
            // Each value is serialized through a new PdfWriteContext over the same stream, so it
            // lands directly after its key and the space.
            parameters[keys[i]].Write(new PdfWriteContext(stream));
            stream.WriteByte(13);
        }
        stream.WriteByte(73);
        stream.WriteByte(68);
        stream.WriteByte(32);
        // MemoryStream.WriteTo copies the whole buffer regardless of data's current Position, so a
        // partly read stream is still written in full.
        data.WriteTo(stream);
        // The carriage return separates the raw image bytes from the end keyword.
        stream.WriteByte(13);
        stream.WriteByte(69);
        stream.WriteByte(73);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Paints an XObject by name. It uses the same layout as ShadingPaintOperator with different
/// keyword bytes.
/// </summary>
internal struct XObjectPaintOperator : IContentOperator {
    private string name;
    public XObjectPaintOperator(string name) {
        this.name = name;
    }
    public OperatorType Type {
        get { return OperatorType.XObjectPaint; }
    }
    public string Name {
        get { return name; }
    }
    public void WriteContent(MemoryStream stream) {
        PdfName.Write(stream, name);
        stream.WriteByte(32);
        stream.WriteByte(68);
        stream.WriteByte(111);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Marked-content point with only a tag, written as name, space and two keyword bytes.
/// </summary>
internal struct MarkedPointOperator : IContentOperator {
    private string tag;
    public MarkedPointOperator(string tag) {
        this.tag = tag;
    }
    public OperatorType Type {
        get { return OperatorType.MarkedPoint; }
    }
    public string Tag {
        get {
            return tag;
        }
    }
    public void WriteContent(MemoryStream stream) {
        PdfName.Write(stream, tag);
        stream.WriteByte(32);
        stream.WriteByte(77);
        stream.WriteByte(80);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// The properties object is written between the tag and the keyword, with a space on each side. A
/// default instance of this struct has null properties, and WriteContent would then throw a
/// NullReferenceException.
/// </summary>
internal struct MarkedPointPropertiesOperator : IContentOperator {
    private string tag;
    private PdfObject properties;
    public MarkedPointPropertiesOperator(string tag, PdfObject properties) {
        this.tag = tag;
        this.properties = properties;
    }
    public OperatorType Type {
        get { return OperatorType.MarkedPointProperties; }
    }
    public string Tag {
        get { return tag; }
    }
    public void WriteContent(MemoryStream stream) {
        PdfName.Write(stream, tag);
        stream.WriteByte(32);
        properties.Write(new PdfWriteContext(stream));
        stream.WriteByte(32);
        stream.WriteByte(68);
        stream.WriteByte(80);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Opens a marked-content sequence. Nothing here checks that an EndMarkedContentOperator follows,
/// so balancing is up to the caller.
/// </summary>
internal struct BeginMarkedContentOperator : IContentOperator {
    private string tag;
    public BeginMarkedContentOperator(string tag) {
        this.tag = tag;
    }
    public OperatorType Type {
        get { return OperatorType.BeginMarkedContent; }
    }
    public string Tag {
        get { return tag; }
    }
    public void WriteContent(MemoryStream stream) {
        PdfName.Write(stream, tag);
        stream.WriteByte(32);
        stream.WriteByte(66);
        stream.WriteByte(77);
        stream.WriteByte(67);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Opening variant that carries a properties object. As with MarkedPointPropertiesOperator,
/// properties must be non-null when WriteContent runs.
/// </summary>
internal struct BeginMarkedContentPropertiesOperator : IContentOperator {
    private string tag;
    private PdfObject properties;
    public BeginMarkedContentPropertiesOperator(string tag, PdfObject properties) {
        this.tag = tag;
        this.properties = properties;
    }
    public OperatorType Type {
        get {
            return OperatorType.BeginMarkedContentProperties;
        }
    }
    public string Tag {
        get {
            return tag;
        }
    }
    public void WriteContent(MemoryStream stream) {
        PdfName.Write(stream, tag);
        stream.WriteByte(32);
        properties.Write(new PdfWriteContext(stream));
        stream.WriteByte(32);
        stream.WriteByte(66);
        stream.WriteByte(68);
        stream.WriteByte(67);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Has no fields and always writes the same three keyword bytes, so
/// default(EndMarkedContentOperator) is fully usable.
/// </summary>
internal struct EndMarkedContentOperator : IContentOperator {
    public OperatorType Type {
        get { return OperatorType.EndMarkedContent; }
    }
    public void WriteContent(MemoryStream stream) {
        stream.WriteByte(69);
        stream.WriteByte(77);
        stream.WriteByte(67);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Opens a compatibility section. Pairing with EndCompatibilityOperator is not enforced here.
/// </summary>
internal struct BeginCompatibilityOperator : IContentOperator {
    public OperatorType Type {
        get {
            return OperatorType.BeginCompatibility;
        }
    }
    public void WriteContent(MemoryStream stream) {
        stream.WriteByte(66);
        stream.WriteByte(88);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
/// <summary>
/// Closes a compatibility section. Like the begin operator, it has no operands and writes two fixed
/// keyword bytes.
/// </summary>
internal struct EndCompatibilityOperator : IContentOperator {
    public OperatorType Type {
        get { return OperatorType.EndCompatibility; }
    }
    public void WriteContent(MemoryStream stream) {
        stream.WriteByte(69);
        stream.WriteByte(88);
    }
    public void WriteTo(MemoryStream stream) {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
