/*
 * Collects Hough-transform votes in an angle-by-distance grid whose cells are created only when
 * first voted into. A point votes in every angle row by rho = x cos θ + y sin θ. A segment votes
 * over a band of distance bins within a small window of angles around its direction. Every vote
 * updates the shared cell count and highest vote count. GetSortedCells returns the cells heaviest
 * first, GetCellOutline maps a cell back onto the image, RenderAccumulator draws the grid, and
 * Clear resets it between uses.
 */
using System;
using System.Drawing;

class HoughAccumulator {
    int imageWidth;
    int imageHeight;
    int diagonal;
    int angleCount;
    int distanceCount;
    float angleStep;
    float distanceStep;
    int cellCount;
    AccumulatorCell[][] cells;
    int maxCount;
    float[] cosines;
    float[] sines;
    const int AngleWindow = 3;
    const float HalfPi = (float)Math.PI / 2;
    const float Pi = (float)Math.PI;

    /// <summary>
    /// Distance bins span -diagonal to +diagonal, so the step is twice the diagonal over the bin
    /// count; a 3 by 4 image has diagonal 5, and 100 bins give a step of 0.1. The tables hold θ =
    /// k·π/angles for k from 0 to angles - 1.
    /// </summary>
    public HoughAccumulator(int width, int height, int angles, int distances) {
        imageWidth = width;
        imageHeight = height;
        diagonal = (int)Math.Ceiling(Math.Sqrt(width * width + height * height));
        angleCount = angles;
        distanceCount = distances;
        angleStep = Pi / angles;
        distanceStep = diagonal * 2F / distances;
        cells = new AccumulatorCell[angles][];
        cosines = new float[angles];
        sines = new float[angles];
        double theta = 0;
        double thetaStep = Math.PI / angles;
        for (int angle = 0, end = angles; angle != end; angle++) {
            cells[angle] = new AccumulatorCell[distances];
            cosines[angle] = (float)Math.Cos(theta);
            sines[angle] = (float)Math.Sin(theta);
            theta += thetaStep;
        }
        // Starts at 1, not 0, because RenderAccumulator divides by it.
        maxCount = 1;
        cellCount = 0;
    }

    /// <summary>
    /// Drops every cell so the counts and GetSortedCells start fresh; the trig tables and row
    /// arrays are kept.
    /// </summary>
    public void Clear() {
        for (int angle = 0; angle < angleCount; angle++) {
            AccumulatorCell[] row = cells[angle];
            for (int distance = 0, end = distanceCount; distance != end; distance++) {
                row[distance] = null;
            }
        }
        maxCount = 1;
        cellCount = 0;
    }

    /// <summary>
    /// ComputeRho gives the point's normal distance for the cell's angle in pixels, not bins;
    /// ComputePerpendicular gives the point's coordinate along that line direction.
    /// </summary>
    public float ComputeRho(AccumulatorCell cell, Point point) { return point.X * cosines[cell.Angle] + point.Y * sines[cell.Angle]; }
    public float ComputePerpendicular(AccumulatorCell cell, Point point) { return point.Y * cosines[cell.Angle] - point.X * sines[cell.Angle]; }
    public void Add(Point p, int inc, object o) {
        Add(p, inc, o, 0, angleCount);
    }

    public void Add(Point p, int inc, object o, int angleIn, int angleEnd) {
        for (int angle = angleIn; angle < angleEnd; angle++) {
            // rho is measured in bin units, and the floored bin is shifted by half the bin count
            // so negative distances land in the lower half of the row.
            float rho = (p.X * cosines[angle] + p.Y * sines[angle]) / distanceStep;
            int distance = (int)Math.Floor(rho);
            float carry = rho - distance;
            distance += distanceCount / 2;
            Add(angle, distance, inc, o);
            // Near a bin edge the neighbour also gets inc - 1; a rho of 12.1 votes bin 12 with inc
            // and bin 11 with inc - 1, before the shift.
            if (carry < 0.2f) {
                Add(angle, distance - 1, inc - 1, o);
            } else if (carry > 0.8f) {
                Add(angle, distance + 1, inc - 1, o);
            }
        }
    }

    public void Add(Point pIn, Point pEnd, int inc, object o, int iAngle) {
        // Only angle rows within three steps of iAngle are visited, clamped to 0 and angleCount.
        int first = iAngle - AngleWindow;
        if (first < 0) {
            first = 0;
        }
        int last = iAngle + AngleWindow + 1;
        last = (last > angleCount) ? angleCount : last;
        for (int h = first; h < last; h++) {
            float rhoIn = (pIn.X * cosines[h] + pIn.Y * sines[h]) / distanceStep;
            float rhoEnd = (pEnd.X * cosines[h] + pEnd.Y * sines[h]) / distanceStep;

            // Every bin between the two endpoints' distances gets a vote, ordered low to high
            // whichever endpoint lies farther out.
            int lower, upper;
            lower = (int)Math.Floor(rhoIn);
            upper = (int)Math.Floor(rhoEnd);
            if (lower > upper) {
                int swap = lower;
                lower = upper;
                upper = swap;
            }
            lower += distanceCount / 2;
            upper += distanceCount / 2;
            int offset = h - iAngle;
            offset *= offset;
            // Weight falls with the squared angle offset: 10 at the centre, then 9, 6 and 1 at
            // offsets 1, 2 and 3.
            int weight = 10 - offset;
            for (int distance = lower; distance <= upper; distance++) {
                Add(h, distance, weight, o);
            }
        }
    }

    /// <summary>
    /// Creating a cell only on its first vote keeps cellCount equal to the number of non-null
    /// cells. maxCount follows the highest vote count, not weight.
    /// </summary>
    void Add(int angle, int d, int inc, object o) {
        if (cells[angle][d] == null) {
            cells[angle][d] = new AccumulatorCell(angle, d);
            cellCount++;
        }

        int count = cells[angle][d].Add(inc, o);
        if (count > maxCount) {
            maxCount = count;
        }
    }
    public void Add(Point pIn, Point pEnd, float angle, int inc, object o) {
        // Negative angles are wrapped by π and then scaled to a row index; with 180 rows, -1
        // becomes about 2.1416, giving row floor(122.7) = 122.
        if (angle < 0) {
            angle += Pi;
        }
        int iAngle = (int)Math.Floor(angle * angleCount / Pi);
        Add(pIn, pEnd, inc, o, iAngle);
    }

    public Bitmap RenderAccumulator() {
        // One pixel per cell: x is the angle row, y the distance bin, and yellow lines mark the
        // middle of each axis.
        Bitmap bitmap = new Bitmap(angleCount, distanceCount);
        Graphics graphics = Graphics.FromImage(bitmap);
        graphics.FillRectangle(Brushes.Black, 0, 0, angleCount, distanceCount);
        graphics.DrawLine(Pens.Yellow, new Point(0, distanceCount / 2), new Point(angleCount, distanceCount / 2));
        graphics.DrawLine(Pens.Yellow, new Point(angleCount / 2, 0), new Point(angleCount / 2, distanceCount));

        int sparsestAngle = -1;
        for (int angle = 0, fewest = distanceCount; angle < angleCount; angle++) {
            int used = 0;
            for (int distance = 0; distance < distanceCount; distance++) {
                if (cells[angle][distance] != null && cells[angle][distance].Count > 0) {
                    used++;
                    // Brightness scales the count against maxCount, then is boosted fourfold and
                    // capped at 255; count 10 with a maximum of 40 gives 63, then 252.
                    int brightness = (cells[angle][distance].Count * 255) / maxCount;
                    brightness *= 4;
                    brightness = (brightness > 255) ? 255 : brightness;
                    if (brightness > 0) { bitmap.SetPixel(angle, distance, Color.FromArgb(brightness, brightness, brightness)); }
                }
            }
            // Tracks the angle row with the fewest occupied bins, the earliest row winning ties;
            // its angle in degrees is drawn in the corner.
            if (used < fewest) {
                fewest = used;
                sparsestAngle = angle;
            }
        }
        graphics.DrawString(Convert.ToString(sparsestAngle * 180f / angleCount), new Font("Arial", 10), Brushes.Blue, 10, 10);
        graphics.Dispose();

        return bitmap;
    }

    public AccumulatorCell[] GetSortedCells() {
        // Sized by cellCount, which matches the non-null cells; the sort uses AccumulatorCell's
        // heavier-first order.
        AccumulatorCell[] result = new AccumulatorCell[cellCount];
        int next = 0;
        for (int angle = 0; angle < angleCount; angle++) {
            for (int distance = 0; distance < distanceCount; distance++) {
                AccumulatorCell cell = cells[angle][distance];
                if (cell != null) { result[next++] = cells[angle][distance]; }
            }
        }
        Array.Sort(result);
        return result;
    }

    public Point[] GetCellOutline(AccumulatorCell cell) {
        // Converts the cell back to pixels: θ from the angle row, and rho from the bin index minus
        // the half-count offset.
        float theta = cell.Angle * angleStep;
        float rho = (cell.Distance - distanceCount / 2) * distanceStep;
        int x0 = 0, y0 = 0, x1 = 0, y1 = 0;
        // For each half of the angle range, it compares rho with the projections of the image
        // width and height onto the line's normal. That decides which two image edges the line x
        // cos θ + y sin θ = rho crosses, and the missing coordinate on each edge is then solved.
        // Sine and cosine are nudged to tiny values of the expected sign so the divisions keep
        // their sign near the quadrant borders.
        if (theta >= 0 && theta <= HalfPi) {
            float cos = (float)Math.Cos(theta);
            if (cos < 0) { cos = +1e-15f; }
            float sin = (float)Math.Sin(theta);
            if (sin < 0) { sin = +1e-15f; }
            float widthProjection = imageWidth * cos, heightProjection = imageHeight * sin;
            if (widthProjection < heightProjection) {
                if (rho < widthProjection) {
                    y0 = (int)(rho / sin);
                    x1 = (int)(rho / cos);
                } else if (rho < heightProjection) {
                    y0 = (int)(rho / sin);
                    y1 = (int)((rho - widthProjection) / sin);
                    x1 = imageWidth;
                } else {
                    x0 = (int)((rho - heightProjection) / cos);
                    y0 = imageHeight;
                    y1 = (int)((rho - widthProjection) / sin);
                    x1 = imageWidth;
                }
            } else {
                if (rho < heightProjection) {
                    y0 = (int)(rho / sin);
                    x1 = (int)(rho / cos);
                } else if (rho < widthProjection) {
                    x0 = (int)((rho - heightProjection) / cos);
                    y0 = imageHeight;
                    x1 = (int)(rho / cos);
                } else {
                    x0 = (int)((rho - heightProjection) / cos);
                    y0 = imageHeight;
                    y1 = (int)((rho - widthProjection) / sin);
                    x1 = imageWidth;
                }
            }
        } else if (theta > HalfPi && theta <= Pi) {
            float cos = (float)Math.Cos(theta); if (cos > 0) { cos = -1e-15f; }
            float sin = (float)Math.Sin(theta); if (sin < 0) { sin = +1e-15f; }
            float diff = imageWidth * cos + imageHeight * sin;
            if (diff < 0) {
                if (rho < diff) {
                    x0 = (int)(rho / cos);
                    y0 = 0;
                    x1 = imageWidth;
                    y1 = (int)((rho - imageWidth * cos) / sin);
                } else if (rho < 0) {
                    x0 = (int)(rho / cos);
                    y0 = 0;
                    x1 = (int)((rho - imageHeight * sin) / cos);
                    y1 = imageHeight;
                } else {
                    x0 = 0;
                    y0 = (int)(rho / sin);
                    x1 = (int)((rho - imageHeight * sin) / cos);
                    y1 = imageHeight;
                }
            } else {
                if (rho < 0) {
                    x0 = (int)(rho / cos);
                    y0 = 0;
                    x1 = imageWidth;
                    y1 = (int)((rho - imageWidth * cos) / sin);
                } else if (rho < diff) {
                    x0 = 0;
                    y0 = (int)(rho / sin);
                    x1 = imageWidth;
                    y1 = (int)((rho - imageWidth * cos) / sin);
                } else {
                    x0 = 0;
                    y0 = (int)(rho / sin);
                    x1 = (int)((rho - imageHeight * sin) / cos);
                    y1 = imageHeight;
                }
            }
        }
        // A closed outline: the line from (x0, y0) to (x1, y1) and a copy shifted down by
        // distanceStep in whole pixels, with the first point repeated to close it.
        return new Point[] { 
            new Point(x0, y0), new Point(x0, y0 + (int)distanceStep),
            new Point(x1, y1 + (int)distanceStep), new Point(x1, y1),
            new Point(x0, y0) 
        };
    }
}
