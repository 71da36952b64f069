/// <summary>
/// Reads big-endian values from font data held in memory, from a position that can be moved
/// freely. Reading past the end gives -1 for a byte and 0 for a number.
/// </summary>
internal class BigEndianReader
{
	private readonly byte[] data;

	private int position;

	public BigEndianReader(byte[] data)
	{
		this.data = data;
	}

	public int Position
	{
		get
		{
			return this.position;
		}
		set
		{
			this.position = value;
		}
	}

	public int Length
	{
		get
		{
			return this.data.Length;
		}
	}

	/// <summary>
	/// The byte at the position (0..255), then the position moves on; -1 past the end.
	/// </summary>
	public int ReadByte()
	{
		if (this.position < 0 || this.position >= this.data.Length)
		{
			return -1;
		}
		return this.data[this.position++];
	}

	public short ReadInt16()
	{
		int high = this.ReadByte();
		int low = this.ReadByte();
		if (low < 0)
		{
			return 0;
		}
		return (short)((high << 8) | low);
	}

	public int ReadInt32()
	{
		int b0 = this.ReadByte();
		int b1 = this.ReadByte();
		int b2 = this.ReadByte();
		int b3 = this.ReadByte();
		if (b3 < 0)
		{
			return 0;
		}
		return (b0 << 24) | (b1 << 16) | (b2 << 8) | b3;
	}

	/// <summary>
	/// Fills the buffer from the position and moves past it; false, with nothing read, when the
	/// data ends first.
	/// </summary>
	public bool ReadBytes(byte[] buffer)
	{
		if (this.position < 0 || this.position + buffer.Length > this.data.Length)
		{
			return false;
		}
		System.Array.Copy(this.data, this.position, buffer, 0, buffer.Length);
		this.position += buffer.Length;
		return true;
	}
}
