/*
 * Builds Segment2 objects from a BitGrid the way the plain segment builder does, scanning one axis
 * then the other and linking hits on adjacent lines through two swapped index arrays. It reacts
 * only to clear-to-set changes and gives every new Segment2 the configured distance threshold and
 * a running id. The result keeps only segments whose truncated length lies strictly between
 * minLength and maxLength.
 */
using System.Collections.Generic;

internal class WeightedSegmentBuilder
{
    private int width;
    private int height;
    private int minLength;
    private int maxLength;
    private bool scanRows;
    private bool scanColumns;

    private LinkedList<Segment2> segments;
    private Segment2[] previous;
    private Segment2[] current;

    /// <summary>
    /// Ids keep counting across Build calls on the same instance, since nothing resets this field.
    /// </summary>
    private int nextId = 0;
    private float distanceThreshold = 0.1f;

    #region Constructors

    public WeightedSegmentBuilder(int minLength, int maxLength, float distanceThreshold)
    {
        Configure(minLength, maxLength, true, true, distanceThreshold);
    }

    public WeightedSegmentBuilder(int minLength, int maxLength, bool scanColumns, float distanceThreshold)
    {
        Configure(minLength, maxLength, true, scanColumns, distanceThreshold);
    }

    public WeightedSegmentBuilder(int minLength, int maxLength, bool scanRows, bool scanColumns, float distanceThreshold)
    {
        Configure(minLength, maxLength, scanRows, scanColumns, distanceThreshold);
    }


    protected void Configure(int minLength, int maxLength, bool scanRows, bool scanColumns, float distanceThreshold)
    {
        this.minLength = minLength;
        this.maxLength = maxLength;
        this.scanRows = scanRows;
        this.scanColumns = scanColumns;
        this.distanceThreshold = distanceThreshold;
    }

    #endregion

    public LinkedList<Segment2> Build(BitGrid bmp)
    {
        width = bmp.Width;
        height = bmp.Height;

        segments = new LinkedList<Segment2>();
        if (scanRows)
        {
            current = new Segment2[width];
            previous = new Segment2[width];

            for (int i = 0; i < width; i++)
                previous[i] = null;

            for (int x = 0; x < height; x++)
            {
                // The first pass passes rowChunk false and the second passes true, the reverse of
                // the plain builder; here the coordinates are swapped before they reach Segment2
                // rather than inside it.
                ScanLine(x, bmp.GetColumn(x), false);
            }
        }

        if (scanColumns)
        {
            current = new Segment2[height];
            previous = new Segment2[height];

            for (int i = 0; i < height; i++)
                previous[i] = null;

            for (int x = 0; x < width; x++)
            {
                ScanLine(x, bmp.GetOutputColumn(x), true);
            }
        }

        LinkedList<Segment2> result = new LinkedList<Segment2>();
        foreach (Segment2 r in segments)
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

        Segment2[] curr = previous;

        for (int i = 0; i < lineLength; ++i)
        {
            bool newState = line[i];

            // Only a clear-to-set change starts or extends a segment. A set-to-clear change and
            // every unchanged position clear current[i], so only rising edges link between lines.
            if (!prevState && newState)
            {
                Segment2 blob = null;
                for (int j1 = i - 1; j1 <= i + 1 && j1 < lineLength; j1++)
                {
                    if (j1 < 0)
                        continue;

                    Segment2 n = curr[j1];
                    if (n != null && n.IsHorizontal == newState &&
                        (rowChunk ? n.Add(y, i) : n.Add(i, y)))
                    {
                        blob = n;
                        break;
                    }
                }

                if (blob == null)
                {
                    blob = rowChunk ? new Segment2(y,i, newState,true, distanceThreshold, nextId++) : 
                        new Segment2(i,y, newState, false, distanceThreshold, nextId++);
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

        // Swapping makes this line's hits the lookup table for the next line and reuses the old
        // array as the next current one; its entries up to the next line's length are overwritten
        // position by position.
        Segment2[] tmp = previous;
        previous = current;
        current = tmp;
    }
}
