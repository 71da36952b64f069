/// <summary>
/// Tests whether four corner points frame a ring pattern by sampling a grid over their centre, with
/// a step of a seventh of the width and height to match ModuleCount. A match returns the arc built
/// from the given points; a failed test returns null.
/// </summary>
internal class WideRingDetector : Detector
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
        return 7;
    }

    public bool AllowsRotation()
    {
        return true;
    }

    public Corner Locate(EdgeSearcher searcher, FloatPoint point1, FloatPoint point2, FloatPoint point3, FloatPoint point4)
    {
        Arc arc = new Arc(point1, point2, point3, point4);
        FloatVector b = arc.Width * arc.WidthAxis / 7f;
        FloatVector b2 = arc.Height * arc.HeightAxis / 7f;
        SampleGrid grid = new SampleGrid(arc.Center(), b, b2);
        // Each off-threshold sample spends one of six; the sixth miss returns null, so five of the
        // 49 samples may be wrong.
        int num = 6;
        // The offset 3 ring and the 3x3 centre should sample at most 0.7; the offset 2 ring at
        // least 0.3.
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
        // The four input corners come back as found, with no outward adjustment.
        return arc;
    }
}
