/*
 * Computes a 16-bit password hash and a 16-byte XOR key from a password, and transforms byte
 * ranges in place with that key. BuildXorKey mixes the low and high bytes of ComputeKeyChecksum
 * into every key byte. Both key routines use only the first 15 characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

internal class HashEncoder
{
	private static byte[] Padding;
	private static ushort[] InitialCodes;
	private static ushort[] XorMatrix;

	static HashEncoder()
	{
		Padding = new byte[] { 187, 255, 255, 186, 255, 255, 185, 128, 0, 190, 15, 0, 191, 15, 0 };
		InitialCodes = new ushort[] { 57840, 7439, 52380, 33984, 4364, 3600, 61902, 12606, 6258, 57657, 54287, 34041, 10252, 43370, 20163 };
		XorMatrix = new ushort[] { 44796, 19929, 39858, 10053, 20106, 40212, 10761, 31585, 63170, 64933, 60267, 50935, 40399, 11199, 17763, 35526, 1453, 2906, 5812, 11624, 23248, 885, 1770, 3540, 7080, 14160, 28320, 56640, 55369, 41139, 20807, 41614, 21821, 43642, 17621, 28485, 56970, 44341, 19019, 38038, 14605, 29210, 60195, 50791, 40175, 10751, 21502, 43004, 24537, 18387, 36774, 3949, 7898, 15796, 31592, 63184, 47201, 24803, 49606, 37805, 14203, 28406, 56812, 17824, 35648, 1697, 3394, 6788, 13576, 27152, 43601, 17539, 35078, 557, 1114, 2228, 4456, 30388, 60776, 51953, 34243, 7079, 14158, 28316, 14128, 28256, 56512, 43425, 17251, 34502, 7597, 13105, 26210, 52420, 35241, 883, 1766, 3532, 4129, 8258, 16516, 33032, 4657, 9314, 18628 };
	}

	/// <summary>
	/// Bytes are taken from last to first; each is XORed in, then the value is rotated left one bit
	/// within 15 bits. For "A" (65) the rotation gives 130, and 130 ^ 1 ^ 52811 = 52936.
	/// </summary>
	public static ushort CreatePasswordHash(string a)
	{
		byte[] bytes = Encoding.Default.GetBytes(a);
		int hash = 0;
		for (int i = bytes.Length - 1; i > -1; i--)
		{
			hash ^= bytes[i];
			hash = hash >> 14 & 1 | hash << 1 & 32767;
		}
		return (ushort)(hash ^ bytes.Length ^ 52811);
	}

	/// <summary>
	/// Bits 6 down to 0 of each byte are tested, and every set bit XORs in an XorMatrix entry. The
	/// index counts down from 104 whatever the length. An empty string throws at InitialCodes[-1].
	/// </summary>
	public static ushort ComputeKeyChecksum(string a)
	{
		int length = a.Length > 15 ? 15 : a.Length;
		byte[] bytes = Encoding.Default.GetBytes(a.Substring(0, length));
		ushort key = InitialCodes[length - 1];
		uint matrixIndex = 104u;
		for (int i = length - 1; i > -1; i--)
		{
			for (int bit = 0; bit < 7; bit++)
			{
				if ((bytes[i] & 64) != 0)
				{
					key ^= XorMatrix[(int)matrixIndex];
				}
				bytes[i] = (byte)(bytes[i] * 2);
				matrixIndex--;
			}
		}
		return key;
	}

	/// <summary>
	/// Key byte i is password byte i when i is below the capped length, else Padding[i - length];
	/// it is XORed with the checksum's low byte at even i or its high byte at odd i, then rotated
	/// right one bit. A 3-character password fills positions 0 to 2, Padding[0] goes at 3, and
	/// Padding[1] to Padding[12] go at 4 to 15.
	/// </summary>
	public static byte[] BuildXorKey(string a)
	{
		int length = a.Length > 15 ? 15 : a.Length;
		byte[] bytes = Encoding.Default.GetBytes(a.Substring(0, length));
		ushort key = ComputeKeyChecksum(a);
		int index = length;
		byte[] result = new byte[16];
		byte high = BitConverter.GetBytes(key)[1];
		byte low = BitConverter.GetBytes(key)[0];
		if (index % 2 == 1)
		{
			result[index] = XorAndRotate(Padding[0], high);
			index--;
			result[index] = XorAndRotate(bytes[length - 1], low);
		}
		while (index > 0)
		{
			index--;
			result[index] = XorAndRotate(bytes[index], high);
			index--;
			result[index] = XorAndRotate(bytes[index], low);
		}
		index = 15;
		int padIndex = 15 - length;
		while (padIndex > 0)
		{
			result[index] = XorAndRotate(Padding[padIndex], high);
			index--;
			padIndex--;
			result[index] = XorAndRotate(Padding[padIndex], low);
			index--;
			padIndex--;
		}
		return result;
	}

	public static void ApplyXorEncryption(string a, byte[] b, int c, int d, uint f)
	{
		XorEncryptBytes(BuildXorKey(a), b, c, d, f);
	}

	/// <summary>
	/// Each byte is rotated left 5 bits, then XORed with key[f mod 16], with f advancing per byte,
	/// so f = 17 starts at key[1]. Decryption undoes the two steps in reverse order.
	/// </summary>
	public static void XorEncryptBytes(byte[] a, byte[] b, int c, int d, uint f)
	{
		f %= 16u;
		for (int i = c; i < c + d; i++)
		{
			byte value = b[i];
			value = RotateLeft(value, 5);
			value ^= a[(int)f];
			b[i] = value;
			f++;
			f %= 16u;
		}
	}

	public static void ApplyXorDecryption(string a, byte[] b, int c, int d, uint f)
	{
		XorDecryptBytes(BuildXorKey(a), b, c, d, f);
	}

	public static void XorDecryptBytes(byte[] a, byte[] b, int c, int d, uint f)
	{
		f %= 16u;
		for (int i = c; i < c + d; i++)
		{
			byte value = b[i];
			value = (byte)(value ^ a[(int)f]);
			value = RotateRight(value, 5);
			b[i] = value;
			f++;
			f %= 16u;
		}
	}

	private static byte XorAndRotate(byte a, byte b)
	{
		return RotateRight((byte)(a ^ b), 1);
	}

	private static byte RotateRight(byte a, int b)
	{
		return (byte)(a >> b | a << 8 - b);
	}

	private static byte RotateLeft(byte a, int b)
	{
		return (byte)(a << b | a >> 8 - b);
	}
}
