using System;
using System.Text;

internal class Md5Hasher2
{
    // Constants for hashing algorithm
    const int BlockSize = 64; // 512-bits

    // Hash Buffer: Byte buffer containing portions of the input message
    byte[] buffer = new byte[BlockSize];

    // Count (in bytes) of how much of the input message has been processed thus far.
    long count;

    // 128-bit intermediate state of the algorithm.
    uint[] state = new uint[4];

    // Source block of data to be hashed.
    uint[] block = new uint[16];

    public Md5Hasher2()
    {
        Initialize();
    }

    private Md5Hasher2(Md5Hasher2 obj) : this()
    {
        this.state = (uint[])obj.state.Clone();
        this.buffer = (byte[])obj.buffer.Clone();
        this.count = obj.count;
    }

    public object Clone()
    {
        return new Md5Hasher2(this);
    }

    /// <summary>
    /// Resets the state, the byte count and the buffer
    /// </summary>
    private void Initialize()
    {
        state[0] = 0x67452301;
        state[1] = 0xefcdab89;
        state[2] = 0x98badcfe;
        state[3] = 0x10325476;
        count = 0;

        for (int i = 0; i < BlockSize; i++)
        { buffer[i] = 0; }
    }

    /// <summary>
    /// update 1-byte to the HashBuffer of data to be hashed
    /// </summary>
	/// <param name="value"></param>
	private void Update(byte value)
    {
        int index = (int)(count % BlockSize);
        count++;
        buffer[index] = (value);

        if (index == 63)
        {
            Transform(ref buffer, 0);
        }
    }
    
    /// <summary>
    /// Writes the MD4 hash algorithm w/the input array of bytes into the buffer
    /// </summary>
    /// <param name="array">the input array of bytes</param>
	/// <param name="ibStart"></param>
	/// <param name="cbSize"></param>
	private void Update(byte[] array, int ibStart, int cbSize)
    {
        if (ibStart < 0 || cbSize < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if ((long)ibStart + cbSize > array.Length)
        {
            throw new ArgumentOutOfRangeException();
        }

        int startIndex = (int)(count % BlockSize);

        int nLeft = BlockSize - startIndex;
        count = (count + cbSize);

        // Transform as many times as possible.
        int i = 0;
        if (cbSize >= nLeft)
        {
            Array.Copy(array, ibStart + i, buffer, startIndex, nLeft);
            Transform(ref buffer, 0);

            // Transform remaining
            for (i = nLeft; i + BlockSize - 1 < cbSize; i += BlockSize)
            {
                Transform(ref array, ibStart + i);
            }
            startIndex = 0;
        }

        // Remainder	
        if (i < cbSize)
        {
            Array.Copy(array, ibStart + i, buffer, startIndex, cbSize - i);
        }
    }

    /// <summary>
    /// Finalize - pad + count certain bytes for hashing
    /// </summary>
    /// <returns></returns>
    private byte[] Finish()
    {
        // Figure out how many bytes have been hashed.
        int index = (int)(count % BlockSize);

        int padding = (index < 56) ? 56 - index : 120 - index;
		byte[] lbBuffer = new byte[padding + 8];
		// Pad out to 56 mod 64.

		// Append Padding Bits
		lbBuffer[0] = 0x80;

		// Append Length (before padding)
		for (int i = 0; i < 8; i++)
		{
			lbBuffer[padding + i] = ((byte)((count * 8) >> (8 * i)));
		}
		Update(lbBuffer, 0, lbBuffer.Length);

		// Store state in output-bytearray(16 bytes)
		byte[] hashcode = new byte[16];
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				hashcode[i * 4 + j] = (byte)(state[i] >> 8 * j);
			}
		}

		// Reinitialize
		Initialize();
		return hashcode;
	}

    /// <summary>
    /// Converts the string to UTF-8 and computes its hash
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public byte[] HashString(string data)
    {
        byte[] encodedBytes =	Encoding.UTF8.GetBytes(data);

        var hasher = new Md5Hasher2();
        hasher.Update(encodedBytes, 0, encodedBytes.Length);
        return hasher.Finish();
    }

    /// <summary>
    /// Compute hash for given byte array
    /// </summary>
    /// <param name="data">bytes to compute hash</param>
    /// <returns>md4 hash of bytes</returns>
    public byte[] HashBytes(byte[] data)
    {
        var hasher = new Md5Hasher2();
        hasher.Update(data, 0, data.Length);
        return hasher.Finish();
    }

    public string HashBytesToHex(byte[] data)
    {
        byte[] hash = HashBytes(data);
        return BitConverter(hash, hash.Length);
    }

    /// <summary>
    /// update 1-byte to the HashBuffer of data to be hashed
    /// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public byte[] HashByte(byte value)
    {
        var hasher = new Md5Hasher2();
        hasher.Update(value);
        return hasher.Finish();
    }

    public string HashByteToHex(byte value)
    {
        byte[] hash = HashByte(value);
        return BitConverter(hash, hash.Length);
    }


    public string HashStringToHex(string value)
    {
        byte[] hash = HashString(value);
        return BitConverter(hash, hash.Length);
    }

    static private string BitConverter(byte[] hashcode, int length)
    {
        string hashedValue = System.BitConverter.ToString(hashcode);

        StringBuilder cleanHash = new StringBuilder((length - 2) / 2);

        for (int i = 0; i < hashedValue.Length; i++)
        {
            if (hashedValue[i] != '-')
                cleanHash.Append(hashedValue[i]);
        }
        return cleanHash.ToString();
    }

    /// <summary>
    /// Grabs 64-bytes of data
    /// </summary>
    /// <param name="data">bytes of data to hash via md4 algorithm</param>
	/// <param name="inputBuffer"></param>
	private void Transform(ref byte[] data, int inputBuffer)
    {
        uint srcA, srcB, srcC, srcD;

        // map first 64 bytes of data to source block
        // transform into little endian
        for (int i = 0; i < 16; )
        {
            block[i++] =
                ((uint)data[inputBuffer++] & 0xff) |
                ((uint)data[inputBuffer++] & 0xff) << 8 |
                ((uint)data[inputBuffer++] & 0xff) << 16 |
                ((uint)data[inputBuffer++] & 0xff) << 24;
        }

        srcA = state[0];
        srcB = state[1];
        srcC = state[2];
        srcD = state[3];

        srcA = FF(srcA, srcB, srcC, srcD, block[0], 3);
        srcD = FF(srcD, srcA, srcB, srcC, block[1], 7);
        srcC = FF(srcC, srcD, srcA, srcB, block[2], 11);
        srcB = FF(srcB, srcC, srcD, srcA, block[3], 19);
        srcA = FF(srcA, srcB, srcC, srcD, block[4], 3);
        srcD = FF(srcD, srcA, srcB, srcC, block[5], 7);
        srcC = FF(srcC, srcD, srcA, srcB, block[6], 11);
        srcB = FF(srcB, srcC, srcD, srcA, block[7], 19);
        srcA = FF(srcA, srcB, srcC, srcD, block[8], 3);
        srcD = FF(srcD, srcA, srcB, srcC, block[9], 7);
        srcC = FF(srcC, srcD, srcA, srcB, block[10], 11);
        srcB = FF(srcB, srcC, srcD, srcA, block[11], 19);
        srcA = FF(srcA, srcB, srcC, srcD, block[12], 3);
        srcD = FF(srcD, srcA, srcB, srcC, block[13], 7);
        srcC = FF(srcC, srcD, srcA, srcB, block[14], 11);
        srcB = FF(srcB, srcC, srcD, srcA, block[15], 19);

        srcA = GG(srcA, srcB, srcC, srcD, block[0], 3);
        srcD = GG(srcD, srcA, srcB, srcC, block[4], 5);
        srcC = GG(srcC, srcD, srcA, srcB, block[8], 9);
        srcB = GG(srcB, srcC, srcD, srcA, block[12], 13);
        srcA = GG(srcA, srcB, srcC, srcD, block[1], 3);
        srcD = GG(srcD, srcA, srcB, srcC, block[5], 5);
        srcC = GG(srcC, srcD, srcA, srcB, block[9], 9);
        srcB = GG(srcB, srcC, srcD, srcA, block[13], 13);
        srcA = GG(srcA, srcB, srcC, srcD, block[2], 3);
        srcD = GG(srcD, srcA, srcB, srcC, block[6], 5);
        srcC = GG(srcC, srcD, srcA, srcB, block[10], 9);
        srcB = GG(srcB, srcC, srcD, srcA, block[14], 13);
        srcA = GG(srcA, srcB, srcC, srcD, block[3], 3);
        srcD = GG(srcD, srcA, srcB, srcC, block[7], 5);
        srcC = GG(srcC, srcD, srcA, srcB, block[11], 9);
        srcB = GG(srcB, srcC, srcD, srcA, block[15], 13);

        srcA = HH(srcA, srcB, srcC, srcD, block[0], 3);
        srcD = HH(srcD, srcA, srcB, srcC, block[8], 9);
        srcC = HH(srcC, srcD, srcA, srcB, block[4], 11);
        srcB = HH(srcB, srcC, srcD, srcA, block[12], 15);
        srcA = HH(srcA, srcB, srcC, srcD, block[2], 3);
        srcD = HH(srcD, srcA, srcB, srcC, block[10], 9);
        srcC = HH(srcC, srcD, srcA, srcB, block[6], 11);
        srcB = HH(srcB, srcC, srcD, srcA, block[14], 15);
        srcA = HH(srcA, srcB, srcC, srcD, block[1], 3);
        srcD = HH(srcD, srcA, srcB, srcC, block[9], 9);
        srcC = HH(srcC, srcD, srcA, srcB, block[5], 11);
        srcB = HH(srcB, srcC, srcD, srcA, block[13], 15);
        srcA = HH(srcA, srcB, srcC, srcD, block[3], 3);
        srcD = HH(srcD, srcA, srcB, srcC, block[11], 9);
        srcC = HH(srcC, srcD, srcA, srcB, block[7], 11);
        srcB = HH(srcB, srcC, srcD, srcA, block[15], 15);

        state[0] += srcA;
        state[1] += srcB;
        state[2] += srcC;
        state[3] += srcD;
    }

    private uint FF(uint x, uint y, uint z, uint w, uint data, int shift)
    {
        uint work = x + ((y & z) | (~y & w)) + data;
        return (work << shift) | (work >> (32 - shift));
    }

	private uint GG(uint a, uint b, uint c, uint d, uint x, int s)
    {
        uint work = a + ((b & (c | d)) | (c & d)) + x + 0x5a827999;
        return (work << s) | (work >> (32 - s));
    }

	private uint HH(uint a, uint b, uint c, uint d, uint x, int s)
    {
        uint work = a + (b ^ c ^ d) + x + 0x6ed9eba1;
        return (work << s) | (work >> (32 - s));
    }
}
