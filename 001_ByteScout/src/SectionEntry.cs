/*
 * Views one section-table entry inside a byte array. DataOffset sits at byte 0, DataSize at 4, a
 * 16-bit Id at 8, the name length in characters at 10 and a flag byte at 11. The UTF-16 name
 * starts at byte 16 and is followed by two zero bytes. The reading constructor works on the
 * caller's array in place, so the setters write into that table.
 */
using System;
using System.Text;

class SectionEntry
{
    private byte[] buffer;
    private int offset;
    private string name;

    /// <summary>
    /// Name is decoded once here; changing NameLength later does not update it.
    /// </summary>
    public SectionEntry(byte[] bytes, int start) { buffer = bytes; offset = start; ReadName(); }
    public SectionEntry(string entryName)
    {
        // A new entry gets a zeroed buffer of TotalLength bytes; "EncryptedPackage", with 16
        // characters, needs 16*2 + 2 + 16 = 50.
        this.buffer = new byte[entryName.Length * 2 + 2 + 16];
        this.offset = 0;
        this.NameLength = (byte)entryName.Length;
        // Sets bit 0 of the flag byte, which IsSet reports.
        this.buffer[this.offset + 11] = 1;
        Encoding.Unicode.GetBytes(entryName).CopyTo(this.buffer, this.offset + 16);
    }

    private void ReadName()
    {
        this.name = Encoding.Unicode.GetString(this.buffer, this.offset + 16, this.NameLength * 2);
    }
    public uint DataOffset
    {
        get
        {
            return BitConverter.ToUInt32(this.buffer, this.offset);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(this.buffer, this.offset);
        }
    }
    public uint DataSize
    {
        get
        {
            return BitConverter.ToUInt32(this.buffer, this.offset + 4);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(this.buffer, this.offset + 4);
        }
    }
    public UInt16 Id
    {
        get
        {
            return BitConverter.ToUInt16(this.buffer, this.offset + 8);
        }
        set
        {
            BitConverter.GetBytes(value).CopyTo(this.buffer, this.offset + 8);
        }
    }
    public byte NameLength
    {
        get
        {
            return this.buffer[this.offset + 10];
        }
        set
        {
            this.buffer[this.offset + 10] = value;
        }
    }
    public bool IsSet
    {
        get
        {
            return (this.buffer[this.offset + 11] & 1) == 1;
        }
    }
    public uint TotalLength
    {
        get
        {
            return ((uint)this.NameLength) * 2 + 2 + 16;
        }
    }
    public string Name
    {
        get
        {
            return this.name;
        }
    }
    public byte[] ToBytes()
    {
        byte[] bytes = new byte[this.TotalLength];
        // Copies only TotalLength bytes from offset, so a view into a larger table yields just
        // this entry.
        Array.Copy(this.buffer, this.offset, bytes, 0, this.TotalLength);
        return bytes;
    }
}
