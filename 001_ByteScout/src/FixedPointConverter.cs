/*
 * Reads and writes signed 16.16 fixed-point values in four bytes, in BitConverter's byte order. A
 * ushort fraction over 65536 sits at offset and an Int16 integer part at offset + 2.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class FixedPointConverter
{
	public static double ReadFixedPoint(byte[] buffer, int offset)
	{
		ushort fraction = BitConverter.ToUInt16(buffer, offset);
		return BitConverter.ToInt16(buffer, offset + 2) + (double)fraction / 65536;
	}

	public static void WriteFixedPoint(byte[] buffer, int offset, double value)
	{
		// Floor keeps the fraction non-negative. For example, -1.25 stores integer -2 and fraction
		// 0.75 × 65536 = 49152, which reads back as -2 + 0.75.
		short integerPart = (short)Math.Floor(value);
		double fraction = value - integerPart;
		byte[] fractionBytes = BitConverter.GetBytes((ushort)(fraction * 65536));
		fractionBytes.CopyTo(buffer, offset);
		BitConverter.GetBytes(integerPart).CopyTo(buffer, offset + 2);
	}
}
