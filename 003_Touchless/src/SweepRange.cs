/*
 * Groups an index with start, stop and step values and a repeat count, which stays 0 when the
 * four-argument constructor is used.
 */
using System;

class SweepRange{
    public int Index;
    public float Start;
    public float Stop;
    public float Step;
    public int Repeat;
    public SweepRange(int index, float start, float stop, float step) {
        Index = index;
        Start = start;
        Stop = stop;
        Step = step;
    }

    public SweepRange(int index, float start, float stop, float step, int repeat)
        : this(index, start, stop, step) { Repeat = repeat; }
}
