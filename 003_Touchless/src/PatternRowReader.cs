/*
 * Measures bar and space runs along a line in an EdgeSearcher image, stepping a LineWalker pixel
 * by pixel. The constructor moves the walker to the first pixel of startColor. ReadRunWidths then
 * consumes runs from there, flipping the color field at each run, so later calls carry on along
 * the line. FindNextPattern snaps a point to a nearby black edge. ExtractPatterns and
 * ComputeRunHistogram scale a segment to 17 modules and return candidate width patterns.
 */
using System;
using System.Collections.Generic;

internal class PatternRowReader
{
    private EdgeSearcher image;
    private LineWalker walker;
    private float moduleSize;
    private int barCount;
    private bool color;
    private bool walkToEnd;
    private float minRatio;
    private float maxRatio;

    public PatternRowReader(EdgeSearcher img, FloatPoint start, FloatPoint end, int numberOfBars, bool startColor, bool walkToEnd, float moduleSize)
    {
        image = img;
        walker = new LineWalker((OptionalPoint)start, (OptionalPoint)end);
        barCount = numberOfBars;
        this.moduleSize = moduleSize;
        // Skips pixels until one has startColor, stopping early once azpt is true.
        while (!walker.azpt() && img.IsSetPoint(walker.Current) != startColor)
            walker.azpu();
        color = startColor;
        this.walkToEnd = walkToEnd;
    }

    public float ModuleSize
    {
        get
        {
            return this.moduleSize;
        }
    }

    public OptionalPoint Current
    {
        get
        {
            return this.walker.Current;
        }
    }

    public void SeekTo(FloatPoint a)
    {
        this.walker.azps((OptionalPoint)a);
    }

    /// <summary>
    /// Uses a copy of the walker, so the reader's position is kept. The reach is 1.5 modules, so
    /// moduleSize 4 gives 6 steps. From a black pixel it looks backward for the start of its run,
    /// and from a white one forward for the next black. If the first direction fails, it tries the
    /// other.
    /// </summary>
    public OptionalPoint FindNextPattern(FloatPoint a)
    {
        LineWalker probe = new LineWalker(this.walker);
        int limit = (int)Math.Round((double)(this.moduleSize * 1.5f));
        probe.azps((OptionalPoint)a);

        if (this.image.IsBlack(probe.Current))
        {
            OptionalPoint found = this.ScanBackward(probe, limit);
            if (found == OptionalPoint.Empty)
            {
                probe = new LineWalker(this.walker);
                probe.azps((OptionalPoint)a);
                found = this.ScanForward(probe, limit);
            }
            return found;
        }

        OptionalPoint next = this.ScanForward(probe, limit);
        if (next == OptionalPoint.Empty)
        {
            probe = new LineWalker(this.walker);
            probe.azps((OptionalPoint)a);
            next = this.ScanBackward(probe, limit);
        }
        return next;
    }

    /// <summary>
    /// Backs over white pixels and then through black ones, returning the last black pixel passed.
    /// Raising b gives one more step than forward. It returns Empty when the step count reaches the
    /// limit.
    /// </summary>
    private OptionalPoint ScanBackward(LineWalker a, int b)
    {
        int steps = 0;
        OptionalPoint last = a.Current;
        b++;
        while (this.image.__ncf56087467f1cbabb0362c46(a.Current) && steps < b && !this.image.IsBlack(a.Current))
        {
            a.azpv();
            ++steps;
        }
        while (this.image.__ncf56087467f1cbabb0362c46(a.Current) && steps < b && this.image.IsBlack(a.Current))
        {
            last = a.Current;
            a.azpv();
            ++steps;
        }
        if (steps >= b)
            return OptionalPoint.Empty;
        return last;
    }

    /// <summary>
    /// Skips the black run under the start, then white pixels, and returns the first black pixel
    /// after them, or Empty once b steps are used.
    /// </summary>
    private OptionalPoint ScanForward(LineWalker a, int b)
    {
        int steps = 0;
        while (this.image.__ncf56087467f1cbabb0362c46(a.Current) && steps < b && this.image.IsBlack(a.Current))
        {
            a.azpu();
            ++steps;
        }
        while (this.image.__ncf56087467f1cbabb0362c46(a.Current) && steps < b && !this.image.IsBlack(a.Current))
        {
            a.azpu();
            ++steps;
        }
        if (steps >= b)
            return OptionalPoint.Empty;
        return a.Current;
    }

    public float PatternWidth
    {
        get
        {
            return this.walker.bkwe;
        }
    }

    public FloatVector Bounds
    {
        get
        {
            return this.walker.bkwd;
        }
    }

    public float[] GetRunWidths()
    {
        return this.ReadRunWidths(this.barCount, 17);
    }

    /// <summary>
    /// Collects a runs of alternating color. A run no longer than moduleSize / 3 is noise: it is
    /// merged into the previous run with the current pixel, and the color flips back. Returns null
    /// unless exactly a runs are found.
    /// </summary>
    public float[] ReadRunWidths(int a, int b)
    {
        if (this.walkToEnd && this.walker.azpt())
            return null;

        int[] barCounters = new int[a];
        int num1 = 0;
        int num2 = 0;
        int total = 0;
        // Continues while walkToEnd is set and azpt is false, or while __ncf56087467f1cbabb0362c46
        // accepts the current point.
        while ((this.walkToEnd && !this.walker.azpt() || this.image.__ncf56087467f1cbabb0362c46(this.walker.Current)) && num1 < a)
        {
            if (this.image.IsSetPoint(this.walker.Current) == this.color)
            {
                ++num2;
            }
            else if (num2 > (int)(this.moduleSize / 3.0F))
            {
                barCounters[num1++] = num2;
                total += num2;
                num2 = 1;
                this.color = !this.color;
            }
            else
            {
                if (num1 > 0)
                {
                    --num1;
                    num2 = barCounters[num1] + num2 + 1;
                }
                else
                {
                    ++num2;
                }
                this.color = !this.color;
            }
            if (num1 < a)
            {
                this.walker.azpu();
            }
        }
        if (num1 != a)
        {
            return (float[])null;
        }
        // Widths are in modules, b modules in all. Each is a run plus the next, wrapping around.
        // With 68 pixels and b = 17 a module is 4 pixels, so runs of 8 and 4 give 3.
        float num3 = (float)total / (float)b;
        float[] widths = new float[num1];
        for (int index = 0; index < num1; ++index)
            widths[index] = (barCounters[index] + barCounters[(index + 1) % num1]) / num3;
        return widths;
    }

    /// <summary>
    /// Splits segment a–b into 17 equal cells and records each cell's black fraction. Cell 0 is
    /// then forced to 1 and cell 16 to 0.
    /// </summary>
    public LinkedList<int[]> ExtractPatterns(OptionalPoint a, OptionalPoint b, float c)
    {
        float[] samples = new float[17];
        GridVector span = a - b;
        float num1 = span.Length / 17f;
        LineWalker line = new LineWalker(a, b);
        int num2 = 0;
        float num3 = 0;
        float num4 = num1;
        float num5 = 0;
        float num6 = 0;
        if (!this.image.IsBlack(line.Current))
        {
            line.azpu();
            num6 = 1;
        }
        while (!line.azpt())
        {
            bool black = this.image.IsBlack(line.Current);
            line.azpu();
            span = line.Current - a;
            float num7 = span.Length - num6;
            // On crossing a cell boundary, black length up to the boundary closes the cell and the
            // overshoot carries into the next.
            if (num7 > num4)
            {
                if (black)
                    num3 += num4 - num5;
                samples[num2++] = num3 / num1;
                num3 = black ? num7 - num4 : 0f;
                num4 += num1;
            }
            else if (black)
            {
                num3 += num7 - num5;
            }
            num5 = num7;
        }
        samples[0] = 1;
        samples[16] = 0;
        this.minRatio = c - 0.1f;
        this.maxRatio = c + 0.1f;
        PatternState state = new PatternState(this.minRatio, this.maxRatio);
        LinkedList<int[]> patterns = new LinkedList<int[]>();
        this.EnumeratePatterns(samples, 1, state, patterns);
        return patterns;
    }

    /// <summary>
    /// Counts pixels in the first 8 runs, beginning with black. Later pixels go to num4. One
    /// pattern is added only with at least 7 color changes and less than a module of trailing
    /// pixels. It holds adjacent-pair sums rounded to modules out of 17.
    /// </summary>
    public LinkedList<int[]> ComputeRunHistogram(OptionalPoint a, OptionalPoint b)
    {
        GridVector span = a - b;
        float num1 = span.Length / 17f;
        LineWalker line = new LineWalker(a, b);
        if (!this.image.IsBlack(line.Current))
            line.azpu();
        int num3 = 0;
        int[] numArray1 = new int[8];
        bool flag1 = true;
        int num4 = 0;
        while (!line.azpt())
        {
            bool flag2 = this.image.IsBlack(line.Current);
            line.azpu();
            if (flag1 != flag2)
            {
                ++num3;
                flag1 = flag2;
            }
            if (num3 < 8)
            {
                ++numArray1[num3];
            }
            else
            {
                ++num4;
            }
        }
        LinkedList<int[]> result = new LinkedList<int[]>();
        if (num3 >= 7 && num4 < num1)
        {
            int val1 = 0;
            for (int index = 0; index < 8; ++index)
                val1 += numArray1[index];
            double num5 = val1 / 17d;
            int[] numArray2 = new int[8];
            for (int index1 = 0; index1 < 8; ++index1)
                numArray2[index1] = (int)Math.Round((numArray1[index1] + numArray1[(index1 + 1) % 8]) / num5);
            result.AddLast(numArray2);
        }
        return result;
    }

    /// <summary>
    /// Clear samples from index b go to ayff. At the end, if ayfg is true, ayfh's result is added.
    /// Each ambiguous sample branches into 0 and 1, nearer value first, on copies of the state, so
    /// k ambiguous samples give up to 2^k branches. The sample is restored after both branches.
    /// </summary>
    private void EnumeratePatterns(float[] a, int b, PatternState c, LinkedList<int[]> d)
    {
        while (b < 17 && (a[b] < this.minRatio || a[b] > this.maxRatio))
        {
            c.ayff(a[b++]);
        }
        if (b >= 17)
        {
            if (c.ayfg())
                d.AddLast(c.ayfh());
            return;
        }
        if (a[b] < (this.minRatio + this.maxRatio) / 2f)
        {
            float tmpVal1 = a[b];
            a[b] = 0.0f;
            this.EnumeratePatterns(a, b, new PatternState(c), d);
            a[b] = 1f;
            this.EnumeratePatterns(a, b, new PatternState(c), d);
            a[b] = tmpVal1;
            return;
        }
        float tmpVal2 = a[b];
        a[b] = 1f;
        this.EnumeratePatterns(a, b, new PatternState(c), d);
        a[b] = 0.0f;
        this.EnumeratePatterns(a, b, new PatternState(c), d);
        a[b] = tmpVal2;
    }
}
