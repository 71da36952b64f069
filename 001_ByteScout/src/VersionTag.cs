using System;

class VersionTag
{
	public VersionTag(byte[] data, int offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public VersionTag()
	{
		this.data = new byte[4];
		this.offset = 0;
		BitConverter.GetBytes(4u).CopyTo(this.data, 0);
	}

	public uint Version
	{
		get
		{
			return BitConverter.ToUInt32(this.data, this.offset);
		}
	}

	public byte[] CopyBytes()
	{
		byte[] array = new byte[4];
		Array.Copy(this.data, this.offset, array, 0, 4);
		return array;
	}

	private byte[] data;

	private int offset;
}
