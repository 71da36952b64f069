using System.Collections;
using System.Drawing;

// barcodes parsing
internal class StatefulTrackDecoder : DataCharDecoder
{
    // constructor/destructor
    public StatefulTrackDecoder()
        : this(null)
    {
    }

    // data
    private int passIndex = 0;
    private bool firstPassPending = false;
    private ArrayList[] candidates = new ArrayList[4];
    private ArrayList[] costLists = new ArrayList[2];
    private int[] elementTotals = new int[] { 16, 15 };

    // constructor
    public StatefulTrackDecoder(IMatcher a)
        : base(a)
    {
    }

    // finds barcode in line
    public override Token GetIterator()
    {
        return Token.DataBarStacked;
    }

    // initializes parser before line scanning
    public override void Reset()
    {
        passIndex = 0;
    }

    protected override void UpdateState(int a)
    {
        if (a == 0)
        {
            this.Reset();
        }

        tableKind = (passIndex == 0) ? Pair.Left : Pair.Right;
        SearchForBlack = (passIndex == 1);
        WideSearch = (passIndex == 1);
    }


    // preprocesses barcode as tokens
    protected override DecodeResult DecodeRegion(int y, BitRow s, int a, int b, ArrayList l)
    {
        int i = passIndex;

        // left-to-right and right-to-left
        int[][] t = new int[2][];

        // parse pieces
        t[i] = ReadRunWidths(s, ref a, ModulesPerElement, false, true);
        t[1 - i] = ReadRunWidths(s, ref b, ModulesPerElement, true, false);

        // check parse failure
        if (t[0] == null || t[1] == null)
        {
            return null;
        }

        // compose
        for (int n = 0; n < 2; n++)
        {
            // [0..1] - forward
            // [2..3] - backward

            candidates[2 * passIndex + n] = OddDecoder.FindSolutions(t[n], elementTotals[n], (Bucket)(n % 2 == 0 ? 0 : 1), PreferStrict);

            // check recognize failed
            if (candidates[2 * passIndex + n].Count == 0)
            {
                // letters and symbols recognize failed
                return null;
            }
        }

        // check sequence
        if (passIndex == 0)
        {
            // keep first-pass costs
            costLists[0] = l;

            // switch to second pass
            passIndex = 1;
            MinStartIndex = a;
            MaxEndIndex = b;
            SearchOffset = y;
            firstPassPending = true;

            // next case
            return null;
        }
        else
        {
            // go on
            costLists[1] = l;
        }

        // decode letters and symbols as number
        float e;
        int[] d = ComputeCost(candidates, costLists, out e);

        // check decode failed or threshold exceeded
        if (d == null || e > ReaderBase.MaxSpreadLimit)
        {
            // decode failed
            return null;
        }

        // decode letters and symbols as number
        int j = 1597 * ((ScoredCandidate)candidates[0][d[0]]).Flag + ((ScoredCandidate)candidates[1][d[1]]).Flag;
        int k = 1597 * ((ScoredCandidate)candidates[2][d[2]]).Flag + ((ScoredCandidate)candidates[3][d[3]]).Flag;

        // compose for backward
        long number = 4537077L * j + k;

        // create token
        DecodeResult h = new DecodeResult();

        // ordinate
        int f = (firstPassPending) ? y - SearchOffset : 1;
        int g = (firstPassPending) ? SearchOffset : y;

        // step past the left start
        a++;

        // mark left guard start
        ReadRunWidths(s, ref a, 1, false, false);

        // mark right guard end
        ReadRunWidths(s, ref b, 2, true, true);

        // fill token
        // .data = string(number of letters and symbols)
        h.Bounds = new System.Drawing.Rectangle(a, g, b - a, f);
        h.Text = BuildLookupKey(System.Convert.ToString(number));
        h.Confidence = (36f - e) / 36f;
        h.Data = BuildRuns(candidates, d);

        // clear first-pass flag
        firstPassPending = false;

        // return token
        return h;
    }
}
