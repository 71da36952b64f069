/*
 * Corrects a word of codewords over the integers modulo 929, using eccCount check codewords and
 * optional erasure positions. The static constructor builds power and logarithm tables of 3, so
 * field products become sums of logarithms, with 928 standing for the logarithm of zero. TryDecode
 * computes syndromes, builds a locator polynomial from the erasures and extends it in the manner
 * of Berlekamp–Massey. It finds the polynomial's roots by trying every field element and applies
 * Forney-style magnitudes to CorrectedWord. It returns false when these steps disagree, and it
 * sets confidence from how much check capacity was left.
 */
using System;

internal class ReedSolomonDecoder
{
    private const int Modulus = 929;
    /// <summary>
    /// Order of the multiplicative group, so exponents are reduced modulo 928; the same value marks
    /// the logarithm of zero.
    /// </summary>
    private const int LogZero = 928;
    private static readonly int[] ExpTable;
    private static readonly int[] LogTable;
    /// <summary>
    /// Copy of the last received word made by TryDecode; corrections are written here, not into the
    /// input.
    /// </summary>
    public int[] CorrectedWord;

    static ReedSolomonDecoder()
    {
        ExpTable = new int[1024];
        LogTable = new int[1024];
        int value = 1;
        LogTable[1] = LogZero;
        // ExpTable[e] = 3^e mod 929 for e from 0 to 927, and LogTable is its inverse; ExpTable[2]
        // = 9 and LogTable[9] = 2.
        for (int exponent = 0; exponent < LogZero; exponent++)
        {
            ExpTable[exponent] = value;
            if (value < Modulus)
            {
                if (exponent != LogZero)
                {
                    LogTable[value] = exponent;
                }
            }
            else
            {
                throw new System.Exception(ResourceStrings.DecodeString("", 58451));
            }
            value = value * 3 % Modulus;
        }
        // Zero, and 929 from a sum left unreduced, map to LogZero, and ExpTable[928] = 1 lets an
        // unreduced exponent of 928 act as 3^0.
        LogTable[0] = LogZero;
        ExpTable[LogZero] = 1;
        LogTable[Modulus] = LogZero;
    }

    /// <summary>
    /// Reduces an exponent modulo 928; a negative input stays negative, which is why callers add
    /// 928 before subtracting logarithms.
    /// </summary>
    private static int Wrap(int value)
    {
        return value % LogZero;
    }

    public bool TryDecode(int[] received, int[] erasures, int eccCount, out float confidence)
    {
        confidence = 0f;
        // More erasures than check codewords cannot be resolved.
        if (erasures.Length > eccCount)
        {
            return false;
        }
        CorrectedWord = new int[received.Length];
        Array.Copy(received, CorrectedWord, received.Length);

        int erasureCount = erasures.Length;
        int length = received.Length;
        int temp;
        int[] sigma = new int[2049];
        int[] syndromes = new int[2049];
        int[] previous = new int[2049];
        int[] next = new int[2049];
        int[] omega = new int[2049];
        int[] roots = new int[2048];
        int[] register = new int[2049];
        int[] locations = new int[2048];

        // Erasure indexes are rewritten in the caller's array as positions counted from the end,
        // so the last codeword is position 1.
        for (int j = 0; j < erasureCount; j++)
        {
            erasures[j] = length - erasures[j];
        }

        for (int j = 1; j <= eccCount; j++)
        {
            syndromes[j] = 0;
        }
        // Syndrome m sums each codeword times 3^(m·p), where p is its position from the end; zero
        // and negative codewords add nothing, and negative ones are stored as 0.
        for (int j = 1; j <= length; j++)
        {
            if (CorrectedWord[length - j] <= 0)
            {
                CorrectedWord[length - j] = 0;
            }
            else
            {
                temp = LogTable[CorrectedWord[length - j]];
                for (int m = 1; m <= eccCount; m++)
                {
                    syndromes[m] = (syndromes[m] + ExpTable[Wrap(temp + m * j)]) % Modulus;
                }
            }
        }

        int nonZeroSyndromes = 0;
        for (int j = 1; j <= eccCount; j++)
        {
            if (syndromes[j] != 0)
            {
                nonZeroSyndromes++;
            }
            // From here on, syndromes are kept as logarithms, with LogZero for zero.
            syndromes[j] = LogTable[syndromes[j]];
        }
        // All syndromes zero means the word is already consistent, so it is returned unchanged
        // with full confidence.
        if (nonZeroSyndromes == 0)
        {
            confidence = 1f;
            return true;
        }

        int firstRoot = 1;
        for (int j = eccCount - 1; j >= 0; j--)
        {
            sigma[j + 1] = 0;
        }
        sigma[0] = 1;
        // The erasure locator is the product of (1 + 3^p x) over the erasure positions p, built
        // one factor at a time with coefficients kept as plain values.
        if (erasureCount > 0)
        {
            sigma[1] = ExpTable[Wrap(firstRoot * erasures[0])];
            for (int j = 1; j < erasureCount; j++)
            {
                int erasureLog = Wrap(firstRoot * erasures[j]);
                for (int m = j + 1; m > 0; m--)
                {
                    temp = LogTable[sigma[m - 1]];
                    if (temp != LogZero)
                    {
                        sigma[m] = (sigma[m] + ExpTable[Wrap(erasureLog + temp)]) % Modulus;
                    }
                }
            }
        }

        // previous holds the correction polynomial in logarithm form and starts as a copy of
        // sigma.
        for (int j = 0; j < eccCount + 1; j++)
        {
            previous[j] = LogTable[sigma[j]];
        }

        int step = erasureCount;
        // Each syndrome step beyond the erasures refines sigma; discrepancy terms alternate sign
        // by coefficient index, since signs matter modulo 929.
        while (++step <= eccCount)
        {
            int discrepancy = 0;
            for (int j = 0; j < step; j++)
            {
                if (sigma[j] != 0 && syndromes[step - j] != LogZero)
                {
                    if (j % 2 == 1)
                    {
                        discrepancy = (discrepancy + ExpTable[Wrap(LogTable[sigma[j]] + syndromes[step - j])]) % Modulus;
                    }
                    else
                    {
                        discrepancy = (discrepancy + Modulus - ExpTable[Wrap(LogTable[sigma[j]] + syndromes[step - j])]) % Modulus;
                    }
                }
            }
            discrepancy = LogTable[discrepancy];
            // A zero discrepancy leaves sigma unchanged and multiplies previous by x.
            if (discrepancy == LogZero)
            {
                for (int j = eccCount - 1; j >= 0; j--)
                {
                    previous[j + 1] = previous[j];
                }
                previous[0] = LogZero;
            }
            else
            {
                // Otherwise sigma gains discrepancy × x × previous, and previous becomes the old
                // sigma divided by the discrepancy; adding 928 keeps that exponent non-negative.
                next[0] = sigma[0];
                for (int j = 0; j < eccCount; j++)
                {
                    if (previous[j] != LogZero)
                    {
                        next[j + 1] = (sigma[j + 1] + ExpTable[Wrap(discrepancy + previous[j])]) % Modulus;
                    }
                    else
                    {
                        next[j + 1] = sigma[j + 1];
                    }
                }
                if (0 <= step + erasureCount - 1)
                {
                    for (int j = 0; j <= eccCount; j++)
                    {
                        previous[j] = sigma[j] == 0 ? LogZero : Wrap(LogTable[sigma[j]] - discrepancy + Modulus - 1);
                    }
                }
                else
                {
                    for (int j = eccCount - 1; j >= 0; j--)
                    {
                        previous[j + 1] = previous[j];
                    }
                    previous[0] = LogZero;
                }
                for (int j = eccCount; j >= 0; j--)
                {
                    sigma[j] = next[j];
                }
            }
        }

        // sigma switches to logarithm form, and degree becomes the index of its highest nonzero
        // coefficient.
        int degree = 0;
        for (int j = 0; j < eccCount + 1; j++)
        {
            sigma[j] = LogTable[sigma[j]];
            if (sigma[j] != LogZero)
            {
                degree = j;
            }
        }
        for (int j = eccCount - 1; j >= 0; j--)
        {
            register[j + 1] = sigma[j + 1];
        }

        int rootCount = 0;
        int matchedErasures = 0;
        // Each pass adds j to register[j], so for candidate c it holds log sigma_j + j·c, and sum
        // evaluates sigma with alternating signs, taking sigma_0 as 1; a degree-one sigma instead
        // counts a root when its single term equals 1.
        for (int candidate = 1; candidate <= Modulus; candidate++)
        {
            int sum = 1;
            for (int j = degree; j > 0; j--)
            {
                if (register[j] != LogZero)
                {
                    register[j] = Wrap(register[j] + j);
                    if (degree != 1)
                    {
                        if (j % 2 == 0)
                        {
                            sum = (sum + ExpTable[register[j]]) % Modulus;
                        }
                        else
                        {
                            sum = (sum + Modulus - ExpTable[register[j]]) % Modulus;
                        }
                    }
                    else
                    {
                        sum = ExpTable[register[j]] % Modulus;
                        if (sum == 1)
                        {
                            sum--;
                        }
                    }
                }
            }
            // A root at candidate c marks location 928 - c. More roots than eccCount or a location
            // beyond the word length rejects the word. Roots that land on an erasure are counted.
            if (sum == 0)
            {
                roots[rootCount] = candidate;
                locations[rootCount] = LogZero - candidate;
                if (rootCount < eccCount)
                {
                    rootCount++;
                }
                else
                {
                    return false;
                }
                if (locations[rootCount - 1] <= length)
                {
                    int location = locations[rootCount - 1];
                    foreach (int erasure in erasures)
                    {
                        if (location == erasure)
                        {
                            matchedErasures++;
                            break;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            // The search ends as soon as degree roots are found.
            if (rootCount >= degree)
            {
                break;
            }
        }

        // The word is rejected unless sigma has exactly degree roots, every erasure is among them,
        // and the roots plus unmatched erasures stay at most eccCount - 1.
        if (degree != rootCount)
        {
            return false;
        }
        if (erasureCount > 0)
        {
            if (rootCount < erasureCount)
            {
                return false;
            }
            if (matchedErasures != erasureCount)
            {
                return false;
            }
            if (rootCount + (erasureCount - matchedErasures) > eccCount - 1)
            {
                return false;
            }
        }

        // Confidence is the share of check codewords not taken by roots, so 2 roots with eccCount
        // 8 give 0.75; taking them all gives 0 and rejects the word.
        confidence = (float)(eccCount - rootCount) / eccCount;
        if (confidence == 0f)
        {
            return false;
        }

        // Coefficient j of omega sums syndrome j+1-m times sigma_m for m up to min(degree, j),
        // subtracting odd m, and keeps terms below x^eccCount in logarithm form.
        int omegaDegree = 0;
        for (int j = 0; j < eccCount; j++)
        {
            temp = 0;
            for (int m = degree < j ? degree : j; m >= 0; m--)
            {
                if (syndromes[j + 1 - m] != LogZero && sigma[m] != LogZero)
                {
                    if (m % 2 == 1)
                    {
                        temp = (temp + Modulus - ExpTable[Wrap(syndromes[j + 1 - m] + sigma[m])]) % Modulus;
                    }
                    else
                    {
                        temp = (temp + ExpTable[Wrap(syndromes[j + 1 - m] + sigma[m])]) % Modulus;
                    }
                }
            }
            if (temp != 0)
            {
                omegaDegree = j;
            }
            omega[j] = LogTable[temp];
        }
        omega[eccCount] = LogZero;

        // For each root, the magnitude is omega evaluated at its power of 3, divided by the
        // product of (1 - 3^(r - r_j)) over the other roots. Reducing 930 - v mod 929 gives 1 - v
        // without going negative, so v = 5 gives 925.
        for (int root = rootCount - 1; root >= 0; root--)
        {
            int numerator = 0;
            for (int j = omegaDegree; j >= 0; j--)
            {
                if (omega[j] != LogZero)
                {
                    numerator = (numerator + ExpTable[Wrap(omega[j] + (j + 1) * roots[root])]) % Modulus;
                }
            }
            int denominator = 1;
            for (int j = 0; j < rootCount; j++)
            {
                if (j != root)
                {
                    temp = (930 - ExpTable[Wrap(LogZero - roots[j] + roots[root])]) % Modulus;
                    denominator = ExpTable[Wrap(LogTable[denominator] + LogTable[temp])];
                }
            }
            if (denominator == 0)
            {
                return false;
            }
            int magnitude = ExpTable[Wrap(LogTable[numerator] + LogTable[1] + Modulus - 1 - LogTable[denominator])] % Modulus;
            // The magnitude is subtracted at index length - location, only when the numerator is
            // nonzero and that index falls inside the word.
            if (numerator != 0 && locations[root] < length + 1)
            {
                int position = length - locations[root];
                if (position < length)
                {
                    CorrectedWord[position] = (CorrectedWord[position] + Modulus - magnitude) % Modulus;
                }
            }
        }
        return true;
    }
}
