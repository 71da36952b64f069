using System.Collections;

/// <summary>
/// Bit helpers for reading Aztec symbol data.
/// </summary>
internal static class AztecUtils
{
	/// <summary>
	/// Reads length bits from position on, most significant first, and moves position past them;
	/// bits past the end of the array read as 0.
	/// </summary>
	public static int ReadBits(BitArray bits, ref int position, int length)
	{
		int value = 0;
		for (int i = 0; i < length; i++)
		{
			value <<= 1;
			if (position < bits.Length && bits[position])
			{
				value |= 1;
			}
			position++;
		}
		return value;
	}
}
