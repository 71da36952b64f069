/// <summary>
/// Code tables of the deflate encoder (RFC 1951). The encoder writes one block with
/// dynamic Huffman codes whose code lengths are fixed in advance, so the block header
/// is a constant and the codes can be computed once.
/// Codes are stored bit-reversed, as they are written LSB-first into the output.
/// </summary>
internal static class DeflateTables
{
    /// <summary>
    /// Block header: BFINAL = 1, BTYPE = 2 (dynamic codes), HLIT = 286, HDIST = 30, HCLEN = 12,
    /// the code length code lengths (16: 1, 8: 2, 7: 3, 9: 4, 4 and 5: 5) and the run-length
    /// encoded code lengths of <see cref="LiteralLengths"/> and <see cref="DistanceLengths"/>.
    /// The last 9 bits of the header (value 34) are not in this array: the writer keeps them
    /// pending (see BitOutput.WriteHeader).
    /// </summary>
    internal static readonly byte[] HeaderBytes = new byte[]
    {
        237, 29, 3, 64, 35, 80, 52, 219, 182, 109, 219, 182, 109, 219, 182, 109, 156, 109,
        219, 182, 109, 219, 182, 57, 219, 140, 239, 125, 195
    };
    /// <summary>
    /// Extra bits of the distance codes 0..29 (RFC 1951, 3.2.5).
    /// </summary>
    internal static readonly int[] DistanceExtraBits = new int[]
    {
        0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
    };
    /// <summary>
    /// Base lengths and extra bits of the length codes 257..285 (RFC 1951, 3.2.5).
    /// </summary>
    private static readonly int[] LengthBase = new int[]
    {
        3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
    };
    private static readonly int[] LengthExtraBits = new int[]
    {
        0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
    };
    /// <summary>
    /// ExtraBitMasks[n] keeps the low n bits.
    /// </summary>
    internal static readonly uint[] ExtraBitMasks;
    /// <summary>
    /// Code lengths of the literal/length alphabet 0..285 and of the distance codes 0..29, as declared by
    /// <see cref="HeaderBytes"/>.
    /// </summary>
    internal static readonly int[] LiteralLengths;
    internal static readonly int[] DistanceLengths;
    /// <summary>
    /// Literals 0..255, end of block 256 and the match lengths 3..258 at 254 + length.
    /// Each entry holds the number of bits in its low 5 bits and above them the reversed code,
    /// followed for a match length by its extra bits.
    /// </summary>
    internal static readonly uint[] LiteralCodes;
    /// <summary>
    /// Distance codes 0..29: the code length in bits 0..3, the number of extra bits in bits 4..7
    /// and the reversed code from bit 8 on.
    /// </summary>
    internal static readonly uint[] DistanceCodes;

    static DeflateTables()
    {
        ExtraBitMasks = new uint[16];
        for (int i = 0; i < ExtraBitMasks.Length; i++)
            ExtraBitMasks[i] = (1u << i) - 1;

        LiteralLengths = new int[286];
        for (int i = 0; i < LiteralLengths.Length; i++)
        {
            if (i < 148)
                LiteralLengths[i] = 8;
            else if (i < 256)
                LiteralLengths[i] = 9;
            else if (i < 280)
                LiteralLengths[i] = 7;
            else
                LiteralLengths[i] = 8;
        }
        DistanceLengths = new int[30];
        for (int i = 0; i < DistanceLengths.Length; i++)
            DistanceLengths[i] = i < 2 ? 4 : 5;

        uint[] literal = CanonicalCodes(LiteralLengths);
        LiteralCodes = new uint[513];
        for (int i = 0; i <= 256; i++)
            LiteralCodes[i] = (literal[i] << 5) | (uint)LiteralLengths[i];
        for (int length = 3; length <= 258; length++)
        {
            int code = LengthBase.Length - 1;
            while (LengthBase[code] > length)
                code--;
            int bits = LiteralLengths[257 + code];
            uint value = literal[257 + code] | ((uint)(length - LengthBase[code]) << bits);
            LiteralCodes[254 + length] = (value << 5) | (uint)(bits + LengthExtraBits[code]);
        }

        uint[] distance = CanonicalCodes(DistanceLengths);
        DistanceCodes = new uint[30];
        for (int i = 0; i < DistanceCodes.Length; i++)
            DistanceCodes[i] = (distance[i] << 8) | ((uint)DistanceExtraBits[i] << 4) | (uint)DistanceLengths[i];
    }

    /// <summary>
    /// Assigns the canonical Huffman codes of RFC 1951, 3.2.2 to the given code lengths
    /// and returns them bit-reversed.
    /// </summary>
    private static uint[] CanonicalCodes(int[] lengths)
    {
        int[] count = new int[16];
        foreach (int length in lengths)
            count[length]++;
        count[0] = 0;
        int[] next = new int[16];
        int code = 0;
        for (int bits = 1; bits < 16; bits++)
        {
            code = (code + count[bits - 1]) << 1;
            next[bits] = code;
        }
        uint[] codes = new uint[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
        {
            int length = lengths[i];
            if (length == 0)
                continue;
            uint value = (uint)next[length]++;
            uint reversed = 0;
            for (int bit = 0; bit < length; bit++)
            {
                reversed = (reversed << 1) | (value & 1);
                value >>= 1;
            }
            codes[i] = reversed;
        }
        return codes;
    }
}
