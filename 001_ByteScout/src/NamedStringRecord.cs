using System.Text;

internal class NamedStringRecord : FileInfoRecord
{
    internal NamedStringRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    private System.Text.Encoding encoding = System.Text.Encoding.Default;

    internal NamedStringRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public System.Text.Encoding Encoding
    {
        get
        {
            return encoding;
        }
        set
        {
            encoding = value;
        }
    }

    public byte NameLength
    {
        get
        {
            return ReadByte(6);
        }
    }

    public string Name
    {
        get
        {
            return this.IsModifiable ? StringCodec.ReadDisplayString(data, offset + 6) : StringCodec.ReadWordString(data, offset + 6);
        }
    }
}
