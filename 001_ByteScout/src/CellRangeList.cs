using System;
using System.Collections.Generic;
using System.Text;

internal class CellRangeList : BiffRecord
{
    internal CellRangeList( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal CellRangeList( byte[] bytes, uint start ) : base(bytes, start)
    { 
    }

    public ushort RangeCount
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public ItemCollection Ranges
    {
        get
        {
            int index = 2;
            ushort count = RangeCount;
            ItemCollection ranges = new ItemCollection(count);

            for ( int i = 0; i < count; i++ )
            {
                ranges.Add(new RowAnchor(ReadUInt16(index), ReadUInt16(index + 2), ReadUInt16(index + 4)));
                index += 6;
            }
            return ranges;
        }
    }

    public static byte[] EncodeRanges( ItemCollection ranges )
    {
        ushort count = (ushort) ranges.Count;
        int length = count * 6 + 2;

        byte[] bytes = new byte[length + 4];
        BitConverter.GetBytes((ushort) 27).CopyTo(bytes, 0);
        BitConverter.GetBytes((ushort) length).CopyTo(bytes, 2);
        BitConverter.GetBytes(count).CopyTo(bytes, 4);

        int position = 6;
        for ( int i = 0; i < count; i++ )
        {
            BitConverter.GetBytes((ushort) ranges[i].Position).CopyTo(bytes, position);
            BitConverter.GetBytes((ushort) ranges[i].Offset).CopyTo(bytes, position + 2);
            if ( ranges[i].Extent > 0xFF )
            {
                BitConverter.GetBytes((ushort) 0xFF).CopyTo(bytes, position + 4);
            }
            else
            {
                BitConverter.GetBytes((ushort) ranges[i].Extent).CopyTo(bytes, position + 4);
            }

            position += 6;
        }
        return bytes;
    }
}
