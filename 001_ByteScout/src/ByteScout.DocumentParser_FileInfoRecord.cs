/// <summary>
/// Reads three consecutive 16-bit words at payload offsets 0, 2 and 4, on top of ModifiableRecord.
/// </summary>
internal class FileInfoRecord : ModifiableRecord
{
	public ushort Major => ReadUInt16(0);

	public ushort Minor => ReadUInt16(2);

	public ushort Build => ReadUInt16(4);

	internal FileInfoRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	internal FileInfoRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}
}
