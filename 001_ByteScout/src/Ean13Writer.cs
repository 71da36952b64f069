/*
 * Reads a 95-module symbol into 13 digit bytes. The symbol is a guard, six seven-module digits, a
 * five-module middle, six more digits and a closing guard. GetScanData lazily builds a
 * PatternMatcher from the static segment tables. TryAccept takes one matched pattern index per
 * segment and infers the leading digit from which form each of the left six digits matched. It
 * keeps the digits only if their weighted sum ends in 0. Prepare can then search beside each
 * result for a 5- or 2-digit add-on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal class Ean13Writer : LineDetector
{

/// <summary>
/// Prepare tries the 2-digit add-on only for results that got no 5-digit add-on.
/// </summary>
private bool use2DigitSupplement;
private bool use5DigitSupplement;
private static int[][] guardPattern;
private static int[][] middlePattern;
private static int[][] digitPatterns;
/// <summary>
/// Entries 10–19 repeat digitPatterns with each width list reversed, so an index of 10 or more
/// marks the reversed form and index % 10 is still the digit.
/// </summary>
private static int[][] parityPatterns;
private static int[][][] segmentPatterns;
/// <summary>
/// Bar count of each segment; segmentModules gives its width and segmentPatternIndexes its entry in
/// segmentPatterns, so the three arrays must stay the same length.
/// </summary>
private static int[] segmentBars;
private static int[] segmentModules;
private static int[] segmentPatternIndexes;

 public bool Use2DigitSupplement
 {
  get
  {
   return this.use2DigitSupplement;
  }
  set
  {
   this.use2DigitSupplement = value;
  }
 }
 public bool Use5DigitSupplement
 {
  get
  {
   return this.use5DigitSupplement;
  }
  set
  {
   this.use5DigitSupplement = value;
  }
 }
 public Ean13Writer()
 {
  this.AngleTolerance = 0.69813174f;
 }
 internal override void GetScanData(out int[] startPattern, out int[] endPattern, out int minLength, out int maxLength)
 {
  endPattern = (startPattern = Ean13Writer.guardPattern[0]);
  maxLength = (minLength = 89);
  if (this.Model == null)
  {
   // Built once, then reused for later scans.
   this.Model = new PatternMatcher(this.Context, Ean13Writer.segmentBars, Ean13Writer.segmentModules, Ean13Writer.segmentPatternIndexes, false, true, 1f, Ean13Writer.segmentPatterns, this.KeepBothDirections, null);
  }
 }
 public override Token GetIterator()
 {
  return Token.EAN13;
 }
 internal override bool TryAccept(Quad quad, int[] digits)
 {
  // Needs one entry per segment, 15 in all; the guards at 0, 7 and 14 are not read.
  if (digits.Length < 15)
  {
   return false;
  }
  int firstDigit = this.DecodeFirstDigit(digits);
  if (firstDigit < 0)
  {
   return false;
  }
  byte[] values = new byte[13];
  values[0] = (byte)firstDigit;
  for (int k = 1; k < 7; k++)
  {
   if (digits[k] < 0)
   {
    return false;
   }
   values[k] = (byte)(digits[k] % 10);
  }
  // Entries 8–13, after the middle at 7, fill values[7..12].
  for (int l = 8; l < values.Length + 1; l++)
  {
   if (digits[l] < 0)
   {
    return false;
   }
   values[l - 1] = (byte)(digits[l] % 10);
  }
  if (this.IsValidChecksum(values))
  {
   quad.Values = new DataValue[]
   {
    new ByteValue(values)
   };
   return true;
  }
  return false;
 }
 /// <summary>
 /// From the right end, the second-to-last digit and every other one leftward get weight 3, and the
 /// rest, including the last, get weight 1; the total must end in 0. For 4006381333931:
 /// (0+6+8+3+3+3)*3 = 69, plus 4+0+3+1+3+9+1 = 21, gives 90, which passes.
 /// </summary>
 internal virtual bool IsValidChecksum(byte[] digits)
 {
  int sum = 0;
  for (int i = digits.Length - 2; i >= 0; i -= 2)
  {
   sum += digits[i];
  }
  sum *= 3;
  for (int j = digits.Length - 1; j >= 0; j -= 2)
  {
   sum += digits[j];
  }
  return sum % 10 == 0;
 }
 /// <summary>
 /// Builds a decimal number from entries 1–6, appending 1 for a reversed-form match and 0
 /// otherwise, then maps the ten accepted layouts to the leading digit. Flags 0 0 1 0 1 1 read as
 /// 1011 (leading zeros drop) and give 1; any other layout gives -1.
 /// </summary>
 private int DecodeFirstDigit(int[] digits)
 {
  int parity = 0;
  for (int i = 1; i < 7; i++)
  {
   if (digits[i] >= 10)
   {
    parity = parity * 10 + 1;
   }
   else
   {
    parity *= 10;
   }
  }
  switch (parity)
  {
  case 0:
   return 0;
  case 1011:
   return 1;
  case 1101:
   return 2;
  case 1110:
   return 3;
  case 10011:
   return 4;
  case 11001:
   return 5;
  case 11100:
   return 6;
  case 10101:
   return 7;
  case 10110:
   return 8;
  case 11010:
   return 9;
  default:
   return -1;
  }
 }
 public override DecodeResult[] Prepare(BitGrid grid)
 {
  DecodeResult[] results = base.Prepare(grid);
  // Each base result is tried first for a 5-digit add-on and only then for a 2-digit one; a found
  // add-on is inserted right after its result.
  if (this.Use2DigitSupplement || this.Use5DigitSupplement)
  {
   List<DecodeResult> list = new List<DecodeResult>(results);
   for (int i = 0; i < list.Count; i++)
   {
    DecodeResult result = list[i];
    if (this.Use5DigitSupplement)
    {
     DecodeResult supplement = this.FindSupplement(result, new Ean5Writer(), grid);
     if (supplement != null)
     {
      list.Insert(i + 1, supplement);
      // Steps past the inserted add-on so it is not itself searched for add-ons.
      i++;
      continue;
     }
    }
    if (this.Use2DigitSupplement)
    {
     DecodeResult supplement = this.FindSupplement(result, new Ean2Writer(), grid);
     if (supplement != null)
     {
      list.Insert(i + 1, supplement);
      i++;
     }
    }
   }
   results = list.ToArray();
  }
  return results;
 }
 /// <summary>
 /// Runs a one-result search with a new detector set up through CopyTo. The search covers a band
 /// two symbol widths long: starting at the right edge for a normal shape, or ending at the left
 /// edge when the shape is reversed. Returns null when nothing is found.
 /// </summary>
 private DecodeResult FindSupplement(DecodeResult result, LineDetector detector, BitGrid grid)
 {
  this.CopyTo(detector);
  detector.MaxResults = 1;
  Direction2 width = result.Shape.TopRight - result.Shape.TopLeft;
  Direction2 start = width;
  Direction2 end = width * 2f;
  if (result.Shape.IsReversed)
  {
   start = -width * 2f;
   end = -width;
  }
  Quad quad = new Quad(result.Shape);
  quad.SetCorners(quad.TopLeft + start, quad.TopRight + end, quad.BottomRight + end, quad.BottomLeft + start);
  detector.Region = quad.ToRectangle();
  detector.Region.Inflate(5, 5);
  DecodeResult[] found = detector.Prepare(grid);
  if (found.Length == 0)
  {
   return null;
  }
  return found[0];
 }
 static Ean13Writer()
 {
  int[][] guards = new int[1][];
  {
   int index = 0;
   int[] pattern = new int[3];
   pattern[0] = 1;
   pattern[1] = 1;
   pattern[2] = 1;
   guards[index] = pattern;
  }
  Ean13Writer.guardPattern = guards;
  Ean13Writer.middlePattern = new int[][]
  {
   new int[]
   {
    1,
    1,
    1,
    1,
    1
   }
  };
  Ean13Writer.digitPatterns = new int[][]
  {
   new int[]
   {
    3,
    2,
    1,
    1
   },
   new int[]
   {
    2,
    2,
    2,
    1
   },
   new int[]
   {
    2,
    1,
    2,
    2
   },
   new int[]
   {
    1,
    4,
    1,
    1
   },
   new int[]
   {
    1,
    1,
    3,
    2
   },
   new int[]
   {
    1,
    2,
    3,
    1
   },
   new int[]
   {
    1,
    1,
    1,
    4
   },
   new int[]
   {
    1,
    3,
    1,
    2
   },
   new int[]
   {
    1,
    2,
    1,
    3
   },
   new int[]
   {
    3,
    1,
    1,
    2
   }
  };
  Ean13Writer.parityPatterns = new int[][]
  {
   Ean13Writer.digitPatterns[0],
   Ean13Writer.digitPatterns[1],
   Ean13Writer.digitPatterns[2],
   Ean13Writer.digitPatterns[3],
   Ean13Writer.digitPatterns[4],
   Ean13Writer.digitPatterns[5],
   Ean13Writer.digitPatterns[6],
   Ean13Writer.digitPatterns[7],
   Ean13Writer.digitPatterns[8],
   Ean13Writer.digitPatterns[9],
   new int[]
   {
    1,
    1,
    2,
    3
   },
   new int[]
   {
    1,
    2,
    2,
    2
   },
   new int[]
   {
    2,
    2,
    1,
    2
   },
   new int[]
   {
    1,
    1,
    4,
    1
   },
   new int[]
   {
    2,
    3,
    1,
    1
   },
   new int[]
   {
    1,
    3,
    2,
    1
   },
   new int[]
   {
    4,
    1,
    1,
    1
   },
   new int[]
   {
    2,
    1,
    3,
    1
   },
   new int[]
   {
    3,
    1,
    2,
    1
   },
   new int[]
   {
    2,
    1,
    1,
    3
   }
  };
  Ean13Writer.segmentPatterns = new int[][][]
  {
   Ean13Writer.guardPattern,
   Ean13Writer.parityPatterns,
   Ean13Writer.middlePattern,
   Ean13Writer.digitPatterns,
   Ean13Writer.guardPattern
  };
  Ean13Writer.segmentBars = new int[]
  {
   3,
   4,
   4,
   4,
   4,
   4,
   4,
   5,
   4,
   4,
   4,
   4,
   4,
   4,
   3
  };
  Ean13Writer.segmentModules = new int[]
  {
   3,
   7,
   7,
   7,
   7,
   7,
   7,
   5,
   7,
   7,
   7,
   7,
   7,
   7,
   3
  };
  Ean13Writer.segmentPatternIndexes = new int[]
  {
   0,
   1,
   1,
   1,
   1,
   1,
   1,
   2,
   3,
   3,
   3,
   3,
   3,
   3,
   4
  };
 }
}
