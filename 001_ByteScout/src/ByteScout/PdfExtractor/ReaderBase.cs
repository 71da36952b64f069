/*
 * Drives row-by-row decoding of a pattern made of finder windows with characters around them.
 * DecodeRow lets subclasses reset state, scans the row forward and, when HasSecondPass is set,
 * scans the reversed row as well, then merges the results. ScanRow measures alternating runs; each
 * time ElementCount runs are gathered it asks the subclass for finder candidates and, if there are
 * any, for a full decode around them. It keeps a decode only if it passes IsConfident.
 * ComputeBestMatch picks one candidate per list so that the subclass's CheckChecksum passes.
 */
using System;
using System.Collections;

namespace Bytescout.PdfExtractor
{
    internal abstract class ReaderBase : DecoderBase
    {
        protected bool HasSecondPass;
        /// <summary>
        /// True only while the reversed row is being scanned. Subclasses use it to mirror
        /// coordinates back.
        /// </summary>
        protected bool IsSecondPass;
        protected Pair tableKind;
        protected bool SearchForBlack;
        protected int ElementCount;
        protected SolverBase OddDecoder;
        protected SolverBase EvenDecoder;
        public const float MinConfidence = 0.9f;
        protected bool WideSearch;
        protected int MinStartIndex;
        protected int MaxEndIndex;
        protected int SearchOffset;
        protected int ModulesPerElement;
        protected bool PreferStrict;
        private const int MaxIterations = 1000;

        public ReaderBase(IMatcher matcher) : base(matcher) { this.PreferStrict = true; }

        public override DecodeResult[] DecodeRow(int row, BitRow bits)
        {
            // UpdateState runs before any scan so a subclass can reset itself at row 0.
            // HasSecondPass is read after the first scan, so a subclass that sets it during that
            // scan gets the reversed pass on the same row.
            UpdateState(row);
            IsSecondPass = false;
            DecodeResult[] first, second = null;
            first = ScanRow(row, bits);
            if (this.HasSecondPass) {
                BitRow reversed;
                reversed = bits.Reverse();
                this.IsSecondPass = true;
                second = ScanRow(row, reversed);
            }
            // Either scan may return null. Otherwise the results are concatenated, forward ones
            // first.
            if (first == null)
                return second;
            if (second == null)
                return first;
            DecodeResult[] merged = new DecodeResult[first.Length + second.Length];
            int index = 0;
            foreach (DecodeResult result in first) {
                merged[index++] = result;
            }
            foreach (DecodeResult result in second) {
                merged[index++] = result;
            }
            return merged;
        }
        protected abstract System.Collections.ArrayList FindCandidates(int[] widths, Pair kind);

        public bool IsConfident(DecodeResult result)
        {
            return (result.Confidence > 0.9f);
        }

        private DecodeResult[] ScanRow(int row, BitRow bits)
        {
            int start, end, count, run;
            int[] widths;
            int patternStart; bool color;
            start = 0;
            end = bits.Length;
            // With WideSearch, the range grows by one pixel on each side for every ten rows past
            // SearchOffset. Example: row 50, SearchOffset 20 and MinStartIndex 100 give margin 3
            // and start 97; both ends are clamped to the row.
            if (this.WideSearch) {
                int margin = (row - SearchOffset) / 10;
                start = (this.MinStartIndex - margin);
                if (start < 0)
                    start = 0;
                end = (this.MaxEndIndex + margin);
                if (end > bits.Length)
                    end = bits.Length;
            }
            // Skips to the first pixel equal to SearchForBlack. From here on, color holds the
            // value that ends the current run.
            while (start < end && bits[start] ^ SearchForBlack)
                start++;
            count = 0;
            run = 0;
            widths = new int[this.ElementCount];
            patternStart = start;
            color = !SearchForBlack;
            int position;
            for (position = start; position < end; position++) {
                if (bits[position] != color) {
                    run++;
                } else {
                    // position is the pixel that ends the last run, so DecodeRegion receives the
                    // window from patternStart to position, with the end exclusive.
                    widths[count++] = run;
                    if (count == this.ElementCount) {
                        System.Collections.ArrayList candidates = this.FindCandidates(widths, this.tableKind);
                        if (candidates.Count > 0) {
                            DecodeResult result = this.DecodeRegion(row, bits, patternStart, position, candidates);
                            if (result != null && this.IsConfident(result)) {
                                result.Kind = this.GetIterator();
                                return new DecodeResult[] {result};
                            }
                        }
                        // After a miss, count drops by two, so the next check waits for two more
                        // runs and the window keeps starting on the same color.
                        this.ShiftCounters(ref patternStart, widths);
                        count -= 2;
                    }
                    run = 1;
                    color = !color;
                }
            }
            return (null);
        }
        protected abstract DecodeResult DecodeRegion(int row, BitRow bits, int start, int end, System.Collections.ArrayList candidates);

        protected virtual void UpdateState(int row)
        {
        }

        protected string BuildLookupKey(string value)
        {
            // Pads value on the left with zeros to thirteen characters, or keeps its last thirteen
            // if it is longer. Example: "12345" becomes "0000000012345", and the key returned is
            // thirteen more zeros, then that string, then its check digit.
            value = ("0000000000000" + value).Substring(value.Length);
            int check = ElementParser.ComputeCheckDigit(value);
            return ("0000000000000" + value + check.ToString());
        }

        protected int[] ReadRunWidths(BitRow bits, ref int position, int count, bool forward, bool inOrder)
        {
            int[] widths = new int[count];
            int index = 0;
            int step = forward ? 1 : -1;
            // When reading backward, position is an exclusive end, so the first pixel read is the
            // one before it.
            if (!forward) {
                position--;
            }
            if (position < 0 || position >= bits.Length)
                return null;
            bool color = !bits[position];
            int run = 0;
            while (position >= 0 && position < bits.Length) {
                if (bits[position] != color) {
                    run++;
                } else {
                    // Widths are stored in scan order for forward in-order reads and for backward
                    // reversed reads, and back to front otherwise. A backward in-order read
                    // therefore still yields left-to-right widths.
                    if ((forward && inOrder) || (!forward && !inOrder)) {
                        widths[index++] = run;
                    } else {
                        widths[count - 1 - index++] = run;
                    }
                    // On success, position rests on the first pixel past the last run in the scan
                    // direction. If the row edge comes before count runs are complete, null is
                    // returned and position has still moved.
                    if (index == count)
                        break;
                    color = !color;
                    run = 1;
                }
                position = (position + step);
            }
            if (index != count)
                return null;
            return (widths);
        }
        protected int[] ComputeCost(System.Collections.ArrayList[] first, System.Collections.ArrayList[] second, out float cost)
        {
            return (this.ComputeBestMatch(first, first.Length, second, second.Length, out cost));
        }
        protected int[] ComputeBestMatch(System.Collections.ArrayList[] first, int firstCount, System.Collections.ArrayList[] second, int secondCount, out float cost)
        {
            // Picks one index per list, first lists before second lists, and tries tuples in order
            // of their largest index (level), so earlier candidates win. The search stops after
            // 1000 rounds and calls CheckTimeout each round. Example with two lists of two: (0,0),
            // then (0,1), (1,0), (1,1). Every list must be non-empty, because index 0 is read at
            // once.
            int total = firstCount + secondCount;
            int[] indices = new int[total];
            ScoredCandidate[] chosen = new ScoredCandidate[total];
            int maxCount = 0;
            int level, iterations, i;
            for (i = 0;i < firstCount;i++) {
                if (maxCount < first[i].Count) {
                    maxCount = first[i].Count;
                }
            }
            int j;
            for (j = 0;j < secondCount;j++) {
                if (maxCount < second[j].Count) {
                    maxCount = second[j].Count;
                }
            }
            int k;
            for (k = 0;k < indices.Length;k++) {
                indices[k] = 0;
            }
            level = 0;
            iterations = 0;
            while (level <= maxCount) {
                if (iterations++ >= 1000)
                    break;
                this.CheckTimeout();
                int w;
                for (w = 0;w < firstCount;w++) {
                    chosen[w] = (ScoredCandidate)first[w][indices[w]];
                }
                int x = 0;
                int y = firstCount;
                while (x < secondCount) {
                    chosen[y] = (ScoredCandidate)second[x][indices[y]];
                    x++;
                    y++;
                }
                // On a passing checksum, cost is the sum of the chosen scores, and the live index
                // array is returned.
                if (this.CheckChecksum(chosen, firstCount)) {
                    cost = 0;
                    for (int z = 0;z < total;z++) {
                        cost += chosen[z].Score;
                    }
                    return indices;
                } else {
                    bool advanced;
                    advanced = false;
                    // Odometer step from the last index: an index past its list's end or past
                    // level rolls to 0 and carries left. A step is kept only if some index equals
                    // level, so tuples from lower levels are not retried.
                    while (!advanced && level <= maxCount) {
                        this.CheckTimeout();
                        int position = indices.Length - 1;
                        while (position >= 0 && !advanced) {
                            indices[position]++;
                            int limit = position < firstCount ? first[position].Count : second[position - firstCount].Count;
                            if (indices[position] < limit && indices[position] <= level) {
                                advanced = true;
                            } else {
                                indices[position--] = 0;
                            }
                        }
                        // When a level is used up, the next one starts from all zeros with the
                        // last index at level-1, so the following step lifts that index to level.
                        if (!advanced) {
                            level++;
                            for (int m = 0;m < indices.Length;m++) {
                                indices[m] = 0;
                            }
                            indices[indices.Length - 1] = level - 1;
                        } else {
                            advanced = false;
                            for (int m = 0;m < indices.Length;m++) {
                                if (indices[m] == level) {
                                    advanced = true;
                                }
                            }
                        }
                    }
                }
            }
            cost = (-1);
            return (null);
        }

        protected int[] BuildRuns(System.Collections.ArrayList[] rows, int[] indices)
        {
            return (this.ExtractValues(rows, rows.Length, indices));
        }
        protected int[] ExtractValues(System.Collections.ArrayList[] rows, int count, int[] indices)
        {
            int[] values = new int[count];
            for (int i = 0;i < count;i++) {
                values[i] = ((ScoredCandidate)rows[i][indices[i]]).Flag;
            }
            return (values);
        }

        protected abstract bool CheckChecksum(ScoredCandidate[] chosen, int firstCount);
        public bool Strict {
            get
            {
                return (PreferStrict);
            }
            set
            {
                PreferStrict = value;
            }
        }
        public static float MaxSpread {
            get
            {
                return (MaxSpreadLimit);
            }
        }

        public static float MinRatio {
            get
            {
                return (MinRatioValue);
            }
        }
        protected static readonly float MaxSpreadLimit = 100f;
        protected static float MinRatioValue = 0.4f;
    }
}
