/// <summary>
/// Adds two single-byte fields at payload offsets 6 and 7, after the three version words that
/// FileInfoRecord reads.
/// </summary>
internal class ExtendedHeaderRecord : FileInfoRecord
{
	public byte Level => ReadByte(6);

	public byte Sublevel => ReadByte(7);

	internal ExtendedHeaderRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal ExtendedHeaderRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}
}
