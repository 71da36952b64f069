using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// One connected group of set cells that BlobDetector found: its cells (all of them, or only
/// those on its border) and its bounding box. The corners are cells of the box, so TopRight.X is
/// the last column the group covers.
/// </summary>
internal class BlobRegion
{
    private readonly List<GridPoint> points;
    private Rectangle bounds;

    /// <summary>
    /// A score a reader gives the region while it sorts or groups regions.
    /// </summary>
    public float Score;

    /// <summary>
    /// Set by a reader once the region is used.
    /// </summary>
    public bool Marked;

    public BlobRegion(List<GridPoint> points, Rectangle bounds)
    {
        this.points = points;
        this.bounds = bounds;
    }

    public IEnumerable<GridPoint> Points
    {
        get { return points; }
    }

    public int PointCount
    {
        get { return points.Count; }
    }

    public int Left
    {
        get { return bounds.Left; }
    }

    public int Width
    {
        get { return bounds.Width; }
    }

    public int Height
    {
        get { return bounds.Height; }
    }

    public Point TopLeft
    {
        get { return new Point(bounds.Left, bounds.Top); }
    }

    public Point TopRight
    {
        get { return new Point(bounds.Right - 1, bounds.Top); }
    }

    public Point BottomLeft
    {
        get { return new Point(bounds.Left, bounds.Bottom - 1); }
    }

    public Point BottomRight
    {
        get { return new Point(bounds.Right - 1, bounds.Bottom - 1); }
    }

    /// <summary>
    /// The middle cell of the box.
    /// </summary>
    public Point Center
    {
        get { return new Point(bounds.Left + (bounds.Width - 1) / 2, bounds.Top + (bounds.Height - 1) / 2); }
    }

    /// <summary>
    /// The middle of the box in cell units, where a cell spans one unit from its corner.
    /// </summary>
    public FloatPoint CenterF
    {
        get { return new FloatPoint(bounds.Left + bounds.Width / 2f, bounds.Top + bounds.Height / 2f); }
    }

    public Rectangle GetBounds()
    {
        return bounds;
    }

    public void SetBounds(Rectangle rectangle)
    {
        bounds = rectangle;
    }

    /// <summary>
    /// The corner cells top left, bottom left, bottom right and top right, and top left again to
    /// close the outline.
    /// </summary>
    public Point[] GetOutline()
    {
        return new Point[] { TopLeft, BottomLeft, BottomRight, TopRight, TopLeft };
    }

    /// <summary>
    /// How far the middles of the two boxes are apart.
    /// </summary>
    public float DistanceTo(BlobRegion other)
    {
        return (CenterF - other.CenterF).Length;
    }
}
