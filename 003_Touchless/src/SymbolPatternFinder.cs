/*
 * Turns a run of measured element widths into candidate symbol values, with subclasses supplying
 * FindSymbol to map integer element widths to a value. DecodeCandidates scales the widths to
 * adjacent-pair sums with TryParseWidths, recovers single widths with TryResolveSymbols and checks
 * them through FindValidSymbol. When that fails and searchNearby is set, ScanNearbyCandidates
 * tries neighbouring integer sums ranked by distance. Results are cached per raw width string, and
 * the remaining protected helpers split widths by index parity and count width patterns.
 */
using System;
using System.Collections;

abstract class SymbolPatternFinder
{
    /// <summary>
    /// Maps the raw width string built by TryParseWidths to its result list; a hit returns the same
    /// ArrayList instance, so a caller that changes it changes the cached entry.
    /// </summary>
    private Hashtable cache = new Hashtable();
    
    abstract public int FindSymbol(int[] widths, int totalWidth, eap kind);

    /// <summary>
    /// Rejects any element width below 1, which End-mode resolution can produce, before the
    /// subclass lookup runs.
    /// </summary>
    private int FindValidSymbol(int[] widths, int totalWidth, eap kind)
    {
        for (int i = 0; i < widths.Length; i++)
        {
            int size = widths[i];
            if (size < 1) return -1;
        }
        return FindSymbol(widths, totalWidth, kind);
    }
    
    public ArrayList DecodeCandidates(int[] widths, int totalWidth, eap kind, bool searchNearby)
    {
        ArrayList result = new ArrayList();

        int[] sizes;
        float[] positions;
        string code;
        
        if (TryParseWidths(widths, totalWidth, out sizes, out positions, out code))
        {
            // The cache is checked only after a successful parse, since the key is built there.
            if (cache.ContainsKey(code))
                return (ArrayList)cache[code];

            int intermediateWidth;
            int[] intermediate;
            int value;
            // A direct resolution gets distance 0f; the nearby scan runs only when resolution or
            // lookup fails.
            if (TryResolveSymbols(sizes, totalWidth, kind, out intermediateWidth, out intermediate)
                && (value = FindValidSymbol(intermediate, totalWidth, kind)) != -1)
            {
                result.Add(new eao(intermediate, sizes, value, 0f));
            }
            else if (searchNearby)
            {
                result = ScanNearbyCandidates(sizes, positions, totalWidth, kind);
            }
        }

        // Empty results are cached too, so the same widths are not scanned again.
        cache[code] = result;
        return result;
    }

    /// <summary>
    /// For each pair sum, offers the truncated value and its neighbours above and below with their
    /// distances from the measured float, then walks combinations through ebp until a move or
    /// distance limit stops it.
    /// </summary>
    private ArrayList ScanNearbyCandidates(int[] sizes, float[] positions, int totalWidth, eap kind)
    {
        ArrayList result = new ArrayList();

        ArrayList[] positionBands = new ArrayList[sizes.Length];

        for (int i = 0; i < sizes.Length; i++)
        {
            // If we are looking for an end of the code, assume the pattern
            // will end with a width of 1.
            if (kind == eap.End && i == (sizes.Length - 1))
            {
                // Two final elements of width 1 sum to 2, matching what TryResolveSymbols fixes
                // for eap.End, so this band has one entry with zero cost.
                positionBands[sizes.Length - 1] = new ArrayList();
                positionBands[sizes.Length - 1].Add(new ebp.ebq(2, 0));
                continue;
            }

            ArrayList sizesAtPosition = new ArrayList(3);
            float position = positions[i];
            int curPos = (int) Math.Truncate(position);

            // Example: position 4.3 yields 4 at 0.3, 5 at 0.7 and 3 at 1.3.
            sizesAtPosition.Add(new ebp.ebq(curPos, Math.Abs(position - curPos)));
            sizesAtPosition.Add(new ebp.ebq(curPos+1, Math.Abs(position - curPos - 1)));
            sizesAtPosition.Add(new ebp.ebq(curPos-1, Math.Abs(position - curPos + 1)));

            sizesAtPosition.Sort();                

            positionBands[i] = sizesAtPosition;
        }

        float currentMax = 0;
        int[] currentSizes = new int[positionBands.Length];
        ebp iter = new ebp(positionBands);

        int moves = 0;
        const int moveAllDivisor = 10;
        // The walk ends after ten moves per pair sum, or once the current distance reaches
        // SortedScanner.bkuu times the number of sums.
        int maxMoves = sizes.Length * moveAllDivisor;
        float maxDistance = sizes.Length * SortedScanner.bkuu;
        while (!iter.ayvo())
        {
            if (moves++ >= maxMoves)
                break;

            if (currentMax >= maxDistance)
                break;

            int[] indices = iter.Current(out currentMax);

            for (int j = 0; j < indices.Length; j++)
            {
                // Each band index picks the ayvp of that band's entry, giving one concrete set of
                // pair sums.
                currentSizes[j] = ((ebp.ebq) positionBands[j][indices[j]]).ayvp;
            }

            int trueSize;
            int[] intermediate;
            if (TryResolveSymbols(currentSizes, totalWidth, kind, out trueSize, out intermediate))
            {
                int value;
                if ((value = FindValidSymbol(intermediate, totalWidth, kind)) != -1)
                {
                    // currentSizes is reused on every pass, so a clone is stored; the candidate
                    // records currentMax as its distance.
                    result.Add(new eao(intermediate, (int[]) currentSizes.Clone(), value, currentMax));
                }
            }
            iter.ayvk();
        }
        result.Sort();

        return result;
    }
    
    protected bool TryParseWidths(int[] widths, int totalWidth, out int[] sizes, out float[] positions, out string code)
    {
        // w is the total measured width used to scale each pair sum to totalWidth modules.
        int w = 0;
        for (int i = 0; i < widths.Length; i++)
        {
            w += widths[i];
        }

        code = "";
        
        sizes = new int[widths.Length-1];
        positions = new float[widths.Length-1];
        for (int i = 0; i < widths.Length - 1; i++)
        {
            // Example: widths 1 and 2 with w = 30 and totalWidth = 15 give 3 * 15 / 30 = 1.5,
            // which rounds to 2.
            float floatPos = (float) (widths[i] + widths[i + 1]) * totalWidth / w;

            int pos = (int) Math.Floor(floatPos + 0.5f);

            // Values just above 1 are lifted to 1.5 and 2, and values from just above 12.5 to 13
            // are held at 12.5 and 12; anything else rounding outside 2 to 12 fails, e.g. exactly
            // 1.0 rounds to 1.
            if (floatPos < 1 + 0.5f && floatPos > 1f)
            {
                floatPos = 1 + 0.5f;
                pos = 2;
            } else if (floatPos > 12 + 0.5f && floatPos <= 12 + 1)
            {
                floatPos = 12 + 0.5f;
                pos = 12;
            } else if (pos < 1 + 1 || pos > 11 + 1)
                return false;

            positions[i] = floatPos;
            sizes[i] = pos;

            // The key joins the raw widths with a table separator, so only identical measurements
            // share a cache entry.
            code += widths[i] + StringTable.bdnr(344767);
        }
        code += widths[widths.Length - 1];

        return true;
    }
    
    protected bool TryResolveSymbols(int[] sums, int totalWidth, eap kind, out int width, out int[] elements)
    {
        // Each recovered element equals its pair sum minus the element before it, giving
        // sums.Length + 1 widths.
        elements = new int[sums.Length + 1];

        if (kind != eap.End)
        {
            width = 0;

            // The first element is tried from 1 upward; a total other than totalWidth returns
            // false at once, else the first start meeting the kind rule wins. Example: sums
            // {3,4,5}, totalWidth 8: start 1 gives 1,2,2,3, fitting Even; Odd needs start 2,
            // giving 2,1,3,2.
            for (int i = 1; i < sums[0]; i++)
            {
                elements[0] = width = i;
                
                // min tracks odd-index elements and oddMin even-index ones, element 0 included;
                // both start at 10, so only widths below 10 lower them.
                int min = 10;
                int oddMin = 10;
                if (elements[0] < oddMin)
                    oddMin = elements[0];

                for (int j = 1; j < sums.Length + 1; j++)
                {
                    elements[j] = sums[j - 1] - elements[j - 1];
                    width += elements[j];

                    if (j % 2 == 1)
                        if (elements[j] < min) min = elements[j];
                    if (j % 2 == 0)
                        if (elements[j] < oddMin) oddMin = elements[j];
                }
                
                if (width != totalWidth)
                    return false;

                if (min >= 1 && oddMin >= 1 && (kind == eap.Odd && min == 1 || kind == eap.Even && oddMin == 1 || kind == eap.Any))
                {
                    return true;
                } 
            }
            return false;
        }

        // For eap.End the last two elements are fixed at 1 and the rest solved backwards; results
        // here may be zero or negative, which FindValidSymbol rejects.
        elements[sums.Length] = elements[sums.Length - 1] = 1;
        width = 2;

        for (int i = sums.Length - 2; i >= 0; i--)
        {
            elements[i] = sums[i] - elements[i + 1];

            width += elements[i];
        }
			
        return width == totalWidth;
    }

    protected int[] SplitEvenWidths(int[] widths, out int sum)
    {
        // Copies and sums the elements at even indexes; widths needs an even length, since an odd
        // one indexes past res. Example: {1,2,3,4} gives {1,3} with sum 4.
        int[] res = new int[widths.Length / 2];

        sum = 0;
        for (int i = 0; i < widths.Length; i += 2)
        {
            sum += (res[i / 2] = widths[i]);
        }

        return res;
    }

    protected int[] SplitOddWidths(int[] widths, out int sum)
    {
        // Same for odd indexes: {1,2,3,4} gives {2,4} with sum 6.
        int[] res = new int[widths.Length / 2];

        sum = 0;
        for (int i = 1; i < widths.Length; i += 2)
        {
            sum += (res[i / 2] = widths[i]);
        }

        return res;
    }

    protected int CountCombinations(int[] widths, int count, int maxWidth, bool noNarrow)
    {
        // Counts the patterns of the same total that precede widths position by position: for each
        // position but the last, each smaller trial width num adds the ways to spread the rest
        // over the later elements, less those breaking the limits.
        int size = 0;

        int w = 0;
        for (int j = 0; j < count; j++)
        {
            w += widths[j];
        }

        int n;
        int lockBits = 0;
        for (n = 0; n < count - 1; n++)
        {
            int num = 1;
            // Bit n stays set only through the first trial; an element of width 1 runs no trials
            // and keeps its bit, so the noNarrow subtraction applies only from num 2 and while
            // every earlier element was wider than 1.
            lockBits |= 1 << n;

            while (num < widths[n])
            {
                int res = Combinations(w - num - 1, (count - n - 2));

                if (noNarrow && lockBits == 0 && w - num - (count - n - 1) >= count - n - 1)
                {
                    res -= Combinations(w - num - (count - n), (count - n - 2));
                }

                // With more than one element after n, patterns putting one later element over
                // maxWidth are subtracted once per later element; with only the last one left, the
                // single pattern giving it w - num is dropped when that exceeds maxWidth.
                if ((count - n - 1) > 1)
                {
                    int lessVal = 0;
                    for (int mxV = w - num - (count - n - 2); mxV > maxWidth; mxV--)
                    {
                        lessVal += Combinations(w - num - mxV - 1, (count - n - 3));
                    }
                    res -= lessVal * (count - 1 - n);
                }
                else if (w - num > maxWidth)
                    res -= 1;

                size += res;
                num++;
                lockBits &= ~(1 << n);
            }
            // For widths[n] of at least 1, num now equals widths[n], so w becomes the total left
            // for the elements after n.
            w -= num;
        }
        
        return size;
    }

    private int Combinations(int n, int r)
    {
        // Computes n choose r from the larger of r and n - r, multiplying the top factors down
        // while dividing by 1, 2, ... to keep products small. Example C(5,2): r becomes 3, then 5
        // / 1 = 5 and 5 * 4 / 2 = 10.
        if (n - r > r)
            r = n - r;

        int ret = 1;
        int den = 1;
        for (int i = n; i > r; i--)
        {
            ret *= i;
            if (den <= n - r)
            {
                ret /= den;
                den++;
            }
        }
        for (; den <= n - r; den++)
        {
            ret /= den;
        }
        return ret;
    }
}
