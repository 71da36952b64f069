using System;
using System.Collections.Generic;
using System.Text;

internal class ObjectRecord2 : BiffRecord
{
    internal ObjectRecord2( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal ObjectRecord2( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    internal ObjectRecord2( CellReference reference )
    {
        ByteBuffer2 buffer = new ByteBuffer2();
        Guid guid;
        buffer.AddRange(reference.Owner.ToBytes());
        guid = new Guid(ResourceStrings.DecodeString("", 0xF3F1));
        buffer.AddRange(guid.ToByteArray());
        buffer.AddRange(new LinkObject(reference).CopyBytes());
        buffer.InsertRange(0, BitConverter.GetBytes((ushort) buffer.Length));
        buffer.InsertRange(0, BitConverter.GetBytes((ushort) 0x01B8));
        data = buffer.ToArray();
        offset = 4;
    }

    public CellReference ReadObjectData()
    {
        CellReference reference = new CellReference(ReadRange());
        LinkObject link = new LinkObject(data, offset + 24);
        if ( link.HasMoniker )
        {
            if ( link.IsUrl )
            {
                reference.SheetName = link.TargetUrl;
            }
            else
            {
                FileMoniker fileMoniker = link.Moniker.fileMoniker;
                if ( fileMoniker != null )
                {
                    reference.SheetName = link.Moniker.fileMoniker.path;
                }
                else
                {
                    if ( link.Moniker.itemMoniker != null )
                    {
                        if ( link.Moniker.itemMoniker.CompressedSize > 0 && link.Moniker.itemMoniker.Title.Length > 0 )
                        {
                            reference.SheetName = link.Moniker.itemMoniker.Title;
                        }
                        else
                        {
                            reference.SheetName = link.Moniker.itemMoniker.FileName;
                        }
                    }
                }
            }
        }
        if ( link.HasDescription )
        {
            reference.Suffix = link.Description;
        }
        if ( link.HasShortPathText )
        {
            reference.Tag = link.ShortPath;
        }
        return reference;
    }

    private CellRange2 ReadRange()
    {
        CellRange2 range = new CellRange2(data, offset);
        return range;
    }
}
