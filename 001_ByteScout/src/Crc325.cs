/*
 * Computes a table-driven, reflected CRC-32 (least significant bit first), keeping a running
 * register and a byte count across calls. The static constructor builds the 256-entry table once.
 * Update folds bytes into the register, ReadAndCopy feeds Update from a stream while optionally
 * copying to another, and Crc reports the result by inverting the register. Combine merges a
 * separately computed CRC of a following block, using GF(2) matrix squaring in GfSquare and
 * GfMultiply.
 */
using System.IO;
using System.Runtime.InteropServices;

[ComVisible(true)]
[Guid("ebc25cf6-9120-4283-b972-0e5520d0000C")]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
internal class Crc325
{
	private long totalBytesRead;

	/// <summary>
	/// The register starts as all ones and Crc inverts it, so an instance that has seen no bytes
	/// reports 0.
	/// </summary>
	private uint runningCrc = 4294967295u;

	private static readonly uint[] crcTable;

	private const int BufferSize = 8192;

	public long TotalBytes
	{
		get
		{
			return totalBytesRead;
		}
	}

	public int Crc
	{
		get
		{
			return (int)(~runningCrc);
		}
	}

	public int ComputeHash(Stream input)
	{
		return ReadAndCopy(input, null);
	}

	public int ReadAndCopy(Stream input, Stream output)
	{
		if (input == null)
		{
			throw new CrcException(ResourceStrings.DecodeString("", 59500));
		}
		byte[] buffer = new byte[BufferSize];
		int readSize = BufferSize;
		// Only the byte count is reset here; runningCrc keeps its value, so a second call on one
		// instance continues the earlier checksum.
		totalBytesRead = 0L;
		int count = input.Read(buffer, 0, readSize);
		if (output != null)
		{
			output.Write(buffer, 0, count);
		}
		while (count > 0)
		{
			Update(buffer, 0, count);
			count = input.Read(buffer, 0, readSize);
			if (output != null)
			{
				output.Write(buffer, 0, count);
			}
		}
		return (int)(~runningCrc);
	}

	public int AdvanceCrc(int crc, byte value)
	{
		return CrcStep((uint)crc, value);
	}

	/// <summary>
	/// Works on the raw register, so values passed in and returned are not inverted, unlike Crc.
	/// </summary>
	internal int CrcStep(uint crc, byte value)
	{
		return (int)(crcTable[(int)((crc ^ value) & 0xFF)] ^ (crc >> 8));
	}

	public void Update(byte[] block, int offset, int count)
	{
		if (block == null)
		{
			throw new CrcException(ResourceStrings.DecodeString("", 63606));
		}
		for (int i = 0; i < count; i++)
		{
			int index = offset + i;
			runningCrc = (runningCrc >> 8) ^ crcTable[block[index] ^ ((int)runningCrc & 255)];
		}
		totalBytesRead += count;
	}

	static Crc325()
	{
		int num = -306674912;
		uint polynomial = (uint)num;
		uint[] array = new uint[256];
		crcTable = array;
		for (uint i = 0u; i < 256; i++)
		{
			uint value = i;
			for (uint bit = 8u; bit > 0; bit--)
			{
				if ((value & 1) == 1)
				{
					value = (value >> 1) ^ polynomial;
				}
				else
				{
					value >>= 1;
				}
			}
			crcTable[(int)i] = value;
		}
	}

	private uint GfMultiply(uint[] matrix, uint vector)
	{
		uint sum = 0u;
		int i = 0;
		while (vector != 0)
		{
			if ((vector & 1) == 1)
			{
				sum ^= matrix[i];
			}
			vector >>= 1;
			i++;
		}
		return sum;
	}

	private void GfSquare(uint[] square, uint[] matrix)
	{
		for (int i = 0; i < 32; i++)
		{
			square[i] = GfMultiply(matrix, matrix[i]);
		}
	}

	/// <summary>
	/// Applies the operator for length zero bytes to the current CRC, then XORs in crc, giving the
	/// CRC of both blocks joined; totalBytesRead is left unchanged. Example: length 3 (binary 11)
	/// applies the 1-byte operator, then the 2-byte one, then stops.
	/// </summary>
	public void Combine(int crc, int length)
	{
		uint[] even = new uint[32];
		uint[] odd = new uint[32];
		if (length == 0)
		{
			return;
		}
		uint crc1 = ~runningCrc;
		uint crc2 = (uint)crc;
		// odd starts as the operator for one zero bit: row 0 is the feedback constant and rows 1
		// to 31 are single bits. The two squarings below make 2-bit and then 4-bit operators, so
		// the loop's first square gives one byte.
		odd[0] = 3988292384u;
		uint row = 1u;
		for (int i = 1; i < 32; i++)
		{
			odd[i] = row;
			row <<= 1;
		}
		GfSquare(even, odd);
		GfSquare(odd, even);
		uint len2 = (uint)length;
		do
		{
			GfSquare(even, odd);
			if ((len2 & 1u) == 1)
			{
				crc1 = GfMultiply(even, crc1);
			}
			len2 >>= 1;
			if (len2 == 0)
			{
				break;
			}
			GfSquare(odd, even);
			if ((len2 & 1u) == 1)
			{
				crc1 = GfMultiply(odd, crc1);
			}
			len2 >>= 1;
		}
		while (len2 != 0);
		crc1 ^= crc2;
		runningCrc = ~crc1;
	}
}
