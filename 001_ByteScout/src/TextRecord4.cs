/*
 * String constant token with code 0x17. ValueRecord2 decodes its text from the bytes after the
 * code, either when parsing a buffer or right after a new string is encoded.
 */
using System.Collections.Generic;
using System.Resources;

internal class TextRecord4 : ConstantToken
{
    ValueRecord2 text;

    internal TextRecord4(byte[] data, ushort offset) : base(data, offset)
    {
        text = new ValueRecord2(data, offset + 1u, false);
        Size = (ushort)(text.EndOffset + 1);
    }

    internal TextRecord4(string value) : base(0x17)
    {
        ByteBuffer2 buffer = new ByteBuffer2();
        buffer.Add(0x17);
        buffer.AddRange(StringCodec.EncodeByteLengthUnicode(value));
        Size = (ushort)buffer.Length;
        Data = buffer.ToArray();
        // Re-reading the encoded bytes means GetValue returns the text as stored in Data, not the
        // string passed in.
        text = new ValueRecord2(Data, 1, false);
    }

    internal override object GetValue()
    {
        return text.Text;
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("iCTfp", 59904) + text.Text + ResourceStrings.DecodeString("iCTfp", 59904);
    }
}
