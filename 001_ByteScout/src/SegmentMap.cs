/*
 * Rasterises text block rectangles onto a grid of cells Scale page units wide and counts occupied
 * cells over rows, columns or rectangles through prefix-sum tables. OccupancyGrid marks and sums
 * cells; TextLine gathers one line's blocks and scores its alignment with another line; BlockGroup
 * stacks lines and keeps their merged spans to test column compatibility. Call BuildRanges on a
 * line before scoring it or adding it to a group.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Drawing.Imaging;
using System.Linq;

internal class OccupancyGrid
{
    /// <summary>
    /// Occupancy is indexed [row][column] and holds 1 for covered cells, else 0.
    /// </summary>
    public readonly int Rows, Columns;
    public readonly byte[][] Occupancy;
    /// <summary>
    /// Integral[y][x] counts occupied cells in rows below y and columns below x, so its row 0 and
    /// column 0 are zero.
    /// </summary>
    public readonly int[][] Integral;
    /// <summary>
    /// VerticalSums[y][x] counts column x's occupied cells in rows below y; HorizontalSums[y +
    /// 1][x] counts row y's occupied cells in columns below x.
    /// </summary>
    public readonly int[][] VerticalSums;
    public readonly int[][] HorizontalSums;
    public readonly float Scale;
    public float OffsetX;
    public float OffsetY;

    /// <summary>
    /// The grid starts at the smaller of the origin and o's top-left and adds ten spare cells per
    /// axis, five on each side via the offsets. Example, scale 2 and o at (10, 20) sized 100 by 50:
    /// Columns = round(110 / 2) + 10 = 65, Rows = 45, offsets 5, and page point (10, 20) lands in
    /// cell (10, 15).
    /// </summary>
    public OccupancyGrid(List<TextBlock2> pageSeg, RectangleF o, float scale)
    {
        this.Scale = scale;

        float x = Math.Min(o.Left, 0), y = Math.Min(o.Top, 0);

        this.Columns = CalculateParameter(o.Right - x) + 10;
        this.Rows = CalculateParameter(o.Bottom - y) + 10;

        this.OffsetX = -CalculateParameter(x) + 5;
        this.OffsetY = -CalculateParameter(y) + 5;

        this.Occupancy = new byte[this.Rows][];

        for (int i = 0; i < this.Occupancy.Length; i++)
        {
            this.Occupancy[i] = new byte[this.Columns];
        }

        foreach (var element in pageSeg)
        {
            RectangleF current = element.Bounds;
            // Each block loses one page unit per side before mapping; if the far corner then maps
            // before the near one, the loops below mark nothing.
            current.Inflate(-1, -1);

            Point p1 = this.GetMap(current.Location);
            Point p2 = this.GetMap(GeometryHelpers.GetBottomRight(current));

            for (int i = p1.Y; i <= p2.Y; i++)
            {
                byte[] e1 = this.Occupancy[i];

                for (int j = p1.X; j <= p2.X; j++)
                    e1[j] = 1;
            }
        }

        this.Integral = this.CalculateMapOfMaps();
        this.VerticalSums = this.CalculateYMap();
        this.HorizontalSums = this.CalculateXMap();
    }

    /// <summary>
    /// ToX, ToY, ToPointF and ToRectF undo GetMap without rounding, and sizes are only scaled. With
    /// scale 2 and offset 5, cell 10 returns 10.
    /// </summary>
    public float ToX(int x)
    {
        return (x - OffsetX) * Scale;
    }

    public float ToY(int y)
    {
        return (y - OffsetY) * Scale;
    }

    public PointF ToPointF(Point p)
    {
        return new PointF((p.X - OffsetX) * Scale, (p.Y - OffsetY) * Scale);
    }

    public RectangleF ToRectF(Rectangle r)
    {
        return new RectangleF((r.X - OffsetX) * Scale, (r.Y - OffsetY) * Scale, r.Width * Scale, r.Height * Scale);
    }

    /// <summary>
    /// Math.Round here rounds halves to even, so 2.5 maps to cell 2.
    /// </summary>
    private Point GetMap(PointF p)
    {
        return new Point((int)Math.Round(p.X / this.Scale + this.OffsetX), (int)Math.Round(p.Y / this.Scale + this.OffsetY));
    }

    private int CalculateParameter(float p)
    {
        return (int)Math.Round(p / this.Scale);
    }

    public IEnumerable<Point> Cells
    {
        get
        {
            for (int row = 0; row < this.Rows; row++)
            {
                for (int col = 0; col < this.Columns; col++)
                {
                    yield return new Point(col, row);
                }
            }
        }
    }

    /// <summary>
    /// Reads outside the grid return 0 instead of throwing.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CellAt")]
    public byte this[Point p]
    {
        get
        {
            if (p.Y < 0 || p.Y >= this.Rows || p.X < 0 || p.X >= this.Columns)
                return 0;

            return this.Occupancy[p.Y][p.X];
        }
    }

    public Bitmap ToBitmap()
    {
        Bitmap b = new Bitmap(this.Columns, this.Rows);

        foreach (Point p in this.Cells)
        {
            if (this[p] <= 0)
                continue;

            b.SetPixel(p.X, p.Y, Color.Gray);
        }

        return b;
    }

    private int[][] CalculateYMap()
    {
        int maxX = this.Columns;
        int maxY = this.Rows;

        int[][] iMap = new int[maxY + 1][];

        for (int i = 0; i < maxY + 1; i++)
        {
            iMap[i] = new int[maxX + 1];
        }

        for (int j = 0; j < maxX; j++)
        {
            int cur = 0;

            for (int i = 0; i < maxY; i++)
            {
                cur += this.Occupancy[i][j];

                iMap[i + 1][j] = cur;//Ci,j =IndicMapi,j +Ci-1,j = Indicmap1,j + ... + Indicmapi,j
            }
        }

        return iMap;
    }

    private int[][] CalculateXMap()
    {
        int maxX = this.Columns;
        int maxY = this.Rows;

        int[][] iMap = new int[maxY + 1][];

        for (int i = 0; i < maxY + 1; i++)
        {
            iMap[i] = new int[maxX + 1];
        }

        for (int i = 0; i < maxY; i++)
        {
            var sMap = this.Occupancy[i];
            var iLine = iMap[i + 1];

            int cur = 0;

            for (int j = 0; j < maxX; j++)
            {
                cur += sMap[j];

                iLine[j + 1] = cur;//Ci,j = IndicMapi,j + Ci,j-1 = Indicmapi,1 + ... + Indicmapi,j
            }
        }

        return iMap;
    }

    /// <summary>
    /// Two passes: row-wise running sums into the shifted table, then each row, top to bottom, adds
    /// the finished row above it.
    /// </summary>
    private int[][] CalculateMapOfMaps()
    {
        int maxX = this.Columns;
        int maxY = this.Rows;

        int[][] iMap = new int[maxY + 1][];

        for (int i = 0; i < maxY + 1; i++)
        {
            iMap[i] = new int[maxX + 1];
        }

        for (int j = 0; j < maxY; j++)
        {
            int cur = 0;

            var sLine = this.Occupancy[j];
            var iLine = iMap[j + 1];

            for (int i = 0; i < maxX; i++)
            {
                cur += sLine[i];
                iLine[i + 1] = cur;//Ci,j = IndicMapi,j + Ci,j-1 + Ci-1,j = Indicmap1,j + ... + Indicmapi,j + Indicmapi,1 + ... + Indicmapi,j-1
            }
        }

        for (int i = 1; i <= maxY; i++)
        {
            int[] line = iMap[i - 1];
            int[] iLine = iMap[i];

            for (int j = 0; j <= maxX; j++)
            {
                iLine[j] += line[j];
            }
        }

        return iMap;
    }

    /// <summary>
    /// Counts occupied cells per row of r, inclusive of both corner cells, with one HorizontalSums
    /// difference each: if r maps to columns 3 to 7, row k gives HorizontalSums[k + 1][8] -
    /// HorizontalSums[k + 1][3]. Nothing is clamped, so r must map inside the grid.
    /// </summary>
    public int[] RowSums(RectangleF r)
    {
        var p1 = this.GetMap(r.Location);
        var p2 = this.GetMap(GeometryHelpers.GetBottomRight(r));

        var result = new int[p2.Y - p1.Y + 1];

        for (int index = p1.Y; index <= p2.Y; index++)
        {
            var mp = this.HorizontalSums[index + 1];

            result[index - p1.Y] = mp[p2.X + 1] - mp[p1.X];
        }

        return result;
    }

    /// <summary>
    /// Same per column, as VerticalSums[p2.Y + 1][column] - VerticalSums[p1.Y][column].
    /// </summary>
    public int[] ColumnSums(RectangleF r)
    {
        var p1 = this.GetMap(r.Location);
        var p2 = this.GetMap(GeometryHelpers.GetBottomRight(r));

        var result = new int[p2.X - p1.X + 1];

        for (int index = p1.X; index <= p2.X; index++)
        {
            result[index - p1.X] = this.VerticalSums[p2.Y + 1][index] - this.VerticalSums[p1.Y][index];
        }

        return result;
    }

    /// <summary>
    /// Inclusion-exclusion on four Integral corners counts columns x1 to x1 + width - 1 and rows y1
    /// to y1 + height - 1; x1 = 2 with width 4 covers columns 2 to 5. Indices are not
    /// range-checked.
    /// </summary>
    public int RectangleSum(int x1, int y1, int width, int height)
    {
        var m1 = this.Integral[y1];
        var m2 = this.Integral[y1 + height];

        return m2[x1 + width] + m1[x1] - m1[x1 + width] - m2[x1];
    }

    /// <summary>
    /// Only the far edge is clamped, to Rows or Columns: with 45 rows, y1 = 40 and height 10 give
    /// y2 = 50, so height becomes 5.
    /// </summary>
    public int ClampedRectangleSum(int x1, int y1, int width, int height)
    {
        int x2 = x1 + width;
        int y2 = y1 + height;

        if (y2 >= this.Integral.Length)
            height = this.Integral.Length - 1 - y1;

        if (x2 >= this.Integral[0].Length)
            width = this.Integral[0].Length - 1 - x1;

        var m1 = this.Integral[y1];
        var m2 = this.Integral[y1 + height];

        return m2[x1 + width] + m1[x1] - m1[x1 + width] - m2[x1];
    }
}

/// <summary>
/// Bounds is the union of the blocks' bounds; Group is set by BlockGroup.AddLine, while the other
/// link and size fields are not set in this class.
/// </summary>
internal class TextLine : List<TextBlock2>
{
    public List<Span> HorizontalRanges;
    public RectangleF Bounds;
    public RectangleF HorizontalBounds;
    public BlockGroup Group;
    public TextLine Prev;
    public float Spacing;
    public TextLine Next;
    public float Weight;

    public RectangleF ExtentBounds
    {
        get { return new RectangleF(this.HorizontalBounds.X, this.Bounds.Y, this.HorizontalBounds.Width, this.Bounds.Height); }
    }

    /// <summary>
    /// Hides List.Add instead of overriding it, so blocks added via a List&lt;TextBlock2&gt;
    /// reference, AddRange or Insert leave Bounds unchanged.
    /// </summary>
    public new void Add(TextBlock2 it)
    {
        if (this.Count == 0)
            this.Bounds = it.Bounds;
        else
            this.Bounds = RectangleF.Union(this.Bounds, it.Bounds);
        base.Add(it);
    }

    public void BuildRanges()
    {
        var temp = new List<Span>();

        foreach (var value in this)
        {
            temp.Add(new Span 
                            {
                                Min = value.Bounds.X,
                                Max = value.Bounds.Right
                            });
        }

        this.HorizontalRanges = Span.Merge(temp);
    }

    /// <summary>
    /// Higher means better alignment with prev. Each block here takes the first prev block
    /// overlapping it horizontally within 1000 units vertically: an untaken hit adds its Similarity
    /// and one to the count, a taken hit adds nothing, no hit adds one. Untaken prev blocks add one
    /// each. Example: similarities 10 and 8, one miss and one leftover give 18 / 4 = 4.5, plus 2 if
    /// merged span counts match.
    /// </summary>
    public float ComputeMatchCost(TextLine prev)
    {
        float fitness = 0;
        int i = 0;

        var processed = new HashSet<TextBlock2>();

        foreach (var cur in this)
        {
            var curR = cur.Bounds;
            RectangleF r = curR;
            r.Inflate(0, 1000);

            bool t = false;

            foreach (var segment in prev)
            {
                if (segment.Bounds.IntersectsWith(r))
                {
                    if (!processed.Contains(segment))
                    {
                        fitness += cur.Similarity(segment);
                        i++;
                        processed.Add(segment);
                    }

                    t = true;
                    break;
                }
            }

            if (t)
                continue;
            //не пересекаются, но всё равно думаем
            //более того, вершины некторых сегментов могут пересекать строку
            i++;
        }

        // это чтоб сильно пустые брать не предлагал, ведь моя наверняка меньше
        foreach (var s in prev)
        {
            if (!processed.Contains(s))
                i++;
        }

        float mFitness = (i > 0) ? fitness/i : 0;

        if (this.HorizontalRanges.Count == prev.HorizontalRanges.Count)
        {
            mFitness += 2;
        }

        return mFitness;
    }
}

internal class BlockGroup
{
    public RectangleF Bounds;

    /// <summary>
    /// Sets the line's Group back-reference; s.HorizontalRanges must already be built.
    /// </summary>
    public void AddLine(TextLine s)
    {
        int count = this.Lines.Count;

        if (count == 0)
            this.Bounds = s.Bounds;
        else
            this.Bounds = RectangleF.Union(this.Bounds, s.Bounds);

        this.Lines.Add(s);
        s.Group = this;
        this.Ranges = Span.Merge(this.Ranges.Concat(s.HorizontalRanges).ToList());
    }

    /// <summary>
    /// A group of two or more lines rejects the other if any of the other's spans overlaps two or
    /// more of its own spans; smaller groups impose nothing.
    /// </summary>
    public bool IsCompatibleWith(BlockGroup rect)
    {
        bool f1 = this.Lines.Count < 2 || isIntersect(rect, this);
        bool f2 = rect.Lines.Count < 2 || isIntersect(this, rect);

        return f1 && f2;
    }

    /// <summary>
    /// False as soon as one r1 span overlaps more than one r2 span, touching ends included.
    /// </summary>
    static bool isIntersect(BlockGroup r1, BlockGroup r2)
    {
        int i = 0;

        foreach (var r in r1.Ranges)
        {
            int count = 0;

            foreach (var r2Range in r2.Ranges)
            {
                if (r2Range.Overlaps(r))
                {
                    count++;

                    if (count > 1)
                        return false;
                }
            }

            ++i;
        }

        return true;
    }

    public List<TextLine> Lines = new List<TextLine>();
    public List<Span> Ranges = new List<Span>();
    public List<double> Gaps = new List<double>();
}
