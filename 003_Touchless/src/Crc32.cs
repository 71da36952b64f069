using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Computes a CRC-32 checksum using the reflected polynomial 0xEDB88320.
/// </summary>
[Guid("ebc25cf6-9120-4283-b972-0e5520d0000C")]
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
class Crc32
{
    private long totalBytes;
    /// <summary>
    /// Entry i is the CRC register step for byte value i, shared by all instances.
    /// </summary>
    private static readonly uint[] crcTable;
    const int BufferSize = 8192;
    /// <summary>
    /// The register starts at all ones, and Checksum inverts it. This is the standard CRC-32 pre-
    /// and post-conditioning.
    /// </summary>
    private UInt32 runningCrc = 0xFFFFFFFF;

    // pre-initialize the crc table for speed of lookup.
    static Crc32()
    {
        unchecked
        {
            // PKZip specifies CRC32 with a polynomial of 0xEDB88320;
            uint poly = 0xedb88320;

            uint[] table = new uint[256];
            uint temp, crc;
            for (uint i = 0; i < table.Length; ++i)
            {
                temp = i;
                crc = i;
                // Eight shifts handle one byte bit by bit, lowest bit first, as the reflected
                // polynomial requires.
                for (int j = 8; j > 0; --j)
                {
                    if ((crc & 1) == 1)
                        crc = (crc >> 1) ^ poly;
                    else
                        crc >>= 1;
                }
                table[temp] = crc;
            }
            crcTable = table;
        }
    }

    public long TotalBytes
    {
        get { return totalBytes; }
    }

    public Int32 Checksum
    {
        // Inverting gives the finished value, while the register keeps running, so later Update
        // calls continue the same checksum.
        get { return (~((Int32)this.runningCrc)); }
    }

    /// <summary>
    /// Computes the CRC32 of all bytes read from the given stream.
    /// </summary>
    public Int32 ComputeChecksum(Stream input)
    {
        return this.CopyAndChecksum(input, null);
    }

    /// <summary>
    /// Computes the CRC32 of all bytes read from the input stream,
    /// copying them to the output stream when one is given.
    /// </summary>
    public Int32 CopyAndChecksum(Stream input, Stream output)
    {
        if (input == null)
        {
            throw new StreamException("The input stream must not be null.");
        }

        byte[] buffer = new byte[BufferSize];
        int readSize = BufferSize;

        // Only the byte count is reset; the running CRC continues from earlier data on this
        // instance.
        this.totalBytes = 0;
        // Each block is written before the next read, so the final zero-length read also causes a
        // Write of zero bytes.
        int count = input.Read(buffer, 0, readSize);
        if (output != null)
        {
            output.Write(buffer, 0, count);
        }

        while (count > 0)
        {
            this.Update(buffer, 0, count);
            count = input.Read(buffer, 0, readSize);
            if (output != null)
            {
                output.Write(buffer, 0, count);
            }
        }

        return this.Checksum;
    }

    /// <summary>
    /// Combines the running CRC32 with the CRC32 of a following block of the given length.
    /// </summary>
    /// <param name="crc">CRC32 of the following block</param>
    /// <param name="length">number of bytes in the following block</param>
    public void Combine(Int32 crc, Int32 length)
    {
        // A zero length leaves the running CRC unchanged, whatever crc is.
        if (length == 0)
        {
            return;
        }

        // Works on finished values: the register is inverted to match the crc argument.
        UInt32 current = ~this.runningCrc;
        UInt32 other = (UInt32)crc;

        UInt32[] odd = new UInt32[32];
        UInt32[] even = new UInt32[32];

        // odd is the operator for one zero bit. Row 0 applies the polynomial, and the other rows
        // shift right by one.
        odd[0] = 0xedb88320;

        UInt32 row = 1;
        for (int i = 1; i < 32; i++)
        {
            odd[i] = row;
            row <<= 1;
        }

        // Two squarings turn the one-bit operator into a two-bit one (even) and then a four-bit
        // one (odd).
        this.MatrixSquare(even, odd);
        this.MatrixSquare(odd, even);
        UInt32 remaining = (UInt32)length;

        // Each pass squares once more, covering one byte, then two, then four. The set bits of
        // length pick which ones apply; length 5 applies the 1-byte and 4-byte operators.
        do
        {
            this.MatrixSquare(even, odd);

            if ((remaining & 1) == 1)
            {
                current = MatrixTimes(even, current);
            }

            remaining >>= 1;
            if (remaining == 0)
            {
                break;
            }

            this.MatrixSquare(odd, even);

            if ((remaining & 1) == 1)
            {
                current = MatrixTimes(odd, current);
            }

            remaining >>= 1;
        } while (remaining != 0);

        // Once current has advanced past length zero bytes, XOR with the second CRC gives the CRC
        // of both blocks joined.
        current ^= other;
        this.runningCrc = ~current;
    }

    /// <summary>
    /// Advances the given CRC register by one byte.
    /// </summary>
    public int UpdateCrc(Int32 crc, Byte value)
    {
        return this.TableStep((uint)crc, value);
    }

    /// <summary>
    /// One table step on a caller's register; this instance's running CRC is untouched.
    /// </summary>
    internal Int32 TableStep(UInt32 crc, Byte value)
    {
        unchecked
        {
            return (Int32)(crcTable[(crc ^ value) & 0xFF] ^ (crc >> 8));
        }
    }

    /// <summary>
    /// Update the value for the running CRC32 using the given block of bytes.
    /// This is useful when using the CRC32() class in a Stream.
    /// </summary>
    /// <param name="block">block of bytes to slurp</param>
    /// <param name="offset">starting point in the block</param>
    /// <param name="count">number of bytes in the block</param>
    public void Update(byte[] block, int offset, int count)
    {
        if (block == null)
        {
            throw new StreamException("The data buffer must not be null.");
        }

        for (int i = 0; i < count; i++)
        {
            int x = offset + i;
            // The low register byte combined with the input byte picks the table entry, and the
            // rest shifts down by eight.
            this.runningCrc = (this.runningCrc >> 8) ^ crcTable[block[x] ^ (this.runningCrc & 0x000000FF)];
        }

        this.totalBytes += count;
    }

    /// <summary>
    /// Multiplies a 32x32 matrix over GF(2), held one column per entry, by a vector: bit i of
    /// number selects column i.
    /// </summary>
    private uint MatrixTimes(uint[] table, uint number)
    {
        uint vector = 0;
        int idx = 0;

        while (number != 0)
        {
            // Check if the LSB is set
            uint data = number & 1;

            if (data == 1)
            {
                vector = vector ^ table[idx];
            }

            // divide number by two
            number >>= 1;
            ++idx;
        }

        return vector;
    }

    private void MatrixSquare(uint[] square, uint[] matrix)
    {
        for (int i = 0; i < 32; ++i)
        {
            square[i] = this.MatrixTimes(matrix, matrix[i]);
        }
    }
}
