/// <summary>
/// Reads bit fields from a stream low bit first: bits are taken from the bottom of each byte upward
/// and packed into the result from bit 0, with the partly read byte carried between calls.
/// </summary>
internal class BitReader2
{
	private int _bitOffset;

	private byte _currentByte;

	private readonly System.IO.Stream _stream;

	public System.IO.Stream BaseStream => _stream;

	public BitReader2(System.IO.Stream stream)
	{
		_stream = stream;
		_bitOffset = 0;
	}

	public int ReadBits(int count)
	{
		if (count == 0)
		{
			return 0;
		}
		// An offset of 0 means the previous call ended exactly on a byte boundary, so a fresh byte
		// has to be fetched.
		if (_bitOffset == 0)
		{
			_currentByte = (byte)_stream.ReadByte();
		}
		int result = 0;
		int shift = 0;
		while (count != 0)
		{
			if (count + _bitOffset <= 8)
			{
				result |= (_currentByte >> _bitOffset & ((1 << count) - 1)) << shift;
				_bitOffset += count;
				_bitOffset %= 8;
				count = 0;
				continue;
			}
			result |= (_currentByte >> _bitOffset & ((1 << 8 - _bitOffset) - 1)) << shift;
			count -= 8 - _bitOffset;
			shift += 8 - _bitOffset;
			_bitOffset = 0;
			_currentByte = (byte)_stream.ReadByte();
		}
		return result;
	}
}
