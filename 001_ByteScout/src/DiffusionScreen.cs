/// <summary>
/// Adds to the block threshold output: every clear cell whose surrounding window is dense gets a
/// small disc filled in, which joins dotted marks into solid ones.
/// </summary>
internal class DiffusionScreen : BinaryBlockProcessor
{
    private int windowSize = 6;
    private float density = 1.1f;

    public DiffusionScreen(IBitmapSource source, int threshold) : base(source, threshold)
    {
    }

    /// <summary>
    /// This runs from the base constructor, so the window of 6 and the density of 1.1 are already
    /// set by the field initializers.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        FillDenseAreas();
    }

    private void FillDenseAreas()
    {
        int width = source.Width;
        int height = source.Height;
        // The sums are taken once, before any fill. Discs written below never change them, so the
        // scan order does not matter.
        int[][] sums = PrefixSums.BuildPrefixSums(this, width, height);
        int r = windowSize;
        // With the defaults, 1.1 * 6 * 6 = 39.6, so the four boxes together need at least 39.6.
        float limit = density * r * r;
        // Starting at r and stopping before the far edge - r keeps the four r-by-r boxes inside
        // the image.
        for (int x = r; x < width - r; x++)
        {
            for (int y = r; y < height - r; y++)
            {
                if (PrefixSums.RectangleSum(sums, x, y, 1, 1) <= 0)
                {
                    int sum = PrefixSums.RectangleSum(sums, x - r, y - r, r, r)
                        + PrefixSums.RectangleSum(sums, x, y - r, r, r)
                        + PrefixSums.RectangleSum(sums, x - r, y, r, r)
                        + PrefixSums.RectangleSum(sums, x, y, r, r);
                    // The four boxes form a 2r-by-2r window at (x, y). The disc radius is r / 4,
                    // so the default 6 gives radius 1, a five-cell plus shape.
                    if (sum >= limit)
                        FillDisc(x, y, r / 4);
                }
            }
        }
    }

    private void FillDisc(int x, int y, int radius)
    {
        int squaredRadius = radius * radius;
        for (int dy = -radius; dy <= radius; dy++)
        {
            for (int dx = -radius; dx <= radius; dx++)
            {
                if (dx * dx + dy * dy <= squaredRadius)
                    FillCell(x + dx, y + dy);
            }
        }
    }

    private void FillCell(int x, int y)
    {
        // Cells off the image are skipped, so a disc near an edge is clipped.
        if (x < 0 || y < 0 || x >= source.Width || y >= source.Height)
            return;
        rows[y][x] = true;
    }
}
