/*
 * Scans the bit matrix row by row for runs, merges matching runs across rows into path candidates,
 * and for each recent candidate asks TrailPlanner for quadrilaterals, keeping the first whose
 * codewords decode. FindShapes creates every searcher, tracker and list anew, so each BuildShapes
 * call starts without earlier state. Decoded quads gather in results and become DecodeResult
 * objects with text, corners, bounds and confidence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class ShapeBuilder2 : ShapeProvider
{
  protected int rowStep = 1;
  protected float widthTolerance = 0.1f;
  protected int minGap = 2;
  private int width;
  private int height;
  private BitmapAnalyzer analyzer;
  private LinkedList<Quad> results;
  private LinkedList<Quad> found;
  private IDrawTarget rowSearcher;
  private IDrawTarget planSearcher;
  private PathTracker firstTracker;
  private PathTracker secondTracker;
  private LinkedList<Candidate3> candidates;
  private LinkedList<Candidate3> recentCandidates;
  private TrailPlanner planner;

  public override Token GetIterator() => Token.MaxiCode;

  protected override DecodeResult[] BuildShapes()
  {
    this.width = this.BitMatrix.Width;
    this.height = this.BitMatrix.Height;
    return this.FindShapes();
  }

  private DecodeResult[] FindShapes()
  {
    this.analyzer = new BitmapAnalyzer(this.BitMatrix);
    // The planner gets its own searcher and trackers; rowSearcher serves only the row scan in
    // ProcessRow.
    this.rowSearcher = new SplitSearcher(TrailPlanner.Weights, true, true, 2, -1f, -1f);
    this.planSearcher = new SplitSearcher(TrailPlanner.Weights, true, true, 2, -1f, -1f);
    this.firstTracker = new PathTracker(this.BitMatrix, TrailPlanner.Weights[0], true, 2);
    this.secondTracker = new PathTracker(this.BitMatrix, TrailPlanner.Weights[0], true, 2);
    this.results = new LinkedList<Quad>();
    this.found = new LinkedList<Quad>();
    this.candidates = new LinkedList<Candidate3>();
    this.planner = new TrailPlanner(this.analyzer, this.planSearcher, this.firstTracker, this.secondTracker);
    int row;
    for (row = 0; row < this.height; row += this.rowStep)
    {
      // Scanning stops once MaxResults quads are decoded; zero or a negative MaxResults means no
      // limit.
      if (this.MaxResults > 0 && this.results.Count >= this.MaxResults)
        break;
      BitRow bitRow = this.BitMatrix.GetColumn(row);
      this.ProcessRow(row, bitRow);
      // Cancellation is checked after every row and aborts by throwing, so no partial results are
      // returned.
      if (this.IsCancelled())
        throw new CancelledException2();
    }
    ArrayList arrayList = new ArrayList();
    foreach (Quad quad in this.results)
    {
      string text = "";
      if (quad.Values != null)
      {
        foreach (DataValue value in quad.Values)
          text += value.ToString();
      }
      DecodeResult result = new DecodeResult();
      result.Text = text;
      // The fifth point repeats TopLeft, and the point types mark the first point as the start and
      // the rest as lines, so the path's bounds give the result rectangle.
      result.Points = new Point[5]
      {
        (Point) quad.TopLeft,
        (Point) quad.TopRight,
        (Point) quad.BottomLeft,
        (Point) quad.BottomRight,
        (Point) quad.TopLeft
      };
      result.Color = Color.Blue;
      byte[] pointTypes = new byte[5]{ 0, 1, 1, 1, 1 };
      GraphicsPath graphicsPath = new GraphicsPath(result.Points, pointTypes);
      result.Bounds = Rectangle.Round(graphicsPath.GetBounds());
      result.Confidence = quad.Score;
      result.Kind = Token.MaxiCode;
      arrayList.Add(result);
    }
    return (DecodeResult[]) arrayList.ToArray(typeof (DecodeResult));
  }

  private void ProcessRow(int row, BitRow bitRow)
  {
    // GetCanvas is polled until it returns null, and each non-null return supplies one run through
    // StartIndex and EndIndex.
    this.rowSearcher.Start(bitRow);
    while (this.rowSearcher.GetCanvas() != null)
    {
      GridPoint left = new GridPoint(this.rowSearcher.StartIndex, row);
      GridPoint right = new GridPoint(this.rowSearcher.EndIndex, row);
      GridPoint middle = new GridPoint((left.X + right.X) / 2, row);
      int gap = (left.X + right.X) / 2 - middle.X;
      if (gap < 0)
        gap = -gap;
      if (!VectorMath.IsWithin(gap, 0.0f, (right.X - left.X) * this.widthTolerance) && gap >= this.minGap)
        continue;
      Candidate3 candidate = new Candidate3(null, left.X, right.X, row);
      // LinkedList.Find compares with Candidate3's Equals, so a run equal to a tracked candidate
      // extends it instead of adding a duplicate, unless that candidate's Score already equals
      // this row.
      LinkedListNode<Candidate3> node = this.candidates.Find(candidate);
      if (node != null)
      {
        if (node.Value.Score != row)
          ((PathCandidate) node.Value).Extend(left.X, right.X, row);
      }
      else
      {
        PathCandidate pathCandidate = new PathCandidate(null, left.X, right.X, row);
        this.candidates.AddLast(pathCandidate);
      }
    }
    this.recentCandidates = Candidate3.TakeRecent(this.candidates, row);
    foreach (PathCandidate candidate in this.recentCandidates)
      this.TryDecode(candidate);
  }

  private bool TryDecode(PathCandidate candidate)
  {
    GridPoint left;
    GridPoint right;
    candidate.GetMedianPairShifted(out left, out right);
    GridPoint middle = (left + right) / 2;
    // Checking found quads first keeps a symbol decoded from an earlier row from being decoded
    // again; AddFirst keeps the newest quads at the front.
    foreach (Quad quad in this.found)
    {
      if (quad.Contains(middle))
        return false;
    }
    Quad[] quads = this.planner.Plan(left, right, middle);
    if (quads == null)
      return false;
    // Quads are tried in the planner's order, and the first one SymbolDecoder accepts is stored
    // with its text and confidence; the rest are skipped.
    foreach (Quad quad in quads)
    {
      float confidence;
      string text = SymbolDecoder.DecodeSymbol(ShapeRenderer.GetCodewords(this.analyzer, quad), out confidence);
      if (text != null)
      {
        quad.Values = new DataValue[1]
        {
          new TextValue(text)
        };
        quad.Score = confidence;
        this.found.AddFirst(quad);
        this.results.AddLast(quad);
        return true;
      }
    }
    return false;
  }
}
