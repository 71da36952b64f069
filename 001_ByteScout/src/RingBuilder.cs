/*
 * Turns the run groups from PathSmoother.Smooth into line results. The scan direction comes from
 * ScanHorizontal and ScanVertical, and the run limits come from the run, iteration and cell-count
 * settings. Each segment becomes an orange, closed start-end-start path with bounds at least one
 * pixel wide and high.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

abstract class RingBuilder : ShapeProvider {
    private ArrayList results;
    /// <summary>
    /// Set in BuildShapes from BitMatrix. Subclasses such as FillBridgeBuilder read it only after
    /// calling the base BuildShapes.
    /// </summary>
    protected BitmapAnalyzer Grid;
    protected int MinWidth;
    protected int MaxWidth;
    protected int MinRunLength = 5;
    protected int MaxIterations = 5000;
    protected int MinCellCount = 20;
    protected int MaxCellCount = 50;
    protected bool ScanHorizontal = true;
    protected bool ScanVertical = true;
    protected override DecodeResult[] BuildShapes()
    {
        this.Grid = new BitmapAnalyzer(this.BitMatrix);
        PathSmoother smoother = new PathSmoother(this.BitMatrix);
        ArrayList[] groups = smoother.Smooth(this.MinRunLength, this.MaxIterations, this.MinCellCount, this.MaxCellCount, this.ScanHorizontal, this.ScanVertical);
        this.results = new ArrayList();
        ArrayList[] array = groups;
        for (int i = 0; i < array.Length; i++)
        {
            ArrayList group = array[i];
            foreach (Segment3 segment in group)
            {
                DecodeResult result = new DecodeResult();
                // The kind depends only on ScanHorizontal, so it is horizontal whenever that flag
                // is set, even if vertical scanning is also on.
                result.Kind = (this.ScanHorizontal ? Token.DashedLineHorizontal : Token.DashedLineVertical);
                // The start is repeated and paired with types start, line, line, so the path
                // returns to its start point.
                result.Points = new Point[]
                {
                    (Point)segment.Start,
                    (Point)segment.End,
                    (Point)segment.Start
                };
                result.Color = Color.Orange;
                byte[] types = new byte[]
                {
                    0,
                    1,
                    1
                };
                GraphicsPath graphicsPath = new GraphicsPath(result.Points, types);
                result.Bounds = Rectangle.Round(graphicsPath.GetBounds());
                // A purely horizontal or vertical segment has zero height or width, and here that
                // dimension is raised to 1.
                result.Bounds = new Rectangle(result.Bounds.Left, result.Bounds.Top, (result.Bounds.Width == 0) ? 1 : result.Bounds.Width, (result.Bounds.Height == 0) ? 1 : result.Bounds.Height);
                result.Text = ResourceStrings.DecodeString("", 61309);
                this.results.Add(result);
            }
        }
        return (DecodeResult[])this.results.ToArray(typeof(DecodeResult));
    }

    /// <summary>
    /// These properties read and write the fields passed to Smooth.
    /// </summary>
    public int MinRun
    {
        get
        {
            return this.MinRunLength;
        }
        set
        {
            this.MinRunLength = value;
        }
    }
    public int MaxIter
    {
        get
        {
            return this.MaxIterations;
        }
        set
        {
            this.MaxIterations = value;
        }
    }
    public int MinCells
    {
        get
        {
            return this.MinCellCount;
        }
        set
        {
            this.MinCellCount = value;
        }
    }
    public int MaxCells
    {
        get
        {
            return this.MaxCellCount;
        }
        set
        {
            this.MaxCellCount = value;
        }
    }


    protected RingBuilder()
    {
    }
}
