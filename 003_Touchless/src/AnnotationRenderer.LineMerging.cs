/*
 * Splits text runs at column boundaries, merges neighbouring runs into longer ones by the gap
 * between them, computes run bounds, and builds RenderCellInfo fragments. SplitRun cuts a run
 * where an entry in Offsets, or else a shaded box in Boxes, falls inside a character. MergeRuns
 * filters runs and then joins or overlays each one onto the run before it. ComputeBounds and
 * GetBounds2 turn a run's start and end matrices into rectangles; both SplitRun and BuildFragment
 * use them. Items is built once by EnsureFragments and reused until ResetFragments clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal partial class AnnotationRenderer
{
  /// <summary>
  /// Returns null when bibo is at most 1 or the text is only whitespace. Otherwise it returns the
  /// cut pieces in order and then the input run itself, now trimmed to the remainder. So the input
  /// object is changed and is always the last element.
  /// </summary>
  private List<TextSegment> SplitRun(TextSegment a)
  {
    int num = a.bibo;
    if (num > 1)
    {
      if (a.bibn.Trim().Length == 0)
        return null;
      string text = a.bibn;
      // Only positions from startIndex up to, but not including, endIndex − 1 are tested as cut
      // points.
      int startIndex = PdfHelpers.afdf(text);
      int endIndex = text.Length - PdfHelpers.afdg(text);
      List<TextSegment> list = new List<TextSegment>();
      DoubleRect cgwOfFirstChar = this.GetBounds2(a, false);
      // position is the start matrix of the piece being built. ckhVar1 is the running pen matrix,
      // advanced once per character.
      Matrix2 position = a.bich.afvd();
      Matrix2 ckhVar1 = position.afvd();
      // For CONTAINER_INDEX_1 runs the running matrix takes its biba from the run's end matrix,
      // not its start.
      if (a.agal == FieldType.CONTAINER_INDEX_1)
        ckhVar1.biba = a.bicg.biba;
      double num2 = a.bich.bibb;
      int num3 = 0;
      for (int index = 0; index < a.bibo; ++index)
      {
        bool flag1 = false;
        bool flag2 = false;
        double x1 = ckhVar1.biaz;
        // For this one font name, a zero width is replaced by a derived width. The new width is
        // written back into both agbo and agbp of the input run.
        if (a.bicd.bicv == "/HYGoThic-Medium" && a.agbo[index] == 0.0)
        {
          a.agbo[index] = a.bicd.bidl * a.bicb.agfu * (double) a.bicd.agku[0, 0];
          a.agbp[index] = a.agbo[index];
        }
        // num6 is the character's right edge using agbo, and num7 its right edge using agbp. Both
        // are scaled by bich.bibb.
        double num4 = a.agbo[index] * num2;
        double num5 = a.agbp[index] * num2;
        double num6 = x1 + num4;
        double num7 = x1 + num5;
        int num8 = 0;
        if (index >= startIndex && index < endIndex - 1)
        {
          // Offsets take priority. Boxes are consulted only when Offsets is empty.
          if (this.Offsets.Count > 0)
          {
            foreach (double num9 in this.Offsets)
            {
              // ComputeBounds subtracts aguk from x, so adding aguk here puts the boundary back in
              // the run's unshifted coordinates.
              double x2 = num9 + this.aguk;
              flag2 = x1 < x2 && x2 < num6;
              if (flag2)
              {
                // num8 = 1 keeps the current character in the left piece. That happens when the
                // boundary lies beyond the agbp edge, or when the character is a space.
                if (num7 < x2 && x2 < num6 || a.bibn[index] == ' ')
                {
                  num8 = 1;
                  break;
                }
                num8 = 0;
                break;
              }
              // Once a boundary lies right of the run's end x, no later entries are examined.
              if (x2 > a.bicg.biaz)
                break;
            }
          }
          else if (this.Boxes?.Count > 0)
          {
            foreach (DoubleRect box in this.Boxes)
            {
              // Tag is read as an object array with the colour at [1] and a segment at [2]. An
              // untagged box counts as white, and white never qualifies below.
              Color color = box.Tag != null ? (Color) ((object[]) box.Tag)[1] : Color.White;
              double num9 = box.Left + this.aguk;
              double num10 = box.Right + this.aguk;
              // A box qualifies only if every colour channel is below 255, its vertical overlap
              // with the run (afbb) exceeds 99, and its left or right edge lies strictly inside
              // the character.
              flag2 = color.R < 255 && color.G < 255 && color.B < 255 && (PdfHelpers.afbb(cgwOfFirstChar.Top, cgwOfFirstChar.Bottom, box.Top, box.Bottom, false) > 99 && (x1 < num9 && num9 < num6 || x1 < num10 && num10 < num6));
              if (flag2)
              {
                object[] tag = box.Tag as object[];
                if (tag != null && tag[2] is TextSegment segment && segment.bicc.afti.Count > 0)
                {
                  bool flag3 = false;
                  // The box's horizontal extent is combined with the run's vertical extent. If
                  // afbg against any path of the box's source segment is below 1.0, the box is
                  // disqualified.
                  RectangleF one = new RectangleF((float) num9, (float) cgwOfFirstChar.Top, (float) (num10 - num9), (float) (cgwOfFirstChar.Bottom - cgwOfFirstChar.Top));
                  foreach (GraphicsPath path in segment.bicc.afti)
                  {
                    RectangleF bounds = path.GetBounds();
                    if (PdfHelpers.afbg(one, bounds) < 1.0)
                    {
                      flag3 = true;
                      break;
                    }
                  }
                  if (flag3)
                    flag2 = false;
                }
              }
              if (flag2)
              {
                if (a.bibn[index] == ' ')
                {
                  num8 = 1;
                }
                else
                {
                  // A non-space character is kept on the left only if the edge lies past its first
                  // quarter. For example, with x1 = 100 and num4 = 8, the edge must be above 102
                  // and below 108.
                  if (x1 + num4 / 4.0 < num9 && num9 < num6 || x1 + num4 / 4.0 < num10 && num10 < num6)
                    num8 = 1;
                  else
                    num8 = 0;
                }
              }
              if (flag2)
                break;
              if (num9 > a.bicg.biaz)
                break;
            }
          }
        }
        // Cut example: for "ab cd" with a boundary inside the space at index 2, num8 = 1. The
        // piece gets start 0 and length 3, and num3 becomes 3.
        if (flag2 && !PdfHelpers.afdc(a.bibn, num3, index - num3 + num8))
        {
          // The piece spans from position to the current pen matrix, taken before this character
          // is advanced over.
          TextSegment part = a.agct();
          part.agcl(num3, index - num3 + num8);
          part.bich = position.afvd();
          part.bicg = ckhVar1.afvd();
          list.Add(part);
          flag1 = true;
          num3 = index + num8;
          // When num8 is 0, the current character opens the next piece, so the next start is its
          // left edge.
          if (num8 == 0)
            position = ckhVar1.afvd();
        }
        // With CompactSpacing and an agbq entry present, the advance is agbo minus agbq; otherwise
        // it is agbo alone.
        ckhVar1 = !this.CompactSpacing || a.agbq == null || index >= a.agbq.Count ? ckhVar1.afvf(a.agbo[index]) : ckhVar1.afvf(a.agbo[index] - a.agbq[index]);
        // When num8 is 1, the next piece starts after this character, so position is set after the
        // advance.
        if (flag1 && num8 == 1)
          position = ckhVar1.afvd();
      }
      // The remainder from num3 onward stays in the input run, which ends at the final pen
      // position.
      a.agcl(num3, a.bibo - num3);
      a.bich = position;
      a.bicg = ckhVar1.afvd();
      list.Add(a);
      return list;
    }
    return null;
  }

  /// <summary>
  /// Trims the text, passes it through afcq, and tests it against agry with affi.
  /// </summary>
  private bool MatchesBoldFont(string a)
  {
    a = a.Trim();
    a = PdfHelpers.afcq(a);
    return PdfHelpers.affi(a, this.agry);
  }

  /// <summary>
  /// Same normalisation as MatchesBoldFont, tested against italicFontPattern.
  /// </summary>
  private bool MatchesItalicFont(string a) {
    a = a.Trim();
    a = PdfHelpers.afcq(a);
    return PdfHelpers.affi(a, this.italicFontPattern);
  }

  /// <summary>
  /// a is both input and output: its runs are copied out, a is cleared, and results are appended
  /// back to it. TextContainerA is the current run and TextContainerB the pending run that merges
  /// grow. ckhVar1 holds the end matrix of the last accepted text.
  /// </summary>
  private List<TextSegment> MergeRuns(
    List<TextSegment> a,
    List<TextSegment> b,
    List<int> c,
    List<int> d,
    bool e)
  {
    List<TextSegment> ckoList1 = new List<TextSegment>();
    ckoList1.AddRange(a);
    a.Clear();
    TextSegment TextContainerA = null;
    TextSegment TextContainerB = null;
    bool flag1 = false;
    Matrix2 ckhVar1 = null;
    for (int index = 0; index < ckoList1.Count; ++index)
    {
      // When the previous current run survived and flag1 is not set, it becomes the pending run. A
      // run that was consumed, or an empty run that set flag1, leaves the pending run unchanged.
      if (!flag1 && TextContainerA != null)
      {
        ckhVar1 = TextContainerA.bicg.afvd();
        TextContainerB = TextContainerA;
      }
      flag1 = false;
      TextContainerA = ckoList1[index];
      TextContainerA.bicd.agko = this.CompactSpacing;
      if (this.agty)
      {
        // Runs whose bicb.agfo is 3.0 are dropped when agty is on.
        if (TextContainerA.bicb.agfo == 3.0)
        {
          TextContainerA = null;
          continue;
        }
        // A run with paths is dropped if afbg between its bounds and any path's bounds is below
        // 20.
        if (TextContainerA.bicc.afti.Count > 0)
        {
          bool flag2 = true;
          DoubleRect rect = this.GetBounds2(TextContainerA, false);
          foreach (GraphicsPath path in TextContainerA.bicc.afti)
          {
            RectangleF bounds = path.GetBounds();
            if (PdfHelpers.afbg(rect.AsRectangleF, bounds) < 20.0)
            {
              flag2 = false;
              break;
            }
          }
          if (!flag2)
          {
            TextContainerA = null;
            continue;
          }
        }
        if (b != null && d != null && c != null)
        {
          // pendingIndent is zeroed for the RenderPath calls below and restored afterwards.
          double num1 = this.pendingIndent;
          this.pendingIndent = 0.0;
          // c gives each run's key. The search in d yields the first index in b to scan, using the
          // insertion point when there is no exact match.
          int num2 = c[index];
          int index1 = d.BinarySearch(num2);
          if (index1 < 0)
            index1 = ~index1;
          // area starts at the run's start x, with y flipped as biev − biba. Only its top-left
          // point is tested.
          RectangleF area = new RectangleF((float) TextContainerA.bich.biaz, (float) (this.biev - TextContainerA.bich.biba), (float) (TextContainerA.bicg.biaz - TextContainerA.bich.biaz), (float) TextContainerA.bicb.agfv);
          for (int index2 = index1; index2 < b.Count; ++index2)
          {
            if (TextContainerA != null)
            {
              TextSegment TextContainerB1 = b[index2];
              if (TextContainerB1.bibz)
              {
                Graphics g = null;
                RectangleF[] rectangleFs = this.RenderPath(ref TextContainerB1, ref g, true, null);
                if (rectangleFs != null && rectangleFs.Length != 0)
                {
                  foreach (RectangleF rectangleF in rectangleFs)
                  {
                    // The run is dropped when a non-empty rectangle from a bibz candidate contains
                    // that point, the candidate carries AFQK or AFGX, and its colours, widths and
                    // aftk are not all the listed default values.
                    if (!rectangleF.IsEmpty && rectangleF.Contains(area.X, area.Y) && ((TextContainerB1.bibx & PdfHelpers.DrawFlags.AFQK) == PdfHelpers.DrawFlags.AFQK || (TextContainerB1.bibx & PdfHelpers.DrawFlags.AFGX) == PdfHelpers.DrawFlags.AFGX) && (!(TextContainerB1.bicc.aftp.Name == "ffffffff") || !TextContainerB1.bicc.aftw || !(TextContainerB1.bicc.aftq.Name == "ff000000") || TextContainerB1.bicc.biax != 1.0 || TextContainerB1.bicc.biaw != 1.0 || TextContainerB1.bicc.aftk != 0))
                    {
                      TextContainerA = null;
                      break;
                    }
                  }
                }
              }
            }
            else
              break;
          }
          this.pendingIndent = num1;
        }
        if (TextContainerA == null)
          continue;
      }
      // A run with bibo 0 that is not bici only moves ckhVar1 to its end. flag1 keeps the pending
      // run for the next iteration.
      if (TextContainerA.bibo == 0 && !TextContainerA.bici)
      {
        ckhVar1 = TextContainerA.bicg.afvd();
        TextContainerA = null;
        flag1 = true;
      }
      else
      {
        bool befi = TextContainerA.agdb(TextContainerB);
        bool flag3 = this.CanMerge(TextContainerB, TextContainerA);
        bool flag2 = this.MatchesBoldFont(TextContainerA.bibn);
        bool keep = TextContainerB != null && this.MatchesItalicFont(TextContainerB.bibn);
        // flag4 marks a mergeable pair where KeepShortWords is off and either the current run
        // matches bold or the pending run matches italic. When e is true, flag4 skips the early
        // split below.
        bool flag4 = flag3 && !this.KeepShortWords && (flag2 || keep);
        if (befi)
        {
          if (!this.agua & flag3)
          {
            double num1 = TextContainerA.agee();
            double num2 = TextContainerA.agec();
            double num3 = TextContainerB.agee();
            double num4 = TextContainerB.agec();
            // The space threshold num7 is the smaller of the scaled average heights and widths. A
            // zero height or a non-positive width becomes MaxValue, so it never limits. For
            // example, heights 10 and 12 at heightScale 0.5 give 5.5, and widths 6 and 8 at
            // widthScale 1 give 7, so num7 = 5.5.
            double num5 = (num2 + num4) / 2.0 * this.heightScale;
            double num6 = (num1 + num3) / 2.0 * this.widthScale;
            if (num5 == 0.0)
              num5 = double.MaxValue;
            if (num5 < 0.0)
              num5 = -1.0 * num5;
            if (num6 <= 0.0)
              num6 = double.MaxValue;
            double num7 = Math.Min(num5, num6);
            // num8 is the gap from the last accepted end. For bibu or bibt runs it is the
            // difference of the start x values. Equal bibr is subtracted from both gaps.
            double num8 = TextContainerA.bich.afuw(ckhVar1);
            if (TextContainerA.bibu || TextContainerA.bibt)
              num8 = TextContainerA.bich.biaz - TextContainerB.bich.biaz;
            if (TextContainerA.bibr == TextContainerB.bibr)
              num8 -= TextContainerA.bibr;
            double num9 = TextContainerA.bich.afuw(TextContainerB.bicg);
            if (TextContainerA.bibr == TextContainerB.bibr)
              num9 -= TextContainerA.bibr;
            double num10 = Math.Abs(num1 * this.agut);
            // afae compares the gap against |num1 × agut| with a tolerance of agrp percent.
            CompareResult result = PdfHelpers.afae(num8, num10, this.agrp * 0.01);
            if (!e || e && !flag4)
            {
              // On AGABP the pending run is emitted as finished, and the current run becomes the
              // new pending run.
              if (!PdfHelpers.afde(TextContainerA.bibn) && result == CompareResult.AGABP || result == CompareResult.AGABP)
              {
                a.Add(TextContainerB);
                TextContainerB = TextContainerA;
                continue;
              }
            }
            // A gap that is not negative means plain appending.
            if (num8 >= 0.0 || num9 > 0.0)
            {
              if (!PdfHelpers.afbw(TextContainerB.bibp, ' ') && !TextContainerA.bibs)
              {
                double num11 = num7;
                int num12 = 0;
                // One space is inserted when the larger gap, rounded to two places and multiplied
                // by about 1.05, reaches the rounded threshold. For example, 5.3 × 1.05 ≈ 5.565,
                // which is at least 5.5. Since num12 is at most 1, the loop runs once and stores
                // num8 / bich.bibb as the space's width.
                if (1.0499999523162842 * Math.Round(Math.Max(num8, num9), 2, MidpointRounding.AwayFromZero) >= Math.Round(num11, 2, MidpointRounding.AwayFromZero))
                  num12 = 1;
                if (num12 > 0)
                {
                  int num13 = 0;
                  List<double> doubleList = new List<double>();
                  double num14 = 0.0;
                  for (int index2 = 0; index2 < num12; ++index2)
                  {
                    if (index2 - 1 == num12 || num12 == 1 && index2 == 0)
                    {
                      ++num13;
                      doubleList.Add((num8 - num14) / TextContainerA.bich.bibb);
                    }
                    else
                    {
                      num14 += num11;
                      ++num13;
                      doubleList.Add(num11 / TextContainerA.bich.bibb);
                    }
                  }
                  TextContainerB.agci(new string(' ', num13));
                  TextContainerB.agbo.AddRange(doubleList);
                }
              }
              TextContainerB.agci(TextContainerA.bibn);
              TextContainerB.agbo.AddRange(TextContainerA.agbo);
              // bibl is appended only when CompactSpacing is off and the two lists are different
              // objects.
              if (!this.CompactSpacing && TextContainerB.bibl != TextContainerA.bibl)
                TextContainerB.bibl.AddRange(TextContainerA.bibl);
              // The merged run takes the current run's end matrix but keeps its own biba.
              double bida = TextContainerB.bicg.biba;
              TextContainerB.bicg = TextContainerA.bicg.afvd();
              TextContainerB.bicg.biba = bida;
              ckhVar1 = TextContainerB.bicg.afvd();
              TextContainerA = null;
            }
            else if (num8 < 0.0)
            {
              if (TextContainerA.agff(TextContainerB))
              {
                a.Add(TextContainerB);
              }
              else if (TextContainerA.bibo == 0)
              {
                flag1 = true;
                TextContainerA = null;
              }
              else if (this.ForceRefresh || TextContainerB.agbo.Count > 0 && -1.0 * num8 < Math.Abs(TextContainerB.agbo[TextContainerB.agbo.Count - 1]) * TextContainerB.bicb.agfu * TextContainerB.bich.bibb)
              {
                // In this case both runs are emitted, current before pending, and both are cleared
                // so the next run starts fresh.
                if (TextContainerA.agfg(TextContainerB) && !PdfHelpers.afde(TextContainerB.bibn))
                {
                  a.Add(TextContainerA);
                  a.Add(TextContainerB);
                  TextContainerA = null;
                  TextContainerB = null;
                }
                else
                {
                  TextContainerB.agbo.AddRange(TextContainerA.agbo);
                  TextContainerB.agci(TextContainerA.bibn);
                  TextContainerB.bibl.AddRange(TextContainerA.bibl);
                  double bida = TextContainerB.bicg.biba;
                  TextContainerB.bicg = TextContainerA.bicg.afvd();
                  TextContainerB.bicg.biba = bida;
                  ckhVar1 = TextContainerB.bicg.afvd();
                  TextContainerA = null;
                }
              }
              else
              {
                Matrix2 col = TextContainerB.bich.afvd();
                int num11 = 0;
                // Walks the pending run's widths until the remaining offset is at most half the
                // current character's width. num11 is where the overlay starts.
                double x = TextContainerA.bich.afuw(TextContainerB.bich) + TextContainerB.agdy() - TextContainerA.agdy();
                if (TextContainerB.agbo.Count > 0)
                {
                  while (x > 0.0 && x > Math.Abs(TextContainerB.agbo[num11]) * TextContainerB.bich.bibb * 0.5)
                  {
                    col = col.afvf(TextContainerB.bibr + Math.Abs(TextContainerB.agbo[num11]));
                    ++num11;
                    x = TextContainerA.bich.afuw(col);
                    if (num11 == TextContainerB.agbo.Count)
                      break;
                  }
                }
                if (num11 < TextContainerB.agbo.Count)
                {
                  // Overlays the current run's non-space characters onto the pending run from
                  // num11, extending it with spaces past its end. For example, "abcd" with "xyz"
                  // at index 2 becomes "abxyz".
                  for (int index2 = 0; index2 < TextContainerA.agbo.Count; ++index2)
                  {
                    if (num11 + index2 >= TextContainerB.agbo.Count)
                    {
                      TextContainerB.agbo.Add(TextContainerA.agbo[index2]);
                      TextContainerB.agci(" ");
                    }
                    if (TextContainerA.bibp[index2] != ' ')
                    {
                      TextContainerB.agbo[num11 + index2] = TextContainerA.agbo[index2];
                      char[] charArray = TextContainerB.bibn.ToCharArray();
                      charArray[num11 + index2] = TextContainerA.bibn[index2];
                      TextContainerB.bibn = new string(charArray);
                    }
                  }
                  num11 += TextContainerA.agbo.Count;
                  // When afdd holds, the end matrix is stepped back over each entry from num11 on,
                  // using its agcq value plus bibr, and then agcl(0, num11) is called.
                  if (PdfHelpers.afdd(TextContainerB.bibn, num11))
                  {
                    for (int index2 = TextContainerB.agbo.Count - 1; index2 >= num11; --index2)
                    {
                      TextContainerB.bicg = TextContainerB.bicg.afvf(TextContainerB.bibr + -1.0 * TextContainerB.agcq(index2));
                    }
                    TextContainerB.agcl(0, num11);
                    ckhVar1 = TextContainerB.bicg.afvd();
                  }
                }
                else
                {
                  // When the overlay start lies past the pending run's end, the current run is
                  // appended as is, including agbq.
                  TextContainerB.agci(TextContainerA.bibn);
                  TextContainerB.agbo.AddRange(TextContainerA.agbo);
                  TextContainerB.agbq.AddRange(TextContainerA.agbq);
                  TextContainerB.bibl.AddRange(TextContainerA.bibl);
                }
                if (TextContainerA.agfe(TextContainerB))
                {
                  TextContainerB.bicg = TextContainerA.bicg.afvd();
                  ckhVar1 = TextContainerB.bicg.afvd();
                }
                // After overlaying, the current run is still emitted as its own run.
                a.Add(TextContainerA);
                TextContainerA = null;
              }
            }
          }
          else if (TextContainerB != null)
            a.Add(TextContainerB);
        }
        else if (TextContainerB != null)
          a.Add(TextContainerB);
      }
    }
    // A lone surviving run with no previous run is emitted. Otherwise the final pending run is
    // added.
    if (TextContainerB == null && TextContainerA != null)
      a.Add(TextContainerA);
    else if (TextContainerB != null && TextContainerA != null)
      a.Add(TextContainerA);
    else if (TextContainerB != null)
      a.Add(TextContainerB);
    // The returned list is the same object that was passed in as a.
    return a;
  }

  /// <summary>
  /// a is the previous run and may be null. A null a fails the first test.
  /// </summary>
  private bool CanMerge(TextSegment a, TextSegment b)
  {
    // Each enabled option adds one more test. Once flag3 is false it stays false. SkipMarked lets
    // bici runs merge.
    bool flag1 = this.SkipMarked;
    bool flag3 = a != null && (flag1 || !b.bici && !a.bici);
    if (flag3 && a.bibw != b.bibw)
      flag3 = false;
    // The agft values must be equal to within Double.Epsilon.
    if (flag3 && Math.Abs(a.bicb.agft - b.bicb.agft) > Double.Epsilon)
      flag3 = false;
    if (flag3 && this.AllowPartialWords && !b.agev(a))
      flag3 = false;
    if (flag3 && this.agux && !b.aget(a))
      flag3 = false;
    if (flag3 && this.aguy && !b.agew(a))
      flag3 = false;
    if (flag3 && this.aguz && !b.agey(a))
      flag3 = false;
    if (flag3 && this.TrimLeading && a.bice != b.bice)
      flag3 = false;
    if (flag3 && this.agtr && a.bicf != b.bicf)
      flag3 = false;
    // ForceSplit is consulted only under forceSplit or one of the listed Clustering modes.
    if (flag3 && (this.forceSplit || this.Clustering == BreakMode.RTOL_ABSOLUTE_PAGE_LEFT_RIGHT_FIXED_BACKGROUND_RIGHT || this.Clustering == BreakMode.RTOL_FIXED_PAGE_LEFT_RIGHT_FIXED_BACKGROUND_RIGHT || this.Clustering == 0) && this.ForceSplit(a, b))
      flag3 = false;
    return flag3;
  }

  private bool ForceSplit(TextSegment a, TextSegment b)
  {
    return false;
  }

  private void ApplyLayoutFlags(TextSegment a, bool b, bool c)
  {
  }

  public string GetFontName(RenderCellInfo a)
  {
    return this.ResolveFontName(a.Source.bicd);
  }

  public int GetFontSize(RenderCellInfo a)
  {
    return this.ahde(a.Source);
  }

  public FontStyle GetFontStyle(RenderCellInfo a)
  {
    return this.ahdf(a.Source);
  }

  public float GetLeading(RenderCellInfo a)
  {
    // Only CONTAINER_INDEX_1 sources report agbl; all other sources report 0.
    return a.Source.agal == FieldType.CONTAINER_INDEX_1 ? a.Source.agbl : 0.0f;
  }

  /// <summary>
  /// With aguc set, markup is inserted at index 0 of bibp. One MinValue entry per markup character
  /// is added to agbo so each position still has a width; ComputeBounds skips those entries. For
  /// example, "&lt;b&gt;" adds 3 entries. Every call inserts again.
  /// </summary>
  private RenderCellInfo BuildFragment(TextSegment a)
  {
    double x = 0.0;
    double y = 0.0;
    this.ahdb(a.bicg, a, a.bich, out x, out y);
    if (this.aguc)
    {
      string str = "";
      // agub picks a SPAN style tag with uppercase inner tags; otherwise a font tag with lowercase
      // inner tags is used.
      if (this.agub)
      {
        str = "<SPAN style=\"" + this.ahdc(a) + this.ahdt(a) + this.FontFamilyStyle(a.bicd) + "\">";
        if (a.bicd.bidi)
          str += "<I>";
        if (a.bicd.bidh)
          str += "<B>";
        if (a.bice)
          str += "<U>";
        if (a.bicf)
          str += "<S>";
      }
      else
      {
        str = "<font face=\"" + this.ResolveFontName(a.bicd) + "\" color=\"" + this.ahdg(a) + "\" size=\"" + this.ahdd(a).ToString() + "pt\">";
        if (a.bicd.bidi)
          str += "<i>";
        if (a.bicd.bidh)
          str += "<b>";
        if (a.bice)
          str += "<u>";
        if (a.bicf)
          str += "<s>";
      }
      for (int index = 0; index < str.Length; ++index)
        a.agbo.Insert(0, double.MinValue);
      a.bibp.Insert(0, str);
    }
    DoubleRect cgwOfFirstChar = this.GetBounds2(a, false);
    DoubleRect cgwOfLastChar = this.GetBounds2(a, true);
    return new RenderCellInfo(a, cgwOfFirstChar, cgwOfLastChar);
  }

  /// <summary>
  /// There are three cases. bibz runs use the union (affq) of their rendered rectangles. biby runs
  /// use ahdk on the start matrix. All others use ComputeBounds over the whole run. Only the last
  /// case reads last.
  /// </summary>
  private DoubleRect GetBounds2(TextSegment a, bool last)
  {
    if (!a.bibz)
    {
      if (!a.biby)
        return this.ComputeBounds(a, last, -1, -1);
      double[] bounds = new double[4];
      this.ahdk(a.bich, out bounds[0], out bounds[1], out bounds[2], out bounds[3], false);
      return new DoubleRect(bounds)
      {
        afip = a
      };
    }
    Graphics g = null;
    RectangleF[] rectangleFs = this.RenderPath(ref a, ref g, true, null);
    if (rectangleFs.Length == 0)
      return null;
    DoubleRect rect = PdfHelpers.affq(rectangleFs);
    rect.afip = a;
    return rect;
  }

  /// <summary>
  /// startIndex −1 means the whole run from bich to bicg. Otherwise the start is stepped over
  /// startIndex entries by |width| + bibr, and the end is stepped over length more entries.
  /// </summary>
  private DoubleRect ComputeBounds(TextSegment a, bool last, int startIndex, int length) {
    DoubleRect cgwOfFirstChar1 = new DoubleRect();
    cgwOfFirstChar1.afip = a;
    Matrix2 position = null;
    if (startIndex > -1)
    {
      position = a.bich.afvd();
      for (int i = 0; i < startIndex; ++i)
      {
        double x = a.agbo[i] == double.MinValue ? double.MinValue : Math.Abs(a.agbo[i]) + (double) a.bibr;
        // Markup entries keep MinValue, so they are skipped.
        if (x != double.MinValue)
          position = position.afvf(x);
      }
    }
    else
      position = a.bich;
    Matrix2 ckhVar1 = null;
    if (startIndex > -1)
    {
      ckhVar1 = position.afvd();
      for (int index1 = startIndex; index1 < startIndex + length; ++index1)
      {
        double x = a.agbo[index1] + (double) a.bibr;
        if (x != double.MinValue)
          ckhVar1 = ckhVar1.afvf(x);
      }
    }
    else
      ckhVar1 = a.bicg;
    if (a.agal == FieldType.CONTAINER_INDEX_1)
      ckhVar1.biba = a.bicg.biba;
    if (last)
    {
      // With last set, the rectangle is returned in unflipped coordinates, with Top as the larger
      // y.
      cgwOfFirstChar1 = new DoubleRect(Math.Min(position.biaz, ckhVar1.biaz), Math.Max(position.biba, ckhVar1.biba), Math.Max(position.biaz, ckhVar1.biaz), Math.Min(position.biba, ckhVar1.biba));
      cgwOfFirstChar1.afip = a;
      if (a.agal != FieldType.CONTAINER_INDEX_1 && startIndex == -1)
        cgwOfFirstChar1.Top += a.agep();
      return cgwOfFirstChar1;
    }
    // Page coordinates: x − aguk and y = biev − (y − agul). For example, biev 800, agul 0 and y
    // values 700 and 710 give top 90 and bottom 100.
    cgwOfFirstChar1 = new DoubleRect(Math.Min(position.biaz, ckhVar1.biaz) - this.aguk, this.biev - (Math.Max(position.biba, ckhVar1.biba) - this.agul), Math.Max(position.biaz, ckhVar1.biaz) - this.aguk, this.biev - (Math.Min(position.biba, ckhVar1.biba) - this.agul));
    cgwOfFirstChar1.afip = a;
    if (a.agal != FieldType.CONTAINER_INDEX_1)
    {
      // agep widens the left side for bibu runs, the right side for bibt runs, and otherwise
      // raises the top.
      double ex = a.agep();
      if (a.bibu)
        cgwOfFirstChar1.Left -= ex;
      else if (a.bibt)
        cgwOfFirstChar1.Right += ex;
      else if (a.agal != FieldType.CONTAINER_INDEX_1)
        cgwOfFirstChar1.Top -= ex;
    }
    // With agua set, x values are scaled by ScaleX and y values by agwe.
    if (this.agua)
    {
      cgwOfFirstChar1.Right *= this.ScaleX;
      cgwOfFirstChar1.Left *= this.ScaleX;
      cgwOfFirstChar1.Bottom *= this.agwe;
      cgwOfFirstChar1.Top *= this.agwe;
    }
    return cgwOfFirstChar1;
  }

  public List<RenderCellInfo> GetFragments(bool a)
  {
    return this.EnsureFragments(a, true);
  }

  public List<RenderCellInfo> EnsureFragments(bool a, bool b)
  {
    // Items is built only when null. Later calls return the cached list whatever a and b are.
    if (this.Items == null)
    {
      this.ahas(a, true, b);
      this.RefreshFragments(a);
    }
    return this.Items;
  }

  public void ResetFragments()
  {
    // The list is cleared before being dropped, so callers still holding it see it empty.
    if (this.Items != null)
      this.Items.Clear();
    this.Items = null;
  }

  protected void RefreshFragments(bool a)
  {
    this.ahcc(a, false);
  }
}
