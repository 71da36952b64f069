using System.Text;

internal class StringIndexRecord : FileInfoRecord
{
    internal StringIndexRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal StringIndexRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public uint StringIndex
    {
        get
        {
            return ReadUInt32(6);
        }
    }

    public string GetString( StringTable2 table )
    {
        return table.GetString(StringIndex);
    }
}
