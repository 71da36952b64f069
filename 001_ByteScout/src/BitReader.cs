/// <summary>
/// QR and Micro QR tables and bit helpers: codeword counts, alignment pattern centres, error
/// correction layout, format and version codes, data masks, and reading of the data bit stream.
/// Versions 41 to 44 stand for Micro QR M1 to M4. Error correction levels are indexed in the order
/// of Selection: Low, Medium, Quartile, High.
/// </summary>
internal static class BitReader
{
    /// <summary>
    /// Total codewords of each version.
    /// </summary>
    public static readonly int[] CodewordCounts = new int[]
    {
        26, 44, 70, 100, 134, 172, 196, 242, 292, 346, 404, 466, 532, 581, 655, 733, 815, 901, 991, 1085, 1156,
        1258, 1364, 1474, 1588, 1706, 1828, 1921, 2051, 2185, 2323, 2465, 2611, 2761, 2876, 3034, 3196, 3362,
        3532, 3706,
        5, 10, 17, 24
    };

    /// <summary>
    /// Row and column centres of the alignment patterns of each standard version.
    /// </summary>
    public static readonly int[][] AlignmentPatternCenters = new int[][]
    {
        new int[] {}, new int[] {6, 18}, new int[] {6, 22}, new int[] {6, 26}, new int[] {6, 30}, new int[] {6, 34},
        new int[] {6, 22, 38}, new int[] {6, 24, 42}, new int[] {6, 26, 46}, new int[] {6, 28, 50},
        new int[] {6, 30, 54}, new int[] {6, 32, 58}, new int[] {6, 34, 62}, new int[] {6, 26, 46, 66},
        new int[] {6, 26, 48, 70}, new int[] {6, 26, 50, 74}, new int[] {6, 30, 54, 78}, new int[] {6, 30, 56, 82},
        new int[] {6, 30, 58, 86}, new int[] {6, 34, 62, 90}, new int[] {6, 28, 50, 72, 94}, new int[] {6, 26, 50, 74, 98},
        new int[] {6, 30, 54, 78, 102}, new int[] {6, 28, 54, 80, 106}, new int[] {6, 32, 58, 84, 110},
        new int[] {6, 30, 58, 86, 114}, new int[] {6, 34, 62, 90, 118}, new int[] {6, 26, 50, 74, 98, 122},
        new int[] {6, 30, 54, 78, 102, 126}, new int[] {6, 26, 52, 78, 104, 130}, new int[] {6, 30, 56, 82, 108, 134},
        new int[] {6, 34, 60, 86, 112, 138}, new int[] {6, 30, 58, 86, 114, 142}, new int[] {6, 34, 62, 90, 118, 146},
        new int[] {6, 30, 54, 78, 102, 126, 150}, new int[] {6, 24, 50, 76, 102, 128, 154}, new int[] {6, 28, 54, 80, 106, 132, 158},
        new int[] {6, 32, 58, 84, 110, 136, 162}, new int[] {6, 26, 54, 82, 110, 138, 166}, new int[] {6, 30, 58, 86, 114, 142, 170}
    };

    /// <summary>
    /// Error correction codewords of each version and level, all blocks together; -1 where the
    /// version has no such level.
    /// </summary>
    public static readonly int[][] EccCodewordCounts = new int[][]
    {
        new int[] {7, 10, 13, 17}, new int[] {10, 16, 22, 28}, new int[] {15, 26, 36, 44}, new int[] {20, 36, 52, 64},
        new int[] {26, 48, 72, 88}, new int[] {36, 64, 96, 112}, new int[] {40, 72, 108, 130}, new int[] {48, 88, 132, 156},
        new int[] {60, 110, 160, 192}, new int[] {72, 130, 192, 224}, new int[] {80, 150, 224, 264},
        new int[] {96, 176, 260, 308}, new int[] {104, 198, 288, 352}, new int[] {120, 216, 320, 384},
        new int[] {132, 240, 360, 432}, new int[] {144, 280, 408, 480}, new int[] {168, 308, 448, 532},
        new int[] {180, 338, 504, 588}, new int[] {196, 364, 546, 650}, new int[] {224, 416, 600, 700},
        new int[] {224, 442, 644, 750}, new int[] {252, 476, 690, 816}, new int[] {270, 504, 750, 900},
        new int[] {300, 560, 810, 960}, new int[] {312, 588, 870, 1050}, new int[] {336, 644, 952, 1110},
        new int[] {360, 700, 1020, 1200}, new int[] {390, 728, 1050, 1260}, new int[] {420, 784, 1140, 1350},
        new int[] {450, 812, 1200, 1440}, new int[] {480, 868, 1290, 1530}, new int[] {510, 924, 1350, 1620},
        new int[] {540, 980, 1440, 1710}, new int[] {570, 1036, 1530, 1800}, new int[] {570, 1064, 1590, 1890},
        new int[] {600, 1120, 1680, 1980}, new int[] {630, 1204, 1770, 2100}, new int[] {660, 1260, 1860, 2220},
        new int[] {720, 1316, 1950, 2310}, new int[] {750, 1372, 2040, 2430},
        new int[] {-1, -1, -1, -1}, new int[] {5, 6, -1, -1}, new int[] {6, 8, -1, -1}, new int[] {8, 10, 14, -1}
    };

    /// <summary>
    /// Error correction blocks of each version and level.
    /// </summary>
    public static readonly int[][] BlockCounts = new int[][]
    {
        new int[] {1, 1, 1, 1}, new int[] {1, 1, 1, 1}, new int[] {1, 1, 2, 2}, new int[] {1, 2, 2, 4},
        new int[] {1, 2, 4, 4}, new int[] {2, 4, 4, 4}, new int[] {2, 4, 6, 5}, new int[] {2, 4, 6, 6},
        new int[] {2, 5, 8, 8}, new int[] {4, 5, 8, 8}, new int[] {4, 5, 8, 11}, new int[] {4, 8, 10, 11},
        new int[] {4, 9, 12, 16}, new int[] {4, 9, 16, 16}, new int[] {6, 10, 12, 18}, new int[] {6, 10, 17, 16},
        new int[] {6, 11, 16, 19}, new int[] {6, 13, 18, 21}, new int[] {7, 14, 21, 25}, new int[] {8, 16, 20, 25},
        new int[] {8, 17, 23, 25}, new int[] {9, 17, 23, 34}, new int[] {9, 18, 25, 30}, new int[] {10, 20, 27, 32},
        new int[] {12, 21, 29, 35}, new int[] {12, 23, 34, 37}, new int[] {12, 25, 34, 40}, new int[] {13, 26, 35, 42},
        new int[] {14, 28, 38, 45}, new int[] {15, 29, 40, 48}, new int[] {16, 31, 43, 51}, new int[] {17, 33, 45, 54},
        new int[] {18, 35, 48, 57}, new int[] {19, 37, 51, 60}, new int[] {19, 38, 53, 63}, new int[] {20, 40, 56, 66},
        new int[] {21, 43, 59, 70}, new int[] {22, 45, 62, 74}, new int[] {24, 47, 65, 77}, new int[] {25, 49, 68, 81},
        new int[] {1, 1, 1, 1}, new int[] {1, 1, 1, 1}, new int[] {1, 1, 1, 1}, new int[] {1, 1, 1, 1}
    };

    /// <summary>
    /// Level of each two-bit level indicator of the standard format.
    /// </summary>
    public static readonly Selection[] EccLevels = new Selection[] { Selection.Medium, Selection.Low, Selection.High, Selection.Quartile };

    /// <summary>
    /// Level of each Micro QR symbol number: M1, M2-L, M2-M, M3-L, M3-M, M4-L, M4-M, M4-Q.
    /// </summary>
    public static readonly Selection[] ExtendedEccLevels = new Selection[]
    {
        Selection.DetectionOnly, Selection.Low, Selection.Medium, Selection.Low, Selection.Medium, Selection.Low, Selection.Medium, Selection.Quartile
    };

    /// <summary>
    /// Modules of the format bits, bit 0 first, as (column, row): the copy beside the upper-left
    /// finder, skipping the timing pattern.
    /// </summary>
    public static readonly GridPoint[] FormatPositions = new GridPoint[]
    {
        new GridPoint(8, 0), new GridPoint(8, 1), new GridPoint(8, 2), new GridPoint(8, 3), new GridPoint(8, 4),
        new GridPoint(8, 5), new GridPoint(8, 7), new GridPoint(8, 8), new GridPoint(7, 8), new GridPoint(5, 8),
        new GridPoint(4, 8), new GridPoint(3, 8), new GridPoint(2, 8), new GridPoint(1, 8), new GridPoint(0, 8)
    };

    /// <summary>
    /// Modules of the Micro QR format bits, bit 0 first: down column 8 from row 1, then back along
    /// row 8.
    /// </summary>
    public static readonly GridPoint[] ExtendedFormatPositions = new GridPoint[]
    {
        new GridPoint(8, 1), new GridPoint(8, 2), new GridPoint(8, 3), new GridPoint(8, 4), new GridPoint(8, 5),
        new GridPoint(8, 6), new GridPoint(8, 7), new GridPoint(8, 8), new GridPoint(7, 8), new GridPoint(6, 8),
        new GridPoint(5, 8), new GridPoint(4, 8), new GridPoint(3, 8), new GridPoint(2, 8), new GridPoint(1, 8)
    };

    /// <summary>
    /// The 32 valid format words of each kind, masked as they stand in the symbol.
    /// </summary>
    public static readonly int[] FormatCodes = BuildCodes(32, 10, 0x537, 0x5412);
    public static readonly int[] ExtendedFormatCodes = BuildCodes(32, 10, 0x537, 0x4445);

    /// <summary>
    /// The 18-bit version words of versions 7 to 40.
    /// </summary>
    private static readonly int[] VersionCodes = BuildVersionCodes();

    /// <summary>
    /// The data masks; each takes the module's column, then its row.
    /// </summary>
    public static readonly ProgressCallback2[] MaskFunctions = new ProgressCallback2[]
    {
        (column, row) => (row + column) % 2 == 0,
        (column, row) => row % 2 == 0,
        (column, row) => column % 3 == 0,
        (column, row) => (row + column) % 3 == 0,
        (column, row) => (row / 2 + column / 3) % 2 == 0,
        (column, row) => (row * column) % 2 + (row * column) % 3 == 0,
        (column, row) => ((row * column) % 2 + (row * column) % 3) % 2 == 0,
        (column, row) => ((row + column) % 2 + (row * column) % 3) % 2 == 0
    };

    /// <summary>
    /// The four Micro QR data masks, which are standard masks 1, 4, 6 and 7.
    /// </summary>
    public static readonly ProgressCallback2[] ExtendedMaskFunctions = new ProgressCallback2[]
    {
        MaskFunctions[1], MaskFunctions[4], MaskFunctions[6], MaskFunctions[7]
    };

    /// <summary>
    /// Each data value followed by its BCH check bits (generator given with its top bit), masked.
    /// </summary>
    private static int[] BuildCodes(int count, int checkBits, int generator, int mask)
    {
        int[] codes = new int[count];
        for (int data = 0; data < count; data++)
        {
            codes[data] = ((data << checkBits) | Remainder(data << checkBits, generator)) ^ mask;
        }

        return codes;
    }

    private static int[] BuildVersionCodes()
    {
        int[] codes = new int[34];
        for (int version = 7; version <= 40; version++)
        {
            codes[version - 7] = (version << 12) | Remainder(version << 12, 0x1F25);
        }

        return codes;
    }

    /// <summary>
    /// Remainder of the polynomial division over GF(2).
    /// </summary>
    private static int Remainder(int value, int generator)
    {
        int degree = HighestBit(generator);
        while (HighestBit(value) >= degree)
        {
            value ^= generator << (HighestBit(value) - degree);
        }

        return value;
    }

    private static int HighestBit(int value)
    {
        int bit = -1;
        while (value != 0)
        {
            value >>= 1;
            bit++;
        }

        return bit;
    }

    /// <summary>
    /// Index of the code nearest to bits; distance is the number of differing bits.
    /// </summary>
    public static int FindClosestIndex(int[] codes, int bits, out int distance)
    {
        int best = 0;
        distance = int.MaxValue;
        for (int i = 0; i < codes.Length; i++)
        {
            int differing = 0;
            for (int value = codes[i] ^ bits; value != 0; value &= value - 1)
            {
                differing++;
            }

            if (differing < distance)
            {
                distance = differing;
                best = i;
            }
        }

        return best;
    }

    /// <summary>
    /// Reads the version word beside the upper-right finder (6 rows of 3 modules left of it) and,
    /// failing that, beside the lower-left one (3 rows of 6 modules above it). Returns the version
    /// whose word lies within three bits, or -1.
    /// </summary>
    public static int ReadVersion(BitmapAnalyzer analyzer, Candidate candidate)
    {
        int bits = 0;
        // Offsets in modules from the finder centre, which is module 3 of its seven; bit 17 comes
        // first.
        for (int row = 2; row >= -3; row--)
        {
            for (int column = -5; column >= -7; column--)
            {
                bits = (bits << 1) | (IsDark(analyzer, candidate.TopRightCenter, candidate.TopRightMark, column, row) ? 1 : 0);
            }
        }

        int distance;
        int index = FindClosestIndex(VersionCodes, bits, out distance);
        if (distance <= 3)
        {
            return index + 7;
        }

        bits = 0;
        for (int column = 2; column >= -3; column--)
        {
            for (int row = -5; row >= -7; row--)
            {
                bits = (bits << 1) | (IsDark(analyzer, candidate.BottomLeftCenter, candidate.BottomLeftMark, column, row) ? 1 : 0);
            }
        }

        index = FindClosestIndex(VersionCodes, bits, out distance);
        return distance <= 3 ? index + 7 : -1;
    }

    private static bool IsDark(BitmapAnalyzer analyzer, FloatPoint center, GridCell finder, int column, int row)
    {
        FloatPoint point = center + finder.StepVectorX * column + finder.StepVectorY * row;
        return analyzer.IsInside(point) && analyzer.IsBelowThreshold(point, 0f);
    }

    /// <summary>
    /// True when the bits from position on are a terminator: all zero up to its length (4 bits, or
    /// 3, 5, 7 and 9 for M1 to M4) or to the end of the stream.
    /// </summary>
    public static bool IsTerminator(System.Collections.BitArray bits, int position, int version)
    {
        int length = version > 40 ? 3 + 2 * (version - 41) : 4;
        for (int i = position; i < bits.Length && i < position + length; i++)
        {
            if (bits[i])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads count bits, most significant first, and moves position past them; bits past the end
    /// read as zero.
    /// </summary>
    public static int ReadBits(System.Collections.BitArray bits, ref int position, int count)
    {
        int value = 0;
        for (int i = 0; i < count; i++)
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

    /// <summary>
    /// The encoding of an ECI designator, from the assignment number at the end of its text, or
    /// null when the number names no character set.
    /// </summary>
    public static System.Text.Encoding GetEciEncoding(string designator)
    {
        int end = designator.Length;
        int start = end;
        while (start > 0 && char.IsDigit(designator[start - 1]))
        {
            start--;
        }

        int number;
        if (start == end || !int.TryParse(designator.Substring(start), out number))
        {
            return null;
        }

        int codePage;
        switch (number)
        {
            case 0:
            case 2:
                codePage = 437;
                break;
            case 1:
            case 3:
                codePage = 28591;
                break;
            case 20:
                codePage = 932;
                break;
            case 21:
                codePage = 1250;
                break;
            case 22:
                codePage = 1251;
                break;
            case 23:
                codePage = 1252;
                break;
            case 24:
                codePage = 1256;
                break;
            case 25:
                codePage = 1201;
                break;
            case 26:
                codePage = 65001;
                break;
            case 27:
            case 170:
                codePage = 20127;
                break;
            case 28:
                codePage = 950;
                break;
            case 29:
                codePage = 936;
                break;
            case 30:
                codePage = 949;
                break;
            default:
                // ECI 4 to 18 are ISO-8859-2 to -16; 14 would be the -12 that was never made.
                if (number >= 4 && number <= 18 && number != 14)
                {
                    codePage = 28588 + number;
                    break;
                }

                return null;
        }

        try
        {
            return System.Text.Encoding.GetEncoding(codePage);
        }
        catch (System.Exception)
        {
            return null;
        }
    }
}
