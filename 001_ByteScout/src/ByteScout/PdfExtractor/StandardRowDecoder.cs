/*
 * Decodes a whole symbol from a single row and keeps no state between rows. Around the finder
 * window from the scan, it reads characters and finders in the same alternating pattern as the
 * stacked reader. It then picks one candidate per list with ComputeBestMatch, characters before
 * finders, and turns the chosen candidates into text and a result box one pixel high.
 */
using System.Collections;
using System.Drawing;

namespace Bytescout.PdfExtractor
{
    internal class StandardRowDecoder : RowDecoderCore
    {
        public StandardRowDecoder() : this(null)
        {
        }

        public StandardRowDecoder(IMatcher matcher) : base(matcher) {}

        public override Token GetIterator()
        {
            return Token.DataBarExpanded;
        }

        protected override DecodeResult DecodeRegion(int row, BitRow bits, int start, int end, System.Collections.ArrayList candidates)
        {
            int[] widths;
            // There is room for 22 characters and 11 finders. Slot 0 of finders holds the window
            // the scan found.
            System.Collections.ArrayList[] characters = new System.Collections.ArrayList[22];
            System.Collections.ArrayList[] finders = new System.Collections.ArrayList[11];
            finders[0] = candidates;
            widths = this.ReadRunWidths(bits, ref start, this.ModulesPerElement, false, true);
            if (widths == null)
                return null;

            characters[0] = this.OddDecoder.FindSolutions(widths, 17, Bucket.Odd, PreferStrict);
            if (characters[0].Count == 0) {
                return null;
            }
            bool done = false;
            int characterCount = 1;
            int finderCount = 1;
            while (!done) {
                widths = this.ReadRunWidths(bits, ref end, this.ModulesPerElement, true, characterCount % 2 == 0);
                if (widths == null) {
                    done = true;
                    continue;
                }
                System.Collections.ArrayList solutions;
                solutions = this.OddDecoder.FindSolutions(widths, 17, Bucket.Odd, PreferStrict);
                if (solutions.Count == 0) {
                    done = true;
                    continue;
                }
                characters[characterCount++] = solutions;
                if (characterCount%2 == 1) {
                    bool leftSide = finderCount % 2 == 0;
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
                    finders[finderCount++] = solutions;
                }
            }
            float cost;
            int[] indices = this.ComputeBestMatch(characters, characterCount, finders, finderCount, out cost);
            // No result is given if no combination passes, or if the summed score is above
            // MaxSpreadLimit.
            if (indices == null || cost > ReaderBase.MaxSpreadLimit) {
                return null;
            }
            string text;
            text = DecodeText(characters, characterCount, indices);
            if (text == null) {
                return null;
            }
            DecodeResult result = new DecodeResult();
            // start++ undoes the decrement of the earlier backward read, so one more run outward
            // is measured on each side and the box extends past both ends.
            start++;
            this.ReadRunWidths(bits, ref start, 1, false, false);
            this.ReadRunWidths(bits, ref end, 1, true, true);
            result.Bounds = new System.Drawing.Rectangle(start, row, end - start, 1);
            result.Text = text;
            float maxCost;
            // Example: four characters and two finders give 28+8 = 36, and a cost of 9 gives 0.75,
            // which ScanRow then discards as not above 0.9.
            maxCost = characterCount * 7 + finderCount * 4;
            result.Confidence = (maxCost - cost) / maxCost;
            // Data holds the Flag of each chosen character; finder choices are left out.
            result.Data = this.ExtractValues(characters, characterCount, indices);
            return result;
        }
    }
}
