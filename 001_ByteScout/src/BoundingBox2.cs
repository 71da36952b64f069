/*
 * Tracks an axis-aligned integer box whose min and max coordinates are both inclusive, grown point
 * by point or by union, with an optional label. It converts to and from System.Drawing rectangles,
 * gives corner points and a closed outline, and measures distance between centers.
 */
using System;
using System.Drawing;

class BoundingBox2
{
    private int mMinX;
    private int mMaxX;
    private int mMinY;
    private int mMaxY;
    private bool mIsValidated;
    private string mText;

    public BoundingBox2(BoundingBox2 aOrigin)
    {
        mMinX = aOrigin.mMinX;
        mMaxX = aOrigin.mMaxX;
        mMinY = aOrigin.mMinY;
        mMaxY = aOrigin.mMaxY;
        mText = aOrigin.mText;
        mIsValidated = aOrigin.mIsValidated;
    }

    /// <summary>
    /// Starts as a one-cell box at the point, so Width and Height are 1; no label is set, so
    /// HasLabel is false.
    /// </summary>
    public BoundingBox2(GridPoint aCenter)
    {
        mMinX = mMaxX = aCenter.X;
        mMinY = mMaxY = aCenter.Y;
    }
    
    /// <summary>
    /// Grows the bounds on every side as needed to include the point.
    /// </summary>
    public void Add(int x, int y)
    {
        // Example: a box at (5,5) after Add(2,8) has MinX 2, MaxY 8, Width 4 and Height 4.
        if (mMinX > x) mMinX = x;
        if (mMaxX < x) mMaxX = x;
        if (mMinY > y) mMinY = y;
        if (mMaxY < y) mMaxY = y;
    }

    public void UnionWith(BoundingBox2 aGrid)
    {
        if (aGrid.mMinX < mMinX)
            mMinX = aGrid.mMinX;
        if (aGrid.mMaxX > mMaxX)
            mMaxX = aGrid.mMaxX;
        if (mMinY > aGrid.mMinY)
            mMinY = aGrid.mMinY;
        if (mMaxY < aGrid.mMaxY)
            mMaxY = aGrid.mMaxY;
    }

    /// <summary>
    /// Returns five points that trace the box one pixel outside its bounds; the fifth repeats the
    /// first so a polyline closes.
    /// </summary>
    public Point[] Outline()
    {
        return new Point[] {
            new Point(mMinX - 1, mMinY - 1),
            new Point(mMaxX + 1, mMinY - 1),
            new Point(mMaxX + 1, mMaxY + 1),
            new Point(mMinX - 1, mMaxY + 1),
            new Point(mMinX - 1, mMinY - 1)
        };
    }

    public Rectangle ToRectangle()
    {
        // Adds 1 to each span because the max bounds are inclusive; SetFromRectangle subtracts it
        // again, so the two round-trip.
        return new Rectangle(mMinX, mMinY, mMaxX - mMinX + 1, mMaxY - mMinY + 1);
    }
    
    public void SetFromRectangle(Rectangle aRect)
    {
        mMinX = aRect.X;
        mMinY = aRect.Y;
        mMaxX = aRect.X + aRect.Width - 1;
        mMaxY = aRect.Y + aRect.Height - 1;
    }

    public int MinX
    {
        get { return mMinX; }
        set { mMinX = value; }
    }

    public int MaxX
    {
        get { return mMaxX; }
        set { mMaxX = value; }
    }

    public int MinY
    {
        get { return mMinY; }
        set { mMinY = value; }
    }

    public int MaxY
    {
        get { return mMaxY; }
        set { mMaxY = value; }
    }

    public int Width
    {
        get { return mMaxX - mMinX + 1; }
    }

    public int Height
    {
        get { return mMaxY - mMinY + 1; }
    }

    public string Label
    {
        get { return mText; }
        set 
        { 
            // Any assignment, including null, makes HasLabel true.
            mText = value;
            mIsValidated = true;
        }
    }
    public bool HasLabel
    {
        get { return mIsValidated; }
    }
    public Point Center
    {
        // Integer division truncates, so a box from 0 to 3 has center X 1.
        get { return new Point((mMinX + mMaxX) / 2, (mMinY + mMaxY) / 2); }
    }
    public Point TopLeft
    {
        get { return new Point(mMinX, mMinY); }
    }
    public Point BottomLeft
    {
        get { return new Point(mMinX, mMaxY); }
    }
    public Point TopRight
    {
        get { return new Point(mMaxX, mMinY); }
    }
    public Point BottomRight
    {
        get { return new Point(mMaxX, mMaxY); }
    }

    public float DistanceTo(BoundingBox2 aGrid)
    {
        Point p1 = aGrid.Center;
        Point p2 = this.Center;
        // Euclidean distance between the two truncated centers.
        return (float)Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
    }
}
