/*
 * Encodes an inline image as a header, every key and value of its parameter dictionary, a data
 * marker, the raw image bytes and a closing marker. Unlike the struct operators, it is a class and
 * keeps the dictionary and the data stream it was given, without copying them.
 */
using System.IO;

internal class InlineImage : IContentOperator
{
    private MemoryStream data;

    private PdfDictionary2 parameters;

    public OperatorKind Kind => OperatorKind.InlineImage;

    public InlineImage(PdfDictionary2 parameters, MemoryStream data)
    {
        this.parameters = parameters;
        this.data = data;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        stream.WriteByte(66);
        stream.WriteByte(73);
        stream.WriteByte(13);
        // Each pair is written as byte 47, the key's characters, byte 32, the serialized value and
        // byte 13, in the order GetKeys returns.
        foreach (string item in parameters.GetKeys())
        {
            stream.WriteByte(47);
            for (int i = 0; i < item.Length; i++)
            {
                // Casting a char to byte keeps only its low eight bits, so key characters are
                // written one byte each.
                stream.WriteByte((byte)item[i]);
            }
            stream.WriteByte(32);
            parameters[item].Accept(new WriteContext(stream));
            stream.WriteByte(13);
        }
        stream.WriteByte(73);
        stream.WriteByte(68);
        stream.WriteByte(32);
        // MemoryStream.WriteTo copies the whole buffer of data, whatever its current Position.
        data.WriteTo(stream);
        stream.WriteByte(13);
        stream.WriteByte(69);
        stream.WriteByte(73);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
