/*
 * Holds one symbol's module grid and turns it into format settings, raw codewords and a block
 * layout. The caller fills Modules with dark cells, then calls TryDecodeFormat to pick the
 * error-correction level, mask pattern and codeword counts. Next comes ReadCodewords, which
 * unmasks the grid, marks function-pattern cells and pulls bits in ModuleCursor order, and finally
 * SplitBlocks, which gives each block's data and error-correction counts. Versions above 40 form
 * an extended family with a smaller grid, a separate format encoding, a 2-bit mask and no
 * alignment or version-info areas. All lookup tables come from BitReader.
 */
using System;

namespace ByteScout.Q2
{
    internal class SymbolGrid
    {
        public readonly bool IsExtended;

        public readonly int Version;

        public readonly int Dimension;

        public readonly int CodewordCount;

        /// <summary>
        /// Both counts are set by TryDecodeFormat, and DataCodewordCount is CodewordCount minus
        /// ErrorCorrectionCount.
        /// </summary>
        public int ErrorCorrectionCount;

        public int DataCodewordCount;

        public readonly GridPoint[,] AlignmentGrid;

        public readonly int[] AlignmentCoords;

        public readonly bool[][] Modules;

        public readonly bool[][] UnmaskedModules;

        public readonly int[] Codewords;

        private readonly bool[][] functionPattern;

        public FloatPoint[][] SamplePoints;

        public float[][] ModuleValues;

        public float[][] ModuleWeights;

        public Selection EccLevel;

        public byte MaskPattern;

        /// <summary>
        /// Set only when the bit-reversed format read matches better, and never cleared afterwards.
        /// </summary>
        public bool DecodeFailed { get; private set; }

        public SymbolGrid(int version)
        {
            this.Version = version;
            this.IsExtended = (this.Version > 40);
            // Standard grids grow by 4 per version (1 gives 21, 40 gives 177), extended ones by 2
            // from 11 (41 gives 11, 43 gives 15).
            this.Dimension = (this.IsExtended ? (9 + (this.Version - 40) * 2) : (17 + 4 * this.Version));
            // BitReader tables are indexed by Version - 1, with the extended versions continuing
            // after entry 39.
            this.CodewordCount = BitReader.CodewordCounts[this.Version - 1];
            this.Codewords = new int[this.CodewordCount];
            bool isStandard = !this.IsExtended;
            // AlignmentGrid[i, j] takes X from coordinate j and Y from coordinate i; extended
            // grids leave both alignment fields null.
            if (isStandard)
            {
                this.AlignmentCoords = BitReader.AlignmentPatternCenters[this.Version - 1];
                int count = this.AlignmentCoords.Length;
                this.AlignmentGrid = new GridPoint[count, count];
                for (int i = 0; i < count; i++)
                {
                    for (int j = 0; j < count; j++)
                    {
                        this.AlignmentGrid[i, j] = new GridPoint(this.AlignmentCoords[j], this.AlignmentCoords[i]);
                    }
                }
            }
            // All three grids are square and indexed [Y][X].
            this.Modules = new bool[this.Dimension][];
            this.UnmaskedModules = new bool[this.Dimension][];
            this.functionPattern = new bool[this.Dimension][];
            for (int k = 0; k < this.Dimension; k++)
            {
                this.Modules[k] = new bool[this.Dimension];
                this.UnmaskedModules[k] = new bool[this.Dimension];
                this.functionPattern[k] = new bool[this.Dimension];
            }
        }

        public bool TryDecodeFormat()
        {
            int distance;
            short format = this.ReadFormatBits(false, out distance);
            int mirroredDistance;
            this.ReadFormatBits(true, out mirroredDistance);
            // If the reversed read is strictly closer to a valid code and within 3 bits, the grid
            // is flagged DecodeFailed and rejected.
            bool isMirrored = mirroredDistance < distance && mirroredDistance <= 3;
            if (isMirrored)
            {
                this.DecodeFailed = true;
                return false;
            }
            // Zero is what ReadFormatBits returns when no copy lies within 3 bits of a valid code.
            bool isEmpty = format == 0;
            if (isEmpty)
            {
                return false;
            }
            if (!this.IsExtended)
            {
                // After the XOR and dropping the low 10 bits, 5 bits remain: the top 2 pick the
                // level and the low 3 the mask, so 0b01101 gives level index 1 and mask 5.
                format ^= 21522;
                format >>= 10;
                this.EccLevel = BitReader.EccLevels[format >> 3];
                this.MaskPattern = (byte)(format & 7);
            }
            else
            {
                // The extended word splits 3 + 2 instead: 0b01110 gives level index 3 and mask 2.
                format ^= 17477;
                format >>= 10;
                this.EccLevel = BitReader.ExtendedEccLevels[format >> 2];
                this.MaskPattern = (byte)(format & 3);
            }
            // DetectionOnly is accepted only for version 41, which then has 2 error-correction
            // codewords; otherwise the table gives the count, and a negative entry rejects that
            // version and level.
            bool isUnsupported = this.Version != 41 && this.EccLevel == Selection.DetectionOnly;
            if (isUnsupported)
            {
                return false;
            }
            this.ErrorCorrectionCount = ((this.EccLevel == Selection.DetectionOnly) ? 2 : BitReader.EccCodewordCounts[this.Version - 1][(int)this.EccLevel]);
            bool isInvalid = this.ErrorCorrectionCount < 0;
            if (isInvalid)
            {
                return false;
            }
            this.DataCodewordCount = this.CodewordCount - this.ErrorCorrectionCount;
            return true;
        }

        private short ReadFormatBits(bool reversed, out int distance)
        {
            GridPoint[] positions = (this.Version <= 40) ? BitReader.FormatPositions : BitReader.ExtendedFormatPositions;
            int[] codes = (this.Version <= 40) ? BitReader.FormatCodes : BitReader.ExtendedFormatCodes;
            // The 15 read bits are snapped to the nearest valid code with its bit distance; beyond
            // 3 bits standard grids retry on the second copy, while extended grids return the
            // nearest code whatever the distance.
            int bits = this.ReadFormatWord(positions, reversed);
            bits = codes[BitReader.FindClosestIndex(codes, bits, out distance)];
            bool tryCopy = distance > 3 && this.Version <= 40;
            if (tryCopy)
            {
                // The second copy runs along row 8 from the right edge for 8 cells, then down
                // column 8 over the bottom 7 rows; at dimension 21 that is X 20..13 on row 8, then
                // Y 14..20.
                positions = new GridPoint[15];
                for (int i = 0; i < 8; i++)
                {
                    positions[i] = new GridPoint(this.Dimension - 1 - i, 8);
                }
                for (int j = 0; j < 7; j++)
                {
                    positions[j + 8] = new GridPoint(8, this.Dimension - 7 + j);
                }
                bits = this.ReadFormatWord(positions, reversed);
                bits = codes[BitReader.FindClosestIndex(codes, bits, out distance)];
                bool tooFar = distance > 3;
                if (tooFar)
                {
                    return 0;
                }
            }
            return (short)bits;
        }

        private int ReadFormatWord(GridPoint[] positions, bool reversed)
        {
            int result = 0;
            int j = 0;
            while (j < 15)
            {
                // Bit j comes from positions[j], or from positions[14 - j] when reversed, so the
                // reversed word holds the same 15 bits in opposite order.
                int index = reversed ? (14 - j) : j;
                GridPoint point = positions[index];
                bool isDark = this.Modules[point.Y][point.X];
                if (isDark)
                {
                    result |= 1 << j;
                }
                j++;
            }
            return result;
        }

        private void Unmask()
        {
            bool isExtended = this.IsExtended;
            ProgressCallback2 mask;
            if (isExtended)
            {
                mask = BitReader.ExtendedMaskFunctions[MaskPattern];
            }
            else
            {
                mask = BitReader.MaskFunctions[MaskPattern];
            }
            // The mask function takes column then row; every cell is flipped, including
            // function-pattern cells, which the cursor skips later.
            for (int i = 0; i < this.Dimension; i++)
            {
                for (int j = 0; j < this.Dimension; j++)
                {
                    this.UnmaskedModules[i][j] = (this.Modules[i][j] ^ mask(j, i));
                }
            }
        }

        public void ReadCodewords()
        {
            // Bits are OR-ed into the codewords, so they must start at zero on each call.
            Array.Clear(this.Codewords, 0, this.Codewords.Length);
            // MaskPattern and EccLevel must already be set by TryDecodeFormat, and function cells
            // must be marked before the cursor, which skips them, is created.
            this.Unmask();
            this.MarkFunctionPatterns();
            ModuleCursor cursor = new ModuleCursor(this.Dimension, this.functionPattern, this.IsExtended);
            for (int i = 0; i < this.CodewordCount; i++)
            {
                int lowestBit = 0;
                // These codewords hold only 4 bits: they fill bits 7..4 and leave the low nibble
                // zero, e.g. codeword 2 of version 41.
                bool isShortCodeword = (this.Version == 41 && i == 2)
                    || (this.Version == 43 && this.EccLevel == Selection.Low && i == 10)
                    || (this.Version == 43 && this.EccLevel == Selection.Medium && i == 8);
                if (isShortCodeword)
                {
                    lowestBit = 4;
                }
                // Bits are taken most significant first, one module per bit in cursor order.
                for (int j = 7; j >= lowestBit; j--)
                {
                    GridPoint point = cursor.NextModule();
                    bool isDark = this.UnmaskedModules[point.Y][point.X];
                    if (isDark)
                    {
                        this.Codewords[i] |= 1 << j;
                    }
                }
            }
        }

        private void MarkFunctionPatterns()
        {
            // The top-left 9×9 block (rows and columns 0..8) is marked in every grid; extended
            // grids add all of row 0 and column 0 and stop there.
            for (int i = 0; i <= 8; i++)
            {
                for (int j = 0; j <= 8; j++)
                {
                    this.functionPattern[i][j] = true;
                }
            }
            bool isExtended = this.IsExtended;
            if (isExtended)
            {
                for (int k = 0; k < this.Dimension; k++)
                {
                    this.functionPattern[0][k] = true;
                    this.functionPattern[k][0] = true;
                }
                return;
            }
            // Standard grids mark a 9×8 area at the top-right and, by swapping the indices, its
            // transpose at the bottom-left.
            for (int row = 0; row <= 8; row++)
            {
                for (int col = this.Dimension - 8; col < this.Dimension; col++)
                {
                    this.functionPattern[row][col] = true;
                    this.functionPattern[col][row] = true;
                }
            }
            // Above version 6, rows 0..5 by columns Dimension-11..Dimension-9 are marked, together
            // with the transposed area.
            bool hasVersionInfo = this.Version > 6;
            if (hasVersionInfo)
            {
                for (int row = 0; row <= 5; row++)
                {
                    for (int col = this.Dimension - 11; col < this.Dimension - 8; col++)
                    {
                        this.functionPattern[row][col] = true;
                        this.functionPattern[col][row] = true;
                    }
                }
            }
            // Row 6 and column 6 are marked between the corner blocks, from index 8 to
            // Dimension-9.
            for (int t = 8; t < this.Dimension - 8; t++)
            {
                this.functionPattern[6][t] = true;
                this.functionPattern[t][6] = true;
            }
            int length = this.AlignmentGrid.GetLength(0);
            for (int gridRow = 0; gridRow < length; gridRow++)
            {
                for (int gridCol = 0; gridCol < length; gridCol++)
                {
                    // The grid corners that fall on the top-left, bottom-left and top-right corner
                    // blocks are skipped; each other center marks a 5×5 square around it.
                    bool overlapsFinder = (gridCol == 0 && gridRow == 0) || (gridCol == 0 && gridRow == length - 1) || (gridRow == 0 && gridCol == length - 1);
                    if (!overlapsFinder)
                    {
                        GridPoint center = this.AlignmentGrid[gridRow, gridCol];
                        for (int y = center.Y - 2; y <= center.Y + 2; y++)
                        {
                            for (int x = center.X - 2; x <= center.X + 2; x++)
                            {
                                this.functionPattern[y][x] = true;
                            }
                        }
                    }
                }
            }
        }

        public int[][] SplitBlocks()
        {
            // Version 41 is one block of 3 data and 2 error-correction codewords, whatever the
            // level.
            if (this.Version == 41)
            {
                return new int[][]
                {
                    new int[]
                    {
                        3,
                        2
                    }
                };
            }
            // Each returned pair is {data codewords, error-correction codewords}; the block count
            // is looked up by version and level.
            int blockCount = BitReader.BlockCounts[this.Version - 1][(int)this.EccLevel];
            if (blockCount == 1)
            {
                return new int[][]
                {
                    new int[]
                    {
                        this.DataCodewordCount,
                        this.ErrorCorrectionCount
                    }
                };
            }
            int[][] blocks = new int[blockCount][];
            // Leftover data codewords go one each to the last blocks, and every block gets
            // ErrorCorrectionCount / blockCount. E.g. 4 blocks, 46 data and 52 error-correction
            // codewords: 46 % 4 = 2 long blocks, giving {11,13}, {11,13}, {12,13}, {12,13}.
            int longBlockCount = this.DataCodewordCount % blockCount;
            int shortBlockCount = blockCount - longBlockCount;
            int eccPerBlock = this.ErrorCorrectionCount / blockCount;
            int dataPerBlock = this.DataCodewordCount / blockCount;
            for (int i = 0; i < shortBlockCount; i++)
            {
                blocks[i] = new int[]
                {
                    dataPerBlock,
                    eccPerBlock
                };
            }
            dataPerBlock++;
            for (int i = shortBlockCount; i < blockCount; i++)
            {
                blocks[i] = new int[]
                {
                    dataPerBlock,
                    eccPerBlock
                };
            }
            return blocks;
        }
    }
}
