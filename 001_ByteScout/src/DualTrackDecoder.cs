/*
 * Decodes a single-row barcode from the run widths of one scanned line. DecodeRegion reads a
 * 14-width piece inward from each end and turns each piece into candidate values with the pair
 * solver. ComputeCost then picks the cheapest combination together with the caller's list, and the
 * two chosen values are packed into one decimal number for the result. FindCandidates screens a
 * 42-width run by the proportions of its thirds and matches the middle widths against a pattern
 * table. CheckChecksum weights the widths of two candidates and compares the sum modulo 89 with a
 * third candidate's value.
 */
using System.Collections;
using System.Drawing;

// barcodes parsing
internal class DualTrackDecoder : ReaderBase
{
    // constants
    private const float MinRatio = 1.3611112f;
    /// <summary>
    /// FindCandidates accepts a run only if both outer thirds total between MinRatio and MaxRatio
    /// times the middle third. For example, totals {40, 28, 41} give ratios 1.429 and 1.464, so the
    /// run passes.
    /// </summary>
    private const float MaxRatio = 1.5277778f;
    private const int PieceCount = 2;

    // constructor/destructor
    public DualTrackDecoder()
        : this(null)
    {
    }

    // data
    private int[] elementTotals = new int[] { 26, 26 };
    /// <summary>
    /// Across both rows, each weight is 3 times the previous one modulo 89, continuing from row 0
    /// into row 1, so all 28 widths get distinct weights below 89. If every width were 1, the sum
    /// would be 499 + 546 = 1045, and 1045 % 89 = 66 would have to equal td[2].Flag.
    /// </summary>
    private int[][] checksumWeights = new int[][] { new int[] { 1, 3, 9, 27, 81, 65, 17, 51, 64, 14, 42, 37, 22, 66 },
                                                    new int[] { 20, 60, 2, 6, 18, 54, 73, 41, 34, 13, 39, 28, 84, 74 } };

    // constructor
    public DualTrackDecoder(IMatcher a)
        : base(a)
    {
        HasSecondPass = false;
        // FindCandidates indexes exactly 42 widths and splits them into three groups of 14 with n
        // / 14, so its literals must match this value and ModulesPerElement.
        ElementCount = 42;
        // Each piece read by ReadRunWidths has this many widths. CheckChecksum reads Codewords
        // 0..13 against weight rows of length 14.
        ModulesPerElement = 14;
        tableKind = Pair.Left;
        SearchForBlack = false;
        WideSearch = false;

        // Used only for the two outer pieces in DecodeRegion, and EvenDecoder only for the middle
        // 14 widths in FindCandidates.
        OddDecoder = new PairCodeEncoder();
        EvenDecoder = new SymbolTableLookup();
    }

    // finds barcode in line
    public override Token GetIterator()
    {
        return Token.DataBarLimited;
    }

    // preprocesses barcode as tokens
    protected override DecodeResult DecodeRegion(int y, BitRow s, int a, int b, ArrayList l)
    {
        // left-to-right
        int saveA = a;

        // right-to-left
        int saveB = b;

        // two pieces
        int[][] t = new int[2][];

        // parse pieces
        t[0] = ReadRunWidths(s, ref a, ModulesPerElement, true, true);
        // Both reads advance a and b by reference. The untouched saveA and saveB copies are what
        // the guard scans and the bounds start from later.
        t[1] = ReadRunWidths(s, ref b, ModulesPerElement, false, true);

        // check parse failed
        if (t[0] == null || t[1] == null)
        {
            // parse failed
            return null;
        }

        // recognize letters and symbols using RSS parser
        ArrayList[] q = new ArrayList[2];

        // Each outer piece must produce at least one candidate, with a total of 26 and the Even
        // bucket. An empty list for either piece rejects the whole region before any cost is
        // computed.
        for (int n = 0; n < 2; n++)
        {
            // recognize letter or symbol pieces
            q[n] = OddDecoder.FindSolutions(t[n], elementTotals[n], Bucket.Even, PreferStrict);

            // check recognize failed
            if (q[n].Count == 0)
            {
                // letters and symbols recognize failed
                return null;
            }
        }

        // decode letters and symbols as number
        float e;
        // The caller's list l is passed as an extra classifier list. ComputeCost returns one
        // chosen index per list in q plus a spread in e, and a spread above MaxSpreadLimit rejects
        // the result like a failed decode.
        int[] d = ComputeCost(q, new ArrayList[] { l }, out e);

        // check decode failed or threshold exceeded
        if (d == null || e > ReaderBase.MaxSpreadLimit)
        {
            // decode failed
            return null;
        }

        // decode letters and symbols as number
        long number = ((ScoredCandidate)q[0][d[0]]).Flag * 2013571L + ((ScoredCandidate)q[1][d[1]]).Flag;

        // create token
        DecodeResult k = new DecodeResult();

        // step past the left start
        saveA++;

        // mark left guard start
        ReadRunWidths(s, ref saveA, 1, false, false);

        // mark right guard end
        ReadRunWidths(s, ref saveB, 2, true, true);

        // fill token
        // .data = string(number of letters and symbols)
        k.Bounds = new System.Drawing.Rectangle(saveA, y, saveB - saveA, 1);
        // The packed number is left.Flag * 2013571 + right.Flag. For example, flags 1 and 5 give
        // 2013576, and its decimal text is what BuildLookupKey receives.
        k.Text = BuildLookupKey(System.Convert.ToString(number));
        // Confidence falls linearly with the spread: e = 0 gives 1.0 and e = 13 gives about 0.667.
        k.Confidence = (39f - e) / 39f;
        k.Data = BuildRuns(q, d);

        // return token
        return k;
    }

    // returns barcode sizes
    protected override ArrayList FindCandidates(int[] dark, Pair t)
    {
        // sum the three parts
        int[] darkSize = new int[3];

        // dark must hold at least 42 widths. Indices 0..13 add to darkSize[0], 14..27 to
        // darkSize[1] and 28..41 to darkSize[2].
        for (int n = 0; n < 42; n++)
        {
            // check all pieces
            darkSize[n / 14] += dark[n];
        }

        // normalize
        float fa = darkSize[0] / (float)darkSize[1];
        float fb = darkSize[2] / (float)darkSize[1];

        // check fails
        if (fa < MinRatio || fa > MaxRatio ||
            fb < MinRatio || fb > MaxRatio)
        {
            // found nothing
            return new ArrayList(0);
        }

        // copy to local array
        int[] middleWidths = new int[7 * 2];

        // Copies the middle third, dark[14..27], which is then solved against a total of 18 in
        // bucket 2.
        for (int n = 0; n < 7 * 2; n++)
        {
            // copy letter or symbol size
            middleWidths[n] = dark[7 * 2 + n];
        }

        // return list of all sizes
        return EvenDecoder.FindSolutions(middleWidths, 9 * 2, (Bucket)(2), PreferStrict);
    }

    // checks boundary characters
    protected override bool CheckChecksum(ScoredCandidate[] td, int c)
    {
        // range
        int number;

        // sum range
        int sum;

        // check sum
        for (number = sum = 0; number < 2; number++)
        {
            // add character
            for (int n = 0; n < 14; n++)
            {
                // take symbol size weighted
                sum += td[number].Codewords[n] * checksumWeights[number][n];
            }
        }

        // reduce modulo
        sum %= 89;

        // check sum
        return (sum == td[2].Flag);
    }

    // symbol table detector
    private class SymbolTableLookup : SolverBase
    {
        // characters widths
        public override int Search(int[] forward, int backward, Bucket o)
        {
            // reduce symbols to characters
            string ae = "";

            // Only the first 12 widths are joined as decimal digits. IndexOf returns the pattern's
            // position, or -1 when the text is not in the table.
            for (int n = 0; n < 12; n++)
            {
                // concatenate symbol
                ae += forward[n].ToString();
            }

            // check character in table
            return System.Array.IndexOf(patterns, ae);
        }

        // known symbol patterns
        private static readonly string[] patterns =
        {
            ResourceStrings.DecodeString("", 57755), ResourceStrings.DecodeString("", 63447), ResourceStrings.DecodeString("", 58954),
            ResourceStrings.DecodeString("", 57402), ResourceStrings.DecodeString("", 58770), ResourceStrings.DecodeString("", 59717),
            ResourceStrings.DecodeString("", 63124), ResourceStrings.DecodeString("", 58921), ResourceStrings.DecodeString("", 58343),
            ResourceStrings.DecodeString("", 59610), ResourceStrings.DecodeString("", 63666), ResourceStrings.DecodeString("", 60466),
            ResourceStrings.DecodeString("", 61516), ResourceStrings.DecodeString("", 58881), ResourceStrings.DecodeString("", 62100),
            ResourceStrings.DecodeString("", 59497), ResourceStrings.DecodeString("", 61087), ResourceStrings.DecodeString("", 59455),
            ResourceStrings.DecodeString("", 61032), ResourceStrings.DecodeString("", 60571), ResourceStrings.DecodeString("", 57817),
            ResourceStrings.DecodeString("", 60756), ResourceStrings.DecodeString("", 60341), ResourceStrings.DecodeString("", 61163),
            ResourceStrings.DecodeString("", 60582), ResourceStrings.DecodeString("", 58919), ResourceStrings.DecodeString("", 57455),
            ResourceStrings.DecodeString("", 58076), ResourceStrings.DecodeString("", 63034), ResourceStrings.DecodeString("", 59711),
            ResourceStrings.DecodeString("", 62137), ResourceStrings.DecodeString("", 60042), ResourceStrings.DecodeString("", 62530),
            ResourceStrings.DecodeString("", 62041), ResourceStrings.DecodeString("", 62149), ResourceStrings.DecodeString("", 57369),
            ResourceStrings.DecodeString("", 60484), ResourceStrings.DecodeString("", 58164), ResourceStrings.DecodeString("", 58220),
            ResourceStrings.DecodeString("", 59631), ResourceStrings.DecodeString("", 60718), ResourceStrings.DecodeString("", 60754),
            ResourceStrings.DecodeString("", 61543), ResourceStrings.DecodeString("", 58718), ResourceStrings.DecodeString("", 59388),
            ResourceStrings.DecodeString("", 58295), ResourceStrings.DecodeString("", 57781), ResourceStrings.DecodeString("", 62859),
            ResourceStrings.DecodeString("", 62329), ResourceStrings.DecodeString("", 59437), ResourceStrings.DecodeString("", 63354),
            ResourceStrings.DecodeString("", 63439), ResourceStrings.DecodeString("", 57878), ResourceStrings.DecodeString("", 58653),
            ResourceStrings.DecodeString("", 61921), ResourceStrings.DecodeString("", 58022), ResourceStrings.DecodeString("", 57617),
            ResourceStrings.DecodeString("", 57645), ResourceStrings.DecodeString("", 62676), ResourceStrings.DecodeString("", 59346),
            ResourceStrings.DecodeString("", 63727), ResourceStrings.DecodeString("", 57663), ResourceStrings.DecodeString("", 57698),
            ResourceStrings.DecodeString("", 60495), ResourceStrings.DecodeString("", 62651), ResourceStrings.DecodeString("", 62896),
            ResourceStrings.DecodeString("", 62936), ResourceStrings.DecodeString("", 62867), ResourceStrings.DecodeString("", 57484),
            ResourceStrings.DecodeString("", 63417), ResourceStrings.DecodeString("", 61497), ResourceStrings.DecodeString("", 57956),
            ResourceStrings.DecodeString("", 59316), ResourceStrings.DecodeString("", 59863), ResourceStrings.DecodeString("", 61909),
            ResourceStrings.DecodeString("", 62127), ResourceStrings.DecodeString("", 59961), ResourceStrings.DecodeString("", 62947),
            ResourceStrings.DecodeString("", 63528), ResourceStrings.DecodeString("", 62511), ResourceStrings.DecodeString("", 57784),
            ResourceStrings.DecodeString("", 60945), ResourceStrings.DecodeString("", 63225), ResourceStrings.DecodeString("", 58607),
            ResourceStrings.DecodeString("", 60115), ResourceStrings.DecodeString("", 62080), ResourceStrings.DecodeString("", 57661),
            ResourceStrings.DecodeString("", 62198), ResourceStrings.DecodeString("", 63361)
        };
    }

    // element detector
    private class PairCodeEncoder : SolverBase
    {
        // characters widths
        public override int Search(int[] forward, int backward, Bucket o)
        {
            // split into odd elements
            int oddSum;
            // The odd-position widths and their total, whose value selects the group parameters
            // below.
            int[] odd = SplitOdd(forward, out oddSum);

            // split into even elements
            int evenSum;
            int[] even = SplitEven(forward, out evenSum);

            // symbols set
            int a, b, c, d, e;

            // check group parameters found
            if (GetGroupParameters(oddSum, backward, out a, out b, out c, out d, out e))
            {
                // save number and return
                return (CountCombinations(odd, 7, a, o == Bucket.Odd) * e + CountCombinations(even, 7, b, o == Bucket.Even) + c);
            }

            // value not found
            return -1;
        }

        // decode constants
        private bool GetGroupParameters(int ds4sum, int ds5symstart, out int oddSyms, out int evenSyms, out int evenStart, out int evenRange, out int range)
        {
            // The -1 sentinel lets the default case fall through with evenStart at -1.
            // GetGroupParameters then returns false, and Search returns -1.
            oddSyms = evenSyms = evenStart = evenRange = range = -1;

            // The seven cases tile one contiguous value range: each case's evenStart plus
            // evenRange times range equals the next case's evenStart. Case 17 gives 0 + 6538 * 28
            // = 183064, which is the start for case 13.
            switch (ds4sum)
            {
                // unknown sum
                default:
                    break;

                case 17:
                    oddSyms = 6;
                    evenSyms = 3;
                    evenStart = 0;
                    evenRange = 6538;
                    range = 28;
                    break;

                // If the odd count were 2 and the even count 10, Search would return 2 * 728 + 10
                // + 183064 = 184530, still below the next start of 820064.
                case 13:
                    oddSyms = 5;
                    evenSyms = 4;
                    evenStart = 183064;
                    evenRange = 875;
                    range = 728;
                    break;

                case 9:
                    oddSyms = 3;
                    evenSyms = 6;
                    evenStart = 820064;
                    evenRange = 28;
                    range = 6454;
                    break;

                // 1000776 + 2415 * 203 = 1491021, which is the start for case 11.
                case 15:
                    oddSyms = 5;
                    evenSyms = 4;
                    evenStart = 1000776;
                    evenRange = 2415;
                    range = 203;
                    break;

                case 11:
                    oddSyms = 4;
                    evenSyms = 5;
                    evenStart = 1491021;
                    evenRange = 203;
                    range = 2408;
                    break;

                // With range 1, the value is the start plus the odd count; 1979845 + 17094 =
                // 1996939 is where case 7 begins.
                case 19:
                    oddSyms = 8;
                    evenSyms = 1;
                    evenStart = 1979845;
                    evenRange = 17094;
                    range = 1;
                    break;

                // 1996939 + 1 * 16632 = 2013571 closes the range. This is the same multiplier
                // DecodeRegion uses to pack the left value above the right one, so any value below
                // it fits in a single digit of that base.
                case 7:
                    oddSyms = 1;
                    evenSyms = 8;
                    evenStart = 1996939;
                    evenRange = 1;
                    range = 16632;
                    break;
            }

            // return found flag
            return (evenStart != -1);
        }
    }
}
