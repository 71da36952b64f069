using System.Collections;
using System.Drawing;

// barcodes parsing
internal class QuadTrackDecoder : DataCharDecoder
{
    // constructor/destructor
    public QuadTrackDecoder()
        : this(null)
    {
    }

    // data
    private int[] elementTotals = new int[] { 16, 15, 16, 15 };

    // constructor
    public QuadTrackDecoder(IMatcher a)
        : base(a)
    {
        tableKind = Pair.Left;
        SearchForBlack = false;
        WideSearch = false;
    }

    // finds barcode in line
    public override Token GetIterator()
    {
        return Token.DataBarOmnidirectional;
    }

    // preprocesses barcode as tokens
    protected override DecodeResult DecodeRegion(int y, BitRow s, int a, int b, ArrayList l)
    {
        // four pieces
        int[][] t = new int[4][];

        // parse pieces
        t[0] = ReadRunWidths(s, ref a, ModulesPerElement, false, true);
        t[1] = ReadRunWidths(s, ref b, ModulesPerElement, true, false);
        t[3] = ReadRunWidths(s, ref b, ModulesPerElement, true, true);
        int[] po = ReadRunWidths(s, ref b, ElementCount, true, false);
        t[2] = ReadRunWidths(s, ref b, ModulesPerElement, true, false);

        // check parse failure
        if (t[0] == null || t[1] == null ||
            t[2] == null || t[3] == null || po == null)
        {
            // parse failed
            return null;
        }

        // recognize letters and symbols using RSS parser
        ArrayList[] q = new ArrayList[4];

        for (int n = 0; n < 4; n++)
        {
            // recognize letter or symbol pieces
            q[n] = OddDecoder.FindSolutions(t[n], elementTotals[n], (Bucket)(n % 2 == 0 ? 0 : 1), PreferStrict);

            // check recognize failed
            if (q[n].Count == 0)
            {
                // letters and symbols recognize failed
                return null;
            }
        }

        // decode letters
        ArrayList e = FindCandidates(po, Pair.Left);

        // check nothing found
        if (e.Count == 0)
        {
            // no candidates
            return null;
        }

        // decode letters and symbols as numbers
        float f;

        // classifiers
        ArrayList[] u = new ArrayList[2];
        u[0] = l;
        u[1] = e;

        // best candidate indices
        int[] d = ComputeCost(q, u, out f);

        // check decode failed or threshold exceeded
        if (d == null || f > ReaderBase.MaxSpreadLimit)
        {
            // decode failed
            return null;
        }

        // decode letters and symbols as number
        long number = 4537077L * (1597L * ((ScoredCandidate)q[0][d[0]]).Flag + ((ScoredCandidate)q[1][d[1]]).Flag) + 1597L * ((ScoredCandidate)q[2][d[2]]).Flag + ((ScoredCandidate)q[3][d[3]]).Flag;

        // create token
        DecodeResult k = new DecodeResult();

        // step past the left start
        a++;

        // mark left guard start
        ReadRunWidths(s, ref a, 1, false, false);

        // mark right guard end
        ReadRunWidths(s, ref b, 2, true, true);

        // fill token
        // .data = string(number of letters and symbols)
        k.Bounds = new System.Drawing.Rectangle(a, y, b - a, 1);
        k.Text = BuildLookupKey(System.Convert.ToString(number));
        k.Confidence = (36f - f) / 36f;
        k.Data = BuildRuns(q, d);

        // return token
        return k;
    }
}
