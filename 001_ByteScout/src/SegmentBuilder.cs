/*
 * Finds edge segments in a BitGrid by scanning it line by line, once along one axis and once along
 * the other, and chaining each change between set and clear bits to a Segment that had a matching
 * change at a neighbouring position on the previous line. Two index arrays hold, per position, the
 * segment touched on the previous line and on the current one, and they are swapped after every
 * line. Build returns only segments whose length falls strictly between the configured bounds.
 */
using System.Collections.Generic;

internal class SegmentBuilder
{
    private int width;
    private int height;
    private int minLength;
    private int maxLength;
    private bool scanRows;
    private bool scanColumns;
    private LinkedList<Segment> segments;
    private Segment[] previous;
    private Segment[] current;

    public SegmentBuilder(int minLength, int maxLength)
    {
        Configure(minLength, maxLength, true, true);
    }

    public SegmentBuilder(int minLength, int maxLength, bool scanColumns)
    {
        Configure(minLength, maxLength, true, scanColumns);
    }

    public SegmentBuilder(int minLength, int maxLength, bool scanRows, bool scanColumns)
    {
        Configure(minLength, maxLength, scanRows, scanColumns);
    }

    protected void Configure(int minLength, int maxLength, bool scanRows, bool scanColumns)
    {
        this.minLength = minLength;
        this.maxLength = maxLength;
        this.scanRows = scanRows;
        this.scanColumns = scanColumns;
    }

    /// <summary>
    /// Each pass starts with an all-null previous array, so no segment links across passes. The
    /// arrays are sized to width for the GetColumn pass and to height for the GetOutputColumn pass,
    /// and each line's Length must not exceed that size.
    /// </summary>
    public LinkedList<Segment> Build(BitGrid bmp)
    {
        width = bmp.Width;
        height = bmp.Height;

        segments = new LinkedList<Segment>();
        if (scanRows)
        {
            current = new Segment[width];
            previous = new Segment[width];

            for (int i = 0; i < width; i++)
                previous[i] = null;

            for (int x = 0; x < height; x++)
            {
                ScanLine(x, bmp.GetColumn(x), true);
            }
        }

        if (scanColumns)
        {
            current = new Segment[height];
            previous = new Segment[height];

            for (int i = 0; i < height; i++)
                previous[i] = null;

            for (int x = 0; x < width; x++)
            {
                ScanLine(x, bmp.GetOutputColumn(x), false);
            }
        }

        // Length is truncated to an integer before the strict test, so with minLength 2 a segment
        // of length 2.9 is dropped.
        LinkedList<Segment> result = new LinkedList<Segment>();
        foreach (Segment r in segments)
        {
            int len = (int)r.Length;
            if (r != null && len > minLength && len < maxLength)
            {
                result.AddLast(r);
            }
        }

        return result;
    }


    private void ScanLine(int y, BitRow line, bool rowChunk)
    {
        bool prevState = false;
        int lineLength = line.Length;

        Segment[] curr = previous;

        for (int i = 0; i < lineLength; ++i)
        {
            bool newState = line[i];

            // A Segment only grows from a change of the same polarity. Positions i-1, i and i+1 of
            // the previous line are tried in that order, and the first one whose Add accepts the
            // point wins.
            if (prevState ^ newState)
            {
                Segment blob = null;
                for (int j1 = i - 1; j1 <= i + 1 && j1 < lineLength; j1++)
                {
                    if (j1 < 0)
                        continue;

                    Segment n = curr[j1];
                    if (n != null && n.Horizontal == newState &&
                        n.Add(i, y))
                    {
                        blob = n;
                        break;
                    }
                }

                if (blob == null)
                {
                    blob = new Segment(i,y, newState, rowChunk);
                    segments.AddLast(blob);
                }

                current[i] = blob;
            }
            else
            {
                current[i] = null;
            }
            prevState = newState;
        }

        Segment[] tmp = previous;
        previous = current;
        current = tmp;
    }
}
