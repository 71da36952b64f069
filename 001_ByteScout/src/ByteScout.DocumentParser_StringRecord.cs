/// <summary>
/// Reads a text record whose payload starts with a 32-bit byte count, then a byte whose low two
/// bits give the alignment, then an encoding byte, followed by the text at offset 6.
/// </summary>
internal class StringRecord : ModifiableRecord
{
	public enum StringEncoding : byte
	{
		Narrow = 0,
		Wide = 1,
		Extended = 2,
		RichText = 6
	}

	public uint ByteCount => ReadUInt32(0);

	public StringEncoding Encoding => (StringEncoding)ReadByte(5);

	public Justification Alignment => (Justification)((ushort)(ReadByte(4) & 3));

	public string Text
	{
		get
		{
			// Modifiable records decode through StringCodec. Otherwise, one length byte at payload
			// offset 6 gives how many of the following bytes are decoded with the system default
			// encoding.
			if (IsModifiable)
			{
				return StringCodec.ReadByteLengthString(data, offset + 6);
			}
			ushort length = ReadByte(6);
			return System.Text.Encoding.Default.GetString(data, offset + 7, length);
		}
	}

	internal StringRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	internal StringRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}
}
