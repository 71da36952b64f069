using System;
using System.IO;

class MemorySectorTable : ISectorChain
{
	public MemorySectorTable()
	{
		this.entryCount = 0;
		this.entries = new UintBuffer();
	}

	public MemorySectorTable(SectorChainStream source)
	{
		MemoryStream memoryStream = new MemoryStream(source.ReadChain());
		BinaryReader binaryReader = new BinaryReader(memoryStream);
		this.entryCount = (int)memoryStream.Length / 4;
		this.entries = new UintBuffer(this.entryCount);
		for (int i = 0; i < this.entryCount; i++)
		{
			this.entries.Add(binaryReader.ReadUInt32());
		}
		binaryReader.Close();
		memoryStream.Close();
	}

	public override uint GetNext(uint sector)
	{
		long count = this.entries.Count;
		ulong num = sector;
		if (count <= (long)num)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString(string.Empty, 62399));
		}
		uint num2 = this.entries[(int)sector];
		uint num3 = num2;
		if (num3 == 0xFFFFFFFD || num3 == 0xFFFFFFFC)
		{
			throw new InvalidOperationException(ResourceStrings.DecodeString(string.Empty, 60408));
		}
		return num2;
	}

	public override void Append(uint value)
	{
		this.entries.Add(value);
	}

	public override void Overwrite(int index, uint value)
	{
		while (index >= this.entries.Count)
		{
			this.entries.Add(uint.MaxValue);
		}
		this.entries[index] = value;
	}

	public override void Flush()
	{
		this.entries.Clear();
	}

	public override int GetLength()
	{
		return this.entries.Count;
	}

	public byte[] ToBytes()
	{
		ByteBuffer2 bytes = new ByteBuffer2();
		for (int i = 0; i < this.entries.Count; i++)
		{
			bytes.AddRange(BitConverter.GetBytes(this.entries[i]));
		}
		return bytes.ToArray();
	}
}
