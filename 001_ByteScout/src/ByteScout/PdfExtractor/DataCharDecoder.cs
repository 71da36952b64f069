/*
 * Supplies the character and finder decoding that the row readers below share. The constructor
 * sets five-run finders, eight-run characters and a forward-only scan, and installs two solvers.
 * FindCandidates screens a five-run window by a width ratio and, when it fits, asks the
 * sequence-table solver for finder values. InnerPatternLookup turns a character's runs into a
 * number, using group parameters chosen by its widest odd run. CheckChecksum is the test that
 * ComputeBestMatch applies to each combination of candidates it tries.
 */
using System;

namespace Bytescout.PdfExtractor
{

    internal abstract class DataCharDecoder : ReaderBase
    {
        private const float MinFinderRatio = 0.7916667f;
        private const float MaxFinderRatio = 0.89285713f;
        private const int WeightRows = 4;
        private const int FinderElementCount = 5;
        /// <summary>
        /// Four rows of eight multipliers used by CheckChecksum: the row picks the candidate and
        /// the column picks the codeword.
        /// </summary>
        private int[][] weights = new int[][]{new int[]{1, 3, 9, 27, 2, 6, 18, 54}, new int[]{4, 12, 36, 29, 8, 24, 72, 58}, new int[]{16, 48, 65, 37, 32, 17, 51, 74}, new int[]{64, 34, 23, 69, 49, 68, 46, 59}};


        public DataCharDecoder(IMatcher matcher) : base(matcher)
        {
            // Rows are scanned forward only, unless a subclass turns the reversed pass on later.
            this.HasSecondPass = false;
            this.ElementCount = FinderElementCount;
            this.ModulesPerElement = 8;
            this.OddDecoder = new DataCharDecoder.InnerPatternLookup();
            this.EvenDecoder = new DataCharDecoder.SequenceLookupDecoder();
        }
        protected override System.Collections.ArrayList FindCandidates(int[] widths, Pair kind)
        {
            // For Left, inner is runs 1+2 and outer is runs 3+4; Right mirrors this with runs 3+2
            // and 1+0, so one end run is left out of the ratio. Example: Left widths {2,5,6,1,1}
            // give inner 11 and total 13, so the ratio is 0.846, which is inside the inclusive
            // range.
            int inner, outer;
            if (kind == Pair.Left) {
                inner = widths[1] + widths[2];
                outer = widths[3] + widths[4];
            } else {
                inner = widths[3] + widths[2];
                outer = widths[1] + widths[0];
            }
            int total = inner + outer;
            // When every measured run is zero the ratio would divide by zero, so no candidates are
            // returned.
            if (total == 0) {
                return (new System.Collections.ArrayList(0));
            }
            float ratio = inner / (float)total;
            if (MinFinderRatio <= ratio && ratio <= MaxFinderRatio) {
                // Right-hand finders are reversed into Left order before lookup. The array is
                // cloned first so the caller's widths are not changed.
                if (kind == Pair.Right) {
                    widths = (int[])widths.Clone();
                    int swap;
                    swap = widths[0];
                    widths[0] = widths[4];
                    widths[4] = swap;
                    swap = widths[1];
                    widths[1] = widths[3];
                    widths[3] = swap;
                }
                System.Collections.ArrayList solutions;
                // Finder values come from the sequence-table solver at 15 modules. A ratio outside
                // the range and an empty solver result both give an empty list, never null.
                solutions = this.EvenDecoder.FindSolutions(widths, 15, Bucket.Encode, PreferStrict);
                if (solutions.Count <= 0) {
                    return (new System.Collections.ArrayList(0));
                }
                return (solutions);
            }
            return (new System.Collections.ArrayList(0));
        }
        protected override bool CheckChecksum(ScoredCandidate[] chosen, int firstCount)
        {
            int checksum = 0;
            int value, group;
            // The weighted sum covers eight codewords in each of the first four candidates, so
            // chosen must hold at least six entries.
            for (int g = 0;g < 4;g++) {
                for (int h = 0;h < 8;h++) {
                    int sum;
                    sum = (checksum + chosen[g].Codewords[h] * weights[g][h]);
                    checksum = sum;
                }
            }
            checksum = checksum % 79;
            value = checksum;
            // The remainder 0..78 is spread over 0..80 with 8 and 72 skipped: 8 becomes 9, 71
            // becomes 72 and then 73, and 78 becomes 80. Example: remainder 10 becomes 11, which
            // gives first 1 and group 2, so chosen[4].Flag must be 1 and chosen[5].Flag must be 2.
            if (value >= 8) {
                value++;
            }
            if (value >= 72) {
                value++;
            }
            int first = value / 9;
            group = value % 9;
            if (first != chosen[4].Flag) {
                return false;
            }
            return group == chosen[5].Flag;
        }


        private class SequenceLookupDecoder : SolverBase
        {
            /// <summary>
            /// Lookup table for finder values. A value is the index of its entry, so the order of
            /// entries matters.
            /// </summary>
            private static readonly string[] sequences = new string[]{"녰껳끣럇킣壡宎晃", "녰꺥꾣啇橞戡奦㝣", "녰껾꾣啇橞戡奦㒞", "녰꾢꿣址奕儡嫪㍛䞚", "녰껳꾣啇眖晣兣夳搚", "녰꺥꿣址倥帣屣懳扚", "녰꾢꾣址奕儡嫪㭫㊖", "녰껿꿣址健儥嫣慦㊛㢔", "녰꾢꿣址焕常尡慦㭫㪖"};

            public override int Search(int[] widths, int modules, Bucket bucket)
            {
                // The key joins the decimal text of the first three widths with no separator.
                // Array.IndexOf returns -1 when no entry matches, and the remaining widths,
                // modules and bucket are ignored.
                string key = widths[0].ToString() + widths[1].ToString() + widths[2].ToString();
                return System.Array.IndexOf(sequences, key);
            }
        }

        private class InnerPatternLookup : SolverBase
        {
            public override int Search(int[] widths, int modules, Bucket bucket)
            {
                // Odd and even runs are split apart and the group is chosen by the widest odd run.
                // The two combination counts are then joined, with the odd value as the major part
                // at 16 modules and the even value at 15. Example: 16 modules with widest odd run
                // 8 give oddTotal 34 and offset 961, so oddValue 2 and evenValue 5 yield
                // 2*34+5+961 = 1034.
                int oddWidest;
                int[] oddWidths = this.SplitOdd(widths, out oddWidest);
                int evenWidest;
                int[] evenWidths = this.SplitEven(widths, out evenWidest);
                int oddMax, evenMax, offset, evenTotal, oddTotal;
                bool found = this.GetGroupParameters(oddWidest, modules, out oddMax, out evenMax, out offset, out evenTotal, out oddTotal);
                if (!found) {
                    return (-1);
                }
                // The last argument is true only for the half that bucket names.
                int oddValue = this.CountCombinations(oddWidths, 4, oddMax, bucket == Bucket.Odd);
                int evenValue = this.CountCombinations(evenWidths, 4, evenMax, bucket == Bucket.Even);
                int result = -1;
                if (modules == 16) {
                    result = oddValue * oddTotal + evenValue + offset;
                } else {
                    if (modules == 15) {
                        result = evenValue * evenTotal + oddValue + offset;
                    }
                }
                return (result);
            }

            private bool GetGroupParameters(int oddWidest, int modules, out int oddMax, out int evenMax, out int offset, out int evenTotal, out int oddTotal)
            {
                // Every output starts at -1. Offset 0 is a valid value, so offset staying at -1 is
                // what marks an unlisted case.
                oddMax = evenMax = offset = evenTotal = oddTotal = (-1);
                // At 16 modules the widest odd run may be 4, 6, 8, 10 or 12; at 15 modules it may
                // be 5, 7, 9 or 11; any other module count fails.
                if (modules == 16) {
                    switch (oddWidest) {
                        case 4:
                            oddMax = 1;
                            evenMax = 8;
                            offset = 2715;
                            evenTotal = 1;
                            oddTotal = 126;
                            break;
                        case 6:
                            oddMax = 3;
                            evenMax = 6;
                            offset = 2015;
                            evenTotal = 10;
                            oddTotal = 70;
                            break;
                        case 8:
                            oddMax = 4;
                            evenMax = 5;
                            offset = 961;
                            evenTotal = 31;
                            oddTotal = 34;
                            break;
                        case 10:
                            oddMax = 6;
                            evenMax = 3;
                            offset = 161;
                            evenTotal = 80;
                            oddTotal = 10;
                            break;
                        case 12:
                            oddMax = 8;
                            evenMax = 1;
                            offset = 0;
                            evenTotal = 161;
                            oddTotal = 1;
                            break;
                    }
                } else {
                    if (modules == 15) {
                        switch (oddWidest) {
                            case 5:
                                oddMax = 2;
                                evenMax = 7;
                                offset = 0;
                                evenTotal = 4;
                                oddTotal = 84;
                                break;
                            case 7:
                                oddMax = 4;
                                evenMax = 5;
                                offset = 336;
                                evenTotal = 20;
                                oddTotal = 35;
                                break;
                            case 9:
                                oddMax = 6;
                                evenMax = 3;
                                offset = 1036;
                                evenTotal = 48;
                                oddTotal = 10;
                                break;
                            case 11:
                                oddMax = 8;
                                evenMax = 1;
                                offset = 1516;
                                evenTotal = 81;
                                oddTotal = 1;
                                break;
                        }
                    }
                }
                return offset != -1;
            }
        }
    }
}
