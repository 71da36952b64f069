/*
 * Reads fields in place from a 44-byte block: a 32-bit flag word whose lowest bit is IsEnabled,
 * then five doubles at 8-byte steps from offset 4.
 */
using System;

internal class AxisScaleRecord
{
	internal AxisScaleRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public bool IsEnabled
	{
		get
		{
			return (BitConverter.ToInt32(this.data, (int)this.offset) & 1) == 1;
		}
	}

	public double MinValue
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 4u));
		}
	}

	public double MaxValue
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 12u));
		}
	}

	public double MajorUnit
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 20u));
		}
	}

	public double MinorUnit
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 28u));
		}
	}

	public double Origin
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 36u));
		}
	}

	private byte[] data;

	private uint offset;
}
