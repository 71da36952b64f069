/*
 * Builds a Hough accumulator that turns points and line segments into weighted votes over cells
 * indexed by angle step and signed distance bin, then ranks the cells, draws them and maps them
 * back to image outlines. The constructor fixes the grid and precomputes cos and sin for each
 * angle step. Every public Add overload funnels into the private single-cell Add, which creates
 * cells on first vote, counts created cells and tracks the largest vote count. GetSortedCells
 * depends on that cell count and RenderBitmap scales brightness by the largest count, so
 * ClearCells resets both along with the grid before a new pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Accumulates the Hough space for line detection
/// </summary>
class HoughAccumulator
{
    /// <summary>
    /// Size of initial image
    /// </summary>
    int width;
    int height;
    /// <summary>
    /// Maximal distance from p(0,0) to image edge
    /// </summary>
    int maxDistance;
    /// <summary>
    /// Angle step count
    /// </summary>
    int angleCount;
    /// <summary>
    /// Distance step count
    /// </summary>
    int distanceCount;
    /// <summary>
    /// Angle step
    /// </summary>
    float angleStep;
    /// <summary>    
    /// Distance step
    /// </summary>
    float distanceStep;
    /// <summary>
    /// Allocated cells count
    /// </summary>
    int cellCount;
    /// <summary>
    /// Number of angle steps around a segment's angle
    /// </summary>
    const int AngleRange = 3;
    /// <summary>
    /// Float copies of pi/2 and pi, used to pick the angle branch in GetCellOutline and to map
    /// radians to angle steps.
    /// </summary>
    static readonly float halfPi = (float)(Math.PI / 2);
    static readonly float pi = (float)Math.PI;
    /// <summary>
    /// Accumulator cells by angle and distance
    /// </summary>
    AccumulatorCell[][] cells;
    /// <summary>
    /// Highest cell count, used to scale the visualization
    /// </summary>
    int maxCount;
    /// <summary>
    /// Cos and Sin calculated
    /// </summary>
    float[] cosTable, sinTable;
    /// <summary>
    /// a and b are the image width and height, c the number of angle steps over [0, pi) and d the
    /// number of distance bins spanning minus to plus maxDistance. For a 300x400 image maxDistance
    /// is 500; with c = 180 and d = 1000, each angle step is one degree and each bin one pixel.
    /// </summary>
    public HoughAccumulator(int a, int b, int c, int d)
    {
        width = a;
        height = b;
        maxDistance = (int)(Math.Ceiling(Math.Sqrt(a * a + b * b)));

        angleCount = c;
        distanceCount = d;

        angleStep = (float)Math.PI / c;
        distanceStep = maxDistance * 2.0f / d;
        // Rows are allocated here, but cells stay null until a vote reaches them.
        cells = new AccumulatorCell[c][];

        cosTable = new float[c];
        sinTable = new float[c];
        double angle = 0;

        double step = Math.PI / c;
        for (int i = 0; i < c; i++)
        {
            cells[i] = new AccumulatorCell[d];

            cosTable[i] = (float)Math.Cos(angle);
            sinTable[i] = (float)Math.Sin(angle);
            angle += step;
        }
        // maxCount starts at 1 so RenderBitmap never divides by zero, even on an empty grid.
        maxCount = 1;
        cellCount = 0;
    }

    /// <summary>
    /// Cleans canvas
    /// </summary>
    public void ClearCells()
    {
        for (int i = 0; i < angleCount; i++)
        {
            AccumulatorCell[] a = cells[i];
            // Nulls every cell so it is recreated on its next vote; resetting cellCount keeps the
            // array in GetSortedCells sized to the cells that exist.
            Array.Clear(a, 0, distanceCount);
        }
        maxCount = 1;
        cellCount = 0;
    }

    /// <summary>
    /// Projects b onto the normal of the cell's angle, giving its signed distance in pixels rather
    /// than bins.
    /// </summary>
    public float DotWithAngle(AccumulatorCell a, Point b)
    {
        return b.X * cosTable[a.Angle] + b.Y * sinTable[a.Angle];
    }

    /// <summary>
    /// Gives b's coordinate along the line direction (-sin, cos) of the cell's angle, so points on
    /// one line can be ordered along it.
    /// </summary>
    public float CrossWithAngle(AccumulatorCell a, Point b)
    {
        return b.Y * cosTable[a.Angle] - b.X * sinTable[a.Angle];
    }

    /// <summary>
    /// Accumulates space of line form all angles
    /// </summary>
    public void Add(Point p, int inc, object o)
    {
        // Votes across every angle step, tracing the full sinusoid of p.
        Add(p, inc, o, 0, angleCount);
    }

    /// <summary>
    /// Accumulates space of line form angles in range [angleIn,angleEnd)
    /// </summary>
    public void Add(Point p, int inc, object o, int angleIn, int angleEnd)
    {
        for (int r = angleIn; r < angleEnd; r++)
        {
            float lineDistance = (p.X * cosTable[r] + p.Y * sinTable[r]) / distanceStep;
            int d = (int)Math.Floor(lineDistance);

            // k is the fractional position inside the bin: for a distance of 12.1 bins, d is 12
            // and k is about 0.1.
            float k = lineDistance - d;        

            // Shifts by half the bin count so negative distances land in the lower half of the
            // column; with 1000 bins, 12 becomes index 512.
            d += distanceCount / 2;
            Add(r, (d), inc, o);

            // A point within a fifth of a bin of a bin edge also votes for the neighbouring bin
            // with one less weight, so 12.1 votes index 512 with inc and 511 with inc - 1.
            if (k < 0.2f)
                Add(r, (d - 1), inc - 1, o);
            else if (k > 0.8f)
                Add(r, (d + 1), inc - 1, o);        
        }
    }

    /// <summary>
    /// Accumulates space of segment for angles near iAngle
    /// </summary>
    public void Add(Point pIn, Point pEnd, int inc, object o, int iAngle)
    {
        // Covers three angle steps on either side of iAngle, clipped to [0, angleCount).
        int angleIn = iAngle - 3;
        if (angleIn < 0)
            angleIn = 0;

        int angleEnd = iAngle + 3 + 1;
        if (angleEnd > angleCount)
            angleEnd = angleCount;

        for (int r = angleIn; r < angleEnd; r++)
        {
            float psIn = (pIn.X * cosTable[r] + pIn.Y * sinTable[r]) / distanceStep;
            float psEnd = (pEnd.X * cosTable[r] + pEnd.Y * sinTable[r]) / distanceStep;

            int dmin = (int)Math.Floor(psIn);
            int dmax = (int)Math.Floor(psEnd);

            // Orders the endpoint bins so the loop below fills every bin between them, whichever
            // endpoint projects farther.
            if (dmin > dmax)
            {
                int foo = dmin;
                dmin = dmax;
                dmax = foo;
            }

            dmin = dmin + (distanceCount / 2);
            dmax = dmax + (distanceCount / 2);

            int dif = r - iAngle;
            dif = dif * dif;
            // Weight falls off with the square of the step offset: 10 at iAngle, then 9, 6 and 1
            // at offsets 1, 2 and 3.
            int incr = 10 - dif;

            for (int d = dmin; d <= dmax; d++)            
                Add(r, d, incr, o);
        }        
    }

    /// <summary>
    /// Adds a vote to a single cell, creating it when needed
    /// </summary>
    private void Add(int angle, int d, int inc, object o)
    {
        // Cells are created on first vote, and cellCount tracks how many exist.
        if (cells[angle][d] == null)
        {
            cells[angle][d] = new AccumulatorCell(angle, d);
            cellCount++;
        }

        int count = cells[angle][d].Add(inc, o);
        // maxCount follows the vote count, not the summed weight, and is the scale RenderBitmap
        // uses.
        if (count > maxCount)
            maxCount = count;
    }

    /// <summary>
    /// Accumulates space of line form line
    /// </summary>
    public void Add(Point pIn, Point pEnd, float angle, int inc, object o)
    {
        float a = angle;
        // Folds a negative angle into [0, pi) by adding pi, since a direction and its opposite
        // describe the same line.
        if (a < 0)
        {
            angle += pi;
        }

        // Converts radians to an angle step: with 180 steps, -pi/4 becomes 3pi/4 and then step
        // 135. An angle of exactly pi gives step 180, which the clipping in the segment overload
        // reduces to steps 177 to 179.
        int iAngle = (int)Math.Floor(angle * angleCount / pi);
        Add(pIn, pEnd, inc, o, iAngle);
    }
 
    /// <summary>
    /// Visualizes Hough space
    /// </summary>
    public Bitmap RenderBitmap()
    {
        // Columns are angle steps and rows are distance bins, so each pixel shows one cell.
        Bitmap a = new Bitmap(angleCount, distanceCount);
        using (Graphics g = Graphics.FromImage(a))
        {
            g.FillRectangle(Brushes.Black, 0, 0, angleCount, distanceCount);

            // Yellow guides mark zero distance in the middle row and the middle angle step; cells
            // with votes on them overwrite the guide pixels later.
            g.DrawLine(Pens.Yellow, new Point(0, distanceCount / 2), new Point(angleCount, distanceCount / 2));
            g.DrawLine(Pens.Yellow, new Point(angleCount / 2, 0), new Point(angleCount / 2, distanceCount));

            // foo ends as the first column with the fewest occupied cells, or -1 if no column has
            // fewer than distanceCount.
            int foo = -1;

            int max = distanceCount;
            for (int i = 0; i < angleCount; i++)
            {
                int bar = 0;
                for (int j = 0; j < distanceCount; j++)
                {
                    if (cells[i][j] != null && cells[i][j].Count > 0)
                    {
                        bar++;

                        // Brightness is the count as a share of maxCount, times 4 and capped at
                        // 255: with maxCount 100, a count of 10 gives 100 and a count of 30
                        // saturates.
                        int k = cells[i][j].Count * 255 / maxCount;
                        k = k * 4;

                        if (k > 255)
                        {
                            k = 255;
                        }

                        // k is 0 when the count times 255 is below maxCount, and those pixels stay
                        // black.
                        if (k > 0)
                        {
                            a.SetPixel(i, j, Color.FromArgb(k, k, k));
                        }
                    }
                }
                if (bar < max)
                {
                    max = bar;
                    foo = i;
                }
            }
            // Prints that column's angle in degrees; with 180 steps, column 45 prints 45.
            g.DrawString(Convert.ToString((float)foo * 180 / angleCount), new Font("Arial", 10), Brushes.Blue, new PointF(10, 10));
        }
        return a;
    }

    /// <summary>
    /// Convert Hough space to 1-D array of point
    /// </summary>
    public AccumulatorCell[] GetSortedCells()
    {
        AccumulatorCell[] a = new AccumulatorCell[cellCount];
        int k = 0;
        for (int i = 0; i < angleCount; i++)
        {
            for (int j = 0; j < distanceCount; j++)
            {
                AccumulatorCell p = cells[i][j];
                if (p != null)
                {
                    a[k++] = cells[i][j];
                }
            }
        }
        // Sorts by descending weight through AccumulatorCell.CompareTo; Array.Sort is not stable,
        // so equal weights come out in no set order.
        Array.Sort(a);
        return a;
    }

    /// <summary>
    /// Calculates the end of line form x=0 to x=width and y=0 to y=height
    /// </summary>
    public Point[] GetCellOutline(AccumulatorCell p)
    {
        // Turns the cell back into radians and a signed pixel distance: with 1000 bins of one
        // pixel, Distance 512 gives 12.
        float angle = p.Angle * angleStep;
        float dist = (p.Distance - (distanceCount / 2)) * distanceStep;
        int x1 = 0;
        int x2 = 0;
        int y1 = 0;
        int y2 = 0;
        // Up to pi/2, l1 and l2 are the distances of the corners (width, 0) and (0, height) along
        // the normal, and comparing dist with them picks which image edges the line crosses.
        if (angle >= 0 && angle <= halfPi)
        {
            float cos = (float)Math.Cos(angle);
            // The clamps keep cos and sin at the sign this branch assumes, so a value rounded just
            // past zero does not flip the divisions below.
            if (cos < 0)
                cos = 0.000000000000001f;
            float sin = (float)Math.Sin(angle);
            if (sin < 0)
                sin = 0.000000000000001f;
            float l1 = width * cos;
            float l2 = height * sin;
            if (l1 < l2)
            {
                if (dist < l1)
                {
                    x1 = (int)(dist / sin);
                    x2 = (int)(dist / cos);
                }
                else if (dist < l2)
                {
                    x1 = (int)(dist / sin);
                    y1 = (int)((dist - width * cos) / sin);
                    x2 = width;
                }
                else
                {
                    y2 = (int)((dist - height * sin) / cos);
                    x1 = height;
                    y1 = (int)((dist - width * cos) / sin);
                    x2 = width;
                }
            }
            else
            {
                if (dist < l2)
                {
                    x1 = (int)(dist / sin);
                    x2 = (int)(dist / cos);
                }
                else if (dist < l1)
                {
                    y2 = (int)((dist - height * sin) / cos);
                    x1 = height;
                    x2 = (int)(dist / cos);
                }
                else
                {
                    y2 = (int)((dist - height * sin) / cos);
                    x1 = height;
                    y1 = (int)((dist - width * cos) / sin);
                    x2 = width;
                }
            }
        }
        else if (angle > halfPi && angle <= pi)
        {
            float cos = (float)Math.Cos(angle);
            if (cos > 0)
                cos = -0.000000000000001f;
            float sin = (float)Math.Sin(angle);
            if (sin < 0)
                sin = 0.000000000000001f;

            // Past pi/2 the cosine is negative and l is the distance of the far corner (width,
            // height) along the normal; dist is compared with l and with 0 to pick the crossed
            // edges.
            float l = width * cos + height * sin;
            if (l < 0)
            {
                if (dist < l)
                {
                    y2 = (int)(dist / cos);
                    x1 = 0;
                    x2 = width;
                    y1 = (int)((dist - width * cos) / sin);
                }
                else if (dist < 0)
                {
                    y2 = (int)(dist / cos);
                    x1 = 0;
                    x2 = (int)((dist - height * sin) / cos);
                    y1 = height;
                }
                else
                {
                    y2 = 0;
                    x1 = (int)(dist / sin);
                    x2 = (int)((dist - height * sin) / cos);
                    y1 = height;
                }
            }
            else
            {
                if (dist < 0)
                {
                    y2 = (int)(dist / cos);
                    x1 = 0;
                    x2 = width;
                    y1 = (int)((dist - width * cos) / sin);
                }
                else if (dist < l)
                {
                    y2 = 0;
                    x1 = (int)(dist / sin);
                    x2 = width;
                    y1 = (int)((dist - width * cos) / sin);
                }
                else
                {
                    y2 = 0;
                    x1 = (int)(dist / sin);
                    x2 = (int)((dist - height * sin) / cos);
                    y1 = height;
                }
            }
        }
        // Returns a closed outline of five points, the first repeated last, whose two ends are
        // widened by the distance step truncated to whole pixels so the band spans one bin.
        return new Point[]{
            new Point(y2,x1),
            new Point(y2,x1+(int)distanceStep),
            new Point(x2,y1+(int)distanceStep),
            new Point(x2,y1),
            new Point(y2,x1)
        };
    }
}

/// <summary>
/// One accumulator bin: items keeps the non-null tags in arrival order, so a tag that votes twice
/// appears twice.
/// </summary>
class AccumulatorCell : IComparable
{
    /// <summary>
    /// Hough space angle
    /// </summary>
    int angle;
    /// <summary>
    /// Hough space distance
    /// </summary>
    int distance;
    /// <summary>
    /// Points count
    /// </summary>
    int count;
    /// <summary>
    /// Points count weight
    /// </summary>
    int weight;
    /// <summary>
    /// List of point
    /// </summary>
    LinkedList<object> items;
    /// <summary>
    /// Initializes the cell for an angle and distance
    /// </summary>
    public AccumulatorCell(int a, int b)
    {
        angle = a;
        distance = b;
        count = weight = 0;
        items = new LinkedList<object>();
    }

    /// <summary>
    /// Adds a weighted vote and returns the new points count
    /// </summary>
    public int Add(int n, object o)
    {
        // Count grows by one per vote whatever n is, while weight adds n, so the two can rank
        // cells differently.
        count++;
        weight += n;
        if (o != null)
        {
            items.AddLast(o);
        }
        return count;
    }

    /// <summary>
    /// Implements IComparable to sort cells by descending weight
    /// </summary>
    public int CompareTo(object o)
    {
        // Returns the other cell's weight minus this one's, so heavier cells sort first: a cell of
        // weight 10 compared with one of weight 30 yields 20 and goes after it.
        return ((AccumulatorCell)o).weight - weight;
    }    

    public int Count { get { return count; } }
    public int Angle { get { return angle; } }
    public int Distance { get { return distance; } }
    public LinkedList<object> Items { get { return items; } }
}
