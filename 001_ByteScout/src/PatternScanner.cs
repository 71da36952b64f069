/*
 * Picks start-edge candidates from a run-encoded row without a supplied pattern. A false run at
 * least 6 pixels long and at least Tolerance times max(gap / 1.5, 2) must be followed by a true
 * run (the gap) no longer than 4 * MaxModule, and then three runs each between gap / 5 and gap *
 * 5. Each match yields a candidate at the gap's first column on the scanned row.
 */
using System.Collections.Generic;

internal class PatternScanner : SegmentFinder {
    public PatternScanner(LineDetector detector) : base(detector, new int[0]) {
    }

    public override System.Collections.Generic.IEnumerable<Candidate3> Enumerate(ScanLine line) {
        int[] starts = line.Starts;
        int[] lengths = line.Lengths;
        int count = line.Count;
        int position;
        int bar, gap, minRun;
        float minBar;
        int run;

        // Stepping by 2 keeps index i on false runs; the leading sentinel run always passes the
        // length-6 test.
        for (int i = 0; i < count - 5; i += 2) {
            bar = lengths[i];
            gap = lengths[i + 1];
            if (bar < 6 || gap > 4f * MaxModule) {
                continue;
            }
            minBar = gap / 1.5f;
            if (minBar < 2f) {
                minBar = 2f;
            }
            if (bar < Tolerance * minBar) {
                continue;
            }
            minRun = gap / 5;
            int maxRun = gap * 5;
            run = lengths[i + 2];
            if (run < minRun || run > maxRun) {
                continue;
            }
            run = lengths[i + 3];
            if (run < minRun || run > maxRun) {
                continue;
            }
            run = lengths[i + 4];

            if (run < minRun || run > maxRun) {
                continue;
            }
            position = starts[i + 1];
            yield return new Candidate3(new Candidate2(-1, 0f, 0f, 0f), position, position, line.Row);
        }
    }

}
