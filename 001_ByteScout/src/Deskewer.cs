/*
 * Straightens a scanned page by finding its left margin. Every eighth row is scanned across its
 * left fifth for the first pixel whose first byte is below 32, which gives at most one edge point
 * per row. RansacFitLine fits a line of column against row through these points. When the angle of
 * that line's slope exceeds the given limit, ImageTransforms.RotateImage produces a rotated copy
 * that replaces the caller's bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

[Obsolete]
internal class Deskewer
{
    public static void Deskew(ref Bitmap sourceImage, double maxSlantAngle)
    {
        List<PointF> points = new List<PointF>();
        var sourceData = sourceImage.LockBits(new Rectangle(0, 0, sourceImage.Width, sourceImage.Height), ImageLockMode.ReadOnly, sourceImage.PixelFormat);
        int pixelSize = Image.GetPixelFormatSize(sourceImage.PixelFormat) / 8;
        int bytesPerPixel = pixelSize;
        int sourceDataSize = sourceData.Stride * sourceData.Height;

        //copy source data
        byte[] sourceBuffer = new byte[sourceDataSize];
        Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, sourceDataSize);

        // A row with no dark pixel in its left fifth adds no point.
        for (int y = 0; y < sourceImage.Height; y += 8)
        {
            int sourceLine = y * sourceData.Stride;

            for (int x = 0; x < sourceImage.Width / 5; x++)
            {
                byte v = sourceBuffer[sourceLine];

                if (v < 32)
                {
                    points.Add(new Point(x, y));
                    break;
                }
                sourceLine += bytesPerPixel;
            }
        }
        sourceImage.UnlockBits(sourceData);

        double lineA, lineB;

        // With fewer than 10 points the slope stays 0, so the angle is 0 and no rotation happens.
        RansacFitLine(points, out lineA, out lineB);
        // The slope is measured in columns per row, so its arctangent in degrees is the margin's
        // lean; a slope of 0.05 gives 2.86 degrees.
        float angle = (float)Math.Round((Math.Atan(lineA) * 180 / Math.PI), 2);

        if (Math.Abs(angle) > maxSlantAngle)
        {
            Bitmap rotatedImage = ImageTransforms.RotateImage(sourceImage, angle);
            sourceImage.Dispose();
            sourceImage = rotatedImage;
        }
    }

    /// <summary>
    /// Runs 10000 rounds. Each round fits a least-squares line through five points drawn at random
    /// with replacement and keeps the line with the lowest Score. rha and rhb receive the best
    /// slope and intercept, and the best score is returned, or 99999 when there are too few points.
    /// If all five draws land on one row, the fit is 0/0 and gives NaN, which never compares below
    /// bestD, so that round is dropped.
    /// </summary>
    static double RansacFitLine(List<PointF> candidates, out double rha, out double rhb)
    {
        rha = 0;
        rhb = 0;

        int count = candidates.Count;
        int n = 5;

        if (count < 10)
            return 99999;

        Random rnd = new Random();

        List<PointF> guess = new List<PointF>(); //ideal fitted figure

        double bestD = 9999999; //best fitting error
        int cycles = 0;
        while (cycles < 10000)
        {
            for (int i = 0; i < n; i++)
            {
                int sel = (int)(rnd.NextDouble() * count);
                guess.Add(candidates[sel]);
            }

            double a, b;
            FitLine(guess, out a, out b);

            double d = Score(candidates, a, b);

            guess.Clear();

            if (d < bestD)
            {
                bestD = d;
                rha = a;
                rhb = b;
            }
            cycles++;
        }
        return bestD;
    }

    /// <summary>
    /// Scores a line by the square root of the squared residual at the 25th percentile; with 40
    /// points the sorted index is 10. A line therefore only needs to fit a quarter of the points
    /// closely, which lets stray points be ignored.
    /// </summary>
    static double Score(List<PointF> candidates, double a, double b)
    {
        List<double> distances = new List<double>();
        for (int i = 0; i < candidates.Count; i++)
        {
            double x = candidates[i].Y;
            double y = candidates[i].X;

            double d = a * x + b - y;
            d *= d;
            distances.Add(d);
        }

        distances.Sort();

        return Math.Sqrt(distances[distances.Count / 4]);
    }

    /// <summary>
    /// Ordinary least squares that uses the point's Y as x and its X as y, so the line predicts
    /// column from row. sumy2 holds the sum of squared rows despite its name, and it is the sum the
    /// denominator uses.
    /// </summary>
    static void FitLine(List<PointF> candidates, out double a, out double b)
    {
        double sumx = 0;
        double sumy = 0;
        double sumxy = 0;
        double sumx2 = 0;
        double sumy2 = 0;
        for (int i = 0; i < candidates.Count; i++)
        {
            double x = candidates[i].Y;
            double y = candidates[i].X;
            sumx += x;
            sumy += y;
            sumxy += x * y;
            sumx2 += y * y;
            sumy2 += x * x;
        }

        a = (candidates.Count * sumxy - sumx * sumy) / (candidates.Count * sumy2 - sumx * sumx);
        b = (sumy - a * sumx) / candidates.Count;
    }
}
