using System;

/// <summary>
/// Bitap (shift-and) approximate matching that allows up to k character errors.
/// </summary>
internal static class TextSearch
{
    /// <summary>
    /// A Method for performing an approximate search
    /// </summary>
    internal static Int32 FindFuzzyIndex(String text, String pattern, Int32 k, Boolean IsCase, Int32 pos = 0)
    {
        Int32 Result = -1;

        // if case ignoring, copy all and convert to lower
        if (!IsCase)
        {
            text = text.ToLower();
            pattern = pattern.ToLower();
        }

        // correct input
        if (string.IsNullOrEmpty(pattern) || string.IsNullOrEmpty(text))
            return -1;

        Int32 aWordLength = pattern.Length;

        // m is the size of the characters set
        Int32 sizeOfSearchArray = Char.MaxValue + 1;
        // Bit 1 << length marks a full match, so it must fit in a 32-bit Int32.
        if (aWordLength > 31)
            return -1;

        // Initialize all bit-arrays R.
        Int32[] r = new Int32[(k + 1) * 4];
        for (Int32 j = 0; j <= k; j++)
            r[j] = ~1;

        // Init mask_x table
        Int32[] mask_x = new Int32[sizeOfSearchArray];
        for (Int32 i = 0; i < sizeOfSearchArray; i++)
            mask_x[i] = -1;

        for (Int32 i = 0; i < aWordLength; i++)
            mask_x[pattern[i]] &= ~(1 << i);

        Int32 n;
        // Scan text.

        for (n = pos; n < text.Length; n++)
        {
            Int32 oldRdash;
            Int32 Rdash = r[0];

            r[0] |= mask_x[text[n]];
            r[0] <<= 1;

            for (Int32 j = 1; j <= k; j++)
            {
                oldRdash = r[j];

                r[j] = (Rdash & (r[j] | mask_x[text[n]])) << 1;

                Rdash = oldRdash;
            }

            if ((r[k] & (1 << aWordLength)) == 0)
            {
                // Start index of a match ending at n. For example, "abc" in "xabc" with k = 0
                // matches at n = 3, giving 3 - 3 + 1 = 1.
                Result = n - aWordLength + 1;
                break;
            }
        }
        return Result;
    }
}
