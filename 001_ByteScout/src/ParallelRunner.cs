/*
 * ParallelRunner splits a half-open index range into contiguous segments, runs each non-empty
 * segment on its own background thread and blocks until all of them have finished. For wraps
 * ForRanges with the default segment count and a per-index loop. Setting SingleThreaded runs
 * everything inline on the calling thread instead.
 */
using System;
using System.Threading;
using System.Linq;

internal static class ParallelRunner
{
    internal static bool SingleThreaded = false;
    static int iThreadCount = 4;

    public static void For(int aStart, int aEnd, Action<int> aAction)
    {
        if (SingleThreaded)
        {
            for (int current = aStart; current < aEnd; current++)
            {
                aAction(current);
            }
            return;
        }
        // -1 selects the default of iThreadCount segments, and 1 is the minimum segment size.
        ForRanges(aStart, aEnd, -1, 1, delegate (IndexRange v)
        {
            int ls = v.Start;
            int le = v.End;
            for (int iter = ls; iter < le; iter++)
            {
                aAction(iter);
            }
        });
    }

    /// <summary>
    /// Start is inclusive and End exclusive, as every loop over a range here uses them.
    /// </summary>
    public struct IndexRange
    {
        public int Start;
        public int End;

        public override string ToString()
        {
            return Start.ToString() + ResourceStrings.DecodeString("", 63056) + End.ToString();
        }
    }

    public static void ForRanges(int aStart, int aEnd, int aSegments, int aMinSegmentSize, Action<IndexRange> aAction)
    {
        if (SingleThreaded)
        {
            aAction(new IndexRange() { Start = aStart, End = aEnd });
            return;
        }
        int segmentCount;
        if (aSegments > 0)
        {
            segmentCount = aSegments;
        }
        else
        {
            segmentCount = iThreadCount;
        }
        // Segments are sized so that segmentCount of them cover the range. Example: 0 to 10 with 4
        // segments gives size 3 and ranges [0,3), [3,6), [6,9), [9,10); 0 to 2 gives size 1 and
        // leaves the last two segments empty.
        int segmentSize = Math.Max(aMinSegmentSize, 1 + (aEnd - aStart) / segmentCount);
        AutoResetEvent[] threads = new AutoResetEvent[segmentCount];
        for (int iter = 0; iter < segmentCount; iter++)
        {
            // The loop values are copied per iteration so each thread's delegate captures its own
            // bounds rather than the shared loop variable.
            int threadindex = iter;
            int threadStart = aStart + threadindex * segmentSize;
            int threadEnd = Math.Min(aEnd, aStart + (threadindex + 1) * segmentSize);
            threads[threadindex] = new AutoResetEvent(false);
            if (threadStart >= threadEnd)
            {
                // An empty segment signals its event at once, so the wait below does not block on
                // it.
                threads[threadindex].Set();
            }
            else
            {
                new Thread(delegate (object o)
                {
                    IndexRange segment = new IndexRange() { Start = threadStart, End = threadEnd };
                    aAction(segment);
                    threads[threadindex].Set();
                })
                {
                    IsBackground = true
                }.Start();
            }
        }
        // Waiting on every event makes the call return only after all segments are done.
        for (int iter = 0; iter < segmentCount; iter++)
        {
            threads[iter].WaitOne();
        }
    }
}
