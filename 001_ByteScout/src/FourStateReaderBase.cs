/*
 * Reads interleaved digit-pair symbols along a scan line. A static table holds 100 ten-element
 * width patterns. Entry n interleaves the five-element pattern of digit n % 10 at even positions
 * with that of n / 10 at odd ones. GetScanData creates the matcher and the period detector on its
 * first call. ValidateCandidate moves the candidate's ends and tries each decoder in turn, and
 * TryAccept expands the resulting codes into digits and checks them.
 */
using System;

/// <summary>
/// Decodes interleaved digit-pair barcodes
/// </summary>
/// <remarks>Avoid this class--it does not pass all tests</remarks>
[Obsolete("This class does not pass all tests.")]
class FourStateReaderBase : LineDetector
{
    bool useEdgeTracing;
    protected Shift _plsisType;
    static int[][] ptnPlsis1;
    EdgeTracer edgeTracer;
    PeriodDetector _plsisSymbologyDefinition;

    /// <summary>
    /// Populate some static variables.
    /// </summary>
    static FourStateReaderBase()
    {
        int[][] ls = new int[][] {
                new int[] { 1,1,2,2,1 },
                new int[] { 2,1,1,1,2 },
                new int[] { 1,2,1,1,2 },
                new int[] { 2,2,1,1,1 },
                new int[] { 1,1,2,1,2 },
                new int[] { 2,1,2,1,1 },
                new int[] { 1,2,2,1,1 },
                new int[] { 1,1,1,2,2 },
                new int[] { 2,1,1,2,1 },
                new int[] { 1,2,1,2,1 }
        };
        ptnPlsis1 = new int[100][];
        int ii;
        for (ii = 0; ii < 10; ++ii)
        {
            for (int jj = 0; jj < 10; ++jj)
            {
                int[] p1 = ls[ii];
                int[] p2 = ls[jj];
                // Storing at jj * 10 + ii lets TryAccept recover the digits as value % 10 and
                // value / 10. For example, entry 37 holds digit 7 at even positions and digit 3 at
                // odd ones.
                int[] p = ptnPlsis1[jj * 10 + ii] = new int[10];
                for (int kk = 0; kk < 10; kk += 2)
                {
                    p[kk] = p1[kk / 2];
                    p[kk + 1] = p2[kk / 2];
                }
            }
        }
    }

    public FourStateReaderBase()
    {
        KeepBothDirections = true;
        MinConfidence = 0.4f;
        MaxDeviation = 5.0f;
        MaxFrameGap = 7;
        MinCorrelation = 0.9f;
        SecondaryThreshold = 0.6f;
    }

    public override Token GetIterator()
    {
        switch (_plsisType)
        {
            case Shift._39All:
                return Token.Interleaved2of5;
            case Shift._39FiveDigits:
                return Token.Itf14;
            case Shift.Moi:
                return Token.Gtin14;
            case Shift._MoiFiveDigits:
                return Token.Interleaved2of5Extended;
        }

        return Token.Interleaved2of5;
    }

    internal override void GetScanData(out int[] barModuleWidthArray, out int[] spaceModuleWidthArray, out int minElements, out int maxElements)
    {
        barModuleWidthArray = new int[] { 1, 1, 1 };
        spaceModuleWidthArray = new int[] { 2, 1, 1 };
        switch (_plsisType)
        {
            case Shift._39FiveDigits:
            case Shift.Moi:
                // These two types need exactly 204 elements; the others need at least 21, with no
                // upper bound.
                minElements = maxElements = 204;
                break;
            default:
                minElements = 21;
                maxElements = int.MaxValue;
                break;
        }

        // These objects are created once and reused, so GetScanData must run before
        // ValidateCandidate uses the period detector.
        if (Model == null)
        {
            Model = new PatternMatcher(Context, 10, 14, false, true, 1.0f, ptnPlsis1, -1, KeepBothDirections, null);
            _plsisSymbologyDefinition = new PeriodDetector(10, 14, ptnPlsis1);
        }
    }

    internal override bool ValidateCandidate(Quad dcrImageRowReader, Candidate3 triplet1, Candidate3 triplet2, GridPoint blankAreaLeft, GridPoint blankAreaRight, float cumulativeScaling, bool debug)
    {
        // The right end walks toward the left over three region changes, and then the left end
        // walks toward the moved right end over four, so the order matters.
        blankAreaRight = StepTransitions(blankAreaRight, blankAreaLeft, 3);
        blankAreaLeft = StepTransitions(blankAreaLeft, blankAreaRight, 4);

        float v3, v4, v5;
        int[] decoded = ComputeModel(triplet1, triplet2, (FloatPoint)blankAreaLeft, (FloatPoint)blankAreaRight, cumulativeScaling, out v3, out v4, out v5);
        // A stage succeeds only if its decode is accepted and its confidence beats the row's
        // Score, which is then raised.
        if (v3 < MaxDeviation && v5 >= MinConfidence && v5 > dcrImageRowReader.Score && TryAccept(dcrImageRowReader, decoded))
        {
            dcrImageRowReader.Score = v5;
            return true;
        }

        // As a fallback, the period detector reads the region between the new ends and also needs
        // its second measure below 0.5.
        decoded = _plsisSymbologyDefinition.Detect(Context.Intersect(blankAreaLeft, blankAreaRight), out v3, out v4, out v5);
        if (v5 >= MinConfidence && v4 < 0.5f && v5 > dcrImageRowReader.Score && TryAccept(dcrImageRowReader, decoded))
        {
            dcrImageRowReader.Score = v5;
            return true;
        }

        // Edge tracing runs only when enabled and the detector's confidence exceeded 0.6, trying
        // threshold 0.5 before 0.9.
        if (useEdgeTracing && v5 > 0.6f)
        {
            float[] thresholds = new float[] { 0.5f, 0.9f };
            for (int ii = 0; ii < thresholds.Length; ++ii)
            {
                decoded = edgeTracer.FindPath(dcrImageRowReader, cumulativeScaling, thresholds[ii]);
                if (decoded != null && decoded.Length != 0 && TryAccept(dcrImageRowReader, decoded))
                {
                    dcrImageRowReader.Score = v5;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Walks from one point towards another and stops after the given number of region transitions.
    /// </summary>
    GridPoint StepTransitions(GridPoint from, GridPoint to, int transitions)
    {
        // Points outside the context are skipped first, so counting starts inside it.
        LineStepper stepper = new LineStepper(from, to);
        while (!stepper.IsDone() && !Context.Overlaps(stepper.Current))
        {
            stepper.Advance();
        }

        bool inside = true;
        while (!stepper.IsDone() && transitions > 0)
        {
            // A change is counted whenever overlap differs from the tracked state. The walk stops
            // on the last counted change or where the stepper ends.
            if (Context.Overlaps(stepper.Current) ^ inside)
            {
                transitions--;
                inside = !inside;
                if (transitions == 0)
                {
                    break;
                }
            }
            stepper.Advance();
        }
        return stepper.Current;
    }

    /// <summary>
    /// Decode a given sequence.
    /// </summary>
    /// <param name="dcrImageRowReader">Receives the decoded digits.</param>
    /// <param name="span">The sequence to decode.</param>
    /// <returns>True if the sequence was accepted</returns>
    internal override bool TryAccept(Quad dcrImageRowReader, int[] span)
    {
        // Each code gives two digits, low digit first, so the length is always even; for example,
        // 37 gives 7 then 3.
        byte[] res = new byte[span.Length * 2];
        for (int ii = 0; ii < span.Length; ++ii)
        {
            res[ii * 2] = (byte)(span[ii]%10);
            res[ii * 2 + 1] = (byte)(span[ii]/10);
        }

        // The two fixed-length types need exactly 14 digits, that is, seven codes.
        if (_plsisType == Shift._39FiveDigits || _plsisType == Shift.Moi)
        {
            if (res.Length != 14)
            {
                return false;
            }
        }

        if (Confidence(res) < 0.5f)
        {
            return false;
        }

        dcrImageRowReader.Values = new DataValue[] { new ByteValue(res) };
        return true;
    }

    /// <summary>
    /// How good a new candidate is.
    /// </summary>
    /// <param name="span"></param>
    /// <returns></returns>
    float Confidence(byte[] span)
    {
        // The check digit is (10 - sum % 10) % 10, with weights 3 and 1 alternating over all
        // digits but the last. For example, 1,2,3,6 gives 3 + 2 + 9 = 14, so the check digit is 6,
        // which matches and returns 1.0.
        int l = span.Length;
        bool pass = false;
        int iterations =0;
        while(true) {
            int sum=0;
            for(int ii=0;ii<l-1;++ii){
                sum+=span[ii]*(ii%2==0?3:1);
            }
            sum%=10;
            if(sum!=0){
                sum=10-sum;
            }
            pass = sum==span[l-1];
            // When the check fails and the last digit is 0, one retry drops that zero and uses the
            // digit before it as the check digit.
            if(pass||iterations>0||span.Length<=2||span[span.Length-1]!=0)
                break;
            --l;
            ++iterations;
        }
        if(pass)
            return 1.0f;

        // A failed check gives 0 for odd length and 0.7 otherwise, so an even-length result clears
        // TryAccept's 0.5 limit.
        if(span.Length%2>0)
            return 0.0f;

        return 0.7f;
    }
}
