/*
 * Reads and builds a fixed six-byte chart record. The payload holds a signed value at offset 0, an
 * unsigned value at offset 2, and an edge bit mask at offset 4. The low four bits of that mask
 * back HasLeft, HasRight, HasTop and HasBottom. BuildBorder writes the same layout behind a
 * four-byte header of type and length, so a built record reads back through these properties.
 */
using System;

internal class BorderStyleRecord : BiffRecord
{
	public short Horizontal => ReadInt16(0);

	public ushort Vertical => ReadUInt16(2);

	public bool HasLeft => (Edges & 1) == 1;

	public bool HasRight => (Edges & 2) == 2;

	public bool HasTop => (Edges & 4) == 4;

	public bool HasBottom => (Edges & 8) == 8;

	public ushort Edges => ReadUInt16(4);

	internal BorderStyleRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal BorderStyleRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildBorder(ChartType chartType)
	{
		short overlap = 0;
		// Chart types outside the switch keep overlap 0 and no edge bits. For example,
		// ColumnStacked100 gives flags 6, so HasRight and HasTop are true and HasLeft is false.
		ushort flags = 0;
		switch (chartType)
		{
		case ChartType.BarClustered:
		case ChartType.Bar3DClustered:
			flags = 1;
			break;
		case ChartType.BarStacked:
		case ChartType.Bar3DStacked:
			overlap = -100;
			flags = 3;
			break;
		case ChartType.BarStacked100:
		case ChartType.Bar3DStacked100:
			overlap = -100;
			flags = 7;
			break;
		case ChartType.ColumnStacked:
		case ChartType.Column3DStacked:
			overlap = -100;
			flags = 2;
			break;
		case ChartType.ColumnStacked100:
		case ChartType.Column3DStacked100:
			overlap = -100;
			flags = 6;
			break;
		}
		int length = 6;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4119).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
		BitConverter.GetBytes(overlap).CopyTo(record, 4);
		BitConverter.GetBytes((ushort)150).CopyTo(record, 6);
		BitConverter.GetBytes(flags).CopyTo(record, 8);
		return record;
	}
}
