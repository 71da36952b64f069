/*
 * Runs a body over the half-open range [a, b), either inline on the calling thread when Sequential
 * is set, or split across background threads. ParallelForRanges cuts the range into contiguous
 * chunks and starts one thread for each non-empty chunk. It then blocks until every slot's
 * AutoResetEvent has been set. ParallelFor wraps a per-index action in a LoopBody, so each thread
 * loops over its own chunk.
 */
using System;
using System.Threading;

internal static class Parallel
{
  internal static bool Sequential;
  private static int workerCount;

  static Parallel()
  {
    // A default of 4 chunks is used whenever the caller passes fewer than 1.
    Parallel.workerCount = 4;
  }

  public static void ParallelFor(int a, int b, Action<int> c)
  {
    if (Parallel.Sequential)
    {
      for (int num = a; num < b; ++num)
        c(num);
      return;
    }
    // A chunk count of -1 selects workerCount, and a minimum chunk size of 1 imposes no floor.
    Parallel.ParallelForRanges(a, b, -1, 1, new Action<Parallel.IndexRange>(new Parallel.LoopBody()
    {
      Body = c
    }.RunRange));
  }

  public static void ParallelForRanges(int a, int b, int c, int d, Action<Parallel.IndexRange> e)
  {
    Parallel.RangeState state = new Parallel.RangeState();
    state.Body = e;
    if (Parallel.Sequential)
    {
      state.Body(new Parallel.IndexRange()
      {
        Start = a,
        End = b
      });
      return;
    }
    int num3 = c;
    if (c < 1)
      num3 = Parallel.workerCount;
    int length = num3;
    // For a=0, b=10 and 4 slots, the size is max(d, 1 + 10/4) = 3, giving chunks 0-3, 3-6, 6-9 and
    // 9-10. With d = 5 the chunks become 0-5 and 5-10, and the last two slots are empty.
    int num4 = Math.Max(d, 1 + (b - a) / length);
    state.DoneEvents = new AutoResetEvent[length];
    for (int index = 0; index < length; ++index)
    {
      Parallel.WorkerArgs args = new Parallel.WorkerArgs();
      args.State = state;
      args.Slot = index;
      args.Start = a + index * num4;
      args.End = Math.Min(b, a + (index + 1) * num4);
      // The event exists before the thread starts, so the worker always has an event to set.
      args.State.DoneEvents[args.Slot] = new AutoResetEvent(false);
      if (args.Start < args.End)
        new Thread(new ParameterizedThreadStart(args.RunWorker))
        {
          IsBackground = true
        }.Start();
      else
        args.State.DoneEvents[args.Slot].Set();
    }
    for (int index = 0; index < length; ++index)
      state.DoneEvents[index].WaitOne();
  }

  public struct IndexRange
  {
    public int Start;
    public int End;

    public override string ToString()
    {
      return this.Start.ToString() + "-->" + End;
    }
  }

  private sealed class LoopBody
  {
    public Action<int> Body;

    public LoopBody()
    {
    }

    internal void RunRange(Parallel.IndexRange a)
    {
      int start = a.Start;
      int end = a.End;
      for (int c = start; c < end; ++c)
      {
        Action<int> action = this.Body;
        int num = c;
        action(num);
      }
    }
  }

  private sealed class RangeState
  {
    public Action<Parallel.IndexRange> Body;
    public AutoResetEvent[] DoneEvents;

    public RangeState()
    {
    }
  }

  private sealed class WorkerArgs
  {
    public int Start;
    public int End;
    public int Slot;
    public Parallel.RangeState State;

    public WorkerArgs()
    {
    }

    internal void RunWorker(object a)
    {
      Parallel.IndexRange range = new Parallel.IndexRange();
      range.Start = this.Start;
      range.End = this.End;
      this.State.Body(range);
      this.State.DoneEvents[this.Slot].Set();
    }
  }
}
