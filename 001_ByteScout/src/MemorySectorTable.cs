using System;
using System.IO;

class MemorySectorTable : ISectorChain
{
	public MemorySectorTable()
	{
		this.bbwr = 0;
		this.bbwq = new UintBuffer();
	}

	public MemorySectorTable(SectorChainStream source)
	{
		MemoryStream memoryStream = new MemoryStream(source.ReadChain());
		BinaryReader binaryReader = new BinaryReader(memoryStream);
		this.bbwr = (int)memoryStream.Length / 4;
		this.bbwq = new UintBuffer(this.bbwr);
		for (int i = 0; i < this.bbwr; i++)
		{
			this.bbwq.Add(binaryReader.ReadUInt32());
		}
		binaryReader.Close();
		memoryStream.Close();
	}

	public override uint GetNext(uint sector)
	{
		long count = this.bbwq.Count;
		ulong num = (ulong)sector;
		if (count <= (long)num)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString(string.Empty, 62399));
		}
		uint num2 = this.bbwq[(int)sector];
		uint num3 = num2;
		if (num3 == 0xFFFFFFFD || num3 == 0xFFFFFFFC)
		{
			throw new InvalidOperationException(ResourceStrings.DecodeString(string.Empty, 60408));
		}
		return num2;
	}

	public override void Append(uint value)
	{
		this.bbwq.Add(value);
	}

	public override void Overwrite(int index, uint value)
	{
		while (index >= this.bbwq.Count)
		{
			this.bbwq.Add(uint.MaxValue);
		}
		this.bbwq[index] = value;
	}

	public override void Flush()
	{
		this.bbwq.Clear();
	}

	public override int GetLength()
	{
		return this.bbwq.Count;
	}

	public byte[] ToBytes()
	{
		ByteBuffer2 bytes = new ByteBuffer2();
		for (int i = 0; i < this.bbwq.Count; i++)
		{
			bytes.AddRange(BitConverter.GetBytes(this.bbwq[i]));
		}
		return bytes.ToArray();
	}
}
