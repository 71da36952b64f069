/*
 * Holds four CMYK stroke components and encodes them as a content operator: cyan, magenta, yellow
 * and black through DataFormatting.WriteDouble, each followed by byte 32, then one fixed closing
 * byte. DecodeFromStream hands the stream and this value to PathEmitter.WriteSegment.
 */
using System.IO;

internal struct CmykStrokeColor : IContentOperator
{
    private float cyan;

    private float magenta;

    private float yellow;

    private float black;

    public OperatorKind Kind => OperatorKind.SetCmykStrokeColor;

    public float Cyan => cyan;

    public float Magenta => magenta;

    public float Yellow => yellow;

    public float Black => black;

    public CmykStrokeColor(float cyan, float magenta, float yellow, float black)
    {
        this.cyan = cyan;
        this.magenta = magenta;
        this.yellow = yellow;
        this.black = black;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        // The components widen from float to double, so a value such as 0.2f reaches WriteDouble
        // as about 0.2000000030.
        DataFormatting.WriteDouble(cyan, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(magenta, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(yellow, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(black, stream);
        stream.WriteByte(32);
        // This closing byte is what separates the stroke form from CmykFillColor's otherwise
        // identical output.
        stream.WriteByte(75);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
