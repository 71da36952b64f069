/// <summary>
/// Maps grid cell coordinates to image positions and samples a BitmapAnalyzer at those positions
/// into a bool grid. The first constructor takes corner points and cell counts and derives per-cell
/// steps: dx along trb−tlb and dbry along brh−tlh, both divided by brCount, and dy along tlh−tlb,
/// divided by tlCount, plus a sampling pitch. PixelCenterAt moves from tl by x steps of dy and y
/// steps of a vector blended from dx and dbry in proportion to x/tlSize. PointAt instead uses a
/// fixed lattice from br0. The second constructor sets only br0, dx and dy, which are the fields
/// PointAt reads.
/// </summary>
class Curve
{
    public Curve(int tlCount, int brCount,
        FloatPoint tlb, FloatPoint trb,
        FloatPoint tlh, FloatPoint brh,
        bool hack_br_size)
    {
        tlSize = tlCount;
        brSize = brCount;
        tl = tlb;
        br0 = trb;
        tl0 = tlh;
        br = brh;

        Direction2 x1 = trb - tlb;
        topXLen = x1.Length;
        dx = x1.Normalized * (topXLen / brCount);

        Direction2 x2 = brh - tlh;
        rightYLen = x2.Length;
        dbry = x2.Normalized * (rightYLen / brCount);

        Direction2 x3 = tlh - tlb;
        leftYLen = x3.Length;
        dy = x3.Normalized * (leftYLen / tlCount);

        // With hack_br the pitch divides by tlCount and PixelCenterAt adds half a cell; without it
        // the pitch divides by tlCount−1. Example: a left side of 90 with tlCount 10 gives a pitch
        // of 9 or 10.
        hack_br = hack_br_size;
        if (hack_br_size)
            pitch = leftYLen / tlCount;
        else
            pitch = leftYLen / (tlCount - 1);

    }

    public Curve(FloatPoint tile00, Direction2 xdiff, Direction2 ydiff)
    {
        br0 = tile00;
        dx = ydiff;
        dy = xdiff;
    }

    public FloatPoint PointAt(int x, int y)
    {
        return br0 + dx * y + dy * x;
    }

    public FloatPoint PointAt(float x, float y)
    {
        return br0 + dx * y + dy * x;
    }

    public FloatPoint PixelCenterAt(int x, int y)
    {
        // The row step is interpolated by column. Example: with tlSize 10 and x 4, ry is 0.45, so
        // each y step is 0.55·dx + 0.45·dbry.
        float ry = (x + 0.5f) / tlSize;
        Direction2 sy = dx * (1f - ry) + dbry * ry;
        return tl + dy * (x + (hack_br ? 0.5f : 0.0f)) + sy * (float)(y + (hack_br ? 0.5f : 0.0f));
    }

    public FloatPoint PixelCenterAt(float x, float y)
    {
        float ry = (x) / tlSize;
        Direction2 sy = dx * (1f - ry) + dbry * ry;
        return tl + dy * x + sy * y;
    }

    /// <summary>
    /// Samples grid position (tl.X+x, tl.Y+y) and stores the result at bits[br.Y+y][br.X+x], so
    /// bits must be large enough for that offset block.
    /// </summary>
    public void FillSamples(BitmapAnalyzer mb, bool[][] bits, GridPoint tl, GridPoint br, int cols, int rows)
    {
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                FloatPoint s = PointAt(tl.X + x, tl.Y + y);
                bits[br.Y + y][br.X + x] = mb.IsBelowThreshold(s, pitch);
            }
        }
    }

    public void FillSamplesCentered(BitmapAnalyzer mb, bool[][] bits, GridPoint tl, GridPoint br, int cols, int rows)
    {
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                FloatPoint s = PixelCenterAt(tl.X + x, tl.Y + y);
                bits[br.Y + y][br.X + x] = mb.IsBelowThreshold(s, pitch);
            }
        }
    }

    FloatPoint tl, tl0, br0, br;
    Direction2 dx, dy, dbry;
    int tlSize, brSize;
    float topXLen, leftYLen, rightYLen;
    float pitch; // average pitch
    bool hack_br;
}
