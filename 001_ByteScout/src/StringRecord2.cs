using System;
using System.Collections.Generic;
using System.Text;

internal class StringRecord2 : ModifiableRecord
{
    internal StringRecord2( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    internal StringRecord2( byte[] bytes ) : this(bytes, 0)
    {
    }

    public string Text
    {
        get
        {
            int length = PayloadLength;
            if ( length > 0 )
            {
                return IsModifiable ? StringCodec.ReadDisplayString(Data, End) : StringCodec.ReadWordString(Data, End);
            }
            return string.Empty;
        }
    }

    public static byte[] CreateBytes( string text, RecordSubKind kind )
    {
        int length = text.Length;

        if ( length > 0xFF )
        {
            throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 0xE789));
        }
        else
        {
            ByteBuffer2 buffer = new ByteBuffer2();

            buffer.AddRange(StringCodec.EncodeWordString(text));
            buffer.InsertRange(0, BitConverter.GetBytes((ushort) buffer.Length));
            buffer.InsertRange(0, BitConverter.GetBytes((ushort) kind));

            return buffer.ToArray();
        }
    }
}
