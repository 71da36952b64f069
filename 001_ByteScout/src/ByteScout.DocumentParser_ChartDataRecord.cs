/*
 * Reads and builds a 22-byte chart series record: two type bytes, an options word, four signed
 * shorts, a double at offset 12 and a flags word at offset 20. BuildSeries writes a four-byte
 * header and then the payload in that same order, so each reader property sees the value written
 * for it.
 */
using System;

internal class ChartDataRecord : BiffRecord
{
	public byte SeriesType => ReadByte(0);

	public byte SeriesIndex => ReadByte(1);

	public ushort Options => ReadUInt16(2);

	public short MinX => ReadInt16(4);

	public short MinY => ReadInt16(6);

	public short MaxX => ReadInt16(8);

	public short MaxY => ReadInt16(10);

	public double Scale => ReadDouble(12);

	public ushort ChartFlags => ReadUInt16(20);

	internal ChartDataRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal ChartDataRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildSeries(ChartModel chart)
	{
		int length = 22;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4193).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		// PieOfPie gets series type 1 and every other chart type gets 2; the series index byte is
		// 1 in both cases.
		if (chart.ChartType == ChartType.PieOfPie)
		{
			record[4] = 1;
			record[5] = 1;
		}
		else
		{
			record[4] = 2;
			record[5] = 1;
		}
		BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
		BitConverter.GetBytes((short)2).CopyTo(record, 8);
		BitConverter.GetBytes((short)33).CopyTo(record, 10);
		BitConverter.GetBytes((short)75).CopyTo(record, 12);
		BitConverter.GetBytes((short)100).CopyTo(record, 14);
		BitConverter.GetBytes(0.0).CopyTo(record, 16);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 24);
		return record;
	}
}
