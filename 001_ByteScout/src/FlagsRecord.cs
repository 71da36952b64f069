/*
 * Reads shadow, border and fill flags from bits 0, 1 and 2 of the first word. Also builds a
 * six-byte record of type 4122 whose two-byte body encodes area-chart stacking.
 */
using System;

internal class FlagsRecord : BiffRecord
{
	internal FlagsRecord(byte[] bytes) : this(bytes, 0U)
	{
	}

	internal FlagsRecord(byte[] bytes, uint offset) : base(bytes, offset)
	{
	}

	public bool HasShadow
	{
		get
		{
			return (base.ReadUInt16(0) & 1) == 1;
		}
	}

	public bool HasBorder
	{
		get
		{
			return (base.ReadUInt16(0) & 2) == 2;
		}
	}

	public bool HasFill
	{
		get
		{
			return (base.ReadUInt16(0) & 4) == 4;
		}
	}

	/// <summary>
	/// Stacked area types give 1, 100% stacked types give 3, and every other type gives 0.
	/// </summary>
	public static byte[] EncodeChartType(ChartType type)
	{
		ushort num = 0;
		switch (type)
		{
		case ChartType.AreaStacked:
		case ChartType.Area3DStacked:
			num = 1;
			break;
		case ChartType.AreaStacked100:
		case ChartType.Area3DStacked100:
			num = 3;
			break;
		}
		int num2 = 2;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4122).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes(num).CopyTo(array, 4);
		return array;
	}
}
