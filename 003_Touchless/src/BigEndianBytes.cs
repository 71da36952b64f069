/// <summary>
/// Big-endian byte forms of the numbers written into font tables.
/// </summary>
internal static class BigEndianBytes
{
	public static byte[] FromUInt16(ushort value)
	{
		return new byte[] { (byte)(value >> 8), (byte)value };
	}

	public static byte[] FromUInt32(uint value)
	{
		return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
	}
}
