/// <summary>
/// Checks and makes QR corner marks: seven modules, a core three modules wide, any rotation.
/// </summary>
internal class SearchState : IFactory
{
    public float GetScaleX()
    {
        return 1f;
    }

    public float GetScaleY()
    {
        return 0.42857143f;
    }

    public int GetQuality()
    {
        return 7;
    }

    public bool IsEnabled()
    {
        return true;
    }

    /// <summary>
    /// Divides the quad into a 7x7 grid around its center. The outer ring (row or column ±3) should
    /// be dark, the ring at ±2 light and the 3x3 core dark. Values above 0.7 count as light and
    /// below 0.3 as dark, and the sixth cell that breaks the pattern rejects the candidate.
    /// </summary>
    public GridCell CreateRenderer(BitmapAnalyzer analyzer, FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight)
    {
        Corridor mark = new Corridor(topLeft, topRight, bottomLeft, bottomRight);
        Direction2 stepX = mark.AverageWidth * mark.UnitX / 7f;
        Direction2 stepY = mark.AverageHeight * mark.UnitY / 7f;
        Curve grid = new Curve(mark.GetCenter(), stepX, stepY);
        return RingTest.Passes(analyzer, grid) ? mark : null;
    }
}

/// <summary>
/// Checks and makes QR corner marks found from inside: the run spans the light ring and the core,
/// five modules, and the mark made reaches one module further out on every side.
/// </summary>
internal class NarrowSearchState : IFactory
{
    public float GetScaleX()
    {
        return 1f;
    }

    public float GetScaleY()
    {
        return 0.42857143f;
    }

    public int GetQuality()
    {
        return 5;
    }

    public bool IsEnabled()
    {
        return true;
    }

    /// <summary>
    /// Uses the same ring test as SearchState, but the grid step is a fifth of the quad, so the ±3
    /// ring samples fall outside the quad's own edges.
    /// </summary>
    public GridCell CreateRenderer(BitmapAnalyzer analyzer, FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight)
    {
        Corridor mark = new Corridor(topLeft, topRight, bottomLeft, bottomRight);
        Direction2 stepX = mark.AverageWidth * mark.UnitX / 5f;
        Direction2 stepY = mark.AverageHeight * mark.UnitY / 5f;
        Curve grid = new Curve(mark.GetCenter(), stepX, stepY);
        if (!RingTest.Passes(analyzer, grid))
        {
            return null;
        }

        // A mark that passes is grown by one fifth of its diagonals at each end.
        Direction2 rising = (topLeft - bottomLeft) / 5f;
        Direction2 falling = (topRight - bottomRight) / 5f;
        topLeft += rising;
        bottomLeft -= rising;
        topRight += falling;
        bottomRight -= falling;
        return new Corridor(topLeft, topRight, bottomLeft, bottomRight);
    }
}

/// <summary>
/// The QR corner-mark ring test on a grid of module steps around the mark's centre.
/// </summary>
internal static class RingTest
{
    /// <summary>
    /// Samples above 0.7 count as light and below 0.3 as dark; one shared budget covers all rings,
    /// and the sixth mismatched cell fails the test.
    /// </summary>
    public static bool Passes(BitmapAnalyzer analyzer, Curve grid)
    {
        int budget = 6;
        // The corners belong to this pass, so the side pass below covers only -2..2.
        for (int i = -3; i <= 3; i++)
        {
            if (analyzer.SampleDensity(grid.PointAt(i, -3), 0f) > 0.7f && --budget == 0)
            {
                return false;
            }

            if (analyzer.SampleDensity(grid.PointAt(i, 3), 0f) > 0.7f && --budget == 0)
            {
                return false;
            }
        }

        for (int i = -2; i <= 2; i++)
        {
            if (analyzer.SampleDensity(grid.PointAt(-3, i), 0f) > 0.7f && --budget == 0)
            {
                return false;
            }

            if (analyzer.SampleDensity(grid.PointAt(3, i), 0f) > 0.7f && --budget == 0)
            {
                return false;
            }
        }

        for (int i = -2; i <= 2; i++)
        {
            if (analyzer.SampleDensity(grid.PointAt(i, -2), 0f) < 0.3f && --budget == 0)
            {
                return false;
            }

            if (analyzer.SampleDensity(grid.PointAt(i, 2), 0f) < 0.3f && --budget == 0)
            {
                return false;
            }
        }

        for (int i = -1; i <= 1; i++)
        {
            if (analyzer.SampleDensity(grid.PointAt(-2, i), 0f) < 0.3f && --budget == 0)
            {
                return false;
            }

            if (analyzer.SampleDensity(grid.PointAt(2, i), 0f) < 0.3f && --budget == 0)
            {
                return false;
            }
        }

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if (analyzer.SampleDensity(grid.PointAt(i, j), 0f) > 0.7f && --budget == 0)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
