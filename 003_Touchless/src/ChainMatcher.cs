/*
 * Scans pixels along a LineWalker and looks for runs whose widths fit one of several integer width
 * patterns. Initialize precomputes each pattern's adjacent-pair sums and total. StartFrom then
 * moves the walker into the bitmap, skips leading pixels whose value XOR invert is true, and
 * creates the chains at that point. Each call to Next feeds pixels to the chains and scores any
 * chain that reports a run with Match. It returns the index of the best-fitting pattern, or -1
 * when the walk is done. The field current remembers the matching chain, so the next call resumes
 * with later chains at the same pixel. The point, count and error properties read that chain.
 */
using System.Collections.Generic;

internal class ChainMatcher
{
  private DitheredBitmap bitmap;
  private int[][] patterns;
  private bool invert;
  private int chainCount;
  private int maxChains;
  private int[][] pairSums;
  private int patternLength;
  private int pairCount;
  private int[] totals;
  private LineWalker walker;
  private bool stopAtEnd;
  private Chain[] chains;
  private int current;
  /// <summary>
  /// cachedY is the Y whose bitmap line sits in cachedLine, so GetColumn is only called again when
  /// the walker's Y changes. Setting it to -1 forces a fetch.
  /// </summary>
  private int cachedY;
  private BitSet cachedLine;
  /// <summary>
  /// A positive value means only one chain is run, and that chain gets this id.
  /// </summary>
  private int fixedChain;

  private void Initialize(DitheredBitmap a, int[][] b, bool c, int d, Dictionary<int[], object> e)
  {
    this.bitmap = a;
    this.patterns = b;
    this.invert = c;
    this.maxChains = d;
    this.patternLength = b[0].Length;
    this.pairCount = b[0].Length - 1;
    this.pairSums = new int[b.Length][];
    this.totals = new int[b.Length];
    for (int index = 0; index < b.Length; ++index)
    {
      int[] pattern = b[index];
      int[] sums = this.pairSums[index] = new int[this.pairCount];
      int num = 0;
      for (int position = 0; position < this.pairCount; ++position)
      {
        // For the pattern {1,1,3}, the pair sums are {2,4} and the total is 5; the last element is
        // added after the loop.
        sums[position] = pattern[position] + pattern[position + 1];
        num += pattern[position];
      }
      this.totals[index] = num + pattern[this.pairCount];
    }
    this.chains = new Chain[this.maxChains];
  }

  public ChainMatcher(DitheredBitmap a, int[] b, bool c, int d)
  {
    this.Initialize(a, new int[][]
    {
      b
    }, c, d, new Dictionary<int[], object>(1000));
  }

  public ChainMatcher(DitheredBitmap a, int[] b, bool c, int d, Dictionary<int[], object> e)
  {
    this.Initialize(a, new int[][]
    {
      b
    }, c, d, e);
  }

  public ChainMatcher(DitheredBitmap a, int[][] b, bool c, int d)
  {
    this.Initialize(a, b, c, d, new Dictionary<int[], object>(1000));
  }

  public ChainMatcher(DitheredBitmap a, int[][] b, bool c, int d, Dictionary<int[], object> e)
  {
    this.Initialize(a, b, c, d, e);
  }

  /// <summary>
  /// Passes maxChains where the constructors take maxChains, so the clone's chain array matches
  /// this matcher's chain array.
  /// </summary>
  public ChainMatcher Clone()
  {
    return new ChainMatcher(this.bitmap, this.patterns, this.invert, this.maxChains);
  }

  private bool IsDone()
  {
    // Scanning ends when stopAtEnd is set and azpt reports true, or as soon as the walker's point
    // leaves the bitmap.
    if (this.stopAtEnd && this.walker.azpt())
      return true;
    return !this.bitmap.ContainsPoint(this.walker.Current.X, this.walker.Current.Y);
  }

  public void Start(LineWalker a)
  {
    this.StartFrom(a, true, -1);
  }

  public void StartFrom(LineWalker a, bool b, int c)
  {
    this.walker = a;
    this.stopAtEnd = b;
    this.fixedChain = c;
    // Steps the walker forward until it enters the bitmap or azpt ends the walk, so the first
    // pixel read lies inside the image.
    while (!this.walker.azpt() && !this.bitmap.ContainsPoint(this.walker.Current.X, this.walker.Current.Y))
      this.walker.azpu();
    this.cachedY = -1;
    bool flag = false;
    while (!this.IsDone() && !flag)
    {
      if (a.Current.Y != this.cachedY)
        this.cachedLine = this.bitmap.GetColumn(this.cachedY = a.Current.Y);
      // Pixels whose value XOR invert is true are skipped, so every chain starts on the first
      // pixel of the other value.
      if (this.cachedLine[a.Current.X] ^ this.invert)
        a.azpu();
      else
        flag = true;
    }
    // A c of 0 or less builds maxChains chains with ids 0 to maxChains-1, all starting at the same
    // point.
    if (c > 0)
    {
      this.chainCount = 1;
      this.chains[0] = new Chain(c, this.patternLength, a.Current, this.invert);
    }
    else
    {
      this.chainCount = this.maxChains;
      for (int index = 0; index < this.chainCount; ++index)
        this.chains[index] = new Chain(index, this.patternLength, a.Current, this.invert);
    }
    this.current = -1;
  }

  public int Next()
  {
    // Before scanning resumes, the chain that produced the previous match gets baeo.
    if (this.current != -1)
    {
      Chain chain = this.chains[this.current];
      chain.baeo();
    }
    int num1 = -1;
    while (!this.IsDone())
    {
      if (this.walker.Current.Y != this.cachedY)
        this.cachedLine = this.bitmap.GetColumn(this.cachedY = this.walker.Current.Y);
      // Passing current + 1 lets a repeated call try the remaining chains at this same pixel. Once
      // the walker moves on, current goes back to -1, so every chain sees the next pixel.
      num1 = this.Advance(this.walker.Current, this.cachedLine[this.walker.Current.X], this.current + 1);
      if (num1 != -1)
        return num1;
      this.walker.azpu();
      this.current = -1;
    }
    // After the walk ends, the chains after current are offered the final point through baen and
    // can still yield a match.
    return this.Resume(this.current, this.walker.Current);
  }

  private int Advance(OptionalPoint a, bool b, int c)
  {
    for (int index = c; index < this.chainCount; ++index)
    {
      if (this.chains[index].baem(a, b))
      {
        int match = this.Match(index);
        if (match != -1)
        {
          this.current = index;
          return match;
        }
        // When baem is true but no pattern fits, the chain gets baeo before the next chain is
        // tried.
        this.chains[index].baeo();
      }
    }
    return -1;
  }

  private int Resume(int a, OptionalPoint b)
  {
    while (++a < this.chainCount)
    {
      if (this.chains[a].baen(b))
      {
        int match = this.Match(a);
        if (match != -1)
        {
          this.current = a;
          return match;
        }
      }
    }
    return -1;
  }

  /// <summary>
  /// Scales the chain's run widths so they sum to each pattern's total, then compares adjacent-pair
  /// sums. A pattern is rejected if any pair is off by more than 1. Among the rest, the pattern
  /// with the smallest sum of squared errors wins, and that sum is stored in bael; bael stays -1
  /// when nothing fits.
  /// </summary>
  private int Match(int a)
  {
    int[] widths = this.chains[a].baej;
    int total = 0;
    for (int index = 0; index < this.patternLength; ++index)
      total += widths[index];
    int best = -1;
    float num1 = float.MaxValue;
    this.chains[a].bael = -1f;
    for (int index1 = 0; index1 < this.pairSums.Length; ++index1)
    {
      int[] sums = this.pairSums[index1];
      bool flag = true;
      float num2 = 0.0f;
      for (int index2 = 0; index2 < this.pairCount && flag; ++index2)
      {
        // With widths {2,2,6} (total 10) against the pattern {1,1,3} (total 5): (2+2)*5/10 - 2 = 0
        // and (2+6)*5/10 - 4 = 0, so the error is 0.
        float num3 = (float) (widths[index2] + widths[index2 + 1]) * (float) this.totals[index1] / (float) total - (float) sums[index2];
        num2 += num3 * num3;
        if ((double) num3 > 1.0 || (double) num3 < -1.0)
          flag = false;
      }
      if (flag && (double) num2 < (double) num1)
      {
        best = index1;
        num1 = num2;
        this.chains[a].bael = num2;
      }
    }
    return best;
  }

  public OptionalPoint StartPoint
  {
      get
      {
          // The match properties index chains[current], so they need a preceding Next that
          // returned something other than -1.
          return this.chains[this.current].baek[0];
      }
  }

  public OptionalPoint EndPoint
  {
      get
      {
          return this.chains[this.current].baek[this.patternLength];
      }
  }

  public int SegmentCount
  {
      get
      {
          return this.chains[this.current].baee;
      }
  }

  public float FitError
  {
      get
      {
          return this.chains[this.current].bael;
      }
  }

  /// <summary>
  /// Walks X from StartPoint.X up to, but not including, EndPoint.X on the start row. It keeps the
  /// lowest weight seen among black pixels and the highest among the others, and sets the threshold
  /// halfway: a black minimum of 0.6 and other maximum of 0.2 give 0.4. If a class is never seen,
  /// its starting value (1 or 0) is used.
  /// </summary>
  public void ComputeThreshold(EdgeSearcher a)
  {
    OptionalPoint point = this.StartPoint;
    float num1 = 0.0f;
    float num2 = 1f;
    for (int x = this.StartPoint.X; x < this.EndPoint.X; ++x)
    {
      point.X = x;
      float num3 = a.PointWeight(point);
      if (a.IsBlack(point) && (double) num3 < (double) num2)
        num2 = num3;
      if (!a.IsBlack(point) && (double) num3 > (double) num1)
        num1 = num3;
    }
    a.Threshold = (num1 + num2) / 2f;
  }
}
