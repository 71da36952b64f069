/*
 * Registers add-in spreadsheet functions and implements three of them. The static constructor
 * fills three sorted name-to-Hook tables and links two of them to ushort codes. One function finds
 * a rate at which dated cash flows net to zero: it brackets a sign change of NetPresentValue and
 * then bisects it. The values and dates come from CollectValues and CollectDates, which walk cells
 * in the same row-major order so that each flow pairs with its date by index. The other functions
 * return a fallback for error results or count positions in equally sized ranges that meet every
 * criterion.
 */
using System;
using System.Collections;

internal partial class FunctionRegistry
{
  public static SortedList PrimaryFunctions;
  public static SortedList SecondaryFunctions;
  public static SortedList TertiaryFunctions;
  /// <summary>
  /// Holds only the Secondary and Tertiary tables, under codes 0x7 and 0x31; PrimaryFunctions has
  /// no code entry.
  /// </summary>
  public static Hashtable FunctionTablesByCode;

  /// <summary>
  /// SortedList.Add throws on a duplicate key, so each name may appear only once per table. A null
  /// value registers a name that has no Hook.
  /// </summary>
  static FunctionRegistry()
  {
    PrimaryFunctions = new SortedList();
    SecondaryFunctions = new SortedList();
    TertiaryFunctions = new SortedList();
    FunctionTablesByCode = new Hashtable();
    // Three add-in functions below have no body in the first commit and their names are hidden: they
    // are registered with no hook, like the unsupported entries of BuiltInFunctions.Entries, so a
    // formula still parses them and evaluating one reports the function as not supported.
    PrimaryFunctions.Add(ResourceStrings.DecodeString("\u0e7d\u0e7c\u0e7b\u0e7b\u0e78\u0e7c\u0e7c\u0e7b\u0e7d\u0e7d\u0e7c\u0e7d\u0e78\u0e7c\u0e7d\u0e7c\u0e7c\u0e7b\u0e7d\u0e7c\u0e7c\u0e7b", 59204), null);
    SecondaryFunctions.Add(ResourceStrings.DecodeString("\u0eec\u0eed\u0eea\u0eeb\u0eec\u0eee\u0eed\u0eec\u0eea\u0eeb\u0eee\u0eee\u0eed\u0eea\u0eec", 60345), null);
    TertiaryFunctions.Add(ResourceStrings.DecodeString("\u0edb\u0edc\u0eda\u0eda", 62858), null);
    // The same ComputeXirr hook is registered under a separate name in each of the three tables.
    // The entries at 33 to 35 do the same for ReturnIfError.
    PrimaryFunctions.Add(ResourceStrings.DecodeString("\u0e89\u0e8a\u0e8a\u0e8b\u0e89\u0e89\u0e88\u0e89\u0e89\u0e88\u0e8a\u0e8a\u0e88\u0e8b\u0e8a", 62316), new Hook(ComputeXirr));
    SecondaryFunctions.Add(ResourceStrings.DecodeString("\u0ef1", 61356), new Hook(ComputeXirr));
    TertiaryFunctions.Add(ResourceStrings.DecodeString("\u0ee6\u0ee5\u0ee5\u0ee5", 61617), new Hook(ComputeXirr));
    PrimaryFunctions.Add(ResourceStrings.DecodeString("\u0eee\u0eef\u0eed\u0eec\u0ef2\u0eed\u0eef\u0eed\u0eec", 60231), null);
    SecondaryFunctions.Add(ResourceStrings.DecodeString("\u0ea7\u0ea6\u0ea5\u0ea6\u0ea7\u0ea6\u0ea4\u0ea5\u0ea6", 60751), null);
    TertiaryFunctions.Add(ResourceStrings.DecodeString("\u0eb0\u0eaf\u0eaf\u0eab", 63541), null);
    PrimaryFunctions.Add(ResourceStrings.DecodeString("\u0ecd\u0eca\u0ec8", 62158), null);
    SecondaryFunctions.Add(ResourceStrings.DecodeString("\u0ec2\u0ec5\u0ec3\u0ec7\u0ec1\u0ec5\u0ec1\u0ec3\u0ec1\u0ec2", 60457), null);
    TertiaryFunctions.Add(ResourceStrings.DecodeString("\u0ec5\u0ec1\u0ec2", 61496), null);
    PrimaryFunctions.Add(ResourceStrings.DecodeString("\u0e6a\u0e68\u0e6e\u0e6b\u0e6d", 58777), new Hook(ReturnIfError));
    SecondaryFunctions.Add(ResourceStrings.DecodeString("\u0e80\u0e82\u0e82\u0e80\u0e85\u0e80\u0e83\u0e80\u0e80", 58590), new Hook(ReturnIfError));
    TertiaryFunctions.Add(ResourceStrings.DecodeString("\u0e8e\u0e89\u0e88\u0e89\u0e8b", 63207), new Hook(ReturnIfError));
    // CountCellsMatchingCriteria is registered only in PrimaryFunctions.
    PrimaryFunctions.Add(ResourceStrings.DecodeString("\u0ef8\u0ef2\u0ef6\u0ef6\u0ee7\u0ef9\u0eec", 62894), new Hook(CountCellsMatchingCriteria));
    FunctionTablesByCode.Add((ushort)0x7, SecondaryFunctions);
    FunctionTablesByCode.Add((ushort)0x31, TertiaryFunctions);
  }
  /// <summary>
  /// Returns a double[] or a FormulaError. For an area or a multi-area reference, it keeps only the
  /// cells TryGetDouble accepts and skips the others. For an array constant, every element must be
  /// numeric, otherwise the result is #VALUE. Any other argument gives #NUM.
  /// </summary>
  private static object CollectValues(object a)
  {
    DoubleBuffer b = new DoubleBuffer();
    double c = double.NaN;
    if (a is AreaToken)
    {
      AreaToken d = (AreaToken)a;
      // Row and column bounds are inclusive. Values are added row by row, which is the same order
      // CollectDates uses.
      for (int o = (int)d.RowFirst; o <= (long)(ulong)d.RowLast; o++)
      {
        for (int p = (int)d.ColumnFirst; p <= (long)(ulong)d.ColumnLast; p++)
        {
          if (BuiltInFunctions.TryGetDouble(d.SourceSheet[o, p], out c))
          {
            b.Add(c);
          }
        }
      }
    }
    else if (a is AreaReferenceToken)
    {
      AreaReferenceToken f = (AreaReferenceToken)a;
      // Each part is walked over the same row and column bounds, and the parts are added in array
      // order.
      for (int i = 0; i < f.Parts.Length; i++)
      {
        for (int j = (int)f.RowFirst; j <= (long)(ulong)f.RowLast; j++)
        {
          for (int k = (int)f.ColumnFirst; k <= (long)(ulong)f.ColumnLast; k++)
          {
            if (BuiltInFunctions.TryGetDouble(f.Parts[i][j, k], out c))
            {
              b.Add(c);
            }
          }
        }
      }
    }
    else
    {
      if (!(a is ArrayConstantToken))
      {
        return FormulaError.Number;
      }
      object[,] l = (object[,])((ArrayConstantToken)a).GetValue();
      for (int m = 0; m < l.GetLength(0); m++)
      {
        for (int n = 0; n < l.GetLength(1); n++)
        {
          if (SpreadsheetConversions.IsNumeric(l[m, n]))
          {
            b.Add(Convert.ToDouble(l[m, n]));
          }
          else
          {
            return FormulaError.Value;
          }
        }
      }
    }
    return b.ToArray();
  }
  /// <summary>
  /// Follows CollectValues, but also turns label cells that parse as dates into OLE Automation day
  /// numbers. It does not accept array constants.
  /// </summary>
  private static object CollectDates(object a)
  {
    DoubleBuffer b = new DoubleBuffer();
    double c = double.NaN;
    if (a is AreaToken)
    {
      AreaToken e = (AreaToken)a;
      for (int m = (int)e.RowFirst; m <= (long)(ulong)e.RowLast; m++)
      {
        for (int n = (int)e.ColumnFirst; n <= (long)(ulong)e.ColumnLast; n++)
        {
          if (BuiltInFunctions.TryGetDouble(e.SourceSheet[m, n], out c))
          {
            b.Add(c);
          }
          // Plain and shared-string labels are also tried as date text, so text dates count as day
          // numbers.
          if (e.SourceSheet[m, n].Kind == CellKind.Label || e.SourceSheet[m, n].Kind == CellKind.LabelSst)
          {
            DateTime o = default(DateTime);
            if (BuiltInFunctions.TryParseDate(Convert.ToString(e.SourceSheet[m, n].Value), out o))
            {
              b.Add(o.ToOADate());
            }
          }
        }
      }
    }
    else if (a is AreaReferenceToken)
    {
      AreaReferenceToken f = (AreaReferenceToken)a;
      for (int i = 0; i < f.Parts.Length; i++)
      {
        for (int j = (int)f.RowFirst; j <= (long)(ulong)f.RowLast; j++)
        {
          for (int k = (int)f.ColumnFirst; k <= (long)(ulong)f.ColumnLast; k++)
          {
            if (BuiltInFunctions.TryGetDouble(f.Parts[i][j, k], out c))
            {
              b.Add(c);
            }
            if (f.Parts[i][j, k].Kind == CellKind.Label || f.Parts[i][j, k].Kind == CellKind.LabelSst)
            {
              DateTime l = default(DateTime);
              if (BuiltInFunctions.TryParseDate(Convert.ToString(f.Parts[i][j, k].Value), out l))
              {
                b.Add(l.ToOADate());
              }
            }
          }
        }
      }
    }
    else
    {
      return FormulaError.Number;
    }
    return b.ToArray();
  }
  /// <summary>
  /// The first flow is not discounted. Each later flow is divided by (1+c) raised to its day offset
  /// from b[0] over 365. Example: flows {-100, 110} on days {0, 365} at c=0.1 give -100 + 110/1.1 =
  /// 0. The array a must be non-empty and b at least as long as a.
  /// </summary>
  internal static double NetPresentValue(double[] a, double[] b, double c)
  {
    double d = c;
    double e = -1;
    // A rate at or below -1 is clamped just above -1 so the base of Math.Pow stays positive, since
    // a negative base with a fractional exponent gives NaN.
    if (d <= e)
    {
      double f = -0.99999999;
      c = f;
    }
    double h = a[0];
    for (int i = 1; i < a.Length; i = i + 1)
    {
      h = h + a[i] / Math.Pow(1 + c, (b[i] - b[0]) / 365);
    }
    return h;
  }
  /// <summary>
  /// a[0] holds the cash flows and a[1] their dates; an optional a[2] is the starting guess. An
  /// error from collecting either list is passed back to the caller, and lists of unequal length
  /// give #NUM.
  /// </summary>
  public static object ComputeXirr(object[] a, Cell b)
  {
    int c = a.Length;
    int d = 2;
    if (c < d)
    {
      throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text01);
    }
    // Caps both the widening loop and the bisection loop.
    int h = 100;
    double[] i;
    double[] k;
    double l;
    object m = CollectValues(a[0]);
    if (!(m is double[]))
    {
      if (m is FormulaError)
      {
        return m;
      }
      return FormulaError.Number;
    }
    else
    {
      i = (double[])m;
    }
    m = CollectDates(a[1]);
    if (!(m is double[]))
    {
      if (m is FormulaError)
      {
        return m;
      }
      return FormulaError.Number;
    }
    else
    {
      k = (double[])m;
    }
    if (i.Length != k.Length)
    {
      return FormulaError.Number;
    }
    if (a.Length > 2)
    {
      m = BuiltInFunctions.ConvertToNumber(a[2], b);
      if (!(m is double))
      {
        if (m is FormulaError)
        {
          return m;
        }
        return FormulaError.Number;
      }
      else
      {
        l = (double)m;
      }
    }
    else
    {
      // Default guess when no third argument is given.
      l = 0.1;
    }
    // The first bracket is guess ± 0.5. With the default guess this is [-0.4, 0.6]. For flows
    // {-100, 110} one year apart, the NPVs there are about 83.3 and -31.25, which already differ
    // in sign.
    double n = 0.5;
    double o = l - n;
    double p = l + n;
    double q = 0;
    double r = 0;
    double s = 0;
    double t = 0;
    int u = 0;
    r = NetPresentValue(i, k, o);
    s = NetPresentValue(i, k, p);
    // Widens each end by another 0.5 until the NPVs at the ends differ in sign. Once the counter
    // passes the cap, the method throws with both bounds in the message.
    while (r * s > 0 && u++ <= h)
    {
      o = o - n;
      p = p + n;
      r = NetPresentValue(i, k, o);
      s = NetPresentValue(i, k, p);
    }
    if (u > h)
    {
      throw new Bytescout.Spreadsheet.BuiltInFuncException(o.ToString() + ResourceStrings.DecodeString("\u0ec7\u0ec8\u0ec9\u0eca\u0ec3\u0ec4\u0ec3\u0ec5\u0ec6\u0eca", 58664) + p.ToString() + ResourceStrings.DecodeString("\u0eaf\u0eac\u0eb1\u0eae\u0eb1\u0ead\u0eb1\u0eaf\u0eaf", 60090));
    }
    u = 0;
    do
    {
      if (r == 0 && s == 0)
      {
        return new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.DecodeString("\u0eb8\u0eb6\u0eb7\u0eb1", 58921));
      }
      // Bisection needs the endpoints to keep opposite signs.
      if (r * s > 0)
      {
        throw new Bytescout.Spreadsheet.BuiltInFuncException(o.ToString() + ResourceStrings.DecodeString("\u0ec7\u0ec8\u0ec9\u0eca\u0ec3\u0ec4\u0ec3\u0ec5\u0ec6\u0eca", 58664) + p.ToString() + ResourceStrings.DecodeString("\u0eaf\u0eac\u0eb1\u0eae\u0eb1\u0ead\u0eb1\u0eaf\u0eaf", 60090));
      }
      q = (o + p) / 2;
      t = NetPresentValue(i, k, q);
      // If the midpoint's NPV differs in sign from the low end, the root lies in the lower half
      // and the upper end moves. Otherwise the low end moves, which also covers an exact zero.
      if (t * r < 0)
      {
        p = q;
        s = t;
      }
      else
      {
        o = q;
        r = t;
      }
    }
    while (Math.Abs(o - p) / 2 > 0.00000001 && t != 0 && u++ <= h);
    // The result is the last midpoint.
    return q;
  }
  /// <summary>
  /// Takes exactly two arguments. A BaseRecord first argument is unwrapped through GetValue. The
  /// second argument is returned as given, without unwrapping, when the first is a FormulaError or
  /// an infinite double. NaN is not treated as an error here.
  /// </summary>
  public static object ReturnIfError(object[] a, Cell b)
  {
    int c = a.Length;
    int d = 2;
    if (c != d)
    {
      throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(StringTable.Text03, 0x2));
    }
    object objA = a[0];
    if ((a[0] as BaseRecord) != null)
    {
      objA = ((BaseRecord)a[0]).GetValue();
    }
    object objB = objA;
    if (objB is FormulaError || objB is double && double.IsInfinity((double)objB))
    {
      return a[1];
    }
    return objB;
  }
  /// <summary>
  /// Arguments come in (range, criterion) pairs: at least 2 and an even count, up to 254 (127
  /// pairs). Each range must match the first range's dimensions, otherwise the result is #VALUE. A
  /// position counts only if every pair's mask is true there, and the count is returned as a
  /// double.
  /// </summary>
  public static object CountCellsMatchingAll(object[] a, Cell b)
  {
    int objB = a.Length;
    int c = 2;
    if (objB >= c)
    {
      if (a.Length % 0x2 != 0)
      {
        throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.DecodeString("", 61276));
      }
      if (a.Length <= 0xfe)
      {
        int d = a.Length / 2;
        object[] f = new object[d];
        // The first range is read here only to fix the dimensions; it is read again for k=0.
        object[,] g = BuiltInFunctions.GetRangeValues(a[0]);
        int h = g.GetLength(0);
        int i = g.GetLength(1);
        for (int k = 0; k < d; k++)
        {
          object value;
          // The string and the out value from ParseCriteria are both passed to MatchesCriteria for
          // every cell of this range.
          string l = BuiltInFunctions.ParseCriteria(BuiltInFunctions.GetScalarValue(a[(k * 2) + 1]), out value);
          g = BuiltInFunctions.GetRangeValues(a[k * 2]);
          if (h != g.GetLength(0) || i != g.GetLength(1))
          {
            return FormulaError.Value;
          }
          bool[,] m = new bool[h, i];
          for (int n = 0; n < h; n++)
          {
            for (int o = 0; o < i; o++)
            {
              // An empty (null) cell never matches, whatever the criterion.
              if (g[n, o] == null)
              {
                m[n, o] = false;
              }
              else
              {
                m[n, o] = BuiltInFunctions.MatchesCriteria(g[n, o], value, l);
              }
            }
          }
          f[k] = m;
        }
        uint p = 0;
        for (int q = 0; q < h; q++)
        {
          for (int r = 0; r < i; r++)
          {
            bool s = true;
            for (int t = 0; t < d; t++)
            {
              if (!((bool[,])f[t])[q, r])
              {
                s = false;
                break;
              }
            }
            if (s)
            {
              p++;
            }
          }
        }
        return Convert.ToDouble(p);
      }
      else
      {
        throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text02);
      }
    }
    else
    {
      throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text01);
    }
  }
  /// <summary>
  /// Applies the same argument rules as CountCellsMatchingAll. It stores each range and its parsed
  /// criterion first, then tests each position pair by pair, stopping at the first pair that fails.
  /// Later criteria are not evaluated for that position. With six arguments, d is 3.
  /// </summary>
  public static object CountCellsMatchingCriteria(object[] a, Cell b)
  {
    int objB = a.Length;
    int c = 2;
    if (objB >= c)
    {
      if (a.Length % 0x2 != 0)
      {
        throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.DecodeString("", 58251));
      }
      if (a.Length <= 0xfe)
      {
        int d = a.Length / 2;
        object[] f = new object[d];
        string[] g = new string[d];
        object[] h = new object[d];
        object[,] i = BuiltInFunctions.GetRangeValues(a[0]);
        int k = i.GetLength(0);
        int l = i.GetLength(1);
        for (int m = 0; m < d; m++)
        {
          object q = BuiltInFunctions.GetScalarValue(a[(m * 2) + 1]);
          object p;
          g[m] = BuiltInFunctions.ParseCriteria(q, out p);
          h[m] = p;
          i = BuiltInFunctions.GetRangeValues(a[m * 2]);
          // A size mismatch is returned as #VALUE rather than thrown.
          if (k != i.GetLength(0) || l != i.GetLength(1))
          {
            return FormulaError.Value;
          }
          f[m] = i;
        }
        uint n = 0;
        for (int o = 0; o < k; o++)
        {
          for (int r = 0; r < l; r++)
          {
            bool s = true;
            for (int t = 0; t < d; t++)
            {
              i = (object[,])f[t];
              // A null cell fails the position without calling MatchesCriteria.
              if (i[o, r] == null || !BuiltInFunctions.MatchesCriteria(i[o, r], h[t], g[t]))
              {
                s = false;
                break;
              }
            }
            if (s)
            {
              n++;
            }
          }
        }
        return Convert.ToDouble(n);
      }
      else
      {
        throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text02);
      }
    }
    else
    {
      throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text01);
    }
  }
}
