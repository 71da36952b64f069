using System;
using System.Collections.Generic;

internal class ContinuedRecord : BiffRecord
{
    internal ContinuedRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    internal ContinuedRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    private bool merged;

    public void Append( BiffRecord record )
    {
        byte[] payload;
        List<byte> buffer;
        if ( !merged )
        {
            payload = new byte[PayloadLength];
            Array.Copy(Data, offset, payload, 0, PayloadLength);
            buffer = new List<byte>();
            buffer.AddRange(payload);
            data = buffer.ToArray();
            offset = 0;
            merged = true;
        }
        payload = new byte[record.PayloadLength];
        Array.Copy(record.Data, record.Start + 4, payload, 0, record.PayloadLength);
        buffer = new List<byte>();
        buffer.AddRange(data);
        buffer.AddRange(payload);
        data = buffer.ToArray();
    }
}
