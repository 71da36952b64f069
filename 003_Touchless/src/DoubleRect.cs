/*
 * Holds an axis-aligned rectangle as four doubles. It has helpers to compare, test overlap and
 * containment, and build merged, unioned or inflated copies, and it carries optional Tag, CellInfo
 * and Segment references along. Constructors sort the horizontal pair so left never exceeds right,
 * and the Left and Right setters and CopyFrom throw PdfException when that order breaks; Top and
 * Bottom are never checked. CompareTo sorts by ascending Top, then ascending Left, within a
 * tolerance. The comparer classes declare only their tolerance fields here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal class DoubleRect : IComparable
{
    internal Object Tag;
    internal RenderCellInfo CellInfo;
    internal TextSegment Segment;

    /// <summary>
    /// Stored order is left, top, right, bottom.
    /// </summary>
    double[] bounds = new double[4];
    internal double Tolerance = 20d;

    void CheckBounds(double[] values)
    {
        if (values[2] < values[0])
            throw new PdfException(String.Format("Right ({0}) can't be lesser than left ({1})", values[2], values[0]));
    }

    public DoubleRect()
    {
    }

    /// <summary>
    /// Reads four values in left, top, right, bottom order, swapping left and right if reversed;
    /// top and bottom are taken as given, and a shorter array throws IndexOutOfRangeException.
    /// </summary>
    public DoubleRect(double[] values)
    {
        this.bounds[0] = Math.Min(values[0], values[2]);
        this.bounds[1] = values[1];
        this.bounds[2] = Math.Max(values[2], values[0]);
        this.bounds[3] = values[3];
    }

    public DoubleRect(double left, double top, double right, double bottom)
    {
        this.bounds[0] = Math.Min(left, right);
        this.bounds[1] = top;
        this.bounds[2] = Math.Max(left, right);
        this.bounds[3] = bottom;
    }

    public DoubleRect(RectangleF rect)
    {
        this.bounds[0] = Math.Min(rect.Left, rect.Right);
        this.bounds[1] = rect.Top;
        this.bounds[2] = Math.Max(rect.Right, rect.Left);
        this.bounds[3] = rect.Bottom;
    }

    public DoubleRect(DoubleRect other)
    {
        this.CopyFrom(other);
    }

    public void CopyFrom(DoubleRect other)
    {
        this.bounds[0] = other.Left;
        this.bounds[1] = other.Top;
        this.bounds[2] = other.Right;
        this.bounds[3] = other.Bottom;
        this.CheckBounds(this.bounds);
    }

    /// <summary>
    /// Comparisons are strict, so rectangles that only share an edge do not overlap: left 0 width
    /// 10 against left 10 gives 10 &lt; 10, which is false.
    /// </summary>
    public Boolean OverlapsWith(DoubleRect other)
    {
        if (other.Left < this.Left + this.Width)
            if (this.Left < other.Left + other.Width)
                if (other.Top < this.Top + this.Height)
                    return this.Top < other.Top + other.Height;
        return false;
    }

    public Boolean OverlapsWith(RectangleF other)
    {
        if (other.Left < this.Left + this.Width)
            if (this.Left < other.Left + other.Width)
                if (other.Top < this.Top + this.Height)
                    return this.Top < other.Top + other.Height;
        return false;
    }

    /// <summary>
    /// Top decides first. Only when PdfHelpers.CompareRelative reports neither Greater nor Less for
    /// the tops, using this Tolerance times 0.01 (0.2 by default), does Left decide. A null
    /// argument throws NullReferenceException, and a non-DoubleRect argument throws
    /// InvalidCastException.
    /// </summary>
    public Int32 CompareTo( Object other)
    {
        DoubleRect rt = (DoubleRect)other;
        CompareResult topOrder = PdfHelpers.CompareRelative(this.Top, rt.Top, this.Tolerance * 0.01);
        if (topOrder == CompareResult.Greater)
            return 1;
        if (topOrder == CompareResult.Less)
            return -1;
        CompareResult leftOrder = PdfHelpers.CompareRelative(this.Left, rt.Left, this.Tolerance * 0.01);
        if (leftOrder == CompareResult.Greater)
            return 1;
        if (leftOrder == CompareResult.Less)
            return -1;
        return 0;
    }

    /// <summary>
    /// Compares all four edges exactly, with no tolerance; Tag, CellInfo and Segment are ignored.
    /// </summary>
    public override Boolean Equals(Object obj)
    {
        if (obj == null)
            return false;

        DoubleRect other = obj as DoubleRect;
        if ((Object)other == null)
            return false;

        return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
    }

    public Boolean HasSameBounds(DoubleRect other)
    {
        if (other == null)
            return false;

        return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
    }

    /// <summary>
    /// Looks only at left edges: lefts 100 and 109.5 are close, 100 and 110 are not, whatever the
    /// other edges are.
    /// </summary>
    public Boolean IsCloseTo(DoubleRect other)
    {
        if (other == null)
            return false;

        return 10 > Math.Abs(Left - other.Left);
    }

    /// <summary>
    /// Each check fails only when CompareAbsolute reports the first value Greater, using this
    /// Tolerance; read together, they ask that other not reach past this on any side. If any check
    /// fails, IsCloseTo decides. other must be non-null, because the first check dereferences it.
    /// </summary>
    public Boolean IsApproximatelyEqual(DoubleRect other)
    {
        var ok =
            CompareResult.Greater != PdfHelpers.CompareAbsolute(this.Left, other.Left, this.Tolerance) &&
            CompareResult.Greater != PdfHelpers.CompareAbsolute(other.Left + other.Width, this.Left + Width, this.Tolerance) &&
            CompareResult.Greater != PdfHelpers.CompareAbsolute(this.Top, other.Top, this.Tolerance) &&
            CompareResult.Greater != PdfHelpers.CompareAbsolute(other.Top + other.Height, this.Top + Height, this.Tolerance);

        if (!ok)
            ok = this.IsCloseTo(other);

        return ok;
    }

    /// <summary>
    /// Edges are inclusive, so a rectangle contains itself.
    /// </summary>
    public Boolean Contains(DoubleRect other)
    {
        if (this.Left <= other.Left)
            if (other.Left + other.Width <= this.Left + this.Width)
                if (this.Top <= other.Top)
                    return other.Top + other.Height <= this.Top + this.Height;
        return false;
    }

    /// <summary>
    /// Left, Top, Width and Height are cast to unsigned integers and mixed with rotations by 13, 26
    /// and 7 bits; rectangles that are Equal hash alike because Width and Height come from the
    /// bounds.
    /// </summary>
    public override Int32 GetHashCode()
    {
        return (Int32)((UInt32)this.Left
            ^ ((UInt32)Top << 13 | (UInt32)Top >> 0x13)
            ^ ((UInt32)Width << 0x1a | (UInt32)Width >> 6)
            ^ ((UInt32)Height << 7 | (UInt32)Height >> 0x19));
    }

    public override String ToString()
    {
        return String.Format("X={0:F}, Y={1:F}, W={2:F}, H={3:F}", 
            Left, Top, Width, Height);
    }

    public double Left
    {
        get
        {
            return this.bounds[0];
        }
        set
        {
            this.bounds[0] = value;
            this.CheckBounds(this.bounds);
        }
    }

    public double Right
    {
        get
        {
            return this.bounds[2];
        }
        set
        {
            this.bounds[2] = value;
            this.CheckBounds(this.bounds);
        }
    }

    public double Bottom
    {
        get
        {
            return this.bounds[3];
        }
        set
        {
            this.bounds[3] = value;
        }
    }

    public double Top
    {
        get
        {
            return this.bounds[1];
        }
        set
        {
            this.bounds[1] = value;
        }
    }

    public double Width
    {
        get
        {
            return Math.Abs(this.bounds[2] - this.bounds[0]);
        }
        set
        {
            this.bounds[2] = this.bounds[0] + value;
        }
    }

    public double Height
    {
        get
        {
            return Math.Abs(this.bounds[3] - this.bounds[1]);
        }
        set
        {
            this.bounds[3] = this.bounds[1] + value;
        }
    }

    /// <summary>
    /// Converts to single precision, so large or finely spaced values may round.
    /// </summary>
    internal RectangleF AsRectangleF
    {
        get
        {
            return new RectangleF((Single)this.Left, (Single)this.Top, (Single)this.Width, (Single)this.Height);
        }
    }

    /// <summary>
    /// Starts from a clone of other, so the result keeps other's Tag, CellInfo, Segment and
    /// Tolerance. Left is lowered before Right is raised, which keeps CheckBounds satisfied at each
    /// step.
    /// </summary>
    internal DoubleRect Union(DoubleRect other)
    {
        var crop = other.Clone();
        crop.Left = Math.Min(other.Left, this.Left);
        crop.Top = Math.Min(other.Top, this.Top);
        crop.Right = Math.Max(other.Right, this.Right);
        crop.Bottom = Math.Max(other.Bottom, this.Bottom);
        return crop;
    }

    /// <summary>
    /// A negative amount shrinks, and shrinking by more than half the width throws from the Right
    /// setter: with width 10 and amount -6, left moves from 0 to 6, then right moves from 10 to 4,
    /// which is less than 6.
    /// </summary>
    internal DoubleRect Inflate(double amount)
    {
        DoubleRect crop = this.Clone();
        crop.Left -= amount;
        crop.Top -= amount;
        crop.Right += amount;
        crop.Bottom += amount;
        return crop;
    }

    internal DoubleRect InflateVertically(double amount)
    {
        DoubleRect crop = this.Clone();
        crop.Top -= amount;
        crop.Bottom += amount;
        return crop;
    }

    internal DoubleRect Clone()
    {
        return new DoubleRect(this.bounds) { Tolerance = this.Tolerance, Tag = this.Tag, CellInfo = this.CellInfo, Segment = this.Segment };
    }

    /// <summary>
    /// The copy gets only the bounds and Tag, leaving Tolerance at its default and CellInfo and
    /// Segment null, and other's Tolerance is overwritten with this one's. Left and right always
    /// widen to cover both. With intersectVertically, tops 0 and 5 and bottoms 10 and 20 give 5 to
    /// 10; otherwise they give 0 to 20.
    /// </summary>
    internal DoubleRect MergeWith(DoubleRect other, Boolean intersectVertically)
    {
        var crop = new DoubleRect(this);
        other.Tolerance = this.Tolerance;
        crop.Tag = Tag;
        crop.Left = Math.Min(crop.Left, other.Left);
        crop.Right = Math.Max(crop.Right, other.Right);
        if (intersectVertically)
        {
            crop.Top = Math.Max(crop.Top, other.Top);
            crop.Bottom = Math.Min(crop.Bottom, other.Bottom);
        }
        else {
            crop.Top = Math.Min(crop.Top, other.Top);
            crop.Bottom = Math.Max(crop.Bottom, other.Bottom);
        }
        return crop;
    }

    /// <summary>
    /// Writes the array directly, so CheckBounds is not run.
    /// </summary>
    internal void CopyHorizontalExtent(DoubleRect other)
    {
        this.bounds[0] = other.Left;
        this.bounds[2] = other.Right;
    }
}

internal partial class CoarseRectComparer : IComparer<DoubleRect>
{
    /// <summary>
    /// Public field with a default of 20, the same as DoubleRect.Tolerance.
    /// </summary>
    internal double Tolerance = 20d;
}

internal partial class WideRectComparer : IComparer<DoubleRect>
{
    internal double Tolerance = 30d;
}

internal partial class FineRectComparer : IComparer<DoubleRect>
{
    internal double Tolerance = 20d;
}

internal partial class WideGapRectComparer : IComparer<DoubleRect>
{
    internal double Tolerance = 30d;
}

internal partial class SnapRectComparer : IComparer<DoubleRect>
{
    internal double Tolerance = 20d;
}
