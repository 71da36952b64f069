/*
 * Walks a pixel line over a BitmapAnalyzer with a LineStepper and turns what it crosses into bar
 * and space measurements. The constructor moves the stepper to the first pixel of the requested
 * color. ReadRunWidths consumes pixels from that same stepper, so repeated reads continue where
 * the last one stopped. TraceScanLines and BuildRunHistogram build their own steppers between two
 * given points and divide that span into 17 modules. TraceScanLines expands each uncertain module
 * into every candidate StitchPattern.
 */
using System;
using System.Collections.Generic;

internal class EdgeScanner
{
    private BitmapAnalyzer bitmap;
    private LineStepper stepper;
    private float moduleSize;
    private int runCount;
    private bool currentColor;
    private bool unbounded;
    private float minWidth;
    private float maxWidth;

    public EdgeScanner(BitmapAnalyzer bitmap, FloatPoint start, FloatPoint end, int runCount, bool color, bool unbounded, float moduleSize)
    {
        this.bitmap = bitmap;
        stepper = new LineStepper((GridPoint)start, (GridPoint)end);
        this.runCount = runCount;
        this.moduleSize = moduleSize;
        // Skips pixels until one matches color; if none does, the stepper ends done, which an
        // unbounded read then reports as null.
        while (!stepper.IsDone() && bitmap.IsOn(stepper.Current) != color)
        {
            stepper.Advance();
        }
        currentColor = color;
        this.unbounded = unbounded;
    }

    public float ModuleSize { get { return moduleSize; } }

    public GridPoint Position { get { return stepper.Current; } }

    public void MoveTo(FloatPoint point)
    {
        stepper.Reset((GridPoint)point);
    }

    public GridPoint FindNextEdge(FloatPoint point)
    {
        LineStepper probe = new LineStepper(stepper);
        // The search budget is one and a half module widths, rounded; a module size of 4 gives 6
        // steps forward and 7 backward.
        int limit = (int)Math.Round(moduleSize * 1.5f);
        probe.Reset((GridPoint)point);
        // The direction tried first depends on whether the starting pixel overlaps; the other
        // direction is tried only when the first returns Invalid.
        if (bitmap.Overlaps(probe.Current))
        {
            GridPoint found = FindEdgeBackward(probe, limit);
            if (found == GridPoint.Invalid)
            {
                probe = new LineStepper(stepper);
                probe.Reset((GridPoint)point);
                found = FindEdgeForward(probe, limit);
            }
            return found;
        }
        GridPoint edge = FindEdgeForward(probe, limit);
        if (edge == GridPoint.Invalid)
        {
            probe = new LineStepper(stepper);
            probe.Reset((GridPoint)point);
            edge = FindEdgeBackward(probe, limit);
        }
        return edge;
    }

    /// <summary>
    /// Steps backward over non-overlapping pixels and then over overlapping ones, and returns the
    /// last overlapping pixel met, the far end of that run; Invalid when the budget, raised by one
    /// here, runs out first.
    /// </summary>
    private GridPoint FindEdgeBackward(LineStepper probe, int limit)
    {
        int steps = 0;
        GridPoint last = probe.Current;
        limit++;
        while (bitmap.Contains(probe.Current) && steps < limit && !bitmap.Overlaps(probe.Current))
        {
            probe.Retreat();
            steps++;
        }
        while (bitmap.Contains(probe.Current) && steps < limit && bitmap.Overlaps(probe.Current))
        {
            last = probe.Current;
            probe.Retreat();
            steps++;
        }
        if (steps >= limit)
        {
            return GridPoint.Invalid;
        }
        return last;
    }

    /// <summary>
    /// Steps forward past any overlapping pixels and then past the gap after them, stopping on the
    /// next overlapping pixel or where the line leaves the bitmap; Invalid if the budget runs out
    /// first.
    /// </summary>
    private GridPoint FindEdgeForward(LineStepper probe, int limit)
    {
        int steps = 0;
        while (bitmap.Contains(probe.Current) && steps < limit && bitmap.Overlaps(probe.Current))
        {
            probe.Advance();
            steps++;
        }
        while (bitmap.Contains(probe.Current) && steps < limit && !bitmap.Overlaps(probe.Current))
        {
            probe.Advance();
            steps++;
        }
        if (steps >= limit)
        {
            return GridPoint.Invalid;
        }
        return probe.Current;
    }

    public float Score { get { return stepper.TraveledLength; } }

    public Direction2 Extent { get { return stepper.Direction; } }

    public float[] ReadModuleRuns()
    {
        return ReadRunWidths(runCount, 17);
    }

    /// <summary>
    /// Reads count alternating runs, starting with the current color, and returns the sums of each
    /// pair of neighbouring runs, scaled so that all runs together span modules units; null when
    /// fewer runs are found.
    /// </summary>
    public float[] ReadRunWidths(int count, int modules)
    {
        if (unbounded && stepper.IsDone())
        {
            return null;
        }
        int[] runs = new int[count];
        int found = 0;
        int run = 0;
        int total = 0;
        // Bounded scanners stop where the line leaves the bitmap; unbounded ones also keep going
        // while the stepper is not done.
        while ((unbounded && !stepper.IsDone() || bitmap.Contains(stepper.Current)) && found < count)
        {
            // Pixels of the current color lengthen the run. A color change closes the run only
            // when it is longer than a third of the module size, so more than (int)(6 / 3) = 2
            // pixels for size 6. The new run then starts at 1 for the pixel just seen.
            if (bitmap.IsOn(stepper.Current) == currentColor)
            {
                run++;
            }
            else if (run > (int)(moduleSize / 3f))
            {
                runs[found++] = run;
                total += run;
                run = 1;
                currentColor = !currentColor;
            }
            else
            {
                // A color change that came too soon is treated as noise: the last stored run is
                // reopened, it absorbs the short run plus the current pixel, and the color flips
                // back to it; before any run is stored, the noise only lengthens the current run.
                if (found > 0)
                {
                    found--;
                    run = runs[found] + run + 1;
                }
                else
                {
                    run++;
                }
                currentColor = !currentColor;
            }
            // The stepper moves only while runs are still missing, so after a full read it rests
            // on the pixel that ended the last run.
            if (found < count)
            {
                stepper.Advance();
            }
        }
        if (found != count)
        {
            return null;
        }
        // Eight runs totaling 34 pixels with modules 17 give unit 2, so neighbouring runs of 4 and
        // 2 become width 3; the last run pairs with the first.
        float unit = (float)total / modules;
        float[] widths = new float[found];
        for (int j = 0; j < found; j++)
        {
            widths[j] = (runs[j] + runs[(j + 1) % found]) / unit;
        }
        return widths;
    }

    /// <summary>
    /// Splits the line from from to to into 17 equal cells and stores, for each cell, the fraction
    /// of its length lying on overlapping pixels.
    /// </summary>
    public LinkedList<int[]> TraceScanLines(GridPoint from, GridPoint to, float threshold)
    {
        float[] samples = new float[17];
        Offset span = from - to;
        float step = span.Length / 17f;
        LineStepper line = new LineStepper(from, to);
        int index = 0;
        float coverage = 0f;
        float boundary = step;
        float previous = 0f;
        float origin = 0f;
        // When the first pixel does not overlap, it is skipped and distances are measured from one
        // pixel further on.
        if (!bitmap.Overlaps(line.Current))
        {
            line.Advance();
            origin = 1f;
        }
        while (!line.IsDone())
        {
            bool on = bitmap.Overlaps(line.Current);
            line.Advance();
            span = line.Current - from;
            float distance = span.Length - origin;
            // Crossing a cell boundary closes the cell and carries the overlapping part beyond the
            // boundary into the next one; with cell length 2, an overlapping pixel ending at
            // distance 2.5 leaves 0.5 in the next cell.
            if (distance > boundary)
            {
                if (on)
                {
                    coverage += boundary - previous;
                }
                samples[index++] = coverage / step;
                coverage = on ? distance - boundary : 0f;
                boundary += step;
            }
            else if (on)
            {
                coverage += distance - previous;
            }
            previous = distance;
        }
        // The end cells are forced to 1 and 0 whatever was measured, and only cells within 0.1 of
        // threshold count as uncertain.
        samples[0] = 1f;
        samples[16] = 0f;
        minWidth = threshold - 0.1f;
        maxWidth = threshold + 0.1f;
        StitchPattern pattern = new StitchPattern(minWidth, maxWidth);
        LinkedList<int[]> results = new LinkedList<int[]>();
        EnumeratePatterns(samples, 1, pattern, results);
        return results;
    }

    /// <summary>
    /// Counts up to eight runs along the line, as if it starts on an overlapping run. It accepts
    /// them only with at least seven color changes and fewer pixels past the eighth run than one
    /// seventeenth of the line length. The result holds the neighbour-pair sums in 17ths of the
    /// total, rounded; otherwise the list is empty.
    /// </summary>
    public LinkedList<int[]> BuildRunHistogram(GridPoint from, GridPoint to)
    {
        Offset span = from - to;
        float maxOverflow = span.Length / 17f;
        LineStepper line = new LineStepper(from, to);
        if (!bitmap.Overlaps(line.Current))
        {
            line.Advance();
        }
        int transitions = 0;
        int[] runs = new int[8];
        bool color = true;
        int overflow = 0;
        while (!line.IsDone())
        {
            bool on = bitmap.Overlaps(line.Current);
            line.Advance();
            // The pixel where the color changes already counts toward the new run.
            if (color != on)
            {
                transitions++;
                color = on;
            }
            if (transitions < 8)
            {
                runs[transitions]++;
            }
            else
            {
                overflow++;
            }
        }
        LinkedList<int[]> results = new LinkedList<int[]>();
        if (transitions >= 7 && overflow < maxOverflow)
        {
            int total = 0;
            for (int j = 0; j < 8; j++)
            {
                total += runs[j];
            }
            double unit = total / 17d;
            int[] widths = new int[8];
            for (int j = 0; j < 8; j++)
            {
                widths[j] = (int)Math.Round((runs[j] + runs[(j + 1) % 8]) / unit);
            }
            results.AddLast(widths);
        }
        return results;
    }

    /// <summary>
    /// Feeds certain samples to pattern in order, and at the first uncertain one it recurses twice,
    /// trying the nearer of 0 and 1 first, each time on a new StitchPattern built from pattern.
    /// Every path that reaches the end and passes FinishRow adds one result, so k uncertain samples
    /// can give up to 2^k results. It relies on minWidth and maxWidth set by TraceScanLines.
    /// </summary>
    private void EnumeratePatterns(float[] samples, int index, StitchPattern pattern, LinkedList<int[]> results)
    {
        while (index < 17 && (samples[index] < minWidth || samples[index] > maxWidth))
        {
            pattern.Advance(samples[index++]);
        }
        if (index >= 17)
        {
            if (pattern.FinishRow())
            {
                results.AddLast(pattern.SumAdjacent());
            }
            return;
        }
        float saved = samples[index];
        if (saved < (minWidth + maxWidth) / 2f)
        {
            samples[index] = 0f;
            EnumeratePatterns(samples, index, new StitchPattern(pattern), results);
            samples[index] = 1f;
            EnumeratePatterns(samples, index, new StitchPattern(pattern), results);
        }
        else
        {
            samples[index] = 1f;
            EnumeratePatterns(samples, index, new StitchPattern(pattern), results);
            samples[index] = 0f;
            EnumeratePatterns(samples, index, new StitchPattern(pattern), results);
        }
        // Restoring the sample leaves the caller's array as it was before this level changed it.
        samples[index] = saved;
    }
}
