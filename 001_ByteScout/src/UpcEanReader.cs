/*
 * Decodes EAN-13, UPC-A, EAN-8 and UPC-E codes, plus their two- or five-digit add-ons, from one
 * row of bits at a time. DecodeRow finds a start guard with FindGuardPattern. It then calls
 * DecodeMain, whose DecodeMiddle tries each enabled format; each attempt sets format and fills
 * digits by matching run widths against the static tables. BuildResult then checks the quiet zone
 * and checksum and shapes the text. Guard searches and the extension decoders leave their
 * positions in patternStart and patternEnd, which the next step reads, so the calls must keep this
 * order. An EAN-13 result sets pendingAddOn and mainBounds, which survive across rows so that a
 * later add-on can be paired with it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

internal class UpcEanReader : DecoderBase
{
    private static int[] StartEndPattern;
    private static int[] MiddlePattern;
    private static int[][] LPatterns;
    private static int[][] LAndGPatterns;
    private static int[] FirstDigitEncodings;
    private static int[] UpcEEndPattern;
    private static int[][] UpcENumberSystemAndCheckDigitPatterns;
    private static int[] ExtensionStartPattern;
    private static int[] ExtensionSeparatorPattern;
    private static int[] Extension5CheckDigitEncodings;
    private const double MaxAverageVariance = 0.42f;
    private const double MaxIndividualVariance = 0.6f;
    private const float MaxAverageVarianceSingle = 0.42f;
    private const float MaxIndividualVarianceSingle = 0.6f;
    private const float ExtensionMaxAverageVariance = 0.42f;
    private const float ExtensionMaxIndividualVariance = 0.6f;
    /// <summary>
    /// Set by whichever digit decoder ran last and read by BuildResult, CheckChecksum and
    /// GetIterator, so it names the attempt whose values are now in digits.
    /// </summary>
    private Token format;
    private bool returnEan13;
    private bool allowEan8;
    private bool stripLeadingZero;
    private bool allowUpcE;
    private bool allowAddOnTwo;
    private bool allowAddOnFive;
    private bool scanForAddOn;
    /// <summary>
    /// Set when an EAN-13 result is found and kept across DecodeRow calls, so that an add-on on a
    /// later row can still pair with it; only Reset or a successful pairing clears it.
    /// </summary>
    private bool pendingAddOn;
    /// <summary>
    /// Bounds of the last EAN-13 result, used to test where an add-on sits; Reset leaves it
    /// unchanged.
    /// </summary>
    private Rectangle mainBounds;
    /// <summary>
    /// Start of the most recent guard match, or of the current digit inside the extension decoders;
    /// patternEnd is the first position past that match.
    /// </summary>
    private int patternStart;
    private int patternEnd;

    public UpcEanReader() : this(null) { }

    /// <summary>
    /// Run widths of the digit last read by DecodeBestDigit; callers add all four to step past that
    /// digit.
    /// </summary>
    private int[] counters = new int[4];
    /// <summary>
    /// Decoded digit values stored as boxed ints; each digit decoder clears the list before it
    /// starts.
    /// </summary>
    private ArrayList digits = new ArrayList();

    /// <summary>
    /// Every option flag starts false. With ReturnEan13, StripLeadingZero, AllowEan8 and AllowUpcE
    /// all false, DecodeMiddle tries no format, so each row yields null until one of them is set.
    /// </summary>
    public UpcEanReader(IMatcher a) : base(a)
    {
        Reset();
    }

    #region Properties

    public bool ReturnEan13
    {
        get { return returnEan13; }
        set { returnEan13 = value; }
    }

    public bool AllowEan8
    {
        get { return allowEan8; }
        set { allowEan8 = value; }
    }

    public bool StripLeadingZero
    {
        get { return stripLeadingZero; }
        set { stripLeadingZero = value; }
    }

    public bool AllowUpcE
    {
        get { return allowUpcE; }
        set { allowUpcE = value; }
    }

    public bool AllowAddOnTwo
    {
        get { return allowAddOnTwo; }
        set { allowAddOnTwo = value; }
    }

    public bool AllowAddOnFive
    {
        get { return allowAddOnFive; }
        set { allowAddOnFive = value; }
    }

    public bool ScanForAddOn
    {
        get { return scanForAddOn; }
        set { scanForAddOn = value; }
    }

    #endregion

    /// <summary>
    ///   Returns the barcode format.
    /// </summary>
    /// <remarks>
    ///   <para>Every barcode reader is able to decode one or more kinds of barcodes. So in order to decode barcode, 
    ///   you need to know which barcode formats reader is able to decode. For this purpose, 
    ///   this property can be used.</para>
    /// </remarks>
    public override Token GetIterator()
    {
        // Reports the format of the last decode attempt, so the value changes as rows are decoded.
        return format;
    }

    /// <summary>
    ///   Prepares the object for a new recognition sequence.
    /// </summary>
    public override void Reset()
    {
        // Only the pending add-on flag is cleared; mainBounds keeps its last value.
        pendingAddOn = false;
    }

    /// <summary>
    /// Returns null, a one-element array holding a main or add-on result, or a main result followed
    /// by its add-on. a is the row index, used as the Y of each result's bounds.
    /// </summary>
    public override DecodeResult[] DecodeRow(int a, BitRow b)
    {
        patternStart = 0;
        while (true)
        {
            // Each pass searches from patternEnd, which FindGuardPattern moves past the guard it
            // found, so a guard rejected by the quiet-zone check restarts the search just after
            // it.
            patternEnd = 0;
            while (true)
            {
                if (!FindGuardPattern(b, patternEnd, false, StartEndPattern))
                {
                    // No start guard remains on the row, so the loop exits and the row yields
                    // null.
                    break;
                }
                // Only when AllowInverted is set, the quiet-zone check spans twice the guard width before
                // the guard.
                if (AllowInverted && !IsQuietBefore(b, patternStart + 2 * (patternEnd - patternStart), patternStart))
                {
                    continue;
                }
                DecodeResult d = DecodeMain(a, b);
                if (d != null)
                {
                    // Only a result whose Kind is still EAN13 can take an add-on. BuildResult
                    // relabels a stripped code as UPCA, and such results, like EAN-8 and UPC-E,
                    // return at once.
                    if (d.Kind == Token.EAN13)
                    {
                        pendingAddOn = true;
                        mainBounds = d.Bounds;
                        if (!scanForAddOn)
                        {
                            return new DecodeResult[] { d };
                        }
                    }
                    else
                    {
                        return new DecodeResult[] { d };
                    }
                }
                // With no main code pending from this or an earlier row and no add-on scan
                // requested, nothing more is sought.
                if (pendingAddOn == false && ScanForAddOn == false)
                {
                    return null;
                }
                DecodeResult f = null;
                if (allowAddOnTwo || allowAddOnFive)
                {
                    // After a successful main decode, patternEnd is the end of the closing guard,
                    // so the add-on guard is sought to its right.
                    if (FindGuardPattern(b, patternEnd, false, ExtensionStartPattern))
                    {
                        f = DecodeAddOn(a, b);
                    }
                }
                if (f != null)
                {
                    Rectangle g = f.Bounds;
                    // An add-on must not overlap the main code. Rows built by BuildResult are one
                    // unit tall, so the wider-than-tall branch applies. Example: main X 10, width
                    // 95, so Right is 105 and 95 / 2 is 47. The add-on Left must then lie from 106
                    // to 151, and its Top must be below Bottom + 47.
                    bool h = !g.IntersectsWith(mainBounds);
                    if (h)
                    {
                        if (mainBounds.Width > mainBounds.Height)
                        {
                            h = g.Left > mainBounds.Right && g.Right > mainBounds.Right &&
                                g.Left < mainBounds.Right + (mainBounds.Width / 2) &&
                                g.Top < mainBounds.Bottom + (mainBounds.Width / 2);
                        }
                        else
                        {
                            // For a main code taller than wide, the add-on must start below its
                            // bottom edge and within half its height.
                            h = g.Top > mainBounds.Bottom && g.Top > mainBounds.Bottom &&
                                g.Top < mainBounds.Bottom + (mainBounds.Height / 2) &&
                                g.Left < mainBounds.Right + (mainBounds.Height / 2);
                        }
                    }
                    if (h)
                    {
                        // Pairing consumes the pending main code. When that code came from an
                        // earlier row, only the add-on is returned.
                        pendingAddOn = false;
                        if (d != null)
                        {
                            return new DecodeResult[] { d, f };
                        }
                        return new DecodeResult[] { f };
                    }
                    // An add-on in the wrong place is dropped and the main result is returned
                    // alone, leaving pendingAddOn set.
                    if (d != null)
                    {
                        return new DecodeResult[] { d };
                    }
                }
                else if (d != null)
                {
                    return new DecodeResult[] { d };
                }
                return null;
            }
            return null;
        }
    }

    /// <summary>
    /// Searches from b for consecutive runs whose widths match d. With c false the match begins at
    /// the first set bit; with c true it begins at the first unset bit. On success it sets
    /// patternStart to the match start and patternEnd to the first position after it.
    /// </summary>
    protected bool FindGuardPattern(BitRow a, int b, bool c, int[] d)
    {
        if (c)
        {
            while (b < a.Length)
            {
                if (!a[b])
                {
                    break;
                }
                b++;
            }
        }
        else
        {
            for (; b < a.Length; b++)
            {
                if (a[b])
                {
                    break;
                }
            }
        }
        // f is the bit value that ends the current run, g holds the widths counted so far, and h
        // is the index of the run being counted.
        bool f = c;
        int[] g = new int[d.Length];
        int h = 0;
        for (int i = b; i < a.Length; i++)
        {
            if (a[i] != f)
            {
                g[h]++;
            }
            else
            {
                // Once every width is filled, test the window; on a mismatch ShiftCounters shifts it along
                // by one bar-space pair and the search keeps going.
                if (h == d.Length - 1)
                {
                    if (DecoderBase.PatternMatchVariance(g, d, MaxIndividualVariance) < MaxAverageVariance)
                    {
                        patternStart = b;
                        // i is the first position of the run that follows the pattern.
                        patternEnd = i;
                        return true;
                    }
                    ShiftCounters(ref b, g);
                    h--;
                }
                else
                {
                    h++;
                }
                // A new run starts at position i with width 1, and the bit value that ends it
                // flips.
                g[h] = 1;
                f = !f;
            }
        }
        return false;
    }

    /// <summary>
    /// c keeps the start guard's left edge, because DecodeMiddle's guard searches overwrite
    /// patternStart and patternEnd before BuildResult uses c as the result's X.
    /// </summary>
    private DecodeResult DecodeMain(int a, BitRow b)
    {
        int c = patternStart;
        int d = patternEnd;
        if (DecodeMiddle(b, c, d))
        {
            if (digits.Count >= 6)
            {
                return BuildResult(b, a, c);
            }
        }
        return null;
    }

    /// <summary>
    /// a is the row bits, b the row index used as Y, and c the left X. The quiet-zone width comes
    /// from the last match: for a main code that is the closing guard, and for an add-on it is the
    /// last digit, because the extension decoders move patternStart to each digit's start.
    /// </summary>
    private DecodeResult BuildResult(BitRow a, int b, int c)
    {
        // Only when AllowInverted is set, the quiet zone must be at least three guard widths wide after the
        // symbol.
        int d = 3 * (patternEnd - patternStart);
        if (AllowInverted && !IsQuietAfter(a, patternEnd - d, patternEnd))
        {
            return null;
        }
        // Data keeps the full digit array even when Text later loses its leading zero.
        int[] g = ToIntArray(digits);
        if (!CheckChecksum(g))
        {
            return null;
        }
        DecodeResult h = new DecodeResult();
        h.Kind = format;
        h.Text = DigitsToString(g);
        h.Bounds = new Rectangle(c, b, patternEnd - c, 1);
        h.Data = g;
        // With ReturnEan13 set, EAN-13 results pass unchanged. Otherwise only a code starting with
        // 0 survives, and only when StripLeadingZero is set, as 12-digit UPCA text; for example
        // 0036000291452 becomes 036000291452.
        if (format == Token.EAN13)
        {
            if (!returnEan13 && h.Text[0] == '0')
            {
                if (!stripLeadingZero)
                {
                    return null;
                }
                h.Text = h.Text.Substring(1);
                h.Kind = Token.UPCA;
            }
            else if (!returnEan13)
            {
                return null;
            }
        }
        return h;
    }

    /// <summary>
    /// Tries EAN-13 first, and only when its result could pass BuildResult, then EAN-8, then UPC-E.
    /// Each attempt clears digits and resets format, so on true they describe the format that
    /// matched. c is the end of the start guard.
    /// </summary>
    private bool DecodeMiddle(BitRow a, int b, int c)
    {
        if (returnEan13 || stripLeadingZero)
        {
            if (DecodeEan13Digits(a, c))
            {
                return true;
            }
        }
        if (allowEan8 && DecodeEan8Digits(a, c))
        {
            return true;
        }
        if (allowUpcE && DecodeUpcEDigits(a, c))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Five-digit add-ons are tried before two-digit ones. c saves the extension guard's start as
    /// the result's X before the decoders move patternStart.
    /// </summary>
    private DecodeResult DecodeAddOn(int a, BitRow b)
    {
        int c = patternStart;
        if (allowAddOnFive)
        {
            if (DecodeExtension5(b, patternEnd))
            {
                return BuildResult(b, a, c);
            }
        }
        if (allowAddOnTwo)
        {
            if (DecodeExtension2(b, patternEnd))
            {
                return BuildResult(b, a, c);
            }
        }
        return null;
    }

    /// <summary>
    ///   Checks if scanned sequence of barcode symbols is equvalent to sequence of barcode symbols that encodes 
    ///   the code.
    /// </summary>
    /// <param name="a">Array of barcode symbols</param>
    /// <returns>True if the supplied sequence of symbols is a valid sequence of barcodes that encodes a code; 
    /// otherwise false</returns>
    /// <remarks>
    ///   <para>Use this method to validate the decoded codes.</para>
    /// </remarks>
    protected virtual bool CheckChecksum(int[] a)
    {
        // Add-ons pass here; DecodeExtension5 checks its own check digit and DecodeExtension2 its
        // parity.
        if (format == Token.EAN5 || format == Token.EAN2)
        {
            return true;
        }
        // A UPC-E code is accepted only with number system 0 and is tested in its 12-digit UPC-A
        // form.
        if (format == Token.UPCE)
        {
            if (a[0] != 0)
            {
                return false;
            }
            a = ConvertUpcEToUpcA(a);
        }
        if (a == null || a.Length == 0)
        {
            return false;
        }
        // Digits are weighted from the right: the last has weight 1, the one before it 3, and so
        // on alternately, and the total must be a multiple of 10. Example: 036000291452 gives
        // (5+1+2+0+6+0)×3 = 42, plus 2+4+9+0+0+3 = 18, for 60. A leading zero adds nothing, so the
        // 13-digit form gives the same total.
        int c = 0;
        for (int i = a.Length - 2; i >= 0; i -= 2)
        {
            int f = a[i];
            if (f < 0 || f > 9)
            {
                return false;
            }
            c += f;
        }
        c *= 3;
        for (int i = a.Length - 1; i >= 0; i -= 2)
        {
            int h = a[i];
            if (h < 0 || h > 9)
            {
                return false;
            }
            c += h;
        }
        return (c % 10 == 0);
    }

    /// <summary>
    /// Takes 6 digits, 7 (the first six are used) or 8 (the first and last are dropped); any other
    /// length returns null. Position 0 of the result stays 0.
    /// </summary>
    public static int[] ConvertUpcEToUpcA(int[] a)
    {
        int[] b;
        if (a.Length == 6)
        {
            b = a;
        }
        else if (a.Length == 7)
        {
            b = new int[6];
            Array.Copy(a, b, 6);
        }
        else if (a.Length == 8)
        {
            b = new int[6];
            Array.Copy(a, 1, b, 0, 6);
        }
        else
        {
            return null;
        }
        int[] c = new int[12];
        int d = b[5];
        // The sixth digit decides where the other five go, with zeros between them. Example: 1 2 3
        // 4 5 0 gives 0 1 2 0 0 0 0 0 3 4 5, and a sixth digit d from 5 to 9 gives 0 1 2 3 4 5 0 0
        // 0 0 d, each followed by position 11.
        switch (d)
        {
            case 0:
            case 1:
            case 2:
                c[1] = b[0];
                c[2] = b[1];
                c[3] = d;
                c[8] = b[2];
                c[9] = b[3];
                c[10] = b[4];
                break;
            case 3:
                c[1] = b[0];
                c[2] = b[1];
                c[3] = b[2];
                c[9] = b[3];
                c[10] = b[4];
                break;
            case 4:
                c[1] = b[0];
                c[2] = b[1];
                c[3] = b[2];
                c[4] = b[3];
                c[10] = b[4];
                break;
            default:
                c[1] = b[0];
                c[2] = b[1];
                c[3] = b[2];
                c[4] = b[3];
                c[5] = b[4];
                c[10] = d;
                break;
        }
        // Position 11 is still 0 while the sum is taken; the result replaces it unless a value was
        // outside 0 to 9.
        int checksum = ComputeUpcChecksum(c);
        if (checksum >= 0)
        {
            c[11] = checksum;
        }
        return c;
    }

    /// <summary>
    /// Uses the same right-to-left 3/1 weighting as CheckChecksum and returns the total modulo 10.
    /// It returns -1 for a null or empty array or for any value outside 0 to 9.
    /// </summary>
    protected static int ComputeUpcChecksum(int[] a)
    {
        if (a == null || a.Length == 0)
        {
            return -1;
        }
        int c = 0;
        for (int i = a.Length - 2; i >= 0; i -= 2)
        {
            int f = a[i];
            if (f < 0 || f > 9)
            {
                return -1;
            }
            c += f;
        }
        c *= 3;
        for (int i = a.Length - 1; i >= 0; i -= 2)
        {
            int h = a[i];
            if (h < 0 || h > 9)
            {
                return -1;
            }
            c += h;
        }
        return c % 10;
    }

    protected int DecodeDigit(BitRow a, int b, int[][] c)
    {
        return DecodeBestDigit(a, b, c, MaxIndividualVariance, MaxAverageVariance);
    }

    /// <summary>
    /// Records the next four run widths into counters, then returns the index of the table entry
    /// with the lowest variance below f, or -1 if none is below it. On equal variances the earlier
    /// entry wins. d is passed to PatternMatchVariance as its limit argument.
    /// </summary>
    protected int DecodeBestDigit(BitRow a, int b, int[][] c, double d, double f)
    {
        if (!RecordPattern(a, b, counters))
        {
            return -1;
        }
        double g = f;
        int h = -1;
        for (int i = 0; i < c.Length; i++)
        {
            double k = DecoderBase.PatternMatchVariance(counters, c[i], d);
            if (k < g)
            {
                h = i;
                g = k;
            }
        }
        if (h >= 0)
        {
            return h;
        }
        return -1;
    }

    /// <summary>
    /// b is the end of the start guard. Left digits may match either half of LAndGPatterns. An
    /// index from 10 to 19 marks a G-coded digit whose value is the index minus 10, and sets a bit
    /// in c, with the first digit as bit 5.
    /// </summary>
    protected bool DecodeEan13Digits(BitRow a, int b)
    {
        format = Token.EAN13;
        digits.Clear();
        Array.Clear(counters, 0, 4);
        int c = 0;
        int d = b;
        for (int f = 0; f < 6 && d < a.Length; f++)
        {
            int g = DecodeDigit(a, d, LAndGPatterns);
            if (g < 0 || g > 19)
            {
                return false;
            }
            digits.Add(g % 10);
            // A digit's four widths add up to its length, so d moves to the start of the next
            // digit.
            for (int i = 0; i < counters.Length; i++)
            {
                d += counters[i];
            }
            if (g >= 10)
            {
                c |= 1 << (5 - f);
            }
        }
        // The six parity bits encode the leading digit, which has no bars of its own. Example: L L
        // G L G G is binary 001011 = 11, index 1 of FirstDigitEncodings, so 1 is inserted first;
        // all L gives 0.
        int h = DecodeFirstDigit(c);
        if (h == -1)
        {
            return false;
        }
        digits.Insert(0, h);
        // The centre guard starts with an unset run, and patternEnd then marks where the right
        // half begins.
        if (!FindGuardPattern(a, d, true, MiddlePattern))
        {
            return false;
        }
        d = patternEnd;
        for (int f = 0; f < 6 && d < a.Length; f++)
        {
            int g = DecodeDigit(a, d, LPatterns);
            if (g < 0 || g > 9)
            {
                return false;
            }
            digits.Add(g);
            for (int i = 0; i < counters.Length; i++)
            {
                d += counters[i];
            }
        }
        // A row that ends early stops the loops with too few digits, and this count rejects it.
        if (digits.Count != 12 && digits.Count != 13)
        {
            return false;
        }
        // This final search leaves patternStart and patternEnd on the closing guard, which
        // BuildResult reads.
        return FindGuardPattern(a, d, false, StartEndPattern);
    }

    /// <summary>
    /// Same layout as EAN-13 with four digits on each side, all read with LPatterns, so no parity
    /// digit is derived and exactly 8 digits are required.
    /// </summary>
    protected bool DecodeEan8Digits(BitRow a, int b)
    {
        format = Token.EAN8;
        digits.Clear();
        Array.Clear(counters, 0, 4);
        int c = b;
        for (int d = 0; d < 4 && c < a.Length; d++)
        {
            int f = DecodeDigit(a, c, LPatterns);
            if (f < 0 || f > 9)
            {
                return false;
            }
            digits.Add(f);
            for (int g = 0; g < counters.Length; g++)
            {
                c += counters[g];
            }
        }
        if (!FindGuardPattern(a, c, true, MiddlePattern))
        {
            return false;
        }
        c = patternEnd;
        for (int d = 0; d < 4 && c < a.Length; d++)
        {
            int i = DecodeDigit(a, c, LPatterns);
            if (i < 0 || i > 9)
            {
                return false;
            }
            digits.Add(i);
            for (int k = 0; k < counters.Length; k++)
            {
                c += counters[k];
            }
        }
        if (digits.Count != 8)
        {
            return false;
        }
        return FindGuardPattern(a, c, false, StartEndPattern);
    }

    /// <summary>
    /// Reads six digits with parity bits as in EAN-13, then derives the number system and check
    /// digit from the parity value, giving 8 digits. There is no centre guard, and the closing
    /// guard is six runs starting with an unset run.
    /// </summary>
    protected bool DecodeUpcEDigits(BitRow a, int b)
    {
        format = Token.UPCE;
        digits.Clear();
        Array.Clear(counters, 0, 4);
        int c = 0;
        int d = b;
        for (int f = 0; f < 6 && d < a.Length; f++)
        {
            int g = DecodeDigit(a, d, LAndGPatterns);
            if (g < 0 || g > 19)
            {
                return false;
            }
            digits.Add(g % 10);
            for (int i = 0; i < counters.Length; i++)
            {
                d += counters[i];
            }
            if (g >= 10)
            {
                c |= 1 << (5 - f);
            }
        }
        if (digits.Count != 6 || !DecodeUpcENumberSystem(c))
        {
            return false;
        }
        return FindGuardPattern(a, d, true, UpcEEndPattern);
    }

    /// <summary>
    /// c and d record whether the first and second digits were L-coded. After the first digit, a
    /// two-run separator must match before the second is read. On success patternEnd is the end of
    /// the last digit.
    /// </summary>
    protected bool DecodeExtension2(BitRow a, int b)
    {
        format = Token.EAN2;
        digits.Clear();
        Array.Clear(counters, 0, 4);
        bool c = false;
        bool d = false;
        int f = b;
        for (int g = 0; g < 2 && f < a.Length; g++)
        {
            int h = DecodeBestDigit(a, f, LAndGPatterns, MaxIndividualVariance, MaxAverageVariance);
            if (h < 0 || h > 19)
            {
                return false;
            }
            digits.Add(h % 10);
            patternStart = f;
            for (int i = 0; i < counters.Length; i++)
            {
                f += counters[i];
            }
            if (g == 0)
            {
                c = h < 10;
            }
            else
            {
                d = h < 10;
            }
            if (g == 1)
            {
                break;
            }
            int[] k = new int[2];
            if (!RecordPattern(a, f, k))
            {
                return false;
            }
            if (DecoderBase.PatternMatchVariance(k, ExtensionSeparatorPattern, MaxIndividualVariance) > MaxAverageVariance)
            {
                return false;
            }
            for (int n = 0; n < k.Length; n++)
            {
                f += k[n];
            }
        }
        if (digits.Count != 2)
        {
            return false;
        }
        if (!CheckExtension2Parity(c, d))
        {
            return false;
        }
        patternEnd = f;
        return true;
    }

    /// <summary>
    /// Works like DecodeExtension2 with five digits and a separator after each of the first four.
    /// Parity bits go into c with the first digit as bit 4, and that value encodes the check digit
    /// that CheckExtension5Checksum then verifies.
    /// </summary>
    protected bool DecodeExtension5(BitRow a, int b)
    {
        format = Token.EAN5;
        digits.Clear();
        Array.Clear(counters, 0, 4);
        int c = 0;
        int d = b;
        for (int f = 0; f < 5 && d < a.Length; f++)
        {
            int digit = DecodeBestDigit(a, d, LAndGPatterns, MaxIndividualVariance, MaxAverageVariance);
            if (digit < 0 || digit > 19)
            {
                return false;
            }
            digits.Add(digit % 10);
            patternStart = d;
            for (int i = 0; i < counters.Length; i++)
            {
                d += counters[i];
            }
            if (digit >= 10)
            {
                c |= 1 << (4 - f);
            }
            if (f == 4)
            {
                break;
            }
            int[] k = new int[2];
            if (!RecordPattern(a, d, k))
            {
                return false;
            }
            if (DecoderBase.PatternMatchVariance(k, ExtensionSeparatorPattern, MaxIndividualVariance) > MaxAverageVariance)
            {
                return false;
            }
            for (int n = 0; n < k.Length; n++)
            {
                d += k[n];
            }
        }
        if (digits.Count != 5)
        {
            return false;
        }
        int checksum = DecodeExtension5CheckDigit(c);
        if (checksum == -1)
        {
            return false;
        }
        if (!CheckExtension5Checksum(checksum))
        {
            return false;
        }
        patternEnd = d;
        return true;
    }

    /// <summary>
    /// Returns the first digit whose parity mask equals a, or -1 when no digit has that pattern.
    /// </summary>
    private static int DecodeFirstDigit(int a)
    {
        for (int b = 0; b < 10; b++)
        {
            if (a == FirstDigitEncodings[b])
            {
                return b;
            }
        }
        return -1;
    }

    /// <summary>
    /// The row of the match is the number system, inserted first, and the column is the check
    /// digit, appended last. Example: G G G L L L is 111000 = 56, row 0 column 0, so number system
    /// 0 and check digit 0. Row 1 holds the six-bit complements of row 0.
    /// </summary>
    private bool DecodeUpcENumberSystem(int a)
    {
        for (int b = 0; b <= 1; b++)
        {
            for (int c = 0; c < 10; c++)
            {
                if (a == UpcENumberSystemAndCheckDigitPatterns[b][c])
                {
                    digits.Insert(0, b);
                    digits.Add(c);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 48 is the character code of '0', so each value from 0 to 9 becomes its digit character.
    /// </summary>
    private string DigitsToString(int[] a)
    {
        StringBuilder b = new StringBuilder();
        foreach (int c in a)
        {
            b.Append((char) (48 + c));
        }
        return b.ToString();
    }

    /// <summary>
    /// Returns the check digit whose five-bit parity mask equals a, or -1.
    /// </summary>
    private static int DecodeExtension5CheckDigit(int a)
    {
        for (int b = 0; b < 10; b++)
        {
            if (a == Extension5CheckDigitEncodings[b])
            {
                return b;
            }
        }
        return -1;
    }

    /// <summary>
    /// Digits at even positions weigh 3 and odd ones 9, and the sum's last digit must equal a.
    /// Example: 52495 gives 15+18+12+81+15 = 141, so a must be 1, which the parity value 20 (G L G
    /// L L) encodes.
    /// </summary>
    private bool CheckExtension5Checksum(int a)
    {
        int b = 0;
        for (int c = 0; c < 5; c++)
        {
            if (c % 2 != 0)
            {
                b += (int) digits[c] * 9;
            }
            else
            {
                b += (int) digits[c] * 3;
            }
        }
        return (b % 10 == a);
    }

    /// <summary>
    /// The two-digit value modulo 4 fixes the parity pair: 0 needs L L, 1 needs L G, 2 needs G L
    /// and 3 needs G G. Example: 34 % 4 = 2, so the first digit must be G-coded and the second
    /// L-coded.
    /// </summary>
    private bool CheckExtension2Parity(bool a, bool b)
    {
        int c = ((int) digits[0] * 10 + (int) digits[1]) % 4;
        switch (c)
        {
            case 0:
                return a & b;

            case 1:
                if (a)
                {
                    return !b;
                }
                return false;

            case 2:
                return !a & b;

            case 3:
                if (!a)
                {
                    return !b;
                }
                return false;
        }
        return false;
    }

    /// <summary>
    /// Every entry of LPatterns and LAndGPatterns is four run widths summing to 7. LAndGPatterns
    /// holds the ten L entries followed by ten more, so a match index of 10 or above marks a
    /// G-coded digit. The three mask tables are indexed by the digit they yield.
    /// </summary>
    static UpcEanReader()
    {
        int[] a = new int[] {1, 1, 1};
        int[] b = new int[] {1, 1, 1, 1, 1};
        int[][] c = new int[][] {new int[] {3, 2, 1, 1}, new int[] {2, 2, 2, 1}, new int[] {2, 1, 2, 2}, 
			new int[] {1, 4, 1, 1}, new int[] {1, 1, 3, 2}, new int[] {1, 2, 3, 1}, new int[] {1, 1, 1, 4}, 
			new int[] {1, 3, 1, 2}, new int[] {1, 2, 1, 3}, new int[] {3, 1, 1, 2}};
        LPatterns = c;
        LAndGPatterns = new int[][] {LPatterns[0], LPatterns[1], LPatterns[2], LPatterns[3], LPatterns[4], LPatterns[5], LPatterns[6], LPatterns[7], LPatterns[8], 
			LPatterns[9], new int[] {1, 1, 2, 3}, new int[] {1, 2, 2, 2}, new int[] {2, 2, 1, 2}, new int[] {1, 1, 4, 1}, 
			new int[] {2, 3, 1, 1}, new int[] {1, 3, 2, 1}, new int[] {4, 1, 1, 1}, new int[] {2, 1, 3, 1}, 
			new int[] {3, 1, 2, 1}, new int[] {2, 1, 1, 3}};
        FirstDigitEncodings = new int[] {0, 11, 13, 14, 19, 25, 28, 21, 22, 26};
        UpcEEndPattern = new int[] {1, 1, 1, 1, 1, 1};
        UpcENumberSystemAndCheckDigitPatterns = new int[][] {new int[] {56, 52, 50, 49, 44, 38, 35, 42, 41, 37}, 
			new int[] {7, 11, 13, 14, 19, 25, 28, 21, 22, 26}};
        // The add-on guard is three runs starting with a set run, since DecodeRow searches for it
        // with c false.
        ExtensionStartPattern = new int[] {1, 1, 2};
        MiddlePattern = b;
        ExtensionSeparatorPattern = new int[] {1, 1};
        StartEndPattern = a;
        Extension5CheckDigitEncodings = new int[] {24, 20, 18, 17, 12, 6, 3, 10, 9, 5};
    }
}
