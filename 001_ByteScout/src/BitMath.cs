/// <summary>
/// Aztec tables and bit helpers: the layout of full and compact symbols by layer count, the
/// field polynomials of the Reed-Solomon words, quarter turns of grid steps, and the packing of the
/// data bit stream into words and back.
/// </summary>
internal static class BitMath
{
    /// <summary>
    /// Modules on a side of a full symbol by layers (1 to 32): 14 + 4 * layers modules of core and
    /// data, plus the reference grid lines, one through the centre and one every 16 modules from it.
    /// </summary>
    public static readonly int[] FullSizes = new int[] {
        0, 19, 23, 27, 31, 37, 41, 45, 49, 53, 57, 61, 67, 71, 75, 79, 83, 87, 91, 95, 101, 105, 109, 113,
        117, 121, 125, 131, 135, 139, 143, 147, 151
    };

    /// <summary>
    /// Data bits of a full symbol by layers: (112 + 16 * layers) * layers.
    /// </summary>
    public static readonly int[] FullBitCounts = new int[] {
        0, 128, 288, 480, 704, 960, 1248, 1568, 1920, 2304, 2720, 3168, 3648, 4160, 4704, 5280, 5888, 6528,
        7200, 7904, 8640, 9408, 10208, 11040, 11904, 12800, 13728, 14688, 15680, 16704, 17760, 18848, 19968
    };

    /// <summary>
    /// Bits in a data word of a full symbol by layers.
    /// </summary>
    public static readonly int[] FullWordSizes = new int[] {
        0, 6, 6, 8, 8, 8, 8, 8, 8, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 12, 12, 12, 12,
        12, 12, 12, 12, 12, 12
    };

    /// <summary>
    /// Sampling blocks along a side of a full symbol by layers: the stretches between the reference
    /// grid lines that lie 16 modules apart, counted out from the centre to the edge on both sides.
    /// </summary>
    public static readonly int[] FullBlockCounts = new int[] {
        0, 2, 2, 2, 2, 4, 4, 4, 4, 4, 4, 4, 6, 6, 6, 6, 6, 6, 6, 6, 8, 8, 8, 8, 8, 8, 8, 10, 10, 10, 10, 10,
        10
    };

    /// <summary>
    /// Modules on a side of a compact symbol by layers (1 to 4): 11 + 4 * layers.
    /// </summary>
    public static readonly int[] CompactSizes = new int[] {0, 15, 19, 23, 27};

    /// <summary>
    /// Data bits of a compact symbol by layers: (88 + 16 * layers) * layers.
    /// </summary>
    public static readonly int[] CompactBitCounts = new int[] {0, 104, 240, 408, 608};

    /// <summary>
    /// Bits in a data word of a compact symbol by layers.
    /// </summary>
    public static readonly int[] CompactWordSizes = new int[] {0, 6, 6, 8, 8};

    /// <summary>
    /// Field polynomials by word size: x^4 + x + 1 for the mode message, then those of the 6, 8,
    /// 10 and 12 bit data words.
    /// </summary>
    public static readonly int[] FieldPolynomials = new int[] {0, 0, 0, 0, 0x13, 0, 0x43, 0, 0x12D, 0, 0x409, 0, 0x1069};

    /// <summary>
    /// Turns a step a quarter turn: (x, y) becomes (y, -x), so right becomes up and down becomes
    /// right on the sample grid.
    /// </summary>
    public static Offset RotateStep(Offset offset) {
        return new Offset(offset.Y, -offset.X);
    }

    /// <summary>
    /// Turns a step a quarter turn the other way: (x, y) becomes (-y, x).
    /// </summary>
    public static Offset RotateStepBack(Offset offset) {
        return new Offset(-offset.Y, offset.X);
    }

    /// <summary>
    /// Cuts the bits into words of wordSize bits, most significant first, starting at bit skip
    /// (the bits before it fill out the layers and carry no word).
    /// </summary>
    public static int[] ToWords(System.Collections.BitArray bits, int wordSize, int skip) {
        int[] words = new int[bits.Length / wordSize];
        int position = skip;
        for (int i = 0; i < words.Length; i++) {
            int word = 0;
            for (int bit = 0; bit < wordSize; bit++) {
                word <<= 1;
                if (bits[position++]) {
                    word |= 1;
                }
            }

            words[i] = word;
        }

        return words;
    }

    /// <summary>
    /// Lays the data words out as bits, most significant first, and drops the stuffed bits: a word
    /// of wordSize - 1 zeros followed by a one (or ones followed by a zero) holds only the
    /// wordSize - 1 equal bits.
    /// </summary>
    public static System.Collections.BitArray ToDataBits(int[] words, int wordSize) {
        int mask = (1 << wordSize) - 1;
        int stuffed = 0;
        foreach (int word in words) {
            if (word == 1 || word == mask - 1) {
                stuffed++;
            }
        }

        System.Collections.BitArray bits = new System.Collections.BitArray(words.Length * wordSize - stuffed);
        int index = 0;
        foreach (int word in words) {
            if (word == 1 || word == mask - 1) {
                for (int bit = 0; bit < wordSize - 1; bit++) {
                    bits[index++] = word > 1;
                }
            }
            else {
                for (int bit = wordSize - 1; bit >= 0; bit--) {
                    bits[index++] = (word & (1 << bit)) != 0;
                }
            }
        }

        return bits;
    }
}
