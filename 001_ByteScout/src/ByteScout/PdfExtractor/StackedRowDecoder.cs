/*
 * Decodes a symbol whose character pairs are stacked over several rows, keeping state between
 * calls. The first row that yields at least four characters, in an even count, builds candidate
 * paths. It also records the finder width, bounds and top row, turns on the reversed pass, and
 * returns nothing. Each later row is matched against the paths by its finder values. Once a path
 * holds its full character count, ComputeBestMatch, DecodeText and the score produce one result
 * that spans from the top row; Reset, run at row 0, clears all of this state.
 */
using System;
using System.Collections;

namespace Bytescout.PdfExtractor
{
    internal class StackedRowDecoder : RowDecoderCore
    {
        public StackedRowDecoder() : this(null)
        {
        }

        /// <summary>
        /// Width of the first finder window accepted. Later rows whose finder differs from it by
        /// more than a tenth are rejected; the value is -1 until a first row is accepted.
        /// </summary>
        private int rowWidth = -1;
        private int rowCount = -1;
        /// <summary>
        /// Null until a first row is accepted. If that row yields an empty list, no new symbol can
        /// start until Reset.
        /// </summary>
        private System.Collections.ArrayList paths;
        private int leftBound;
        private int rightBound;
        private int topRow;

        public StackedRowDecoder(IMatcher matcher) : base(matcher) {}

        public override Token GetIterator()
        {
            return Token.DataBarExpandedStacked;
        }

        public override void Reset()
        {
            this.paths = null;
            this.rowWidth = -1;
            this.rowCount = -1;
            this.HasSecondPass = false;
            this.leftBound = this.rightBound = -1;
            this.topRow = 0;
        }
        protected override void UpdateState(int row)
        {
            if (row == 0)
            {
                this.Reset();
            }
        }

        protected override DecodeResult DecodeRegion(int row, BitRow bits, int start, int end, System.Collections.ArrayList candidates)
        {
            System.Collections.ArrayList characters = new System.Collections.ArrayList();
            System.Collections.ArrayList finders = new System.Collections.ArrayList();
            // Example: rowWidth 50 allows widths 45 to 55, since 50/10 is 5 in integer division.
            int width = end - start;
            if (this.rowWidth != -1) {
                int difference = Math.Abs(width - this.rowWidth);
                if (difference > this.rowWidth / 10) {
                    return (null);
                }
            }
            // The character left of the finder is read leftward from start and stored left to
            // right. Afterwards, start sits on the pixel just left of that character.
            int[] widths = this.ReadRunWidths(bits, ref start, this.ModulesPerElement, false, true);
            if (widths == null) {
                return (null);
            }
            System.Collections.ArrayList solutions;
            solutions = this.OddDecoder.FindSolutions(widths, 17, Bucket.Odd, PreferStrict);
            if (solutions.Count == 0) {
                return (null);
            }
            characters.Add(solutions);
            int lastEnd = end;
            int firstStart;
            firstStart = start;
            finders.Add(candidates);
            bool done;
            done = false;
            // Reading rightward, the first pair is character, finder, character, and each later
            // pair is character, finder, character. A finder is read after every character that
            // leaves an odd count. It is read in order and decoded as Left when the finder count
            // is even, and reversed and decoded as Right when it is odd. Any failed read or decode
            // ends the row.
            while (!done) {
                widths = this.ReadRunWidths(bits, ref end, this.ModulesPerElement, true, characters.Count % 2 == 0);
                if (widths == null) {
                    done = true;
                    continue;
                }
                solutions = this.OddDecoder.FindSolutions(widths, 17, Bucket.Odd, PreferStrict);
                if (solutions.Count == 0) {
                    done = true;
                    continue;
                }
                characters.Add(solutions);
                lastEnd = end;
                if (characters.Count % 2 == 1) {
                    bool leftSide = finders.Count % 2 == 0;
                    widths = this.ReadRunWidths(bits, ref end, this.ElementCount, true, leftSide);
                    if (widths == null) {
                        done = true;
                        continue;
                    }
                    solutions = this.FindCandidates(widths, (leftSide ? Pair.Left : Pair.Right));
                    if (solutions.Count == 0) {
                        done = true;
                        continue;
                    }
                    finders.Add(solutions);
                }
            }
            // On the first row of a symbol there must be at least four characters, in an even
            // count, and no result is ever returned.
            if (this.paths == null) {
                if (characters.Count < 4 || characters.Count % 2 != 0) {
                    return (null);
                }
                this.paths = StackedRowDecoder.CandidatePath.CreateCandidates(characters, finders);
                this.rowWidth = width;
                this.rowCount = characters.Count;
                this.UpdateBounds(bits, firstStart, lastEnd, finders.Count);
                this.topRow = row;
                this.HasSecondPass = true;
                return (null);
            }
            foreach (StackedRowDecoder.CandidatePath path in this.paths) {
                if (path.TryExtend(characters, finders)) {
                    this.UpdateBounds(bits, firstStart, lastEnd, finders.Count);
                    if (path.IsComplete()) {
                        float cost;
                        int[] indices = ComputeBestMatch(path.Rows2, path.Rows2.Length, null, 0, out cost);
                        if (indices == null || cost > MaxSpreadLimit) {
                            return null;
                        }
                        // Rolls count back to its value before this row's extension. The filled
                        // rows stay in place for DecodeText.
                        path.Restore();
                        string text;
                        text = DecodeText(path.Rows2, path.Rows2.Length, indices);
                        if (text == null) {
                            return null;
                        }
                        DecodeResult result = new DecodeResult() {Bounds = new System.Drawing.Rectangle(this.leftBound, this.topRow, this.rightBound - this.leftBound, row - this.topRow), Text = text};
                        // The maximum cost is seven per character plus four per pair. Example: six
                        // rows give 42+12 = 54, so a cost of 27 gives confidence 0.5.
                        float maxCost = path.Rows2.Length * 7 + path.Rows2.Length / 2 * 4;
                        result.Confidence = (maxCost - cost) / maxCost;
                        result.Data = this.BuildRuns(path.Rows2, indices);
                        this.topRow = row;
                        return result;
                    }
                }
            }
            return (null);
        }
        private void UpdateBounds(BitRow bits, int left, int right, int finderCount)
        {
            // left+1 undoes the decrement of the backward read, so the run just left of the first
            // character is measured and left lands beyond it. right moves past one run, or two
            // when the finder count is even.
            left = left + 1;
            this.ReadRunWidths(bits, ref left, 1, false, false);
            this.ReadRunWidths(bits, ref right, finderCount % 2 == 0 ? 2 : 1, true, true);
            // On the reversed pass both ends are mirrored back into forward coordinates. Example:
            // with length 100, left 10 and right 40 become 60 and 90.
            if (IsSecondPass) {
                int previousRight = right;
                right = bits.Length - left;
                left = bits.Length - previousRight;
            }
            if (this.leftBound == -1 || left < this.leftBound) {
                this.leftBound = left;
            }
            if (this.rightBound == -1 || right > this.rightBound) {
                this.rightBound = right;
            }
        }
        /// <summary>
        /// One possible reading of the symbol: its size comes from the first character's value, and
        /// it holds the finder values that must appear in order.
        /// </summary>
        private class CandidatePath
        {
            private int count;
            private System.Collections.ArrayList[] rows;
            private int[] expectedFinders;
            private int size;
            private int savedCount;
            public CandidatePath(int size, System.Collections.ArrayList characters, int firstIndex, int[] finderSequence)
            {
                this.size = size;
                this.savedCount = 0;
                this.rows = new System.Collections.ArrayList[size];
                this.count = 0;
                foreach (System.Collections.ArrayList row in characters) {
                    this.rows[this.count++] = row;
                }
                // The first row's lists fill the front of rows. rows[0] is then replaced by the
                // one candidate the size was taken from, so the search cannot pick a different
                // first character. characters.Count must not exceed size.
                this.rows[0] = new System.Collections.ArrayList();
                this.rows[0].Add(((System.Collections.ArrayList)characters[0])[firstIndex]);
                this.expectedFinders = finderSequence;
            }
            public static StackedRowDecoder.CandidatePath Create(System.Collections.ArrayList characters, int index, System.Collections.ArrayList finders)
            {
                // Example: Flag 450 gives 450/211 = 2, so size is 6. Sizes outside 4 to 22, or
                // smaller than the number of characters already read, are rejected; size 6 selects
                // FinderSequences[1].
                int size = (((ScoredCandidate)(((System.Collections.ArrayList)characters[0])[index]))).Flag/211    + 4;
                if (size < 4 || size > 22 || size < characters.Count) {
                    return null;
                }
                int[] sequence = RowDecoderCore.FinderSequences[(size - 3) / 2];
                // Finder 0 is checked in CreateCandidates. Each later finder must offer the value
                // at its own position in the sequence.
                int i = 1;
                while(i < finders.Count) {
                    System.Collections.ArrayList options = (System.Collections.ArrayList )finders[i];
                    bool found;
                    found = false;
                    foreach (object option in options) {
                        if (((ScoredCandidate)option).Flag == sequence[i]) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        return null;
                    }
                    i++;
                }
                return new StackedRowDecoder.CandidatePath(size, characters, index, sequence);
            }
            public static System.Collections.ArrayList CreateCandidates(System.Collections.ArrayList characters, System.Collections.ArrayList finders)
            {
                if (finders.Count == 0) {
                    return null;
                }
                System.Collections.ArrayList firstFinders = (System.Collections.ArrayList)finders[0];
                bool found = false;
                // The first finder must offer value 0. Otherwise null is returned, and the next
                // row is treated as a first row again.
                foreach (object option in firstFinders) {
                    if (((ScoredCandidate)option).Flag == 0) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    return null;
                }
                System.Collections.ArrayList candidates, options;
                candidates = new System.Collections.ArrayList();
                options = (System.Collections.ArrayList)characters[0];
                System.Collections.Hashtable seen;
                seen = new System.Collections.Hashtable();
                int k;
                for (k = 0;k < options.Count;k++) {
                    int value;
                    value = ((ScoredCandidate)options[k]).Flag;
                    // A first-character value that already produced a path is skipped. A value
                    // whose path failed is not recorded, so it is tried again.
                    if (!seen.ContainsKey(value)) {
                        StackedRowDecoder.CandidatePath path;
                        path = StackedRowDecoder.CandidatePath.Create(characters, k, finders);
                        if (path != null) {
                            candidates.Add(path);
                            seen.Add(value, value);
                        }
                    }
                }
                return (candidates);
            }
            public bool TryExtend(System.Collections.ArrayList characters, System.Collections.ArrayList finders)
            {
                bool matches = true;
                for (int d = 0;d < finders.Count;d++) {
                    // count/2 is the number of finders already matched, since each pair holds one
                    // finder. Example: count 4 with two finders in this row checks sequence
                    // positions 2 and 3; positions past the end of the sequence are not checked.
                    int position = count / 2 + d;
                    if (position >= expectedFinders.Length) {
                        break;
                    }
                    System.Collections.ArrayList options;
                    options = (System.Collections.ArrayList)finders[d];
                    bool found;
                    found = false;
                    foreach (object option in options) {
                        if (((ScoredCandidate)option).Flag == expectedFinders[position]) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        matches = false;
                        break;
                    }
                }
                if (matches) {
                    int previous = count;
                    // Lists beyond size are dropped. savedCount keeps the count from before this
                    // call, for Restore.
                    foreach (System.Collections.ArrayList row in characters) {
                        if (count < rows.Length) {
                            rows[count++] = row;
                        }
                    }
                    savedCount = previous;
                    return true;
                }
                return false;
            }
            public bool IsComplete()
            {
                return (count >= size);
            }
            public void Restore()
            {
                count = savedCount;
            }
            public System.Collections.ArrayList[] Rows2 {
                get
                {
                    return (rows);
                }
            }
        }
    }
}
