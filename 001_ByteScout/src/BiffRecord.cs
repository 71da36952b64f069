/*
 * Views one record inside a shared byte array as a 2-byte type, a 2-byte payload length and then
 * the payload. The offset field points just past that 4-byte header, so every Read and Write
 * helper takes positions relative to the payload start. Create reads the type and returns a
 * matching subclass, or a plain BiffRecord for any type it does not list. Reads and writes work
 * directly on the caller's array, so writes change the shared bytes.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;

internal class BiffRecord
{
	/// <summary>
	/// For subclasses that build a record themselves: with offset at 4, Start is 0, and data stays
	/// null until the subclass assigns it.
	/// </summary>
	protected BiffRecord()
	{
		this.offset = 4;
	}

	protected BiffRecord(byte[] data) : this(data, 0u)
	{
	}

	public BiffRecord(byte[] data, uint start)
	{
		// The header must fit before TotalLength can be read, because TotalLength reads the length
		// field through data and offset.
		if (data.Length - (long)((ulong)start) < 4L)
		{
			throw new XLSInvalidDataException(ResourceStrings.DecodeString("", 63010));
		}
		this.data = data;
		this.offset = 4 + (int)start;
		// For example, start 10 with payload length 6 gives TotalLength 10, so data must hold at
		// least 20 bytes.
		if (data.Length < start + this.TotalLength)
		{
			throw new XLSInvalidDataException(ResourceStrings.DecodeString("", 61182));
		}
	}

	public static BiffRecord Create(byte[] data, uint start)
	{
		// The type is read with no bounds check, so at least two bytes must exist at start.
		ushort recordType = BitConverter.ToUInt16(data, (int)start);
		switch (recordType)
		{
		case 0x04:
			return new NamedRecord(data, start);
		case 0x06:
			return new CellRecord(data, start);
		case 0x0A:
			return new ReservedRecord(data, start);
		case 0x0D:
			return new OffsetRecord3(data, start);
		// Several type codes map to the same class, such as 0x12, 0x19 and 0x1AF to StateRecord,
		// and 0x13 and 0x1BC to TotalRecord.
		case 0x12:
		case 0x19:
			return new StateRecord(data, start);
		case 0x13:
			return new TotalRecord(data, start);
		case 0x14:
		case 0x15:
			return new StringRecord2(data, start);
		case 0x17:
			return new LookupTableRecord(data, start);
		case 0x18:
			return new DefinedNameRecord(data, start);
		case 0x1A:
			return new MappingTable(data, start);
		case 0x1B:
			return new CellRangeList(data, start);
		case 0x1C:
			return new VersionRecord(data, start);
		case 0x1D:
			return new RegionRecord(data, start);
		case 0x22:
			return new FlagOnlyRecord(data, start);
		case 0x23:
			return new TextRecord(data, start);
		case 0x24:
			return new FixedFieldsRecord(data, start);
		case 0x26:
		case 0x27:
		case 0x28:
		case 0x29:
			return new MeasureRecord(data, start);
		case 0x2A:
			return new SwitchRecord(data, start);
		case 0x2B:
			return new FlagRecord2(data, start);
		case 0x2F:
			return new DocumentRecord(data, start);
		case 0x3C:
			return new EmptyRecord(data, start);
		case 0x3D:
			return new CellInfoRecord(data, start);
		case 0x41:
			return new HeaderRecord(data, start);
		case 0x4D:
			return new ExtendedRecord(data, start);
		case 0x55:
			return new IdRecord(data, start);
		case 0x59:
			return new HeaderRecord3(data, start);
		case 0x5A:
			return new ParameterRecord(data, start);
		case 0x5B:
			return new SheetReferenceRecord(data, start);
		case 0x5C:
			return new NameRecord3(data, start);
		case 0x5D:
			return new SessionRecord(data, start);
		case 0x7D:
			return new CounterRecord(data, start);
		case 0x81:
			return new FlagRecord3(data, start);
		case 0x83:
		case 0x84:
			return new ToggleRecord2(data, start);
		case 0x85:
			return new StringRecord(data, start);
		case 0x8C:
			return new PairRecord(data, start);
		case 0x92:
			return new ColorTable(data, start);
		case 0x99:
			return new IdRecord3(data, start);
		case 0xA0:
			return new PercentRecord(data, start);
		case 0xA1:
			return new OrderRecord(data, start);
		case 0xBD:
			return new RowInfoRecord(data, start);
		case 0xBE:
			return new ColumnWidthRecord(data, start);
		case 0xD6:
			return new TextRecord2(data, start);
		case 0xD7:
			return new OffsetTableRecord(data, start);
		case 0xE5:
			return new PaletteRecord(data, start);
		case 0xE9:
			return new PictureRecord(data, start);
		case 0xEB:
			return new ContinuedRecord(data, start);
		case 0xFC:
			return new StringTable2(data, start);
		case 0xFD:
			return new StringIndexRecord(data, start);
		case 0x1AE:
			return new Descriptor(data, start);
		case 0x1AF:
			return new StateRecord(data, start);
		case 0x1B0:
			return new EntryListRecord(data, start);
		case 0x1B2:
			return new SheetHeaderRecord(data, start);
		case 0x1B8:
			return new ObjectRecord2(data, start);
		case 0x1BC:
			return new TotalRecord(data, start);
		case 0x1BE:
			return new DescriptorRecord(data, start);
		case 0x200:
			return new LocationRecord(data, start);
		case 0x201:
			return new FileInfoRecord(data, start);
		case 0x203:
			return new PriceRecord(data, start);
		case 0x204:
			return new NamedStringRecord(data, start);
		case 0x205:
			return new ExtendedHeaderRecord(data, start);
		case 0x207:
			return new SharedStringRecord(data, start);
		case 0x208:
			return new HeaderInfoRecord(data, start);
		case 0x20B:
			return new OffsetRecord(data, start);
		case 0x221:
			return new CellPositionRecord(data, start);
		case 0x225:
			return new SizeRecord(data, start);
		case 0x236:
			return new RecordHeader(data, start);
		case 0x23E:
			return new StyleRecord3(data, start);
		case 0x27E:
			return new RatioRecord(data, start);
		case 0x41E:
			return new ShortNameRecord(data, start);
		case 0x4BC:
			return new HeaderRecord2(data, start);
		case 0x800:
			return new NameRecord(data, start);
		case 0x809:
			return new StyleRecord(data, start);
		case 0x867:
			return new ObjectRecord(data, start);
		case 0x868:
			return new FormatTableRecord(data, start);
		case 0x894:
			return new SheetNameRecord(data, start);
		case 0x8A3:
			return new ChecksumRecord(data, start);
		}
		return new BiffRecord(data, start);
	}

	internal byte[] Data
	{
		get
		{
			return this.data;
		}
	}

	internal int Start
	{
		get
		{
			return this.offset - 4;
		}
	}

	/// <summary>
	/// This is the end of the header, which is also where the payload begins.
	/// </summary>
	internal int End
	{
		get
		{
			return this.offset;
		}
	}

	/// <summary>
	/// Copies the header and payload, starting at Start, into a new array of TotalLength bytes.
	/// </summary>
	internal byte[] CopyRecord()
	{
		byte[] array = new byte[this.TotalLength];
		Buffer.BlockCopy(this.data, this.Start, array, 0, TotalLength);
		return array;
	}

	public RecordSubKind RecordType
	{
		get
		{
			return (RecordSubKind)BitConverter.ToUInt16(this.data, this.offset - 4);
		}
	}

	public ushort PayloadLength
	{
		get
		{
			return BitConverter.ToUInt16(this.data, this.offset - 2);
		}
	}

	public int TotalLength
	{
		get
		{
			return 4 + PayloadLength;
		}
	}

	/// <summary>
	/// Positions are not checked against PayloadLength; only the bounds of the whole array limit
	/// them.
	/// </summary>
	public byte ReadByte(int position)
	{
		return Buffer.GetByte(this.data, this.offset + position);
	}

	public ushort ReadUInt16(int position)
	{
		return BitConverter.ToUInt16(this.data, this.offset + position);
	}

	public uint ReadUInt32(int position)
	{
		return BitConverter.ToUInt32(this.data, this.offset + position);
	}

	public ulong ReadUInt64(int position)
	{
		return BitConverter.ToUInt64(this.data, this.offset + position);
	}

	public short ReadInt16(int position)
	{
		return BitConverter.ToInt16(this.data, this.offset + position);
	}

	public int ReadInt32(int position)
	{
		return BitConverter.ToInt32(this.data, this.offset + position);
	}

	public long ReadInt64(int position)
	{
		return BitConverter.ToInt64(this.data, this.offset + position);
	}

	public byte[] ReadBytes(int position, int count)
	{
		byte[] array = new byte[count];
		Buffer.BlockCopy(this.data, this.offset + position, array, 0, count);
		return array;
	}

	public float ReadSingle(int position)
	{
		return BitConverter.ToSingle(this.data, this.offset + position);
	}

	public double ReadDouble(int position)
	{
		return BitConverter.ToDouble(this.data, this.offset + position);
	}

	/// <summary>
	/// wideLength selects a two-byte or one-byte length prefix, and the text begins right after it;
	/// for example, a prefix byte of 5 at position p reads five bytes from p + 1. Encoding.Default
	/// depends on the runtime: the system ANSI code page on .NET Framework, UTF-8 on .NET Core.
	/// </summary>
	public string ReadString(int position, bool wideLength)
	{
		int num;
		ushort num2;
		if (wideLength)
		{
			num2 = this.ReadUInt16(position);
			num = this.offset + position + 2;
		}
		else
		{
			num2 = this.ReadByte(position);
			num = this.offset + position + 1;
		}
		return Encoding.Default.GetString(this.data, num, num2);
	}

	public string ReadFixedString(int position, ushort length)
	{
		int num = this.offset + position;
		return Encoding.Default.GetString(this.data, num, length);
	}

	public void WriteByte(byte value, int position)
	{
		this.data[this.offset + position] = value;
	}

	/// <summary>
	/// BitConverter uses the machine's byte order, which matches the little-endian reads above on
	/// little-endian hosts.
	/// </summary>
	public void WriteUInt16(ushort value, int position)
	{
		BitConverter.GetBytes(value).CopyTo(this.data, this.offset + position);
	}

	public void WriteUInt32(uint value, int position)
	{
		BitConverter.GetBytes(value).CopyTo(this.data, this.offset + position);
	}

	protected byte[] data;

	protected int offset;
}
