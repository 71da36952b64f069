/*
 * Finds stacked barcode symbols in a binary frame and turns each one it decodes into an outlined
 * annotation tagged ShapeKind.Pdf417. CreateSegments copies the frame size and calls FindSymbols,
 * which sweeps every SampleStep-th row, and then optionally every column, with an edge scanner.
 * Matching runs on consecutive lines are merged into candidates. Candidates that go stale, or are
 * still open when the sweep ends, go to Process, which traces the symbol's edges and searches for
 * the start or stop pattern. The resulting four corners go to TryDecode, which votes row-indicator
 * codewords into row, column and level estimates and tries four grid readers in turn. FindSymbols
 * rebuilds all the working fields on each call, and each decoded contour is kept both as output
 * and as a region to skip in later candidates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Finds stacked barcode symbols in the frame and decodes them
/// </summary>
class GlyphExtractor : CodecBase
{
   #region Extraction parameters
   /// <summary>
   /// Gap between swept lines in both passes; 1 visits every row and column.
   /// </summary>
   protected int   SampleStep     = 1;
   /// <summary>
   /// A stale candidate is processed only when LastLine - FirstLine is greater than this, so with 2
   /// it must span at least four lines.
   /// </summary>
   protected int   MinLength      = 2;
   /// <summary>
   /// Allowed deviation of the ratio between the two traced side heights from 1, passed to
   /// Tolerance.IsWithin in Process.
   /// </summary>
   protected float RatioTolerance = 0.2f;
   #endregion

   /// <summary>
   /// Set from Layout in CreateSegments and used as the row and column loop bounds in FindSymbols.
   /// </summary>
   private int width;
   private int height;
   /// <summary>
   /// When false, FindSymbols stops after the row pass.
   /// </summary>
   private bool mergeEnabled = true;

   private EdgeSearcher edgeSearcher;
   /// <summary>
   /// Every contour that TryDecode accepts is added here and to knownSymbols; only this list is
   /// turned into annotations.
   /// </summary>
   private LinkedList<Contour> symbols;
   /// <summary>
   /// Process tests a point of each new candidate against these contours, so a symbol already
   /// decoded in the row pass is not decoded again by the column pass.
   /// </summary>
   private LinkedList<Contour> knownSymbols;
   /// <summary>
   /// Runs still being extended line by line; ScanRow and ScanColumn search it for a run that
   /// continues the current range.
   /// </summary>
   private LinkedList<Candidate> candidates;
   private LinkedList<Candidate> staleCandidates;
   private IEdgeScanner scanner;
   private ChainMatcher startMatcher;
   private ChainMatcher stopMatcher;
   private Codebook codebook;

   public override ShapeKind GetVersionCode()
   {
      return ShapeKind.Pdf417;
   }

   /// <summary>
   /// width and height must be set before FindSymbols runs, because its sweep loops read them.
   /// </summary>
   protected override Annotation5[] CreateSegments()
   {
      width = Layout.Width;
      height = Layout.Height;
      return FindSymbols();
   }

   /// <summary>
   /// Also scans the columns of the frame
   /// </summary>
   public bool MergeEnabled
   {
      get { return mergeEnabled; }
      set { mergeEnabled = value; }
   }

   /// <summary>
   /// Scans rows and columns and returns the decoded symbols
   /// </summary>
   private Annotation5[] FindSymbols()
   {
      // All working state is created fresh here, so a second call does not see candidates or
      // symbols from an earlier frame.
      edgeSearcher = new EdgeSearcher(Layout);
      // One scanner is shared by both passes; each Load replaces the line it walks.
      scanner = new EdgeScanner(ExtractorSettings.EdgePattern, true, true, 2, -1f, -1f);
      // Side 0 candidates search with this matcher and other sides with stopMatcher; see Process.
      startMatcher = new ChainMatcher(Layout, ExtractorSettings.StartPattern, true, 2);
      stopMatcher = new ChainMatcher(Layout, ExtractorSettings.StopPattern, false, 2);
      symbols = new LinkedList<Contour>();
      knownSymbols = new LinkedList<Contour>();
      candidates = new LinkedList<Candidate>();
      staleCandidates = new LinkedList<Candidate>();
      codebook = new Codebook(StringTable.Get(310830), 17);

      for (int y = 0; y < height; y += SampleStep)
      {
         // A positive Attempts caps the number of symbols; zero or less means no cap. The check
         // runs between lines, so one line that yields several symbols can pass the cap.
         if (Attempts > 0 && symbols.Count >= Attempts)
         {
            break;
         }
         ScanRow(y, Layout.GetRow(y));
         // The timeout throws out of the whole extraction, so symbols already found in this call
         // are not returned.
         if (HasTimedOut())
         {
            throw new EngineStateException();
         }
      }
      // Candidates still open after the last row never became stale in ScanRow, so they are
      // processed here, without the MinLength filter.
      foreach (MergedCandidate candidate in candidates)
      {
         Process(candidate, true);
         if (HasTimedOut())
         {
            throw new EngineStateException();
         }
      }

      if (mergeEnabled)
      {
         // Column candidates must not merge with leftover row candidates; symbols and knownSymbols
         // are kept, so decoded regions are still skipped.
         candidates.Clear();
         for (int x = 0; x < width; x += SampleStep)
         {
            if (Attempts > 0 && symbols.Count >= Attempts)
            {
               break;
            }
            ScanColumn(x, Layout.GetColumn(x));
            if (HasTimedOut())
            {
               throw new EngineStateException();
            }
         }
         foreach (MergedCandidate candidate in candidates)
         {
            Process(candidate, false);
            if (HasTimedOut())
            {
               throw new EngineStateException();
            }
         }
      }

      ArrayList list = new ArrayList();
      foreach (Contour symbol in symbols)
      {
         Annotation5 annotation = new Annotation5();
         annotation.Kind = ShapeKind.Pdf417;
         // Label is the concatenation of each value's ToString, and stays empty when the contour
         // has no values.
         string label = "";
         if (symbol.Values != null)
         {
            foreach (Value value in symbol.Values)
            {
               label += value.ToString();
            }
         }
         annotation.Label = label;
         // Repeating BottomLeft as the fifth point closes the quadrilateral.
         annotation.Outline = new Point[] { (Point)symbol.BottomLeft, (Point)symbol.BottomRight, (Point)symbol.TopRight, (Point)symbol.TopLeft, (Point)symbol.BottomLeft };
         annotation.Highlight = Color.Blue;
         // Point type 0 starts the figure and 1 draws a straight line to each following point.
         byte[] pointTypes = new byte[] { 0, 1, 1, 1, 1 };
         GraphicsPath path = new GraphicsPath(annotation.Outline, pointTypes);
         // The path bounds are used so that the rectangle covers a rotated outline, rounded to
         // whole pixels.
         annotation.Bounds = Rectangle.Round(path.GetBounds());
         // Carries the score reported by whichever reader decoded the codewords.
         annotation.Scale = symbol.Score;
         list.Add(annotation);
      }
      return (Annotation5[])list.ToArray(typeof(Annotation5));
   }

   /// <summary>
   /// Turns each range the scanner finds in row y into a probe and either extends a matching
   /// candidate or starts a new one, then processes the candidates reported stale at y.
   /// </summary>
   private void ScanRow(int y, BitSet row)
   {
      scanner.Load(row);
      SweepRange range;
      while ((range = scanner.NextRange()) != null)
      {
         OptionalPoint start = new OptionalPoint(scanner.RangeStart, y);
         OptionalPoint end = new OptionalPoint(scanner.RangeEnd, y);
         Candidate probe = new Candidate(range, start.X, end.X, y);
         // LinkedList.Find uses Candidate's equality, so that equality decides whether this range
         // continues an existing candidate.
         LinkedListNode<Candidate> node = candidates.Find(probe);
         if (node != null)
         {
            // Guards against extending the same candidate twice when two ranges on one line both
            // match it.
            if (node.Value.LastLine != y)
            {
               ((MergedCandidate)node.Value).Extend(start.X, end.X, y);
            }
         }
         else
         {
            candidates.AddLast(new MergedCandidate(range, start.X, end.X, y));
         }
      }
      staleCandidates = Candidate.ExtractStale(candidates, y);
      foreach (MergedCandidate stale in staleCandidates)
      {
         // Example: FirstLine 10 and LastLine 13 give 3 > 2, so the candidate is processed;
         // LastLine 12 gives 2 and it is dropped.
         if (stale.LastLine - stale.FirstLine > MinLength)
         {
            Process(stale, true);
         }
      }
   }

   /// <summary>
   /// Mirror of ScanRow for column x. Positions along the column are stored as the candidate's
   /// extents and x as its line, so Process must swap coordinates back.
   /// </summary>
   private void ScanColumn(int x, BitSet column)
   {
      scanner.Load(column);
      SweepRange range;
      while ((range = scanner.NextRange()) != null)
      {
         OptionalPoint start = new OptionalPoint(x, scanner.RangeStart);
         OptionalPoint end = new OptionalPoint(x, scanner.RangeEnd);
         // The same Candidate equality as in ScanRow, now comparing Y extents with x as the line
         // index.
         Candidate probe = new Candidate(range, start.Y, end.Y, x);
         LinkedListNode<Candidate> node = candidates.Find(probe);
         if (node != null)
         {
            if (node.Value.LastLine != x)
            {
               ((MergedCandidate)node.Value).Extend(start.Y, end.Y, x);
            }
         }
         else
         {
            candidates.AddLast(new MergedCandidate(range, start.Y, end.Y, x));
         }
      }
      staleCandidates = Candidate.ExtractStale(candidates, x);
      foreach (MergedCandidate stale in staleCandidates)
      {
         if (stale.LastLine - stale.FirstLine > MinLength)
         {
            Process(stale, false);
         }
      }
   }

   /// <summary>
   /// Traces the outline around a candidate and tries to decode it
   /// </summary>
   private void Process(MergedCandidate candidate, bool horizontal)
   {
      OptionalPoint start, middle;
      // For column candidates the returned point is in candidate order (position along the column,
      // then column index), so it is swapped into image x,y below.
      candidate.GetLowerMiddle(out start, out middle);
      if (!horizontal)
      {
         start = new OptionalPoint(start.Y, start.X);
      }

      // The probe is moved into the run by its average spread before testing it against known
      // contours; a hit ends processing so a symbol is decoded only once.
      OptionalPoint probe = start;
      if (horizontal)
         probe.X += (int)candidate.AverageSpread();
      else
         probe.Y += (int)candidate.AverageSpread();

      bool known = false;
      foreach (Contour contour in knownSymbols)
      {
         if (contour.Contains(probe))
         {
            known = true;
            break;
         }
      }
      if (known)
      {
         return;
      }

      // Tracing runs toward smaller x for row candidates and smaller y for column candidates.
      GridVector direction = horizontal ? new GridVector(-1, 0) : new GridVector(0, -1);
      float moduleSize = ExtractorSettings.ModuleSize(candidate.AverageSpread());
      ContourWalker walker = new ContourWalker(edgeSearcher);
      walker.Trace(start, direction, moduleSize, true);
      FloatPoint first = walker.GetFirstEdge();
      FloatPoint second = walker.GetSecondEdge();
      // Without both ends of the traced edge there is no side to build corners from, so the
      // candidate is abandoned.
      if (first.IsUnset || second.IsUnset)
      {
         return;
      }

      // along is the unit vector from the second edge point to the first, and across is along
      // rotated a quarter turn. Example: first (10,40) and second (10,0) give along (0,1) and
      // across (-1,0).
      FloatVector along = first - second;
      along = along.Normalized;
      FloatVector across = new FloatVector(-along.Y, along.X);
      // Only the midpoint of the traced side is used as a search origin.
      FloatPoint[] origins = new FloatPoint[] { first * 0.5f + second * 0.5f };

      for (int i = 0; i < origins.Length; i++)
      {
         LineWalker line = new LineWalker(origins[i], across);
         ChainMatcher matcher = candidate.Side == 0 ? startMatcher : stopMatcher;
         // The matcher scans from the side's midpoint along across, and each match it reports is
         // tried two ways below.
         matcher.StartFrom(line, false, -1);
         while (matcher.Next() != -1)
         {
            for (int attempt = 0; attempt < 2; attempt++)
            {
               FloatPoint edgeA, edgeB;
               if (attempt == 0)
               {
                  // First attempt: trace the opposite side from the matched pattern's start (side
                  // 0) or end. For side 0 both new edge points are then pushed outward by the
                  // pattern's length, away from first and second.
                  OptionalPoint anchor = candidate.Side == 0 ? matcher.StartPoint : matcher.EndPoint;
                  Console.WriteLine(StringTable.Get(310844) + anchor.ToString());
                  walker.Trace(anchor, direction, moduleSize, candidate.Side == 0);
                  edgeA = walker.GetFirstEdge();
                  edgeB = walker.GetSecondEdge();
                  if (candidate.Side == 0)
                  {
                     float patternLength = (matcher.EndPoint - matcher.StartPoint).Length;
                     edgeA += (edgeA - first).Normalized * patternLength;
                     edgeB += (edgeB - second).Normalized * patternLength;
                  }
               }
               else
               {
                  // Second attempt: step 3.5 modules past the pattern start (side 0), or 4 modules
                  // back from its end, and trace corners. Side 0 extends the outer corners by the
                  // pattern length, and other sides use the inner corners.
                  FloatPoint anchor = candidate.Side == 0
                     ? (FloatPoint)matcher.StartPoint + across * (moduleSize * 3.5f)
                     : (FloatPoint)matcher.EndPoint - across * (moduleSize * 4f);
                  FloatPoint outerA, outerB, innerA, innerB;
                  walker.TraceCorners((OptionalPoint)anchor, direction, moduleSize, true, out outerA, out outerB, out innerA, out innerB);
                  if (candidate.Side == 0)
                  {
                     float patternLength = (matcher.EndPoint - matcher.StartPoint).Length;
                     edgeA = outerA + (outerA - first).Normalized * patternLength;
                     edgeB = outerB + (outerB - second).Normalized * patternLength;
                  }
                  else
                  {
                     edgeA = innerA;
                     edgeB = innerB;
                  }
               }

               float startHeight = (first - second).Length;
               float endHeight = (edgeA - edgeB).Length;
               // The two side heights must be nearly equal. Example: 40 and 42 give a ratio of
               // about 0.95, inside the 0.2 tolerance, while 40 and 60 give about 0.67 and are
               // rejected.
               if (Tolerance.IsWithin(startHeight / endHeight, 1f, RatioTolerance))
               {
                  if (candidate.Side == 0)
                  {
                     Console.WriteLine(StringTable.Get(310842), new object[] { first, second, edgeA, edgeB });
                     if (TryDecode(first, second, edgeA, edgeB, moduleSize, true))
                     {
                        return;
                     }
                  }
                  else
                  {
                     // For other sides the matched pair becomes the left edge and the traced pair
                     // the right. across is recomputed and first and second are moved one unit
                     // back along it; these changes carry into later attempts and the final
                     // fallback.
                     across = (edgeA - first).Normalized;
                     first -= across;
                     second -= across;
                     Console.WriteLine(StringTable.Get(310842), new object[] { first, second, edgeA, edgeB });
                     if (TryDecode(edgeB, edgeA, second, first, moduleSize, true))
                     {
                        return;
                     }
                  }
               }
            }
         }
      }

      // If no bounded decode succeeded on side 0, a far side is placed 100 pixels along across and
      // TryDecode runs unbounded, taking the symbol width from the column estimate instead.
      if (candidate.Side == 0)
      {
         TryDecode(first, second, first + across * 100f, second + across * 100f, moduleSize, false);
      }
   }

   /// <summary>
   /// Reads the row indicators and decodes the symbol between the four corners
   /// </summary>
   private bool TryDecode(FloatPoint topLeft, FloatPoint bottomLeft, FloatPoint topRight, FloatPoint bottomRight, float moduleSize, bool bounded)
   {
      // leftSide points from bottomLeft toward topLeft, so subtracting multiples of it walks down
      // the left edge, one row sample every half module.
      FloatVector leftSide = topLeft - bottomLeft;
      float leftLength = leftSide.Length;
      leftSide = leftSide.Normalized;
      FloatVector normal = new FloatVector(-leftSide.Y, leftSide.X);
      FloatVector rightSide = (topRight - bottomRight).Normalized;
      float offset = moduleSize / 2f;
      bool complete = false;

      Hashtable rowGroupVotes = new Hashtable();
      Hashtable rowRemainderVotes = new Hashtable();
      Hashtable columnVotes = new Hashtable();
      Hashtable levelVotes = new Hashtable();
      int rowGroupHits = 0;
      int rowRemainderHits = 0;
      int columnHits = 0;
      int levelHits = 0;
      // Guard-pattern module sizes keyed by exact float, so only identical sizes share a count;
      // the median is taken later.
      SortedList<float, int> moduleSizes = new SortedList<float, int>();
      int samples = 0;
      // Each of the four vote counts must exceed this before sampling stops early. Example: a
      // 180-pixel side with module size 3 gives 180/3/6 = 10, while short sides get at least 3.
      int minHits = Math.Max(3, (int)((bottomLeft - topLeft).Length / moduleSize / 6f));

      for (; !complete && offset < leftLength; offset += moduleSize / 2f)
      {
         FloatPoint rowStart = topLeft - leftSide * offset;
         FloatPoint rowEnd = topRight - rightSide * offset;
         PatternRowReader reader = new PatternRowReader(edgeSearcher, rowStart, rowEnd, 8, true, bounded, moduleSize);
         OptionalPoint patternStart = reader.Current;
         float[] guard = reader.GetRunWidths();
         // The first run group read must match the guard pattern; the codeword after it is then
         // read as a row indicator.
         if (guard != null && MatchesPattern(guard, ExtractorSettings.GuardPattern))
         {
            GridVector patternSpan = reader.Current - patternStart;
            // The guard span is divided into 17 equal parts to give one module-size sample.
            float size = patternSpan.Length / 17f;
            if (moduleSizes.ContainsKey(size))
            {
               moduleSizes[size]++;
            }
            else
            {
               moduleSizes.Add(size, 1);
            }
            samples++;

            float[] widths = reader.GetRunWidths();
            if (widths != null)
            {
               // The cluster of a codeword is (b1 - b2 + b3 - b4 + 9) mod 9 over the bar
               // widths, giving 0, 3 or 6 for a clean read. This form rounds each width first; for
               // example widths 3,1,1,1,3,2,2,... give (3-1+3-2+9)%9 = 3.
               int clusterA = (int)(Math.Round(widths[0]) - Math.Round(widths[2]) + Math.Round(widths[4]) - Math.Round(widths[6]) + 9) % 9;
               // This alternative rounds the whole sum instead of each width. Example: widths 2.4,
               // 1, 2.4, 0.8 give clusterA 2 but clusterB (3+9)%9 = 3, and since 2 is not a
               // multiple of 3, cluster becomes 3.
               int clusterB = (int)Math.Round(widths[0] - widths[2] + widths[4] - widths[6] + 9f) % 9;
               int cluster = clusterA % 3 == 0 ? clusterA : clusterB;
               int codeword = codebook.FindCodeword(cluster, widths);
               if (codeword != -1)
               {
                  // Cluster 0 votes codeword%30 as the row group. Cluster 3 splits codeword%30
                  // into a remainder (%3) and a level (/3); for example, 95 gives 5, so remainder
                  // 2 and level 1. Cluster 6 votes codeword%30 as the column count.
                  if (cluster == 0)
                  {
                     Increment(rowGroupVotes, codeword % 30);
                     rowGroupHits++;
                  }
                  else if (cluster == 3)
                  {
                     Increment(rowRemainderVotes, codeword % 30 % 3);
                     Increment(levelVotes, codeword % 30 / 3);
                     rowRemainderHits++;
                     levelHits++;
                  }
                  else if (cluster == 6)
                  {
                     Increment(columnVotes, codeword % 30);
                     columnHits++;
                  }
                  complete = rowGroupHits > minHits && rowRemainderHits > minHits && columnHits > minHits && levelHits > minHits;
               }
            }
         }
      }

      // If any of the four tables got no votes, the size cannot be estimated and the region is
      // rejected.
      if (rowGroupHits <= 0 || rowRemainderHits <= 0 || columnHits <= 0 || levelHits <= 0)
      {
         return false;
      }

      // The winning and runner-up column votes are both tried, each plus one. When there is no
      // runner-up, SecondMostFrequent returns -1, the choice becomes 0, and it is skipped below.
      int columns = MostFrequent(columnVotes);
      int altColumns = SecondMostFrequent(columnVotes, columns);
      int[] columnChoices = new int[] { columns + 1, altColumns + 1 };
      // Example: a winning row group of 7 and a remainder of 2 give 7*3 + 2 + 1 = 24 rows.
      int rows = MostFrequent(rowGroupVotes) * 3 + MostFrequent(rowRemainderVotes) % 3 + 1;
      int level = MostFrequent(levelVotes);
      float estimatedModule = MedianKey(moduleSizes, samples);

      foreach (int columnCount in columnChoices)
      {
         if (columnCount <= 0)
         {
            continue;
         }

         Contour contour;
         if (bounded)
         {
            contour = new Contour(bottomLeft, bottomRight, topLeft, topRight);
         }
         else
         {
            // With no right side known, the width is 17 modules per column plus four more; for
            // example, 5 columns at module 3 give 17*9*3 = 459 pixels along the normal.
            FloatVector extent = normal * 17f * (4f + columnCount) * moduleSize;
            contour = new Contour(bottomLeft, bottomLeft + extent, topLeft, topLeft + extent);
         }

         float score = 0f;
         // Readers are tried in order, sampling, tracking, voting, then histogram, and the first
         // to return codewords decides the result and the score.
         int[] codewords = ReadBySampling(contour, estimatedModule, rows, columnCount, level, bounded, out score);
         if (codewords == null)
         {
            codewords = ReadByTracking(contour, estimatedModule, rows, columnCount, level, out score);
         }
         if (codewords == null)
         {
            codewords = ReadByVoting(contour, estimatedModule, rows, columnCount, level, out score);
         }
         if (codewords == null)
         {
            codewords = ReadByHistogram(contour, estimatedModule, rows, columnCount, level, bounded, out score);
         }
         if (codewords == null)
         {
            continue;
         }

         // Codewords that pass error correction but whose length field is out of range yield null,
         // and the next column choice is tried.
         Value[] values = ToValues(codewords);
         if (values == null)
         {
            continue;
         }

         // Returning on the first success means at most one contour is added per TryDecode call.
         contour.Values = values;
         contour.Score = score;
         symbols.AddLast(contour);
         knownSymbols.AddLast(contour);
         return true;
      }
      return false;
   }

   /// <summary>
   /// Accepts when the summed squared difference over the pattern's entries is under 2. Example:
   /// one width off by 1 and another off by 0.5 gives 1.25, which is accepted. widths needs at
   /// least as many entries as pattern.
   /// </summary>
   private bool MatchesPattern(float[] widths, int[] pattern)
   {
      float sum = 0f;
      for (int i = 0; i < pattern.Length; i++)
      {
         float diff = widths[i] - pattern[i];
         sum += diff * diff;
      }
      return sum < 2f;
   }

   /// <summary>
   /// Walks the keys in ascending order, adding their counts until the total passes half. Example:
   /// {2.9:1, 3.0:3, 3.2:1} with total 5 reaches 4 &gt; 2 at 3.0. It returns 0 when the histogram
   /// is empty.
   /// </summary>
   private float MedianKey(SortedList<float, int> histogram, int total)
   {
      int count = 0;
      int half = total / 2;
      foreach (float key in histogram.Keys)
      {
         count += histogram[key];
         if (count > half)
         {
            return key;
         }
      }
      return 0f;
   }

   /// <summary>
   /// Vote tables hold boxed int counts keyed by boxed int; the first vote for a key stores 1.
   /// </summary>
   private void Increment(Hashtable votes, int key)
   {
      if (votes.ContainsKey(key))
      {
         votes[key] = (int)votes[key] + 1;
         return;
      }
      votes[key] = 1;
   }

   /// <summary>
   /// Returns -1 for an empty table. On a tie, the key Hashtable enumerates first wins, and that
   /// order is not defined.
   /// </summary>
   private int MostFrequent(Hashtable votes)
   {
      if (votes.Count == 0)
      {
         return -1;
      }
      int bestCount = 0;
      int best = -1;
      foreach (int key in votes.Keys)
      {
         if ((int)votes[key] > bestCount)
         {
            bestCount = (int)votes[key];
            best = key;
         }
      }
      return best;
   }

   /// <summary>
   /// Same as MostFrequent but ignores excluded, returning -1 when no other key has votes.
   /// </summary>
   private int SecondMostFrequent(Hashtable votes, int excluded)
   {
      if (votes.Count == 0)
      {
         return -1;
      }
      int bestCount = 0;
      int best = -1;
      foreach (int key in votes.Keys)
      {
         if ((int)votes[key] > bestCount && key != excluded)
         {
            bestCount = (int)votes[key];
            best = key;
         }
      }
      return best;
   }

   /// <summary>
   /// Returns -1 when the top count is shared by two keys, so in the voting readers a tied cell
   /// becomes an erasure rather than an arbitrary pick.
   /// </summary>
   private int UniqueMostFrequent(Hashtable votes)
   {
      int best = MostFrequent(votes);
      if (best != -1)
      {
         int count = (int)votes[best];
         foreach (int key in votes.Keys)
         {
            if (key != best && (int)votes[key] == count)
            {
               return -1;
            }
         }
      }
      return best;
   }

   /// <summary>
   /// Reads each row across the symbol, snapping to codeword boundaries, and tries 3 thresholds
   /// times 3 vertical offsets until error correction accepts the grid.
   /// </summary>
   private int[] ReadBySampling(Contour contour, float moduleSize, int rows, int columns, int level, bool bounded, out float score)
   {
      score = 0f;
      // The correction count doubles with each level: level 0 gives 2 and level 3 gives 16. A grid
      // with fewer cells than that is rejected outright.
      int eccCount = 2 << level;
      if (eccCount > rows * columns)
      {
         return null;
      }

      ErrorCorrector corrector = new ErrorCorrector();
      float[] thresholds = new float[] { 0.6f, 0.4f, 0.5f };
      for (int t = 0; t < thresholds.Length; t++)
      {
         int[] codewords = new int[rows * columns];
         SampleGrid grid = new SampleGrid((columns + 4) * 17 + 2, rows, contour.TopLeft, contour.BottomLeft, contour.TopRight, contour.BottomRight, true);
         FloatVector leftStep = (contour.BottomLeft - contour.TopLeft) / (float)rows;
         FloatVector rightStep = (contour.BottomRight - contour.TopRight) / (float)rows;
         // Fractions of a row height to sample at: the middle first, then nearer the top and
         // bottom.
         float[] offsets = new float[] { 0.5f, 0.3f, 0.7f };

         for (int o = 0; o < offsets.Length; o++)
         {
            for (int i = 0; i < codewords.Length; i++)
            {
               codewords[i] = -1;
            }
            float offset = offsets[o];
            for (int row = 0; row < rows; row++)
            {
               FloatPoint rowStart = contour.TopLeft + leftStep * (row + offset);
               FloatPoint rowEnd = contour.TopRight + rightStep * (row + offset);
               PatternRowReader reader = new PatternRowReader(edgeSearcher, rowStart, rowEnd, 8, true, false, moduleSize);
               FloatPoint target = rowStart;
               OptionalPoint previous = reader.FindNextPattern(target);
               if (previous == OptionalPoint.NotFound)
               {
                  previous = (OptionalPoint)target;
               }
               FloatVector direction = (rowEnd - rowStart).Normalized;
               // When unbounded, the first boundary is guessed one 17-module codeword ahead; after
               // each read, step becomes the measured span, so later guesses follow the real
               // spacing.
               float step = moduleSize * 17f;
               for (int column = 0; column < columns + 2; column++)
               {
                  // When bounded, targets come from the corner grid at each codeword boundary,
                  // plus half a module, instead of from the previous step.
                  target = bounded ? grid.InterpolatePoint((column + 1) * 17 + 0.5f, row + offset) : (FloatPoint)previous + direction * step;
                  OptionalPoint next = reader.FindNextPattern(target);
                  if (next == OptionalPoint.NotFound)
                  {
                     next = (OptionalPoint)target;
                  }
                  // The spans ending at columns 0 and 1 only advance previous; from column 2 on,
                  // each span fills data cell column-2, so cells 0 to columns-1 of the row are
                  // filled.
                  if (column > 1)
                  {
                     LinkedList<int[]> patterns = reader.ExtractPatterns(previous, next, thresholds[t]);
                     int best = -1;
                     float bestDistance = float.MaxValue;
                     foreach (int[] pattern in patterns)
                     {
                        float[] widths = new float[8];
                        float distance;
                        for (int k = 0; k < 8; k++)
                        {
                           widths[k] = pattern[k];
                        }
                        // Rows cycle through clusters 0, 3 and 6. The loop breaks on the first
                        // pattern that matches, so the earliest match is taken rather than the
                        // closest.
                        int codeword = codebook.MatchCodeword(row % 3 * 3, widths, out distance);
                        if (codeword != -1 && distance < bestDistance)
                        {
                           bestDistance = distance;
                           best = codeword;
                           break;
                        }
                     }
                     if (best != -1)
                     {
                        codewords[row * columns + column - 2] = best;
                        if (!bounded)
                        {
                           step = (next - previous).Length;
                        }
                     }
                  }
                  previous = next;
               }
            }

            // Cells still at -1 are passed as erasure positions so the corrector can rebuild them.
            List<int> erasures = new List<int>();
            for (int i = 0; i < codewords.Length; i++)
            {
               if (codewords[i] == -1)
               {
                  erasures.Add(i);
               }
            }
            int[] erasureArray = new int[erasures.Count];
            erasures.CopyTo(erasureArray, 0);
            if (corrector.TryCorrect(codewords, erasureArray, eccCount, out score))
            {
               return corrector.Codewords;
            }
         }
      }
      return null;
   }

   /// <summary>
   /// Reads codewords between boundary points from LocateGrid on three tracks per row, shifted by 0
   /// and ±0.3 of a row height. Votes collect per cell and are not reset between thresholds.
   /// </summary>
   private int[] ReadByVoting(Contour contour, float moduleSize, int rows, int columns, int level, out float score)
   {
      score = 0f;
      int eccCount = 2 << level;
      if (eccCount > rows * columns)
      {
         return null;
      }

      ErrorCorrector corrector = new ErrorCorrector();
      OptionalPoint[][] grid = LocateGrid(contour, moduleSize, rows, columns);
      FloatVector rowStep = (contour.BottomLeft - contour.TopLeft) / (float)rows;
      PatternRowReader reader = new PatternRowReader(edgeSearcher, (FloatPoint)OptionalPoint.NotFound, (FloatPoint)OptionalPoint.NotFound, 8, true, false, moduleSize);
      Hashtable[] votes = new Hashtable[rows * columns];
      for (int i = 0; i < votes.Length; i++)
      {
         votes[i] = new Hashtable();
      }

      float[] thresholds = new float[] { 0.6f, 0.4f, 0.5f };
      for (int t = 0; t < thresholds.Length; t++)
      {
         // Each track holds its own current row estimate, starting at its grid row, so a tilted
         // track can drift onto a neighbouring row.
         int[] rowIndices = new int[rows * 3];
         for (int i = 0; i < rowIndices.Length; i++)
         {
            rowIndices[i] = i / 3;
         }

         for (int column = 1; column < columns + 2; column++)
         {
            for (int row = 0; row < rows; row++)
            {
               float[] shifts = new float[] { 0f, 0.3f, -0.3f };
               for (int s = 0; s < shifts.Length; s++)
               {
                  float shift = shifts[s];
                  OptionalPoint from = Shift(grid[row][column], rowStep, shift);
                  OptionalPoint to = Shift(grid[row][column + 1], rowStep, shift);
                  int track = row * 3 + s;
                  LinkedList<int[]> patterns = reader.ExtractPatterns(from, to, thresholds[t]);
                  int found = -1;
                  int cluster = -1;
                  foreach (int[] pattern in patterns)
                  {
                     float[] widths = new float[8];
                     float distance;
                     for (int k = 0; k < 8; k++)
                     {
                        widths[k] = pattern[k];
                     }
                     // If the expected cluster fails, the next cluster is tried and moves the
                     // track down one row; failing that, the one after it moves the track up.
                     // Example: a track at row 4 expects cluster 1, tries cluster 2 (row 5), then
                     // cluster 0 (row 3).
                     cluster = rowIndices[track] % 3;
                     int codeword = codebook.MatchCodeword(cluster * 3, widths, out distance);
                     if (codeword == -1 && rowIndices[track] < rows - 1)
                     {
                        cluster = (cluster + 1) % 3;
                        codeword = codebook.MatchCodeword(cluster * 3, widths, out distance);
                        if (codeword != -1)
                        {
                           rowIndices[track]++;
                        }
                     }
                     if (codeword == -1 && rowIndices[track] > 0)
                     {
                        cluster = (cluster + 1) % 3;
                        codeword = codebook.MatchCodeword(cluster * 3, widths, out distance);
                        if (codeword != -1)
                        {
                           rowIndices[track]--;
                        }
                     }
                     if (codeword != -1)
                     {
                        found = codeword;
                        break;
                     }
                  }
                  if (found != -1)
                  {
                     // The span after column 1 is the left row indicator, whose codeword/30*3 plus
                     // the cluster resets the track's row. Example: 95 in cluster 1 gives 3*3 + 1
                     // = 10.
                     if (column == 1)
                     {
                        rowIndices[track] = found / 30 * 3 + cluster;
                     }
                     else if (rowIndices[track] * columns + column - 2 < votes.Length)
                     {
                        Increment(votes[rowIndices[track] * columns + column - 2], found);
                     }
                  }
               }
            }
         }

         LinkedList<int> erasures = new LinkedList<int>();
         int[] codewords = new int[votes.Length];
         for (int i = 0; i < votes.Length; i++)
         {
            int best = UniqueMostFrequent(votes[i]);
            if (best == -1)
            {
               erasures.AddLast(i);
            }
            codewords[i] = best;
         }
         int[] erasureArray = new int[erasures.Count];
         erasures.CopyTo(erasureArray, 0);
         if (corrector.TryCorrect(codewords, erasureArray, eccCount, out score))
         {
            return corrector.Codewords;
         }
      }
      return null;
   }

   /// <summary>
   /// Like ReadByVoting, but with a single track per row, a fixed 0.5 threshold and a single pass.
   /// Grid points come from LocateColumns and are snapped to the nearest pattern found.
   /// </summary>
   private int[] ReadByTracking(Contour contour, float moduleSize, int rows, int columns, int level, out float score)
   {
      score = 0f;
      int eccCount = 2 << level;
      if (eccCount > rows * columns)
      {
         return null;
      }

      ErrorCorrector corrector = new ErrorCorrector();
      // LocateColumns may replace moduleSize with its measured average, so the reader below is
      // built with the refined value.
      OptionalPoint[][] grid = LocateColumns(contour, ref moduleSize, rows, columns);
      PatternRowReader reader = new PatternRowReader(edgeSearcher, (FloatPoint)OptionalPoint.NotFound, (FloatPoint)OptionalPoint.NotFound, 8, true, false, moduleSize);
      Hashtable[] votes = new Hashtable[rows * columns];
      for (int i = 0; i < votes.Length; i++)
      {
         votes[i] = new Hashtable();
      }
      // Only every third entry is used here (track = row*3); the array keeps the layout shared
      // with ReadByVoting.
      int[] rowIndices = new int[rows * 3];
      for (int i = 0; i < rowIndices.Length; i++)
      {
         rowIndices[i] = i / 3;
      }

      for (int column = 1; column < columns + 2; column++)
      {
         for (int row = 0; row < rows; row++)
         {
            OptionalPoint from = grid[row][column];
            OptionalPoint to = grid[row][column + 1];
            int track = row * 3;
            OptionalPoint snapped = reader.FindNextPattern((FloatPoint)from);
            if (snapped != OptionalPoint.NotFound)
            {
               from = snapped;
            }
            snapped = reader.FindNextPattern((FloatPoint)to);
            if (snapped != OptionalPoint.NotFound)
            {
               to = snapped;
            }
            LinkedList<int[]> patterns = reader.ExtractPatterns(from, to, 0.5f);
            int found = -1;
            int cluster = -1;
            foreach (int[] pattern in patterns)
            {
               float[] widths = new float[8];
               float distance;
               for (int k = 0; k < 8; k++)
               {
                  widths[k] = pattern[k];
               }
               cluster = rowIndices[track] % 3;
               int codeword = codebook.MatchCodeword(cluster * 3, widths, out distance);
               if (codeword == -1 && rowIndices[track] < rows - 1)
               {
                  cluster = (cluster + 1) % 3;
                  codeword = codebook.MatchCodeword(cluster * 3, widths, out distance);
                  if (codeword != -1)
                  {
                     rowIndices[track]++;
                  }
               }
               if (codeword == -1 && rowIndices[track] > 0)
               {
                  cluster = (cluster + 1) % 3;
                  codeword = codebook.MatchCodeword(cluster * 3, widths, out distance);
                  if (codeword != -1)
                  {
                     rowIndices[track]--;
                  }
               }
               if (codeword != -1)
               {
                  found = codeword;
                  break;
               }
            }
            if (found != -1)
            {
               if (column == 1)
               {
                  rowIndices[track] = found / 30 * 3 + cluster;
               }
               else if (rowIndices[track] * columns + column - 2 < votes.Length)
               {
                  Increment(votes[rowIndices[track] * columns + column - 2], found);
               }
            }
         }
      }

      LinkedList<int> erasures = new LinkedList<int>();
      int[] codewords = new int[votes.Length];
      for (int i = 0; i < votes.Length; i++)
      {
         int best = UniqueMostFrequent(votes[i]);
         if (best == -1)
         {
            erasures.AddLast(i);
         }
         codewords[i] = best;
      }
      int[] erasureArray = new int[erasures.Count];
      erasures.CopyTo(erasureArray, 0);
      if (corrector.TryCorrect(codewords, erasureArray, eccCount, out score))
      {
         return corrector.Codewords;
      }
      return null;
   }

   /// <summary>
   /// Same row walk as ReadBySampling, at the row centre only, but each span is read from
   /// ComputeRunHistogram patterns instead of thresholded runs.
   /// </summary>
   private int[] ReadByHistogram(Contour contour, float moduleSize, int rows, int columns, int level, bool bounded, out float score)
   {
      score = 0f;
      int eccCount = 2 << level;
      if (eccCount > rows * columns)
      {
         return null;
      }

      ErrorCorrector corrector = new ErrorCorrector();
      int[] codewords = new int[rows * columns];
      SampleGrid grid = new SampleGrid((columns + 4) * 17 + 2, rows, contour.TopLeft, contour.BottomLeft, contour.TopRight, contour.BottomRight, true);
      FloatVector leftStep = (contour.BottomLeft - contour.TopLeft) / (float)rows;
      FloatVector rightStep = (contour.BottomRight - contour.TopRight) / (float)rows;
      for (int i = 0; i < codewords.Length; i++)
      {
         codewords[i] = -1;
      }

      float offset = 0.5f;
      for (int row = 0; row < rows; row++)
      {
         FloatPoint rowStart = contour.TopLeft + leftStep * (row + offset);
         FloatPoint rowEnd = contour.TopRight + rightStep * (row + offset);
         PatternRowReader reader = new PatternRowReader(edgeSearcher, rowStart, rowEnd, 8, true, false, moduleSize);
         FloatPoint target = rowStart;
         OptionalPoint previous = reader.FindNextPattern(target);
         if (previous == OptionalPoint.NotFound)
         {
            previous = (OptionalPoint)target;
         }
         FloatVector direction = (rowEnd - rowStart).Normalized;
         float step = moduleSize * 17f;
         for (int column = 0; column < columns + 2; column++)
         {
            target = bounded ? grid.InterpolatePoint((column + 1) * 17 + 0.5f, row + offset) : (FloatPoint)previous + direction * step;
            OptionalPoint next = reader.FindNextPattern(target);
            if (next == OptionalPoint.NotFound)
            {
               next = (OptionalPoint)target;
            }
            if (column > 1)
            {
               LinkedList<int[]> patterns = reader.ComputeRunHistogram(previous, next);
               int best = -1;
               float bestDistance = float.MaxValue;
               foreach (int[] pattern in patterns)
               {
                  float[] widths = new float[8];
                  float distance;
                  for (int k = 0; k < 8; k++)
                  {
                     widths[k] = pattern[k];
                  }
                  int codeword = codebook.MatchCodeword(row % 3 * 3, widths, out distance);
                  if (codeword != -1 && distance < bestDistance)
                  {
                     bestDistance = distance;
                     best = codeword;
                     break;
                  }
               }
               if (best != -1)
               {
                  codewords[row * columns + column - 2] = best;
                  if (!bounded)
                  {
                     step = (next - previous).Length;
                  }
               }
            }
            previous = next;
         }
      }

      List<int> erasures = new List<int>();
      for (int i = 0; i < codewords.Length; i++)
      {
         if (codewords[i] == -1)
         {
            erasures.Add(i);
         }
      }
      int[] erasureArray = new int[erasures.Count];
      erasures.CopyTo(erasureArray, 0);
      if (corrector.TryCorrect(codewords, erasureArray, eccCount, out score))
      {
         return corrector.Codewords;
      }
      return null;
   }

   /// <summary>
   /// Moves a point along the step until it lands on another pixel
   /// </summary>
   private OptionalPoint Shift(OptionalPoint point, FloatVector step, float amount)
   {
      // Moves the point by 1 to 9 multiples of step*amount until the converted point differs from
      // the start. Example: a 3-pixel step at 0.3 moves 0.9 pixels, then 1.8 on the second try. If
      // it never moves, the original point is returned.
      OptionalPoint result = point;
      if (amount == 0f)
      {
         return result;
      }
      for (int i = 1; result.Equals(point) && i < 10; i++)
      {
         result = (OptionalPoint)((FloatPoint)point + step * (amount * i));
      }
      return result;
   }

   /// <summary>
   /// Finds columns+4 boundary points per row by advancing one reader per row-centre line and
   /// letting rows vote on each boundary's rounded module position.
   /// </summary>
   private OptionalPoint[][] LocateGrid(Contour contour, float moduleSize, int rows, int columns)
   {
      OptionalPoint[][] grid = new OptionalPoint[rows][];
      FloatVector leftStep = (contour.BottomLeft - contour.TopLeft) / (float)rows;
      FloatVector rightStep = (contour.BottomRight - contour.TopRight) / (float)rows;
      PatternRowReader[] readers = new PatternRowReader[rows];
      for (int row = 0; row < rows; row++)
      {
         FloatPoint rowStart = contour.TopLeft + leftStep * (row + 0.5f);
         FloatPoint rowEnd = contour.TopRight + rightStep * (row + 0.5f);
         readers[row] = new PatternRowReader(edgeSearcher, rowStart, rowEnd, 8, true, false, moduleSize);
         // Entry 0 holds the row start, and entries 1 to columns+4 hold the boundaries found
         // below.
         grid[row] = new OptionalPoint[columns + 1 + 4];
         grid[row][0] = (OptionalPoint)rowStart;
      }

      Hashtable votes = new Hashtable();
      float previous = 0f;
      float unit = moduleSize;
      for (int column = 0; column < columns + 4; column++)
      {
         votes.Clear();
         for (int row = 0; row < rows; row++)
         {
            readers[row].GetRunWidths();
            int position = (int)Math.Round(readers[row].PatternWidth / unit, MidpointRounding.AwayFromZero);
            // Only positions below the previous winner plus 24 modules may vote, which keeps far
            // outliers out of the count.
            if (position < previous + 24f)
            {
               Increment(votes, position);
            }
         }
         int best = MostFrequent(votes);
         for (int row = 0; row < rows; row++)
         {
            if ((int)Math.Round(readers[row].PatternWidth / unit, MidpointRounding.AwayFromZero) == best)
            {
               grid[row][column + 1] = readers[row].Current;
            }
            else
            {
               // Rows that disagree with the winner are placed from their row start along the
               // reader's Bounds vector, scaled by the winning position in pixels.
               grid[row][column + 1] = (OptionalPoint)((FloatPoint)grid[row][0] + readers[row].Bounds * (unit * best));
            }
         }
         previous = best;
      }
      return grid;
   }

   /// <summary>
   /// Builds the grid from column edge fractions across the symbol and row edge fractions within
   /// each column. The average codeword spacing divided by 17 is written back as the module size.
   /// </summary>
   private OptionalPoint[][] LocateColumns(Contour contour, ref float moduleSize, int rows, int columns)
   {
      OptionalPoint[][] grid = new OptionalPoint[rows][];
      FloatVector leftSide = contour.BottomLeft - contour.TopLeft;
      FloatVector rightSide = contour.BottomRight - contour.TopRight;
      float[] columnEdges = FindColumnEdges(contour, columns);
      for (int row = 0; row < rows; row++)
      {
         grid[row] = new OptionalPoint[columns + 1 + 4];
      }

      float total = 0f;
      int count = 0;
      for (int column = 0; column < columnEdges.Length; column++)
      {
         float span;
         if (column < columnEdges.Length - 1)
         {
            span = columnEdges[column + 1] - columnEdges[column];
         }
         else
         {
            // The last edge has no right neighbour, so it reuses the span before it.
            span = columnEdges[column] - columnEdges[column - 1];
         }
         float[] rowEdges = FindRowEdges(contour, columnEdges[column], span, rows);
         for (int row = 0; row < rows; row++)
         {
            float position = rowEdges[row];
            FloatPoint left = contour.TopLeft + leftSide * position;
            FloatPoint right = contour.TopRight + rightSide * position;
            // Each point lies at the row fraction down both sides, then at the column fraction
            // between those two side points.
            grid[row][column] = (OptionalPoint)FloatPoint.Lerp(left, right, columnEdges[column]);
            // Spans touching the first two edges are left out of the module-size average.
            if (column > 1)
            {
               total += (grid[row][column] - grid[row][column - 1]).Length / 17f;
               count++;
            }
         }
      }
      if (count > 0)
      {
         moduleSize = total / count;
      }
      return grid;
   }

   /// <summary>
   /// Returns, for each row, a fraction of the column height where few colour changes occur,
   /// measured along vertical lines between position and position+span.
   /// </summary>
   private float[] FindRowEdges(Contour contour, float position, float span, int rows)
   {
      float[] edges = new float[rows];
      FloatPoint top = FloatPoint.Lerp(contour.TopLeft, contour.TopRight, position);
      FloatPoint topNext = FloatPoint.Lerp(contour.TopLeft, contour.TopRight, position + span);
      FloatPoint bottom = FloatPoint.Lerp(contour.BottomLeft, contour.BottomRight, position);
      FloatPoint bottomNext = FloatPoint.Lerp(contour.BottomLeft, contour.BottomRight, position + span);
      FloatVector down = bottom - top;
      FloatVector acrossTop = topNext - top;
      FloatVector acrossBottom = bottomNext - bottom;
      int length = (int)Math.Round(down.Length);
      float[] transitions = new float[length];
      int lines = (int)Math.Round(acrossTop.Length);

      // One vertical line is sampled per pixel of the top span width, spaced evenly and not
      // touching either end.
      for (int i = 0; i < lines; i++)
      {
         FloatPoint from = top + acrossTop * (i + 1f) / (lines + 1f);
         FloatPoint to = bottom + acrossBottom * (i + 1f) / (lines + 1f);
         LineWalker line = new LineWalker((OptionalPoint)from, (OptionalPoint)to);
         int steps = line.RemainingSteps;
         bool previous = false;
         while (!line.IsFinished())
         {
            bool set = edgeSearcher.IsSet(line.Current.X, line.Current.Y);
            if (previous != set)
            {
               // Each colour change is mapped to a bin along the height and spread to its
               // neighbours with weights 1, 2/3 and 1/3 for offsets 0, ±1 and ±2.
               int index = length * (steps - line.RemainingSteps) / steps;
               for (int d = -2; d <= 2; d++)
               {
                  int bin = index + d;
                  if (bin >= 0 && bin < length)
                  {
                     transitions[bin] += 1f - Math.Abs(d) / 3f;
                  }
               }
            }
            previous = set;
            line.Step();
         }
      }

      // Example: length 120 and 10 rows give a window of round(120/10/6) = 2, so row 3, centred at
      // round(120*0.35) = 42, searches bins 40 to 44 and takes the first lowest bin. With window 0
      // the centre fraction is kept.
      int window = (int)Math.Round(1f * length / rows / 6f);
      for (int row = 0; row < rows; row++)
      {
         float edge = (row + 0.5f) / rows;
         float lowest = float.MaxValue;
         int centre = (int)Math.Round(length * edge);
         if (window > 0)
         {
            for (int bin = centre - window; bin <= centre + window; bin++)
            {
               if (bin >= 0 && bin < length && transitions[bin] < lowest)
               {
                  lowest = transitions[bin];
                  edge = 1f * bin / length;
               }
            }
         }
         edges[row] = edge;
      }
      return edges;
   }

   /// <summary>
   /// Builds a histogram of off-to-on changes across every second pixel row, with two bins per
   /// pixel of top width, then picks the peak near each of columns+5 evenly spaced edges.
   /// </summary>
   private float[] FindColumnEdges(Contour contour, int columns)
   {
      FloatVector leftSide = contour.BottomLeft - contour.TopLeft;
      FloatVector rightSide = contour.BottomRight - contour.TopRight;
      int symbolHeight = (int)leftSide.Length;
      FloatVector topSide = contour.TopRight - contour.TopLeft;
      int[] histogram = new int[(int)topSide.Length * 2];
      int bins = histogram.Length;

      for (int i = 0; i < symbolHeight; i += 2)
      {
         float fraction = (float)i / (float)symbolHeight;
         FloatPoint from = contour.TopLeft + leftSide * fraction;
         FloatPoint to = contour.TopRight + rightSide * fraction;
         LineWalker line = new LineWalker((OptionalPoint)from, (OptionalPoint)to);
         int steps = line.RemainingSteps;
         bool previous = false;
         while (!line.IsFinished())
         {
            bool set = edgeSearcher.IsSet(line.Current.X, line.Current.Y);
            if (!previous && set)
            {
               int index = bins * (steps - line.RemainingSteps) / steps;
               for (int bin = index - 1; bin <= index + 1; bin++)
               {
                  if (bin >= 0 && bin < bins)
                  {
                     histogram[bin]++;
                  }
               }
            }
            previous = set;
            line.Step();
         }
      }

      float[] edges = new float[columns + 5];
      // Example: 600 bins and 5 columns give a window of 600/9/7 = 9, so edge 3, centred at
      // 600*3/9 = 200, searches bins 191 to 209. With no bin above zero the edge falls back to 0.
      int window = bins / (columns + 4) / 7;
      for (int column = 0; column <= columns + 4; column++)
      {
         int centre = bins * column / (columns + 4);
         int best = 0;
         float position = 0f;
         for (int bin = centre - window; bin <= centre + window; bin++)
         {
            if (bin >= 0 && bin < bins && histogram[bin] > best)
            {
               best = histogram[bin];
               position = bin;
            }
         }
         edges[column] = position / bins;
      }
      return edges;
   }

   private Value[] ToValues(int[] codewords)
   {
      // The first codeword counts itself plus the payload. Example: a first codeword of 12 yields
      // 11 payload codewords starting at index 1. The value is rejected when the payload would be
      // empty or longer than the array allows.
      int length = codewords[0] - 1;
      if (length >= codewords.Length || length < 1)
      {
         return null;
      }
      int[] payload = new int[length];
      Array.Copy(codewords, 1, payload, 0, length);
      return PatternFactory.Decode(payload, Encoding, 900);
   }
}
