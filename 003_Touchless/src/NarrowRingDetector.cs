/// <summary>
/// Tests whether four corner points frame a ring pattern by sampling a grid laid over their centre,
/// and on success returns a shape grown outward from those points. The grid step is a fifth of the
/// width and height, matching ModuleCount.
/// </summary>
internal class NarrowRingDetector : Detector
{
    public float UnitSize()
    {
        return 1f;
    }

    public float ExpectedRatio()
    {
        return 0.42857143f;
    }

    public int ModuleCount()
    {
        return 5;
    }

    public bool AllowsRotation()
    {
        return true;
    }

    public Corner Locate(EdgeSearcher searcher, FloatPoint point1, FloatPoint point2, FloatPoint point3, FloatPoint point4)
    {
        Arc arc = new Arc(point1, point2, point3, point4);
        FloatVector b = arc.Width * arc.WidthAxis / 5f;
        FloatVector b2 = arc.Height * arc.HeightAxis / 5f;
        SampleGrid grid = new SampleGrid(arc.Center(), b, b2);
        // Mismatch budget: each sample on the wrong side of its threshold spends one, and the
        // sixth returns null, so up to five of the 49 samples may be off.
        int num = 6;
        // The ring at offset 3 and the 3x3 centre should sample at most 0.7, the ring at offset 2
        // at least 0.3.
        for (int i = -3; i <= 3; i++)
        {
            if (searcher.SampleValue(grid.PointAt(i, -3), 0f) > 0.7f && --num == 0)
            {
                return null;
            }
            if (searcher.SampleValue(grid.PointAt(i, 3), 0f) > 0.7f && --num == 0)
            {
                return null;
            }
        }
        for (int i = -2; i <= 2; i++)
        {
            if (searcher.SampleValue(grid.PointAt(-3, i), 0f) > 0.7f && --num == 0)
            {
                return null;
            }
            if (searcher.SampleValue(grid.PointAt(3, i), 0f) > 0.7f && --num == 0)
            {
                return null;
            }
        }
        for (int i = -2; i <= 2; i++)
        {
            if (searcher.SampleValue(grid.PointAt(i, -2), 0f) < 0.3f && --num == 0)
            {
                return null;
            }
            if (searcher.SampleValue(grid.PointAt(i, 2), 0f) < 0.3f && --num == 0)
            {
                return null;
            }
        }
        for (int i = -1; i <= 1; i++)
        {
            if (searcher.SampleValue(grid.PointAt(-2, i), 0f) < 0.3f && --num == 0)
            {
                return null;
            }
            if (searcher.SampleValue(grid.PointAt(2, i), 0f) < 0.3f && --num == 0)
            {
                return null;
            }
        }
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if (searcher.SampleValue(grid.PointAt(i, j), 0f) > 0.7f && --num == 0)
                {
                    return null;
                }
            }
        }
        // Each point moves away from its partner by a fifth of their distance, so points 5 units
        // apart end up 7 apart.
        FloatVector horizontal = (point1 - point4) / 5f;
        FloatVector vertical = (point2 - point3) / 5f;
        point1 += horizontal;
        point4 -= horizontal;
        point2 += vertical;
        point3 -= vertical;
        return new Arc(point1, point2, point3, point4);
    }
}
