/*
 * Corrects errors and erasures in a codeword block with Reed–Solomon arithmetic modulo 929, using
 * generator 3. TryCorrect first computes syndromes. It then seeds an error locator from the
 * erasures, refines it Berlekamp–Massey style, finds its roots by trying every field element, and
 * applies Forney's formula at each root. Polynomials are mostly held in log form, with 928 marking
 * a zero value. After a true result, Codewords holds the corrected block.
 */
using System;

internal class ErrorCorrector
{
    private const int Modulus = 929;
    private const int LogOfZero = 928;
    private static readonly int[] ExpTable; // x -> Rx
    private static readonly int[] LogTable; // Rx -> x
    public int[] Codewords;

    static ErrorCorrector()
    {
        // ExpTable[i] = 3^i mod 929 for i from 0 to 927, and LogTable inverts it. Because 3
        // produces all 928 non-zero values, each slot is set once, and LogTable[1] is overwritten
        // with 0 at i = 0. ExpTable[928] = 1 lets exponent 928 wrap to 3^0.
        ExpTable = new int[1024];
        LogTable = new int[1024];
        int x = 1;
        LogTable[1] = 928;
        for (int i = 0; i < 928; i++)
        {
            ExpTable[i] = x;
            if (x >= 929)
                throw new System.Exception(StringTable.bdnr(310802));
            if (i != 928)
                LogTable[x] = i;
            x *= 3;
            x %= 929;
        }
        LogTable[0] = 928;
        ExpTable[928] = 1;
        LogTable[929] = 928;
    }

    /// <summary>
    /// Reduces exponents modulo 928, the size of the multiplicative group.
    /// </summary>
    private static int Mod(int a)
    {
        return a % 928;
    }

    public bool TryCorrect(int[] received, int[] erasures, int numECCodewords, out float reliability)
    {
        reliability = 0;
        if (erasures.Length > numECCodewords)
            return false;

        Codewords = new int[received.Length];
        Array.Copy(received, Codewords, received.Length);

        int erasureCount = erasures.Length;
        int length = received.Length;
        int logValue;
        int[] locator = new int[2049];
        int[] syndromes = new int[2049];
        int[] previous = new int[2049];
        int[] next = new int[2049];
        int[] evaluator = new int[2049];
        int[] roots = new int[2048];
        int[] search = new int[2049];
        int[] positions = new int[2048];

        // Rewrites the caller's erasure indexes in place as distances from the end, matching the
        // pos given to each codeword below. With length 10, index 7 becomes 3.
        for (int idx = 0; idx < erasureCount; idx++)
        {
            erasures[idx] = length - erasures[idx];
        }

        // Find the syndrome polynomial (Sj)
        for (int j = 1; j <= numECCodewords; j++)
        {
            syndromes[j] = 0;
        }
        // The codeword at index length − pos adds c × 3^(j·pos) to syndrome j, so the last
        // codeword has pos 1. Zero or negative codewords add nothing and are set to 0 in the copy.
        for (int pos = 1; pos <= length; pos++)
        {
            if (Codewords[length - pos] <= 0)
            {
                Codewords[length - pos] = 0;
            }
            else
            {
                logValue = LogTable[Codewords[length - pos]];
                for (int j = 1; j <= numECCodewords; j++)
                {
                    syndromes[j] = (syndromes[j] + ExpTable[Mod(logValue + j * pos)]) % 929;
                }
            }
        }
        int nonZero = 0;
        for (int j = 1; j <= numECCodewords; j++)
        {
            if (syndromes[j] != 0)
            {
                nonZero++;
            }
            // Syndromes are kept as logs from here on. If they are all zero, the block is accepted
            // unchanged with reliability 1.
            syndromes[j] = LogTable[syndromes[j]];
        }
        if (nonZero == 0)
        {
            reliability = 1.0f;
            return true;
        }

        for (int v = numECCodewords - 1; v >= 0; v--)
        {
            locator[v + 1] = 0;
        }
        locator[0] = 1;
        // The locator begins as the product of (1 + 3^e·x) over the erasure distances e, in value
        // form.
        if (erasureCount > 0)
        {
            locator[1] = ExpTable[Mod(erasures[0])];
            for (int e = 1; e < erasureCount; e++)
            {
                int exponent = Mod(erasures[e]);
                for (int j = e + 1; j > 0; j--)
                {
                    logValue = LogTable[locator[j - 1]];
                    if (logValue != 928)
                    {
                        locator[j] = (locator[j] + ExpTable[Mod(exponent + logValue)]) % 929;
                    }
                }
            }
        }
        for (int j = 0; j < numECCodewords + 1; j++)
        {
            previous[j] = LogTable[locator[j]];
        }

        int r = erasureCount;
        // Each pass takes one more syndrome, starting after those used up by erasures. The
        // discrepancy sums locator[j]·S(r−j) with signs alternating by j. When it is zero, the
        // correction polynomial in previous is only shifted up one degree.
        while (++r <= numECCodewords)
        {
            int discrepancy = 0;
            for (int j = 0; j < r; j++)
            {
                if (locator[j] != 0 && syndromes[r - j] != 928)
                {
                    if (j % 2 == 1)
                    {
                        discrepancy = (discrepancy + ExpTable[Mod(LogTable[locator[j]] + syndromes[r - j])]) % 929;
                    }
                    else
                    {
                        discrepancy = (discrepancy + 929 - ExpTable[Mod(LogTable[locator[j]] + syndromes[r - j])]) % 929;
                    }
                }
            }
            discrepancy = LogTable[discrepancy];
            if (discrepancy == 928)
            {
                for (int v = numECCodewords - 1; v >= 0; v--)
                {
                    previous[v + 1] = previous[v];
                }
                previous[0] = 928;
            }
            else
            {
                // Otherwise the locator becomes locator + Δ·x·previous, and previous becomes the
                // old locator divided by Δ. Adding 929 − 1 keeps the log difference non-negative.
                next[0] = locator[0];
                for (int j = 0; j < numECCodewords; j++)
                {
                    if (previous[j] != 928)
                    {
                        next[j + 1] = (locator[j + 1] + ExpTable[Mod(discrepancy + previous[j])]) % 929;
                    }
                    else
                    {
                        next[j + 1] = locator[j + 1];
                    }
                }
                for (int j = 0; j <= numECCodewords; j++)
                {
                    previous[j] = locator[j] == 0 ? 928 : Mod(LogTable[locator[j]] - discrepancy + 929 - 1);
                }
                for (int v = numECCodewords; v >= 0; v--)
                {
                    locator[v] = next[v];
                }
            }
        }

        // degree is the index of the highest non-zero locator coefficient. search starts as a
        // log-form copy of the locator.
        int degree = 0;
        for (int j = 0; j < numECCodewords + 1; j++)
        {
            locator[j] = LogTable[locator[j]];
            if (locator[j] != 928)
            {
                degree = j;
            }
        }
        for (int v = numECCodewords - 1; v >= 0; v--)
        {
            search[v + 1] = locator[v + 1];
        }

        int rootCount = 0;
        int erasureMatches = 0;
        // At each candidate, j is added to the log of coefficient j, multiplying it by 3^j. The
        // terms are then added to the constant 1 with signs by parity. A zero sum marks a root,
        // and candidate c gives position 928 − c from the end.
        for (int candidate = 1; candidate <= 929; candidate++)
        {
            int sum = 1;
            for (int j = degree; j > 0; j--)
            {
                if (search[j] != 928)
                {
                    search[j] = Mod(search[j] + j);
                    if (degree != 1)
                    {
                        if (j % 2 == 0)
                            sum = (sum + ExpTable[search[j]]) % 929;
                        else
                            sum = (sum + 929 - ExpTable[search[j]]) % 929;
                    }
                    else
                    {
                        // A degree-one locator has a root where its single term equals 1.
                        sum = ExpTable[search[j]] % 929;
                        if (sum == 1) sum--;
                    }
                }
            }
            if (sum == 0)
            {
                roots[rootCount] = candidate;
                positions[rootCount] = 928 - candidate;
                // The block is rejected if there are more roots than error-correction codewords
                // allow, or if a position lies beyond the block. Roots that hit an erasure are
                // counted.
                if (rootCount < numECCodewords)
                    rootCount++;
                else
                    return false;

                if (positions[rootCount - 1] <= length)
                {
                    int position = positions[rootCount - 1];
                    foreach (int erasure in erasures)
                    {
                        if (position == erasure)
                        {
                            erasureMatches++;
                            break;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            if (rootCount >= degree) break;
        }

        // Fewer roots than the locator's degree rejects the block.
        if (degree != rootCount)
        {
            return false;
        }
        // Every erasure must be among the roots, and the root count must stay below
        // numECCodewords.
        if (erasureCount > 0)
        {
            if (rootCount < erasureCount)
                return false;
            if (erasureMatches != erasureCount)
                return false;
            if (rootCount + (erasureCount - erasureMatches) > numECCodewords - 1)
                return false;
        }

        // With 8 error-correction codewords and 2 roots this is 6 / 8 = 0.75. A result of 0 is
        // rejected.
        reliability = (numECCodewords - rootCount) / (float)numECCodewords;
        if (reliability == 0.0f)
        {
            return false;
        }

        // The evaluator is syndromes × locator truncated to numECCodewords terms, with signs by
        // the parity of k. evaluatorDegree marks its highest non-zero term.
        int evaluatorDegree = 0;
        for (int j = 0; j < numECCodewords; j++)
        {
            logValue = 0;
            for (int k = degree < j ? degree : j; k >= 0; k--)
            {
                if (syndromes[j + 1 - k] != 928 && locator[k] != 928)
                {
                    if (k % 2 == 1)
                    {
                        logValue = (logValue + 929 - ExpTable[Mod(syndromes[j + 1 - k] + locator[k])]) % 929;
                    }
                    else
                    {
                        logValue = (logValue + ExpTable[Mod(syndromes[j + 1 - k] + locator[k])]) % 929;
                    }
                }
            }
            if (logValue != 0)
            {
                evaluatorDegree = j;
            }
            evaluator[j] = LogTable[logValue];
        }
        evaluator[numECCodewords] = 928;

        for (int root = rootCount - 1; root >= 0; root--)
        {
            // The numerator evaluates the evaluator at the root using exponents j + 1. The
            // denominator multiplies 1 − 3^(root − other) over every other root.
            int numerator = 0;
            for (int j = evaluatorDegree; j >= 0; j--)
            {
                if (evaluator[j] != 928)
                {
                    numerator = (numerator + ExpTable[Mod(evaluator[j] + (j + 1) * roots[root])]) % 929;
                }
            }

            int denominator = 1;
            for (int other = 0; other < rootCount; other++)
            {
                if (other != root)
                {
                    int factor = (930 - ExpTable[Mod(928 - roots[other] + roots[root])]) % 929;
                    denominator = ExpTable[Mod(LogTable[denominator] + LogTable[factor])];
                }
            }

            if (denominator == 0)
            {
                return false;
            }

            // Since LogTable[1] is 0, this is numerator / denominator. It is subtracted from the
            // codeword at length − position only when the numerator is non-zero.
            int error = ExpTable[Mod(LogTable[numerator] + LogTable[1] + 929 - 1 - LogTable[denominator])] % 929;

            if (numerator != 0 && positions[root] < length + 1)
            {
                int index = length - positions[root];
                if (index < length)
                {
                    Codewords[index] = (Codewords[index] + 929 - error) % 929;
                }
            }
        }
        return true;
    }
}
