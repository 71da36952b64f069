using System;
using System.Collections;

namespace Bytescout.PdfExtractor
{
    /// <summary>
    /// Base of the GS1 DataBar Expanded row readers. A symbol is a run of pairs: a data character
    /// of 17 modules left of a finder of 15 modules and (but in the last pair, maybe) one right of
    /// it. The first character is the check character: 211 times (characters - 4) plus the
    /// weighted sum of the others modulo 211. The finders name their places: FinderSequences holds the finder
    /// sequence for each symbol size. The data characters hold 12 bits each, and the general
    /// purpose decoding of those bits into element strings is handed on to ZXing.Net.
    /// </summary>
    internal abstract class RowDecoderCore : ReaderBase
    {
        private const int FinderModules = 15;
        private const float MaxFinderVariance = 0.2f;
        private const float MaxElementVariance = 0.45f;

        /// <summary>
        /// The finders A to F, element widths in modules as read from the side they face.
        /// </summary>
        private static readonly int[][] FinderPatterns = new int[][] {
            new int[] {1, 8, 4, 1, 1}, new int[] {3, 6, 4, 1, 1}, new int[] {3, 4, 6, 1, 1},
            new int[] {3, 2, 8, 1, 1}, new int[] {2, 6, 5, 1, 1}, new int[] {2, 2, 9, 1, 1} };

        /// <summary>
        /// The finder sequence (0 for A to 5 for F) of a symbol of size characters, at
        /// (size - 3) / 2: two finders for 4 characters up to eleven for 21 and 22.
        /// </summary>
        internal static readonly int[][] FinderSequences = new int[][] {
            new int[] {0, 0},
            new int[] {0, 1, 1},
            new int[] {0, 2, 1, 3},
            new int[] {0, 4, 1, 3, 2},
            new int[] {0, 4, 1, 3, 3, 5},
            new int[] {0, 4, 1, 3, 4, 5, 5},
            new int[] {0, 0, 1, 1, 2, 2, 3, 3},
            new int[] {0, 0, 1, 1, 2, 2, 3, 4, 4},
            new int[] {0, 0, 1, 1, 2, 2, 3, 4, 5, 5},
            new int[] {0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5} };

        /// <summary>
        /// Checksum weights: row r, element e weighs 3 to the power 8 r + e, modulo 211.
        /// </summary>
        private static readonly int[][] Weights = BuildWeights();

        protected RowDecoderCore(IMatcher matcher) : base(matcher)
        {
            this.HasSecondPass = false;
            this.ElementCount = 5;
            this.ModulesPerElement = 8;
            this.tableKind = Pair.Left;
            this.SearchForBlack = false;
            this.WideSearch = false;
            this.OddDecoder = new CharacterLookup();
        }

        private static int[][] BuildWeights()
        {
            int[][] weights = new int[23][];
            int power = 1;
            for (int row = 0; row < weights.Length; row++)
            {
                weights[row] = new int[8];
                for (int element = 0; element < 8; element++)
                {
                    weights[row][element] = power;
                    power = power * 3 % 211;
                }
            }
            return weights;
        }

        /// <summary>
        /// The finders the five runs may be, as candidates whose Flag is the finder (0 for A) and
        /// whose Score is how far the runs are from it; none when no finder is close enough.
        /// </summary>
        protected override ArrayList FindCandidates(int[] widths, Pair kind)
        {
            ArrayList candidates = new ArrayList();
            for (int value = 0; value < FinderPatterns.Length; value++)
            {
                double variance = DecoderBase.PatternMatchVariance(widths, FinderPatterns[value], MaxElementVariance);
                if (variance < MaxFinderVariance)
                    candidates.Add(new ScoredCandidate((int[])FinderPatterns[value].Clone(), (int[])widths.Clone(), value, (float)variance));
            }
            candidates.Sort();
            return candidates;
        }

        /// <summary>
        /// True when the check character (chosen[0]) matches the other characters of chosen[0 ..
        /// firstCount - 1]. Each character's element widths weigh by the row that its finder, its
        /// pair's place and its side give; the finders come from the sequence for the symbol size.
        /// </summary>
        protected override bool CheckChecksum(ScoredCandidate[] chosen, int firstCount)
        {
            int size = chosen[0].Flag / 211 + 4;
            if (size != firstCount || size < 4 || size > 22)
                return false;
            int[] finders = FinderSequences[(size - 3) / 2];
            int checksum = 0;
            for (int index = 1; index < firstCount; index++)
            {
                int pair = index / 2;
                bool left = index % 2 == 0;
                int row = 4 * finders[pair] + (pair % 2 == 0 ? 0 : 2) + (left ? 0 : 1) - 1;
                int[] modules = chosen[index].Codewords;
                for (int element = 0; element < modules.Length && element < 8; element++)
                {
                    checksum += modules[element] * Weights[row][element];
                }
            }
            return 211 * (size - 4) + checksum % 211 == chosen[0].Flag;
        }

        /// <summary>
        /// The text of count characters, the chosen solution of each at indices: the data
        /// characters (all but the first, the check character) give 12 bits each, high bit first,
        /// and ZXing.Net reads the element strings from them. Null when it cannot.
        /// </summary>
        protected string DecodeText(ArrayList[] characters, int count, int[] indices)
        {
            if (count < 2)
                return null;
            ZXing.Common.BitArray bits = new ZXing.Common.BitArray(12 * (count - 1));
            int position = 0;
            for (int index = 1; index < count; index++)
            {
                int value = ((ScoredCandidate)characters[index][indices[index]]).Flag;
                for (int bit = 11; bit >= 0; bit--)
                {
                    if ((value & (1 << bit)) != 0)
                        bits[position] = true;
                    position++;
                }
            }
            return ZXing.OneD.RSS.Expanded.Decoders.AbstractExpandedDecoder.createDecoder(bits).parseInformation();
        }

        /// <summary>
        /// Value of a 17 module data character from its element widths in modules: the odd
        /// elements' total picks the group, and the widths within the group give the value.
        /// </summary>
        private class CharacterLookup : SolverBase
        {
            private static readonly int[] OddWidest = new int[] {7, 5, 4, 3, 1};
            private static readonly int[] EvenTotal = new int[] {4, 20, 52, 104, 204};
            private static readonly int[] GroupStart = new int[] {0, 348, 1388, 2948, 3988};

            public override int Search(int[] widths, int modules, Bucket bucket)
            {
                if (modules != 17)
                    return -1;
                int oddSum;
                int[] oddWidths = this.SplitOdd(widths, out oddSum);
                int evenSum;
                int[] evenWidths = this.SplitEven(widths, out evenSum);
                if (oddSum % 2 != 0 || oddSum < 4 || oddSum > 12)
                    return -1;
                int group = (13 - oddSum) / 2;
                int oddValue = this.CountCombinations(oddWidths, 4, OddWidest[group], true);
                int evenValue = this.CountCombinations(evenWidths, 4, 9 - OddWidest[group], false);
                return oddValue * EvenTotal[group] + evenValue + GroupStart[group];
            }
        }
    }
}
