/*
 * Scans one line's run widths for a wide run at an even index that follows four narrower runs of
 * similar width. Each such run yields a candidate that starts and ends at that run's start. The
 * base finder gets an empty template, so only its tolerance and module limit are used here.
 */
using System.Collections.Generic;

internal class FixedWindowFinder : SegmentFinder
{
    public FixedWindowFinder(LineDetector detector)
        : base(detector, new int[0])
    {
    }

    public override System.Collections.Generic.IEnumerable<Candidate3> Enumerate(ScanLine line)
    {
        int[] positions = line.Starts;
        int[] widths = line.Lengths;
        int count = line.Count;
        // Starting at 8 and stepping by 2 tests only even-indexed runs as the wide run, and keeps
        // index i - 4 in range.
        for (int i = 8; i < count; i += 2)
        {
            if (6 > widths[i])
            {
                continue;
            }
            int previous = widths[i - 1];
            if (4f * this.MaxModule < previous)
            {
                continue;
            }
            // Module estimate from the preceding run: 6 gives 4, while 2 gives 1.33, which is
            // raised to the floor of 2.
            float module = previous / 1.5f;
            if (module < 2f)
            {
                module = 2f;
            }
            if (!(widths[i] < this.Tolerance * module))
            {
                int lower = previous / 5;
                int upper = previous * 5;
                int width = widths[i - 2];
                // Each of the three runs before the preceding run must lie in [previous/5,
                // previous*5], so a previous run of 10 accepts 2 to 50; width is reassigned inside
                // the condition.
                if (!(width < lower) && (width <= upper && (width = widths[i - 3]) >= lower && width <= upper && (width = widths[i - 4]) >= lower && width <= upper))
                {
                    int position = positions[i];
                    // Begin and end are both the wide run's start, with type code -1 and zero
                    // scores and module.
                    Candidate3 item = new Candidate3(new Candidate2(-1, 0f, 0f, 0f), position, position, line.Row);
                    yield return item;
                }
            }
        }
    }
}
