using System;
using System.IO;

class SectorTable : ISectorChain
{
	public SectorTable(Stream stream, FileHeader header)
	{
		this.stream = stream;
		Stream obj = this.stream;
		lock (obj)
		{
			this.sectorSize = (int)header.SectorSize;
			if (this.sectorSize <= 0)
			{
				throw new InvalidDataException();
			}
			long sectorCount = this.stream.Length / this.sectorSize;
			this.difat = new UintBuffer(header.FatSectorCount < 109 ? (int)header.FatSectorCount : 109);
			for (int i = 0; i < header.FatSectorCount && i < 109; i++)
			{
				this.difat.Add(header.GetDifatEntry(i));
			}
			uint num = header.DifatSectorCount;
			if (num > sectorCount)
			{
				throw new InvalidDataException();
			}
			if (num != 0u)
			{
				uint num2 = header.DifatStartSector;
				byte[] array = new byte[this.sectorSize];
				uint num3 = 0u;
				while (num > 0u)
				{
					this.difat.Capacity += 128;
					if (num3 == 0u || num2 - num3 != 1u)
					{
						this.stream.Seek((num2 + 1u) * sectorSize, SeekOrigin.Begin);
					}
					num3 = num2;
					this.stream.Read(array, 0, this.sectorSize);
					int num4 = 0;
					uint num5;
					for (num5 = BitConverter.ToUInt32(array, num4); num4 < 508 && num5 != uint.MaxValue; num5 = BitConverter.ToUInt32(array, num4))
					{
						this.difat.Add(num5);
						num4 += 4;
					}
					if (num5 == uint.MaxValue)
					{
						break;
					}
					if (num-- > 1u)
					{
						num2 = num5;
					}
					else
					{
						this.difat.Add(num5);
					}
				}
			}
			this.chainLength = this.difat.Count;
			if (this.chainLength > sectorCount)
			{
				throw new InvalidDataException();
			}
			uint num6 = 0u;
			uint num7 = 0u;
			byte[] array2 = new byte[this.sectorSize];
			using (MemoryStream memoryStream = new MemoryStream(this.sectorSize * this.chainLength))
			{
				for (int i2 = 0; i2 < this.chainLength; i2++)
				{
					num6 = this.difat[i2];
					if (num6 == 0xFFFFFFFE)
					{
						this.stream.Seek((num7 + 1u) * sectorSize, SeekOrigin.Begin);
					}
					else if (num7 == 0u || num6 - num7 != 1u)
					{
						this.stream.Seek((num6 + 1u) * sectorSize, SeekOrigin.Begin);
					}
					num7 = num6;
					this.stream.Read(array2, 0, this.sectorSize);
					memoryStream.Write(array2, 0, this.sectorSize);
				}
				memoryStream.Seek(0L, SeekOrigin.Begin);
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
		}
	}

	public SectorTable()
	{
		this.entryCount = 0;
		this.entries = new UintBuffer();
	}

	public override uint GetNext(uint sector)
	{
		if ((ulong)(long)this.entries.Count <= sector)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString(string.Empty, 62432));
		}
		uint num = this.entries[(int)sector];
		uint num2 = num;
		if (num2 == 0xFFFFFFFD || num2 == 0xFFFFFFFC)
		{
			throw new InvalidOperationException(ResourceStrings.DecodeString(string.Empty, 63586));
		}
		return num;
	}

	public uint SectorAt(int index)
	{
		if (index >= this.entries.Count)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString(string.Empty, 59380));
		}
		return this.entries[index];
	}

	public override void Append(uint value)
	{
		this.entries.Add(value);
	}

	public override void Overwrite(int index, uint value)
	{
		if (index < this.entries.Count)
		{
			this.entries[index] = value;
			return;
		}
		while (index >= this.entries.Count)
		{
			this.entries.Add(uint.MaxValue);
		}
		this.entries[index] = value;
		this.IsDirty = true;
	}

	public override void Flush()
	{
		this.entries.Clear();
		if (this.difat != null)
		{
			this.difat.Clear();
		}
	}

	public int ChainLength
	{
		get
		{
			return this.chainLength;
		}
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

	private Stream stream;

	private UintBuffer difat;

	private int chainLength;

	private int sectorSize;

	internal bool IsDirty;
}
