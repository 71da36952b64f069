/// <summary>
/// Reads a name entry: ByteLength is the low 12 bits of the first word and IsUnicode its top bit,
/// with Kind and Level in the next two bytes. Name is decoded at base.End + 2 as a display string
/// when the record is modifiable, otherwise as a short string.
/// </summary>
internal class NameRecord2 : ModifiableRecord
{
    internal NameRecord2(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal NameRecord2(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public uint ByteLength
    {
        get { return ReadUInt16(0) & 4095u; }
    }

    public bool IsUnicode
    {
        get { return (ReadUInt16(0) & 32768) == 32768; }
    }

    public byte Kind
    {
        get { return ReadByte(2); }
    }

    public byte Level
    {
        get { return ReadByte(3); }
    }

    public string Name
    {
        get
        {
            return base.IsModifiable ? StringCodec.ReadDisplayString(data, base.End + 2) : StringCodec.ReadShortString(data, base.End + 2);
        }
    }
}
