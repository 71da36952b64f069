/// <summary>
/// Maps cells of a columns-by-rows grid onto image points inside a four-sided region built from
/// three Corner objects; the fourth corner is corner2 shifted by the offset from first.bajg to
/// third.bajh. Sample takes a cell's centre and turns its row into two edge fractions with Blend,
/// one per side, using the corners' baqh values. It lerps the corners' baqg values into a column
/// fraction, then interpolates along both edges and across between them. FillMask samples each cell
/// into a [row][column] boolean mask, testing blackness through the EdgeSearcher.
/// </summary>
internal class SurfacePatch
{
  private Corner first;
  private Corner second;
  private Corner third;
  private int columns;
  private int rows;
  private int margin;
  private float height;
  private float width;
  private float cellSize;
  private FloatPoint corner1;
  private FloatPoint corner2;
  private FloatPoint corner3;
  private FloatPoint corner4;

  public SurfacePatch(int a, int b, int c, Corner d, Corner e, Corner f)
  {
    this.columns = a;
    this.rows = b;
    this.margin = c;
    this.first = d;
    this.second = e;
    this.third = f;
    this.width = (d.baji - f.bajj).Length;
    this.height = (d.baji - e.bajg).Length;
    // cellSize is width divided by columns. FillMask uses it to choose how each cell is tested.
    this.cellSize = this.width / (float) a;
    this.corner1 = d.baji;
    this.corner2 = e.bajg;
    this.corner3 = f.bajj;
    this.corner4 = this.corner2 + (f.bajh - d.bajg);
  }

  public OptionalPoint Sample(int a, int b)
  {
    // The 0.5 offset samples cell centres: cell (0,0) becomes (0.5, 0.5).
    float num1 = (float) a + 0.5f;
    float num2 = (float) b + 0.5f;
    float num3 = this.Blend(this.height, this.rows, this.first.baqh, this.second.baqh, this.margin, num2);
    float num4 = this.Blend(this.height, this.rows, this.third.baqh, this.second.baqh, this.margin, num2);
    float num5 = this.Lerp(this.first.baqg, this.second.baqg, num3);
    float num6 = this.Lerp(this.third.baqg, this.second.baqg, num4);
    float across = this.Blend(this.width, this.columns, num5, num6, this.margin, num1);
    FloatPoint point1 = this.LerpPoint(this.corner1, this.corner2, num3);
    FloatPoint point2 = this.LerpPoint(this.corner3, this.corner4, num4);
    // Both edges are first interpolated by their row fractions, and the result is then
    // interpolated between those two points by the column fraction.
    FloatPoint point3 = this.LerpPoint(point1, point2, across);
    return (OptionalPoint) point3;
  }

  public void FillMask(EdgeSearcher a, bool[][] b)
  {
    for (int index1 = 0; index1 < this.rows; ++index1)
    {
      for (int index2 = 0; index2 < this.columns; ++index2)
      {
        FloatPoint point = (FloatPoint) this.Sample(index2, index1);
        bool flag;
        // Cells of 4 or more units test one pixel with IsBlack. Smaller cells use IsBelowThreshold
        // at the unconverted float point.
        if ((double) this.cellSize >= 4.0)
        {
          OptionalPoint cell = (OptionalPoint) point;
          flag = a.IsBlack(cell);
        }
        else
        {
          flag = a.IsBelowThreshold(point, 0.0f);
        }
        // b must hold rows arrays, each at least columns long.
        b[index1][index2] = flag;
      }
    }
  }

  private float Lerp(float a, float b, float c)
  {
    return a * (1f - c) + b * c;
  }

  private FloatPoint LerpPoint(FloatPoint a, FloatPoint b, float c)
  {
    return a * (1f - c) + b * c;
  }

  /// <summary>
  /// A piecewise-linear fraction over f in [0, b]. Within e of the start it climbs from 0 to c/a;
  /// within e of the end it runs from (a-d)/a to 1; in between it moves linearly from c/a to
  /// (a-d)/a. The pieces meet at f = e and f = b - e. Example: a=100, c=10, e=2, f=1 gives 10/100 *
  /// 1/2 = 0.05.
  /// </summary>
  private float Blend(float a, int b, float c, float d, int e, float f)
  {
    if ((double) f <= (double) e)
      return c / a * f / (float) e;
    if ((double) f >= (double) b - (double) e)
      return (a - d) / a * (b - f) / (float) e + 1f * (f - (float)(b - e)) / (float) e;
    float num1 = c / a;
    float num2 = (a - d) / a;
    float num3 = b - 2 * e;
    return num1 * ((float)b - (float)e - f) / num3 + num2 * (f - (float) e) / num3;
  }
}
