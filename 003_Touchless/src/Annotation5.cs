/*
 * Holds one labeled shape annotation: a closed outline, its bounding rectangle, a shape kind, a
 * highlight color, a scale, an optional tag, a row and column position, and the Contour it came
 * from. The contour constructor derives the outline, bounds, label and scale from that contour.
 * The copy constructor carries over everything except Tag, Row and Column, which keep their
 * defaults.
 */
using System.Drawing;


class Annotation5
{
    private string label;
    private int[] indices;
    private Rectangle bounds;
    private Point[] outline;
    private ShapeKind kind;
    private Color highlight;
    private float scale = 1f;
    private object tag;
    /// <summary>
    /// Row and Column start at -1 until a caller assigns them.
    /// </summary>
    private int row = -1;
    private int column = -1;
  private Contour source;


    public Annotation5() { }

    public Annotation5(Annotation5 other)
    {
        Label = other.Label;
        // Indices and Outline are arrays, so the copy shares the same array objects with other.
        Indices = other.Indices;
        Bounds = other.Bounds;
        Outline = other.Outline;
        Kind = other.Kind;
        Highlight = other.Highlight;
        Scale = other.Scale;
    Source = other.Source;

  }

    public Annotation5(ShapeKind shapeKind, Contour contour)
    {
        Kind = shapeKind;
        // Five points: the four corners in order, then the first again, so the polygon is closed.
        Outline = new Point[] { contour.BottomLeft, contour.BottomRight, contour.TopRight, contour.TopLeft, contour.BottomLeft };
        Highlight = Color.Blue;
        // Path point types: 0 starts the figure, and each 1 draws a line to its point.
        byte[] types = { 0, 1, 1, 1, 1 };
        using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(Outline, types)) {
            // The float path bounds are rounded to whole pixels.
            Bounds = Rectangle.Round(path.GetBounds());
        }
        // Only the first entry of Values becomes the label. A non-null but empty Values would throw
        // here.
        Label = contour.Values != null ? contour.Values[0].ToString() : StringTable.bdnr(309665);
        Scale = contour.Score;
    Source = contour;
  }
    public string Label { get
    {
      return label;
    }          set
    
      {
      label = value;
    }}

    public int[] Indices { get
    {
      return indices;
    }          set
    
      {
      indices = value;
    }}

    public Rectangle Bounds { get
    {
      return bounds;
    }          set
    
      {
      bounds = value;
    }}

    public Point[] Outline { get
    {
      return outline;
    }          set
    
      {
      outline = value;
    }}

    public ShapeKind Kind { get
    {
      return kind;
    }          set
    
      {
      kind = value;
    }}

    public Color Highlight { get
    {
      return highlight;
    }          set
    
      {
      highlight = value;
    }}

    public float Scale { get
    {
      return scale;
    }          set
    
      {
      scale = value;
    }}
    public object Tag { get
    {
      return tag;
    }          set
    
      {
      tag = value;
    }}

    public int Row { get
    {
      return row;
    }          set
    
      {
      row = value;
    }}

    public int Column { get
    {
      return column;
    }          set
    
      {
      column = value;
    }}

  /// <summary>
  /// Returns Label, which is null for an instance made by the parameterless constructor until it is
  /// set.
  /// </summary>
  public override string ToString() { return Label; }



  public Contour Source { get
    {
      return source;
    }          set
    
      {
      source = value;
    }}
}
