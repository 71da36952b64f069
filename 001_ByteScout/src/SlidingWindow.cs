using System;

internal class SlidingWindow
{

    private byte[] window;
    private int position;
    /// <summary>
    /// Index just past the last byte in the sliding window.
    /// </summary>
    private int end;
    /// <summary>
    /// Number of bits the hash is shifted for each byte.
    /// </summary>
    private const int HashShift = 4;

    private const int HashSize = 2048;
    /// <summary>
    /// The hash table has 2048 entries.
    /// We take our mask by 0x7ff.
    /// </summary>
    private const int HashMask = 2047;
    private const int WindowSize = 8192;
    /// <summary>
    /// The prev table is indexed by position.
    /// We take our mask by 0x1fff.
    /// </summary>
    private const int WindowMask = 8191;
    private const int BufferSize = 16384;
    internal const int MaxMatchLength = 258;
    internal const int MinMatchLength = 3;
    /// <summary>
    /// Number of hash chain entries searched for a match.
    /// </summary>
    private const int MaxChain = 32;
    /// <summary>
    /// Match length below which the lazy search follows the full chain.
    /// </summary>
    private const int LazyThreshold = 4;
    /// <summary>
    /// Match length that ends the search.
    /// </summary>
    private const int NiceLength = 32;
    /// <summary>
    /// Longest match for which a better match one byte later is tried.
    /// </summary>
    private const int MaxLazyLength = 6;
    /// <summary>
    /// Links each position to the previous position with the same hash.
    /// </summary>
    private ushort[] prev;
    /// <summary>
    /// Hashtable. Stores the last position inserted for each hash.
    /// </summary>
    private ushort[] head;
    public SlidingWindow()
    {
        window = new byte[BufferSize + 262];//need extra padding for lookahead
        prev = new ushort[WindowSize + MaxMatchLength];
        head = new ushort[HashSize];

        /* Start after the history area. */
        position = WindowSize;
        end = position;
    }
    public int Available
    {
        get
        {
            return end - position;
        }
    }

    /// <summary>
    /// Returns how much space is available for adding data into window.
    /// </summary>
    public int Free
    {
        get
        {
            return BufferSize - end;
        }
    }
    /// <summary>
    /// Copy data from byte array to pending buffer.
    /// </summary>
    /// <param name="buffer">
    /// The buffer containing the data.
    /// </param>
    /// <param name="offset">
    /// The offset of first byte to write.
    /// </param>
    /// <param name="count">
    /// The number of bytes to write.
    /// </param>
    public void Append(byte[] buffer, int offset, int count)
    {
        System.Array.Copy(buffer, offset, window, end, count);
        end += count;
    }

    public void Slide()
    {
        System.Array.Copy(window, position - WindowSize, window, 0, WindowSize);
        int i;

        for (i = 0; i < HashSize; i++)
        {
            int value = head[i] - WindowSize;
            if (value > 0)
                head[i] = (ushort)value;
            else
                head[i] = 0;
        }
        for (i = 0; i < WindowSize; i++)
        {
            long value = prev[i] - WindowSize;
            if (value <= 0)
                prev[i] = 0;
            else
                prev[i] = (ushort)value;
        }

        position = WindowSize;
        end = position;
    }
    /// <summary>
    /// Make a hash function of three bytes.
    /// </summary>
    /// <param name="hash">
    /// The already computed hash of two bytes.
    /// </param>
    /// <param name="value">
    /// The value of the third byte.
    /// </param>
    /// <returns>
    /// The new hash value for the three bytes.
    /// </returns>
    private uint UpdateHash(uint hash, byte value)
    {
        return ((hash) << HashShift) ^ value;
    }
    /// <summary>
    /// Inserts the current position into the hash table and returns
    /// the previous head of its hash chain.
    /// </summary>
    private uint InsertString(ref uint hash)
    {
        hash = UpdateHash(hash, window[position + 2]);
        var match = (uint)(head[hash & HashMask]);
        head[hash & HashMask] = (ushort)position;

        /* Link the previous head of this hash chain. */
        prev[position & WindowMask] = (ushort)match;

        return match;
    }
    private void SkipMatch(ref uint hash, int length)
    {
        int remaining = end - position;
        if (remaining <= length)
        {
            position += length - 1;
            return;
        }
        while (--length > 0)
        {
            /* Call it for all skipped characters */
            InsertString(ref hash);
            position++;
        }
    }
    /// <summary>
    /// Produces the next symbol from the window.
    /// Always returns true.
    /// </summary>
    internal bool NextToken(MatchToken token)
    {
        /* The hash of the first bytes at the current position. */
        uint hash;

        /* The candidate position of a match. */
        int candidate;

        /* Our best match in algorithm. */
        int distance = 0, length;

        hash = UpdateHash(0, window[position]);
        hash = UpdateHash(hash, window[position + 1]);

        if (end - position > MinMatchLength)
        {
            candidate = (int)InsertString(ref hash);
        }
        else
            candidate = 0;

        if (candidate != 0)
        {
            length = FindMatch(candidate, out distance, MaxChain, NiceLength);
            if (position + length > end)
                length = end - position;
        }
        else
            length = 0;

        if (length < MinMatchLength)
        {
            /* no match, but a literal byte */
            token.Kind = Depth2.Literal;
            token.Literal = window[position];
            position++;
        }
        else
        {
            position++;
            if (length <= MaxLazyLength)
            {
                /* Now find a better match, using our result of previous find. */
                int nextLength;
                int nextDistance = 0;

                int nextCandidate = (int)InsertString(ref hash);

                if (nextCandidate != 0)
                {
                    nextLength = FindMatch(nextCandidate, out nextDistance, (length < LazyThreshold) ? MaxChain : MaxChain >> 2, NiceLength);
                    if (position + nextLength > end)
                        nextLength = end - position;
                }
                else
                    nextLength = 0;

                if (nextLength > length)
                {
                    /*
                     * We have a better match starting one byte later.  Output
                     * the skipped byte and the new match.
                     */
                    token.Kind = Depth2.LiteralAndMatch;
                    token.Literal = window[(position - 1)];
                    token.Distance = nextDistance;
                    token.Length = nextLength;
                    position++;
                    length = nextLength;
                    SkipMatch(ref hash, length);
                }
                else
                {
                    /*
                     * No we don't have a better match at the next position.
                     * output old match
                     */
                    token.Kind = Depth2.Match;
                    token.Distance = distance;
                    token.Length = length;
                    length--;
                    position++;

                    SkipMatch(ref hash, length);
                }
            }
            else
            {
                /* Take a long match, skip all bytes of match. */

                token.Kind = Depth2.Match;
                token.Distance = distance;
                token.Length = length;

                SkipMatch(ref hash, length);
            }
        }

        /*
         * Slide the window when the buffer is full.
         */
        if (position == BufferSize)
            Slide();
        return true;
    }
    private int FindMatch(int candidate, out int distance, int chainLength, int niceLength)
    {
        int bestLength = 0;
        int bestPosition = 0;
        int limit = position - WindowSize;
        byte scanEnd = window[position];
        while (candidate > limit)
        {
            if (window[candidate + bestLength] == scanEnd)
            {
                int length = 0;
                for (; length < MaxMatchLength; length++)
                {
                    if (window[position + length] != window[candidate + length])
                        break;
                }
                if (length > bestLength)
                {
                    bestLength = length;
                    bestPosition = candidate;
                    if (length > niceLength)
                        break;
                    scanEnd = window[position + length];
                }
            }
            if (--chainLength == 0)
                break;
            candidate = prev[candidate & WindowMask];
        }

        distance = position - bestPosition - 1;

        if (bestLength == MinMatchLength && distance >= BufferSize)
            return 0;
        return bestLength;
    }
}
