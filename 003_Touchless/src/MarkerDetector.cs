/*
 * Rectangle detector that accepts a frame only when its 24 sampled radii are mirror-symmetric and
 * match the frame's half-width, half-height and half-diagonal. It also requires that no inner row
 * or column is almost completely set. The radius checks run first, then two PixelTest scans of the
 * same shape along opposite axes.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

class MarkerDetector : ShapeDetectorBase
{
    public MarkerDetector()
    {
        alpha_left = 1;
        alpha_right = 1.2f;
        minContrastSegments = 1;
    }
    public override ShapeKind Kind()
    {
        return ShapeKind.Rectangle;
    }
    protected override bool IsValidPattern(DetectionFrame f, float[] radii)
    {
        float d = 0;
        // Sums squared differences between each of radii 0..5 and three mirror indices: 23-i, 12+i
        // and 11-i. For example, i = 2 compares against radii 21, 14 and 9. A total above 15
        // rejects the frame.
        for (int i = 0; i < 6; i++)
        {
            float p = radii[i] - radii[(23 - i) % 24];
            float q = radii[i] - radii[12 + i];
            float r = radii[i] - radii[11 - i];
            d += p * p + q * q + r * r;
        }
        if (d > 15)
            return false;
        float halfWidth = f.Width / 2f;
        float halfHeight = f.Height / 2f;
        float d1 = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
        // Radii 0 and 12 are compared with the half-width, 6 and 18 with the half-height, and 3,
        // 9, 15 and 21 with the half-diagonal, at tolerances 0.1 and 0.15. For a 40x30 frame, d1 =
        // sqrt(400 + 225) = 25.
        if (Tolerance.IsWithin(radii[0] / halfWidth, 1, 0.1f) && Tolerance.IsWithin(radii[6] / halfHeight, 1, 0.1f) && Tolerance.IsWithin(radii[12] / halfWidth, 1f, 0.1f) && Tolerance.IsWithin(radii[18] / halfHeight, 1, 0.1f)
            && Tolerance.IsWithin(radii[3] / d1, 1, 0.15f) && Tolerance.IsWithin(radii[9] / d1, 1, 0.15f) && Tolerance.IsWithin(radii[15] / d1, 1f, 0.15f) && Tolerance.IsWithin(radii[21] / d1, 1, 0.15f))
        { }
        else
            return false;

        if (HandPalmTest1(f))
        { }
        else
            return false;

        if (HandPalmTest2(f))
        { }
        else
            return false;

        return true;
    }
    /// <summary>
    /// Counts rows inside a margin of a tenth of the height whose set-pixel count is within a
    /// quarter of the width of the inner width, and passes only when there are none. For example, a
    /// 40x30 frame uses w = 3 and flags rows with about 34 set pixels, give or take 10.
    /// </summary>
    private bool HandPalmTest1(DetectionFrame f)
    {
        int w = f.Height / 10;
        int matches = 0;
        for (int i = f.TopLeft.Y + w; i < f.BottomLeft.Y - w; i++)
        {
            int cnt = 0;
            for (int j = f.TopLeft.X + w; j < f.TopRight.X - w; j++)
                if (PixelTest.IsSet(j, i))
                    cnt++;
            if (Tolerance.IsWithin(cnt, f.Width - 2 * w, f.Width / 4))
            {
                matches++;
            }
        }
        return matches == 0;
    }
    /// <summary>
    /// Same scan along columns, with the margin taken from the width and the tolerance a quarter of
    /// the height.
    /// </summary>
    private bool HandPalmTest2(DetectionFrame f)
    {
        int w = f.Width / 10;
        int matches = 0;
        for (int i = f.TopLeft.X + w; i < f.TopRight.X - w; i++)
        {
            int cnt = 0;
            for (int j = f.TopLeft.Y + w; j < f.BottomLeft.Y - w; j++)
                if (PixelTest.IsSet(i, j))
                    cnt++;
            if (Tolerance.IsWithin(cnt, f.Height - 2 * w, f.Height / 4))
            {
                matches++;
            }
        }
        return matches == 0;
    }
}
