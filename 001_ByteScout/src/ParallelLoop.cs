/*
 * Runs a loop body over an integer range by splitting it into contiguous parts, giving each
 * non-empty part its own background thread, then blocking until every part has signalled its
 * event. ParallelFor is the per-index form built on ParallelForRanges.
 */
using System;
using System.Threading;

internal static class ParallelLoop
{
    static int DefaultPartCount = 8;
    
    public static void ParallelFor(int from, int to, Action<int> body)
    {
        // Uses the default part count and parts of at least one index.
        ParallelForRanges(from, to, -1, 1, (range) =>
        {
            for (int i = range.Start2; i < range.End; i++)
            {
                body(i);
            }
        });
    }
    
    /// <param name="minPartLength">Minimum length of each part</param>
    public static void ParallelForRanges(int from, int to, int partCount, int minPartLength, Action<IndexRange> body)
    {
        int parts = (partCount < 1) ? DefaultPartCount : partCount;
        // E.g. 0 to 10 in 8 parts gives length 1 + 10/8 = 2, so parts 0-4 cover 0..10 and parts
        // 5-7 are empty.
        int partLength = Math.Max(minPartLength, 1 + (to - from) / parts);
        
        AutoResetEvent[] doneEvents = new AutoResetEvent[parts];
        
        for (int k = 0; k < parts; k++)
        {
            // Copied per iteration, so each thread keeps its own index and bounds.
            int index = k;
            int start = from + k * partLength;
            int end = Math.Min(to, from + (k + 1) * partLength);
            
            doneEvents[index] = new AutoResetEvent(false);
            
            void Run(object state)
            {
                var range = new IndexRange() { Start2 = start, End = end };
                    
                body(range);
                
                doneEvents[index].Set();
            }
            
            if (start < end)
            {
                new Thread(Run) { IsBackground = true }.Start();
            }
            else
            {
                // Empty parts signal at once, so the wait below does not block on them.
                doneEvents[index].Set();
            }
        }
        
        for (int k = 0; k < parts; k++)
        {
            doneEvents[k].WaitOne();
        }
    }

    public struct IndexRange
    {
        public int Start2;
        public int End;
        
        public override string ToString()
        {
            return Start2.ToString()+" - "+End.ToString();
        }
    }
}
