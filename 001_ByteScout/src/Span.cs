/*
 * Closed intervals with a merge of overlapping ones and an overlap test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class Span
{
    public float Min;
    public float Max;

    public Span()
    {
    }

    public Span(float begin, float end)
    {
        this.Min = begin;
        this.Max = end;
    }

    /// <summary>
    /// Sorts by Min and sweeps; spans that overlap or touch join into a new Span, and isolated ones
    /// are returned as the same objects. Example: [0, 5], [3, 8], [10, 12] gives [0, 8], [10, 12];
    /// null or empty gives an empty list.
    /// </summary>
    public static List<Span> Merge(IEnumerable<Span> ranges)
    {
        List<Span> result = new List<Span>();

        if (ranges == null || !ranges.Any())
            return result;

        var newRanges = ranges.OrderBy(r => r.Min).ToList();

        var current = newRanges[0];

        for (int i = 1; i < newRanges.Count; i++)
        {
            var next = newRanges[i];

            if (current.Max < next.Min)
            {
                result.Add(current);
                current = next;
            }
            else
            {
                current = new Span(current.Min, Math.Max(current.Max, next.Max));
            }
        }

        result.Add(current);

        return result;
    }

    /// <summary>
    /// Touching ends count as overlap.
    /// </summary>
    public bool Overlaps(Span range)
    {
        float low = range.Max;
        float hi = Min;

        return low >= hi && range.Min <= Max;
    }
}
