using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

/// <summary>
/// A symbol or shape found by a reader, before it becomes a ScanResult.
/// </summary>
internal class DecodeResult
{
    public string Text;
    /// <summary>
    /// Raw values of the symbol, e.g. its digits.
    /// </summary>
    public int[] Data;
    public Rectangle Bounds;
    /// <summary>
    /// Outline of the symbol, closed: the last point repeats the first.
    /// </summary>
    public Point[] Points;
    public Token Kind;
    public Color Color;
    public float Confidence = 1f;
    /// <summary>
    /// The quadrilateral the symbol was read from, when the reader works on one.
    /// </summary>
    public Quad Shape;
    /// <summary>
    /// Position of this part within a symbol split over several cells, and the number of cells;
    /// -1 when the symbol is not split.
    /// </summary>
    public int CellIndex = -1;
    public int CellCount = -1;
    public ArrayList Regions;
    public object Source;

    public DecodeResult()
    {
    }

    /// <summary>
    /// A result for the shape: its values joined as the text, its score as the confidence, and its
    /// corners as the outline.
    /// </summary>
    public DecodeResult(Token kind, Quad shape)
    {
        this.Kind = kind;
        this.Shape = shape;
        StringBuilder text = new StringBuilder();
        if (shape.Values != null)
        {
            foreach (DataValue value in shape.Values)
            {
                text.Append(value.ToString());
            }
        }
        this.Text = text.ToString();
        this.Confidence = shape.Score;
        this.Points = new Point[] { (Point)shape.TopLeft, (Point)shape.TopRight, (Point)shape.BottomRight, (Point)shape.BottomLeft, (Point)shape.TopLeft };
        this.Color = Color.Blue;
        byte[] types = new byte[] { 0, 1, 1, 1, 1 };
        using (GraphicsPath path = new GraphicsPath(this.Points, types))
        {
            this.Bounds = Rectangle.Round(path.GetBounds());
        }
    }
}
