/*
 * Reads a 48-byte header, made of the 44-byte axis settings block and an entry count at +44, then
 * wraps each following 22-byte entry as a ValueRecord.
 */
using System;
using System.Collections.Generic;

internal class CellTableReader
{
	internal CellTableReader(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
		// The stored count is capped at the number of whole entries that fit; for example, 150
		// bytes from offset 0 allow (150 - 48) / 22 = 4.
		long available = Math.Max(0L, (data.Length - this.offset - 48L) / 22L);
		uint count = (uint)Math.Min(EntryCount, available);
		this.entries = new List<ValueRecord>((int)count);
		uint num = 0u;
		while (num < (ulong)count)
		{
			this.entries.Add(new ValueRecord(data, (uint)(this.offset + 48UL + 22UL * num)));
			num += 1u;
		}
	}

	public AxisScaleRecord Settings
	{
		get
		{
			return new AxisScaleRecord(this.data, this.offset);
		}
	}

	public uint EntryCount
	{
		get
		{
			return BitConverter.ToUInt32(this.data, (int)(this.offset + 44u));
		}
	}

	private byte[] data;

	private uint offset;

	private List<ValueRecord> entries;
}
