/*
 * Finds module grids in a thresholded image and decodes them into values. AddSegments takes the
 * edge spans of one scan row and merges them into the candidates kept in lineQ, then passes the
 * candidates ExtractStale releases to checkLineLengths. That method skips spots already inside a
 * result and asks Corner for a band. It then reads a grid from the Patch objects Triangulate
 * returns, trying several sampling strategies, or falls back to estimateFormat on the band itself.
 * finishLocation error-corrects and splits each sampled grid, and the first contour that decodes
 * is prepended to the shared resultList under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal class ContourTracer {
  private EdgeSearcher image;
  /// <summary>
  /// Every band Corner.baqp yields and every accepted result is prepended here, including bands
  /// whose decoding later fails.
  /// </summary>
  private LinkedList<Contour> locations;
  private IEdgeScanner hLineReader;
  private IEdgeScanner vLineReader;
  /// <summary>
  /// The four matchers are handed unchanged to Patch.Triangulate: the A pair is built from
  /// Arc.axtp[0] with flag true, the B pair from Arc.ThreePartWeights[0] with flag false.
  /// </summary>
  private ChainMatcher hDotAX;
  private ChainMatcher hDotAY;
  private ChainMatcher hDotBX;
  private ChainMatcher hDotBY;
  /// <summary>
  /// Candidates spanning several rows; lookups go through LinkedList.Find, so matching relies on
  /// Candidate's Equals.
  /// </summary>
  private LinkedList<Candidate> lineQ;
  /// <summary>
  /// Shared with the caller; additions are made inside lock(resultList), and isCovered walks it to
  /// avoid decoding the same spot twice.
  /// </summary>
  private LinkedList<Contour> resultList;
  /// <summary>
  /// Applied only to decoded EncodedValue objects whose Encoding is still null; null leaves every
  /// value unchanged.
  /// </summary>
  private Encoding encoding;

  /// <summary>
  /// The caller's result list is kept by reference, so results appear in it as soon as
  /// checkLineLengths accepts them.
  /// </summary>
  public ContourTracer(EdgeSearcher image, DitheredBitmap vc, LinkedList<Contour> result, Encoding encoding) {
    this.image = image;
    this.resultList = result;
    this.encoding = encoding;
    this.lineQ = new LinkedList<Candidate>();
    this.hLineReader = new EdgeScanner(Arc.axtp, true, true, 2, -1f, -1f);
    this.vLineReader = new EdgeScanner(Arc.axtp, true, true, 2, -1f, -1f);
    this.hDotAX = new ChainMatcher(vc, Arc.axtp[0], true, 2);
    this.hDotAY = new ChainMatcher(vc, Arc.axtp[0], true, 2);
    this.hDotBX = new ChainMatcher(vc, Arc.ThreePartWeights[0], false, 2);
    this.hDotBY = new ChainMatcher(vc, Arc.ThreePartWeights[0], false, 2);
    this.locations = new LinkedList<Contour>();
  }

  /// <summary>
  /// Set by finishLocation when a grid fails to decode and its bkto flag is set; nothing in this
  /// class clears it.
  /// </summary>
  public bool Failed { get; private set; }

  /// <summary>
  /// max serves as the row stamp for every span and candidate in this call.
  /// </summary>
  public void AddSegments(int max, BitSet vpsm) {
    int startY = vpsm.Length + 1;
    hLineReader.__n941e6795a73e4cd9adbb56c4(vpsm, 0, startY, 1, 0);
    while(hLineReader.__n9edc2d7898382bbc15374118() != null) {
      // Each scanner hit supplies two endpoints; only their X values are used, with max as the
      // row.
      OptionalPoint a = new OptionalPoint(hLineReader.bkxt, max), b = new OptionalPoint(hLineReader.bkxu, max);
      Candidate line = new Candidate(null, a.X, b.X, max);
      // The probe Candidate exists only for this lookup and is never stored.
      LinkedListNode<Candidate> llm = lineQ.Find(line);
      // A span that matches nothing starts a new MergedCandidate; a match is extended only when
      // its baci differs from max, so one candidate grows at most once per row.
      if(llm == null) {
        MergedCandidate el = new MergedCandidate(null, a.X, b.X, max);
        lineQ.AddLast(el);
      }
      else if(llm.Value.baci != max) {
        ((MergedCandidate)llm.Value).Extend(a.X, b.X, max);
      }
    }
    // The cast holds because only MergedCandidate objects are ever added to lineQ.
    foreach(MergedCandidate value in Candidate.ExtractStale(lineQ, max)) {
      checkLineLengths(value);
    }
  }

  /// <summary>
  /// Linear walk over all results so far, so the cost grows with the number of found contours.
  /// </summary>
  private bool isCovered(OptionalPoint location) {
    LinkedListNode<Contour> llm = resultList.First;
    while(llm != null) {
      if(llm.Value.Contains(location)) {
        return true;
      }
      llm = llm.Next;
    }
    return false;
  }

  /// <summary>
  /// Steps run in a fixed order: coverage check, band detection, threshold update, band building,
  /// then grid reading and decoding.
  /// </summary>
  private bool checkLineLengths(MergedCandidate line) {
    OptionalPoint a, b;
    line.GetUpperMiddle(out a, out b);
    // The probe point is the midpoint of the upper middle pair, e.g. (10,4) and (20,6) give
    // (15,5).
    OptionalPoint location = (a + b) / 2;
    if(isCovered(location)) {
      return false;
    }
    OptionalPoint doneFrom, doneTo;
    WideRingDetector spec = new WideRingDetector();
    // A false result ends the attempt; on success doneFrom, doneTo and spec carry what baqp needs
    // next.
    if(!Corner.baqo(image, a, b, location, vLineReader, spec, out doneFrom, out doneTo)) {
      return false;
    }
    // Called between the two Corner steps, so baqp sees image after this threshold range update.
    image.FindThresholdRange(a, b);
    Arc band = (Arc) Corner.baqp(image, a, b, doneFrom, doneTo, spec);
    if(band == null) {
      return false;
    }
    locations.AddFirst(band);
    // A null or empty list sends control to the fallback loop that samples the band directly.
    ArrayList linkList = Patch.Triangulate(image, hDotAX, hDotAY, hDotBX, hDotBY, band);
    dyq fd = null;
    Contour uplc = null;
    if(linkList != null && linkList.Count > 0) {
      // For each patch up to three strategies run: border peaks (direct or interpolated), corner
      // matrix sampling, then weighted sampling. The first strategy that decodes ends the loop.
      foreach(Patch link in linkList) {
        // Both calls use the module step SecondX/7 and SecondY/7; the second call permutes the
        // corners so the same routine scans the other axis.
        int[] topBorder = readXBorders(link.BottomLeft, link.BottomRight, link.TopRight, link.TopLeft, link.SecondX / 7f, link.SecondY / 7f);
        int[] leftBorder = readXBorders(link.BottomRight, link.TopLeft, link.BottomLeft, link.TopRight, link.SecondY / 7f, link.SecondX / 7f);
        // Integer subtraction before float division, e.g. 38 borders give (37 - 17) / 4 = 5; the
        // result is clamped to 1..44.
        int number = (int) Math.Round((double) ((topBorder.Length - 1 - 17) / 4f));
        if(number < 1) {
          number = 1;
        }
        else if(number > 44) {
          number = 44;
        }
        fd = new dyq(number);
        // Detected borders are used as they are only when both axes give the same count and that
        // count matches fd.axxl + 1; equal counts that differ from axxl skip straight to the
        // second strategy.
        if(topBorder.Length == leftBorder.Length) {
          if(fd.axxl == topBorder.Length - 1) {
            fixFormat(link, fd, topBorder, leftBorder);
            Contour tPlc = finishLocation(fd, link);
            if(tPlc != null && (uplc == null || uplc.Score < tPlc.Score)) {
              uplc = tPlc;
              break;
            }
          }
        }
        else {
          // With unequal counts, exactly fd.axxl cells are forced onto each axis by searching
          // peaks near evenly spaced positions.
          topBorder = readFormatByInterpolate(link.BottomLeft, link.BottomRight, link.TopRight, link.TopLeft, link.SecondX / 7f, link.SecondY / 7f, fd.axxl);
          leftBorder = readFormatByInterpolate(link.BottomRight, link.TopLeft, link.BottomLeft, link.TopRight, link.SecondY / 7f, link.SecondX / 7f, fd.axxl);
          fixFormat(link, fd, topBorder, leftBorder);
          Contour tPlc = finishLocation(fd, link);
          if(tPlc != null) {
            if(uplc == null || uplc.Score < tPlc.Score) {
              uplc = tPlc;
              break;
            }
          }
        }
        // fd is replaced here; a null result skips both remaining strategies for this patch.
        fd = estimateFormat2nd(link);
        if (fd != null)
        {
            fixFormatGen2(link, fd);
            Contour tPlc = finishLocation(fd, link);
            if (tPlc != null)
            {
              if(uplc == null || uplc.Score < tPlc.Score) {
                uplc = tPlc;
                break;
              }
            }
            // Reuses the corner matrix from estimateFormat2nd; returns false when no axxq entries
            // exist, so no second decode is tried.
            if(fixFormatWeighted(link, fd)) {
              tPlc = finishLocation(fd, link);
              if(tPlc != null) {
                if(uplc == null || uplc.Score < tPlc.Score) {
                  uplc = tPlc;
                  break;
                }
              }
            }
        }
      }
    }
    else {
      // Each failed try rotates both band axes by a quarter turn (π/2), so the four tries cover
      // all orientations.
      for(int tryCnt = 0; tryCnt < 4; tryCnt++) {
        fd = estimateFormat(image, band);
        if(fd != null) {
          // finishLocation returns band itself on success, so the rotateBandCenters call below
          // also changes the corners of the returned result.
          uplc = finishLocation(fd, band);
          rotateBandCenters(band, fd);
          break;
        }
        band.baqi = band.baqi.Rotate(1.5707964f);
        band.baqj = band.baqj.Rotate(1.5707964f);
      }
    }
    // Only a decoded contour is published; the lock guards the list shared with the caller.
    if(uplc != null) {
      lock(resultList) {
        resultList.AddFirst(uplc);
      }
      locations.AddFirst(uplc);
    }
    return false;
  }

  /// <summary>
  /// Rebuilds the band's four corners as a parallelogram anchored at one existing corner and sized
  /// by module length times grid size.
  /// </summary>
  private void rotateBandCenters(Arc band, dyq p) {
    var mrc = new[] {
      band.BottomLeft,
      band.BottomRight,
      band.TopRight,
      band.TopLeft
    };
    var bvector = band.baqi + band.baqj;
    // Placing the probe far along -(baqi + baqj) makes the nearest corner the one lying furthest
    // in the negative direction of both axes.
    FloatPoint tplt = new FloatPoint(-bvector.X, -bvector.Y) * 100000f;
    float min_distance = float.MaxValue; //Search the nearest corner
    FloatPoint bottom_right_corner = band.BottomLeft;
    foreach(var crn in mrc) {
      float distance = (crn - tplt).LengthSquared;
      if(distance < min_distance) {
        bottom_right_corner = crn;
        min_distance = distance;
      }
    }
    // Side length in pixels, e.g. a baqm length of 3 and axxl 20 give 60.
    float xScale = band.baqm.Length * p.axxl;
    float yScale = band.baqn.Length * p.axxl;
    FloatPoint vx = new FloatPoint(band.baqi.X * xScale, band.baqi.Y * xScale);
    FloatPoint vy = new FloatPoint(band.baqj.X * yScale, band.baqj.Y * yScale);
    FloatPoint topleft = bottom_right_corner + vy;
    FloatPoint bottomleft = bottom_right_corner + vy + vx;
    FloatPoint ptright = bottom_right_corner;
    FloatPoint topright = bottom_right_corner + vx;
    // Corners are passed in the order topleft, bottomleft, ptright, topright, each built from the
    // chosen anchor and the two scaled axes.
    band.baju(topleft, bottomleft, ptright, topright);
  }

  /// <summary>
  /// Samples one point per cell at the midpoints between consecutive borders, mapped into the patch
  /// quadrilateral; both border arrays need at least fd.axxl + 1 entries.
  /// </summary>
  private void fixFormat(Patch spec, dyq fd, int[] topBorder, int[] leftBorder) {
    FloatPoint a = spec.BottomLeft, b = spec.BottomRight, c = spec.TopRight, d = spec.TopLeft;
    // b moves one unit in Y and c one unit down in axms before the edge vectors are taken.
    b.Y++;
    c.axms--;
    // checkX0 runs from a and checkY0 from b; a cell point is interpolated between positions on
    // these two edges.
    FloatVector checkX0 = c - a;
    FloatVector checkY0 = d - b;
    int raster_width = topBorder[topBorder.Length - 1] - topBorder[0];
    int raster_height = leftBorder[leftBorder.Length - 1] - leftBorder[0];
    for(int r = 0; r < fd.axxl; r++) {
      // 0<d1<1
      float d1 = ((leftBorder[r] + leftBorder[r + 1]) / 2f - leftBorder[0]) / raster_height;
      // Example: leftBorder {5, 15, 25} gives raster_height 20, and for r = 0 d1 = (10 - 5) / 20 =
      // 0.25.
      FloatPoint u0 = a + checkX0 * d1;
      FloatPoint u1 = b + checkY0 * d1;
      for(int col = 0; col < fd.axxl; col++) {
        // 0<d2<1
        float d2 = ((topBorder[col] + topBorder[col + 1]) / 2f - topBorder[0]) / raster_width;
        FloatPoint pos = u0 * (1f - d2) + u1 * d2;
        bool black = image.IsBelowThreshold(pos, 0f);
        // Rows are written bottom-up: r = 0 fills the last row of axxr.
        fd.axxr[fd.axxl - 1 - r][col] = black;
      }
    }
  }

  /// <summary>
  /// Draws parallel scan lines across the patch, builds a histogram of black/white transitions
  /// along them, and turns its filtered peaks into cell borders given as histogram bin indices.
  /// </summary>
  private int[] readXBorders(FloatPoint bL, FloatPoint bR, FloatPoint tL, FloatPoint tR, float cutHeight, float cutWidth) {
    FloatVector vDeltaX0 = tL - bL;
    FloatVector vDeltaX1 = tR - bR;
    FloatVector hDelta = bR - bL;
    float scanWidth = hDelta.Length;
    // steps is the number of scan lines; with steps 0, modInW is infinite and no line is scanned.
    int steps = (int) Math.Round((double) (vDeltaX0.Length / cutWidth));
    int cells = (int) Math.Round((double) (scanWidth / cutHeight));
    float modInW = 1f / (1f * steps);
    int crst = 5;
    // Five bins per cell plus one spare cell, e.g. 10 cells give 55 bins.
    int diviz = (cells + 1) * crst;
    int[] lines = new int[diviz];
    FloatVector dir = hDelta.Normalized;
    // Both ends are pushed out by half a cell, so edges lying exactly at the patch border still
    // fall inside the scan.
    bL -= dir * (cutHeight / 2f);
    bR += dir * (cutHeight / 2f);
    // Scan lines sit at cell midpoints, e.g. steps 4 gives positions 0.125, 0.375, 0.625 and
    // 0.875.
    for(float pos = modInW / 2f; pos <= 1f; pos += modInW) {
      FloatPoint from = bL + vDeltaX0 * pos;
      FloatPoint to = bR + vDeltaX1 * pos;
      LineWalker walker = new LineWalker((OptionalPoint) from, (OptionalPoint) to);
      float length = (to - from).Length;
      bool black = image.IsBlack(walker.Current);
      while(!walker.azpt()) {
        if(black != image.IsBlack(walker.Current)) {
          // The bin is the walked distance as a fraction of the line length times diviz, clamped
          // to the array so rounding cannot overflow.
          int index = (int) Math.Round((double) ((walker.bkwb - from).Length / length * diviz));
          if(index < 0) {
            index = 0;
          }
          else if(index >= diviz) {
            index = diviz - 1;
          }
          lines[index]++;
          black = !black;
        }
        walker.azpu();
      }
    }
    LinkedList<int> peaks = new LinkedList<int>();
    for(int i = 0; i < lines.Length; i++) {
      if(isPeak(lines, i)) {
        peaks.AddLast(i);
      }
    }
    int[] borders = new int[peaks.Count];
    peaks.CopyTo(borders, 0);
    // Filter order: drop weak peaks, merge peaks with a shallow valley between them, then drop
    // peaks that are too close together.
    borders = keepStrongPeaks(lines, borders);
    borders = removeShallowValleys(lines, borders);
    borders = dropClosePeaks(lines, borders, crst / 2);
    LinkedList<int> result = new LinkedList<int>();
    // Gaps wider than 1.7 cells are split evenly, e.g. borders 10 and 25 span 3 cells, so 15 and
    // 20 are inserted.
    for(int i = 0; i < borders.Length; i++) {
      if(i > 0) {
        int prev = borders[i - 1];
        int gap = borders[i] - prev;
        float cellsInGap = (float) gap / crst;
        if(cellsInGap > 1.7f) {
          int count = (int) Math.Round((double) cellsInGap);
          float step = (float) gap / count;
          for(int k = 1; k < count; k++) {
            result.AddLast(prev + (int) Math.Round((double) (k * step)));
          }
        }
      }
      result.AddLast(borders[i]);
    }
    int[] res = new int[result.Count];
    result.CopyTo(res, 0);
    return res;
  }

  /// <summary>
  /// Uses the same transition histogram as readXBorders but always returns count + 1 borders: the
  /// outer peaks, plus inner peaks searched near evenly spaced guesses.
  /// </summary>
  private int[] readFormatByInterpolate(FloatPoint bL, FloatPoint bR, FloatPoint tL, FloatPoint tR, float cutHeight, float cutWidth, int count) {
    FloatVector vDeltaX0 = tL - bL;
    FloatVector vDeltaX1 = tR - bR;
    FloatVector hDelta = bR - bL;
    float scanWidth = hDelta.Length;
    int steps = (int) Math.Round((double) (vDeltaX0.Length / cutWidth));
    int cells = (int) Math.Round((double) (scanWidth / cutHeight));
    float modInW = 1f / (1f * steps);
    int crst = 5;
    int diviz = (cells + 1) * crst;
    int[] lines = new int[diviz];
    FloatVector dir = hDelta.Normalized;
    bL -= dir * (cutHeight / 2f);
    bR += dir * (cutHeight / 2f);
    for(float pos = modInW / 2f; pos <= 1f; pos += modInW) {
      FloatPoint from = bL + vDeltaX0 * pos;
      FloatPoint to = bR + vDeltaX1 * pos;
      LineWalker walker = new LineWalker((OptionalPoint) from, (OptionalPoint) to);
      float length = (to - from).Length;
      bool black = image.IsBlack(walker.Current);
      while(!walker.azpt()) {
        if(black != image.IsBlack(walker.Current)) {
          int index = (int) Math.Round((double) ((walker.bkwb - from).Length / length * diviz));
          if(index < 0) {
            index = 0;
          }
          else if(index >= diviz) {
            index = diviz - 1;
          }
          lines[index]++;
          black = !black;
        }
        walker.azpu();
      }
    }
    int[] borders = new int[count + 1];
    // The first and last borders are the nearest peaks within crst bins of each end.
    borders[0] = findPeak(lines, 0, 1, crst);
    borders[count] = findPeak(lines, lines.Length - 1, -1, crst);
    // Example: outer borders 3 and 53 with count 10 give step 5, so the first guess is 8.
    float step = (float) (borders[count] - borders[0]) / count;
    float expected = borders[0];
    for(int i = 1; i < count; i++) {
      expected += step;
      int guess = (int) Math.Round((double) expected);
      int below = findPeak(lines, guess, -1, crst);
      int above = findPeak(lines, guess, 1, crst);
      // A lower peak within crst / 2 = 2 bins of the previous border would repeat it, so the upper
      // one is taken.
      if(below - borders[i - 1] < crst / 2) {
        borders[i] = above;
      }
      else if(guess - below < above - guess) {
        borders[i] = below;
      }
      else {
        borders[i] = above;
      }
    }
    return borders;
  }

  /// <summary>
  /// Looks for a peak within range positions; searching downward starts one below start. Without a
  /// hit it returns where it stopped, which may be -1, lines.Length, or a non-peak position; e.g.
  /// start 0 upward with range 5 checks 0..4 and returns 5.
  /// </summary>
  private int findPeak(int[] lines, int start, int direction, int range) {
    int step = direction < 0 ? 1 : 0;
    int pos = start + step * direction;
    for(; step < range; step++, pos += direction) {
      if(pos < 0 || pos >= lines.Length || isPeak(lines, pos)) {
        break;
      }
    }
    return pos;
  }

  /// <summary>
  /// Plateaus count as peaks: equal neighbours are skipped, then the value must beat the nearest
  /// different one on each side. A missing left side or a plateau reaching the end also counts. In
  /// {1,3,3,2} both index 1 and index 2 are peaks.
  /// </summary>
  private bool isPeak(int[] lines, int index) {
    int before = index - 1;
    while(before >= 0 && lines[index] == lines[before]) {
      before--;
    }
    int after = index + 1;
    while(after < lines.Length && lines[index] == lines[after]) {
      after++;
    }
    if(before >= 0 && lines[index] <= lines[before]) {
      return false;
    }
    if(after == lines.Length) {
      return true;
    }
    return lines[index] > lines[after];
  }

  /// <summary>
  /// Keeps peaks strictly above a quarter of the highest, using integer division, e.g. highest 20
  /// gives limit 5, so a peak of 5 is dropped.
  /// </summary>
  private int[] keepStrongPeaks(int[] lines, int[] peaks) {
    int highest = -1;
    for(int i = 0; i < peaks.Length; i++) {
      if(highest == -1 || lines[peaks[i]] > lines[highest]) {
        highest = peaks[i];
      }
    }
    int limit = lines[highest] / 4;
    LinkedList<int> strong = new LinkedList<int>();
    for(int i = 0; i < peaks.Length; i++) {
      if(lines[peaks[i]] > limit) {
        strong.AddLast(peaks[i]);
      }
    }
    int[] result = new int[strong.Count];
    strong.CopyTo(result, 0);
    return result;
  }

  /// <summary>
  /// valleys[p] is the lowest bin between kept[p] and kept[p+1], counting the left peak itself.
  /// </summary>
  private int[] removeShallowValleys(int[] lines, int[] peaks) {
    ArrayList kept = new ArrayList(peaks);
    ArrayList valleys = new ArrayList();
    for(int i = 0; i < peaks.Length - 1; i++) {
      int lowest = peaks[i];
      for(int n = peaks[i] + 1; n < peaks[i + 1]; n++) {
        if(lines[n] < lines[lowest]) {
          lowest = n;
        }
      }
      valleys.Add(lines[lowest]);
    }
    bool done = false;
    // Each pass removes one peak at the first pair whose valley exceeds a third of either side.
    // The lower peak goes, and ties remove the right one. For heights 12 and 9 with valley 4, 4 >
    // 9/3, so the 9 is dropped. The loop ends because every pass shrinks the list.
    while(!done) {
      int weak = -1;
      for(int p = 0; p < valleys.Count && weak == -1; p++) {
        int left = lines[(int) kept[p]];
        int right = lines[(int) kept[p + 1]];
        int valley = (int) valleys[p];
        if(valley > left / 3 || valley > right / 3) {
          weak = p;
        }
      }
      if(weak != -1) {
        if(lines[(int) kept[weak]] < lines[(int) kept[weak + 1]]) {
          kept.RemoveAt(weak);
          if(weak > 1 && (int) valleys[weak] < (int) valleys[weak - 1]) {
            valleys[weak - 1] = valleys[weak];
          }
          valleys.RemoveAt(weak);
        }
        else {
          kept.RemoveAt(weak + 1);
          if(weak + 1 < valleys.Count && (int) valleys[weak] < (int) valleys[weak + 1]) {
            valleys[weak + 1] = valleys[weak];
          }
          valleys.RemoveAt(weak);
        }
      }
      else {
        done = true;
      }
    }
    int[] result = new int[kept.Count];
    kept.CopyTo(result, 0);
    return result;
  }

  /// <summary>
  /// Each peak is compared with the previous input peak, not the previous kept one, so {10, 12, 14}
  /// with minGap 2 keeps only 10. The input must not be empty.
  /// </summary>
  private int[] dropClosePeaks(int[] lines, int[] peaks, int minGap) {
    ArrayList kept = new ArrayList();
    kept.Add(peaks[0]);
    for(int i = 1; i < peaks.Length; i++) {
      if(peaks[i] - peaks[i - 1] > minGap) {
        kept.Add(peaks[i]);
      }
    }
    int[] result = new int[kept.Count];
    kept.CopyTo(result, 0);
    return result;
  }

  /// <summary>
  /// Counts how far a two-sample pattern repeats along a row and a column just outside the band, in
  /// steps of two modules, and derives the grid size from the smaller count.
  /// </summary>
  private dyq estimateFormat(EdgeSearcher engine, Arc band) {
    bool[][] bools = new bool[1][];
    bools[0] = new bool[2];
    // Module vectors are each band axis times baqg or baqh divided by 7.
    SampleGrid scan = new SampleGrid(band.baqt(), band.baqi * band.baqg / 7f, band.baqj * band.baqh / 7f);
    int horizontal = 0;
    for(; horizontal < 5; horizontal++) {
      try {
        scan.CopySamples(engine, bools, new OptionalPoint(4 + 2 * horizontal, -3), new OptionalPoint(0, 0), 2, 1);
        // Counting continues only while the pair reads (false, true); a sampling exception also
        // ends the count.
        if(bools[0][0] || !bools[0][1]) break;
      }
      catch(Exception) {
        break;
      }
    }
    bools = new bool[2][];
    bools[0] = new bool[1];
    bools[1] = new bool[1];
    int vertical = 0;
    for(; vertical < 5; vertical++) {
      try {
        scan.CopySamples(engine, bools, new OptionalPoint(-3, 4 + 2 * vertical), new OptionalPoint(0, 0), 1, 2);
        if(bools[0][0] || !bools[1][0]) break;
      }
      catch(Exception) {
        break;
      }
    }
    int x = Math.Min(horizontal, vertical);
    if(x < 2 || x > 5) {
      return null;
    }
    // Example: counts 3 and 4 give x = 3 and dyq(42); the full grid is then read starting three
    // modules before the band origin.
    dyq p = new dyq(39 + x);
    int dim0 = p.axxr.Length;
    int dim1 = dim0 > 0 ? p.axxr[0].Length : 0;
    scan.CopySamples(engine, p.axxr, new OptionalPoint(-3, -3), new OptionalPoint(0, 0), dim1, dim0);
    return p;
  }

  /// <summary>
  /// Estimates the grid size from the patch, rescales it, and builds an (n+2)-square matrix of
  /// block corner points with weights, refining inner corners by scanCenter.
  /// </summary>
  private dyq estimateFormat2nd(Patch band) {
    // Example: BaseLength 150 and ScaleX 5 give (30 - 10) / 4 = 5, so dyq(5) is built directly.
    int number = (int) Math.Round((double) ((band.BaseLength / band.ScaleX - 10f) / 4f));
    if(number < 1) {
      return null;
    }
    dyq b;
    if(number < 7) {
      b = new dyq(number);
    }
    else {
      // From 7 upward the size comes from dyu.axzs; a negative result falls back to 6 when number
      // is 7, otherwise to number.
      int size = dyu.axzs(image, band);
      if(size < 0) {
        size = number == 7 ? 6 : number;
      }
      if(size > 40) {
        return null;
      }
      b = new dyq(size);
    }
    // Both scales are recomputed from the vertex distances divided by axxl - 7.
    band.ScaleX = (band.VertexA - band.VertexB).Length / (b.axxl - 7);
    band.ScaleY = (band.VertexA - band.VertexC).Length / (b.axxl - 7);
    if(b.axxq == null) {
      return null;
    }
    int n = b.axxq.Length;
    FloatVector aAxisX = band.axts.baqi * band.axts.baqg / 7f, aAxisY = band.axts.baqj * band.axts.baqh / 7f;
    FloatVector cAxisX = band.axtt.baqi * band.axtt.baqg / 7f, cAxisY = band.axtt.baqj * band.axtt.baqh / 7f;
    FloatVector bAxisX = band.axtu.baqi * band.axtu.baqg / 7f, bAxisY = band.axtu.baqj * band.axtu.baqh / 7f;
    // With no axxq entries the matrix is not built; fixFormatGen2 then samples the whole grid and
    // fixFormatWeighted returns false.
    if(n == 0) {
      return b;
    }
    int nmatrix = n + 2;
    FloatPoint[][] corners = b.axxv = new FloatPoint[nmatrix][];
    float[][] wg = b.axxw = new float[nmatrix][];
    float[][] bw = b.axxx = new float[nmatrix][];
    for(int I0 = 0; I0 < nmatrix; I0++) {
      corners[I0] = new FloatPoint[nmatrix];
      wg[I0] = new float[nmatrix];
      bw[I0] = new float[nmatrix];
      for(int I1 = 0; I1 < nmatrix; I1++) {
        corners[I0][I1] = FloatPoint.Empty;
        wg[I0][I1] = 0.0f;
        bw[I0][I1] = 0.0f;
      }
    }
    // The corners around VertexA lie 3.5 modules back and 2.5 forward along its own axes, and take
    // their weights from axts.
    corners[0][0] = band.VertexA - aAxisX * (3.5f) - aAxisY * (3.5f);
    corners[0][1] = band.VertexA + aAxisX * (2.5f) - aAxisY * (3.5f);
    corners[1][0] = band.VertexA - aAxisX * (3.5f) + aAxisY * (2.5f);
    corners[1][1] = band.VertexA + aAxisX * (2.5f) + aAxisY * (2.5f);
    wg[0][0] = wg[0][1] = wg[1][0] = wg[1][1] = band.axts.baqk;
    bw[0][0] = bw[0][1] = bw[1][0] = bw[1][1] = band.axts.baql;
    corners[0][nmatrix - 1] = band.VertexB + bAxisX * (3.5f) - bAxisY * (3.5f);
    corners[1][nmatrix - 1] = band.VertexB + bAxisX * (3.5f) + bAxisY * (2.5f);
    wg[0][nmatrix - 1] = wg[1][nmatrix - 1] = band.axtu.baqk;
    bw[0][nmatrix - 1] = bw[1][nmatrix - 1] = band.axtu.baql;
    corners[nmatrix - 1][0] = band.VertexC - cAxisX * (3.5f) + cAxisY * (3.5f);
    corners[nmatrix - 1][1] = band.VertexC + cAxisX * (2.5f) + cAxisY * (3.5f);
    wg[nmatrix - 1][0] = wg[nmatrix - 1][1] = band.axtt.baqk;
    bw[nmatrix - 1][0] = bw[nmatrix - 1][1] = band.axtt.baql;
    // Example: axxl 25 with a last axxq of 18 gives remain 7 and part 3.5, so the next-to-last row
    // and column are anchored near B and C.
    int remain = b.axxl - b.axxq[n - 1];
    if(remain <= 11) {
      float part = remain - 3.5f;
      corners[0][nmatrix - 2] = band.VertexB - bAxisX * part - bAxisY * (3.5f);
      corners[1][nmatrix - 2] = band.VertexB - bAxisX * part + bAxisY * (2.5f);
      wg[0][nmatrix - 2] = wg[1][nmatrix - 2] = band.axtu.baqk;
      bw[0][nmatrix - 2] = bw[1][nmatrix - 2] = band.axtu.baql;
      corners[nmatrix - 2][0] = band.VertexC - cAxisX * (3.5f) - cAxisY * (part);
      corners[nmatrix - 2][1] = band.VertexC + cAxisX * (2.5f) - cAxisY * (part);
      wg[nmatrix - 2][0] = wg[nmatrix - 2][1] = band.axtt.baqk;
      bw[nmatrix - 2][0] = bw[nmatrix - 2][1] = band.axtt.baql;
    }
    // the rough values for the edges
    for(int i = 1; i < n - 1; i++) {
      // Blends an estimate measured from the A side with one from the B side, weighting each by
      // its squared fraction. With axxq[i] 6 and axxl 25, x1 = 0.25 and y1 = 0.75, which square to
      // 0.0625 and 0.5625, so the A-side estimate gets 90% of the weight.
      FloatPoint x = corners[0][0] + aAxisX * (float) b.axxq[i];
      FloatPoint y = corners[0][nmatrix - 1] - bAxisX * (float) (b.axxl - 1 - b.axxq[i]);
      float x1 = (float) b.axxq[i] / (float) (b.axxl - 1);
      float y1 = 1f - x1;
      x1 *= x1;
      y1 *= y1;
      FloatPoint cross = (x * y1 + y * x1) / (y1 + x1);
      corners[0][1 + i] = cross;
      wg[0][1 + i] = (wg[0][0] * y1 + wg[0][nmatrix - 1] * x1) / (y1 + x1);
      bw[0][1 + i] = (wg[0][0] * y1 + wg[0][nmatrix - 1] * x1) / (y1 + x1);
    }
    for(int i = 1; i < n - 1; i++) {
      FloatPoint x = corners[0][0] + aAxisY * (float) b.axxq[i];
      FloatPoint y = corners[nmatrix - 1][0] - cAxisY * (float) (b.axxl - 1 - b.axxq[i]);
      float x1 = (float) b.axxq[i] / (float) (b.axxl - 1);
      float y1 = 1f - x1;
      x1 *= x1;
      y1 *= y1;
      FloatPoint cross = (x * y1 + y * x1) / (y1 + x1);
      corners[1 + i][0] = cross;
      wg[1 + i][0] = (wg[0][0] * x1 + wg[nmatrix - 1][0] * y1) / (x1 + y1);
      bw[1 + i][0] = (wg[0][0] * x1 + wg[nmatrix - 1][0] * y1) / (x1 + y1);
    }
    // Remaining corners fill row by row, each from already filled neighbours above and to the
    // left.
    for(int row = 1; row < nmatrix; row++) {
      for(int col = 1; col < nmatrix; col++) {
        if(corners[row][col].IsUnset) {
          FloatPoint pa = (FloatPoint) OptionalPoint.Empty;
          if((col > 1) && (row > 1)) {
            FloatVector t1 = corners[row - 1][col] - corners[row - 2][col];
            FloatVector t2 = corners[row][col - 1] - corners[row][col - 2];
            // Line intersection or extrapolation is used only when both previous steps exceed 15
            // pixels; otherwise the parallelogram rule below applies.
            if((t1.Length > 15f) && (t2.Length > 15f)) {
              if((col < nmatrix - 1) && (row < nmatrix - 1)) {
                IntersectionResult t1derv = new IntersectionResult(corners[row - 2][col]);
                t1derv.balo(corners[row - 2][col]);
                t1derv.balo(corners[row - 1][col]);
                IntersectionResult t2derv = new IntersectionResult(corners[row][col - 2]);
                t2derv.balo(corners[row][col - 2]);
                t2derv.balo(corners[row][col - 1]);
                Line t1k = t1derv.bkyy;
                Line t2k = t2derv.bkyy;
                pa = t1k.bamp(t2k);
              }
              else if (col < nmatrix - 1)
              {
                FloatVector prevStep = corners[row - 1][col - 1] - corners[row - 2][col - 1];
                FloatVector lastStep = corners[row][col - 1] - corners[row - 1][col - 1];
                FloatVector step = corners[row - 1][col] - corners[row - 2][col];
                // Keeps the step growth seen in the neighbouring column, e.g. steps of 10 then 12
                // scale the next step by 1.2.
                float ratio = lastStep.Length / prevStep.Length;
                pa = corners[row - 1][col] + step * ratio;
              }
              else
              {
                FloatVector prevStep = corners[row - 1][col - 1] - corners[row - 1][col - 2];
                FloatVector lastStep = corners[row - 1][col] - corners[row - 1][col - 1];
                FloatVector step = corners[row][col - 1] - corners[row][col - 2];
                float ratio = lastStep.Length / prevStep.Length;
                pa = corners[row][col - 1] + step * ratio;
              }
            }
          }
          if(pa.IsUnset) {
            // Parallelogram rule: the left neighbour plus the step between the two points above.
            pa = corners[row][col - 1] + (corners[row - 1][col] - corners[row - 1][col - 1]);
          }
          corners[row][col] = pa;
          wg[row][col] = (wg[row][col - 1] + wg[row - 1][col]) / 2f;
          bw[row][col] = (bw[row][col - 1] + bw[row - 1][col]) / 2f;
          // Inner corners are refined by trying nine offsets around the estimate; the first hit
          // moves the corner, and on row or column 1 the edge anchor moves by the same shift.
          if(col != nmatrix - 1 && row != nmatrix - 1) {
            FloatPoint px = pa;
            float dcenter = band.ScaleX * 3f;
            var misc = new[] {
              new OptionalPoint(0, 0),
              new OptionalPoint(1, 0), new OptionalPoint(-1, 0), new OptionalPoint(0, 1),
              new OptionalPoint(0, -1), new OptionalPoint(2, 0), new OptionalPoint(-2, 0),
              new OptionalPoint(0, 2), new OptionalPoint(0, -2)
              };
            foreach(OptionalPoint mx in misc) {
              float gf, id;
              if(scanCenter(band, px, mx, dcenter, out pa, out gf, out id)) {
                if(row == 1) {
                  corners[0][col] += pa - px;
                }
                if(col == 1) {
                  corners[row][0] += pa - px;
                }
                corners[row][col] = pa;
                break;
              }
            }
          }
        }
      }
    }
    // The last matrix corner becomes the patch's BottomRight.
    band.BottomRight = corners[nmatrix - 1][nmatrix - 1];
    return b;
  }

  /// <summary>
  /// Needs axxv from estimateFormat2nd whenever axxq is non-empty. The grid is cut at the axxq
  /// positions into (n+1)² blocks, each sampled by interpolating from its four corner points; e.g.
  /// axxl 25 with axxq {12} gives four blocks split at 12.
  /// </summary>
  private bool fixFormatGen2(Patch values, dyq f) {
    int max = f.axxq.Length;
    if(max == 0) {
      SurfacePatch ap = new SurfacePatch(f.axxl, f.axxl, 7, values.axts, values.axtt, values.axtu);
      ap.FillMask(image, f.axxr);
      return true;
    }
    int lim = max + 2;
    int rowStart = 0;
    for(int row = 1; row < lim; row++) {
      int rowEnd = row <= max ? f.axxq[row - 1] : f.axxl;
      int colStart = 0;
      for(int col = 1; col < lim; col++) {
        int colEnd = col <= max ? f.axxq[col - 1] : f.axxl;
        FloatPoint[][] square = f.axxv;
        SampleGrid grid = new SampleGrid(colEnd - colStart, rowEnd - rowStart, square[row - 1][col - 1], square[row][col - 1], square[row - 1][col], square[row][col], true);
        grid.CopyInterpolatedSamples(image, f.axxr, new OptionalPoint(0, 0), new OptionalPoint(colStart, rowStart), colEnd - colStart, rowEnd - rowStart);
        colStart = colEnd;
      }
      rowStart = rowEnd;
    }
    return true;
  }

  /// <summary>
  /// Resamples the whole grid after clearing it, using the same blocks as fixFormatGen2, with the
  /// wg and bw weights at each block's corners passed to edk.
  /// </summary>
  private bool fixFormatWeighted(Patch values, dyq p) {
    int amount = p.axxq.Length;
    if(amount == 0) {
      return false;
    }
    for(int r = 0; r < p.axxr.Length; r++) {
      for(int c = 0; c < p.axxr[r].Length; c++) {
        p.axxr[r][c] = false;
      }
    }
    int lim = amount + 2;
    int rowStart = 0;
    for(int row = 1; row < lim; row++) {
      int rowEnd = row <= amount ? p.axxq[row - 1] : p.axxl;
      int colStart = 0;
      for(int col = 1; col < lim; col++) {
        int colEnd = col <= amount ? p.axxq[col - 1] : p.axxl;
        FloatPoint[][] f = p.axxv;
        float[][] pr = p.axxw;
        float[][] hid = p.axxx;
        edk cell = new edk(colEnd - colStart, rowEnd - rowStart, f[row - 1][col - 1], f[row][col - 1], f[row - 1][col], f[row][col], pr[row - 1][col - 1], pr[row][col - 1], pr[row - 1][col], pr[row][col], hid[row - 1][col - 1], hid[row][col - 1], hid[row - 1][col], hid[row][col]);
        cell.azlm(image, p.axxr, new OptionalPoint(colStart, rowStart));
        colStart = colEnd;
      }
      rowStart = rowEnd;
    }
    return true;
  }

  /// <summary>
  /// Finds the edges of a block around a start point, checks that it is about square and about
  /// dcenter wide, and returns a corrected corner and the module sizes.
  /// </summary>
  private bool scanCenter(Patch values, FloatPoint origin, OptionalPoint offset, float dcenter, out FloatPoint newOrigin, out float sizeAB, out float sizeAC) {
    // The probe starts half a module in, plus offset halves of a module along each direction.
    FloatPoint cur = origin + values.DirectionAB * (values.ScaleX * (0.5f + offset.X / 2f)) + values.DirectionAC * (values.ScaleY * (0.5f + offset.Y / 2f));
    OptionalPoint at = new OptionalPoint((int) Math.Truncate((double) cur.axms), (int) Math.Truncate((double) cur.Y));
    // Example: dcenter 12 gives round(12 / 6) - 1 = 1 pixel of edge search.
    int scanRange = (int) Math.Round((double) (dcenter / 3f / 2f)) - 1;
    if(scanRange < 0) {
      scanRange = 0;
    }
    FloatPoint up = image.FindEdgeCenter((FloatPoint) at, -values.DirectionAC, scanRange);
    FloatPoint down = image.FindEdgeCenter((FloatPoint) at, values.DirectionAC, scanRange);
    FloatPoint left = image.FindEdgeCenter((FloatPoint) at, -values.DirectionAB, scanRange);
    FloatPoint right = image.FindEdgeCenter((FloatPoint) at, values.DirectionAB, scanRange);
    float e = (left - right).Length;
    float f = (up - down).Length;
    // If the first measurement is off, the probe moves onto the longer axis at one sixth of the
    // way from left (or up) and the other axis is measured again.
    if(!Tolerance.IsWithin(e / f, 1f, 0.3f) || !Tolerance.IsWithin(e / dcenter, 1f, 0.2f)) {
      if(e > f) {
        cur = left * 0.8333333f + right * 0.16666667f;
        at = new OptionalPoint((int) Math.Truncate((double) cur.axms), (int) Math.Truncate((double) cur.Y));
        up = image.FindEdgeCenter((FloatPoint) at, -values.DirectionAC, scanRange);
        down = image.FindEdgeCenter((FloatPoint) at, values.DirectionAC, scanRange);
        f = (up - down).Length;
      }
      else {
        cur = up * 0.8333333f + down * 0.16666667f;
        at = new OptionalPoint((int) Math.Truncate((double) cur.axms), (int) Math.Truncate((double) cur.Y));
        left = image.FindEdgeCenter((FloatPoint) at, -values.DirectionAB, scanRange);
        right = image.FindEdgeCenter((FloatPoint) at, values.DirectionAB, scanRange);
        e = (left - right).Length;
      }
    }
    sizeAB = sizeAC = 0f;
    // Final check uses looser tolerances (0.4 and 0.3) than the first one (0.3 and 0.2).
    if(!Tolerance.IsWithin(e / f, 1f, 0.4f) || !Tolerance.IsWithin(e / dcenter, 1f, 0.3f)) {
      newOrigin = FloatPoint.Empty;
      return false;
    }
    FloatVector g = down - up;
    FloatPoint a = new FloatPoint(0.5f + at.X, 0.5f + at.Y);
    FloatVector h = right - left;
    float j = (a - up).Length;
    float into = (a - down).Length;
    // k is how far the pixel centre lies from up towards down, as a fraction of their total
    // distance.
    float k = j / (j + into);
    FloatPoint sc = left - g * k;
    // Moving the left edge point back by k of the vertical extent gives the block's upper-left
    // estimate; one third of each extent is then added.
    newOrigin = sc + g / 3f + h / 3f;
    sizeAB = e / 3f;
    sizeAC = f / 3f;
    return true;
  }

  /// <summary>
  /// Returns the same Contour object it is given, with Values and Score filled in, or null.
  /// </summary>
  private Contour finishLocation(dyq p, Contour band) {
    if(p == null) {
      return null;
    }
    float stall;
    BitArray codewords = decodeCodewords(p, out stall);
    if(codewords != null) {
      Value[] decodedCodewords = decodeSegments(p, codewords);
      if(decodedCodewords != null) {
        if(encoding != null) {
          foreach(Value dataMatrixData in decodedCodewords) {
            EncodedValue partData = dataMatrixData as EncodedValue;
            if(partData != null && partData.Encoding == null) {
              partData.Encoding = encoding;
            }
          }
        }
        band.Values = decodedCodewords;
        band.Score = stall;
        return band;
      }
    }
    // Failed is raised only for a grid that did not decode and has bkto set.
    if(p.bkto) {
      Failed = true;
    }
    return null;
  }

  /// <summary>
  /// data[i][0] and data[i][1] are each block's data and correction codeword counts, and the
  /// corrected data bits are packed most significant bit first.
  /// </summary>
  private BitArray decodeCodewords(dyq dmat, out float avgDeviation) {
    avgDeviation = 1.0f;
    if(!dmat.axyd()) {
      return null;
    }
    dmat.axyh();
    int[][] data = dmat.axyj();
    int blocks = data.Length;
    int[][] dataMatrixCodewordsInits = new int[blocks][];
    for(int i = 0; i < blocks; i++) {
      dataMatrixCodewordsInits[i] = new int[data[i][0] + data[i][1]];
    }
    int[] err_cnt = new int[blocks];
    int block = 0;
    int init = 0;
    // Codewords are dealt round-robin across blocks. Example: two blocks with 3 and 2 data
    // codewords and axxo 5 give codewords 0, 2 and 4 to block 0 and 1 and 3 to block 1; from n = 5
    // on the stream fills correction words. Skips add up in init, and reaching the block count
    // rejects the grid.
    for(int n = 0; n < dmat.axxm && init < blocks; ) {
      if(err_cnt[block] < data[block][0] || n >= dmat.axxo) {
        if(err_cnt[block] < dataMatrixCodewordsInits[block].Length) {
          dataMatrixCodewordsInits[block][err_cnt[block]] = dmat.axxt[n];
        }
        err_cnt[block]++;
        n++;
      }
      else {
        init++;
      }
      block = (block + 1) % blocks;
    }
    if(init >= blocks) {
      return null;
    }
    float aver = 0.0f;
    for(int i = 0; i < blocks; i++) {
      // Every block must correct; one failure rejects the whole grid, and avgDeviation stays 1.
      BchDecoder ecnum = new BchDecoder(dataMatrixCodewordsInits[i], data[i][1], 8, 285, 0);
      float deviation;
      ecnum.Decode(out deviation);
      if(!ecnum.Succeeded) {
        return null;
      }
      aver += deviation;
      dataMatrixCodewordsInits[i] = ecnum.CorrectedWord;
    }
    avgDeviation = aver / blocks;
    BitArray bits = new BitArray(dmat.axxo * 8);
    int bit = 0;
    for(int i = 0; i < blocks; i++) {
      for(int n = 0; n < data[i][0]; n++) {
        for(int mask = 7; mask >= 0; mask--) {
          bits[bit++] = (dataMatrixCodewordsInits[i][n] & (1 << mask)) != 0;
        }
      }
    }
    // For axxk 41 and 43 the last 4 bits are removed before segment parsing.
    if(dmat.axxk == 41 || dmat.axxk == 43) {
      bits.Length -= 4;
    }
    return bits;
  }

  private Value[] decodeSegments(dyq dmat, BitArray bits) {
    ArrayList dcrsList = new ArrayList();
    int dataInit = 0;
    // axxk 41 yields exactly one value; the other kinds are parsed as a mode-tagged segment
    // stream.
    if(dmat.axxk == 41) {
      Value[] single = new Value[] { dyx.ayau(41, bits, null, ref dataInit) };
      return single;
    }
    int modeBits;
    Hashtable decoders;
    switch(dmat.axxk) {
      case 42:
        modeBits = 1;
        decoders = dyx.ayan;
        break;
      case 43:
        modeBits = 2;
        decoders = dyx.ayao;
        break;
      case 44:
        modeBits = 3;
        decoders = dyx.ayap;
        break;
      default:
        modeBits = 4;
        decoders = dyx.ayam;
        break;
    }
    Encoding current = null;
    // Reads segments until the bits run out or dyu.axzx reports an end. A mode-7 segment is read
    // as an encoding name, and that encoding is passed to every later segment decoder. An unknown
    // name is kept as a plain value. An unlisted mode 0 stops parsing.
    while(dataInit < bits.Length && !dyu.axzx(bits, dataInit, dmat.axxk)) {
      int mode = dyu.axzw(bits, ref dataInit, modeBits);
      if(decoders.ContainsKey(mode)) {
        Value link = ((dyw) decoders[mode])(dmat.axxk, bits, current, ref dataInit);
        if(link != null) {
          if(mode == 7) {
            current = EncodingDetector.GetEncodingFromName(link.ToString());
            if(current == null) {
              dcrsList.Add(link);
            }
          }
          else {
            dcrsList.Add(link);
          }
        }
      }
      else if(mode == 0) {
        break;
      }
    }
    Value[] pspDataLinks = new Value[dcrsList.Count];
    dcrsList.CopyTo(pspDataLinks);
    return pspDataLinks;
  }
}
