/// <summary>
/// Recognises a five-digit add-on: a four-module start guard, then five digits split by two-module
/// separators, with no end guard. GetScanData caps Tolerance at 3 and lazily builds a
/// PatternMatcher from the static tables. TryAccept reads the digits from odd segment entries 1 to
/// 9 and passes the pattern form of each to DecodeCheckDigit to get a check digit. It accepts only
/// when the weighted digit sum agrees with that check digit. Ean13Writer.FindSupplement tries it
/// before the two-digit search.
/// </summary>
internal class Ean5Writer : LineDetector
{

private static int[][] startGuard;
private static int[][] endGuard;
private static int[][] separator;
private static int[][] digitPatterns;
private static int[][] parityPatterns;
private static int[][][] segmentPatterns;
private static int[] segmentBars;
private static int[] segmentModules;
private static int[] segmentPatternIndexes;

 public Ean5Writer()
 {
  this.AngleTolerance = 0.69813174f;
 }
 internal override void GetScanData(out int[] startPattern, out int[] endPattern, out int minLength, out int maxLength)
 {
  startPattern = Ean5Writer.startGuard[0];
  endPattern = Ean5Writer.endGuard[0];
  if (this.Tolerance > 3f)
  {
   this.Tolerance = 3f;
  }
  // 47 is the sum of segmentModules: 4 + 5×7 + 4×2.
  maxLength = (minLength = 47);
  if (this.Model == null)
  {
   this.Model = new PatternMatcher(this.Context, Ean5Writer.segmentBars, Ean5Writer.segmentModules, Ean5Writer.segmentPatternIndexes, false, true, 1f, Ean5Writer.segmentPatterns, this.KeepBothDirections, null);
  }
 }
 public override Token GetIterator()
 {
  return Token.EAN5;
 }
 internal override bool TryAccept(Quad quad, int[] digits)
 {
  // Ten entries: the guard, then digit and separator in turn; separators sit at the even entries
  // and are not read.
  if (digits.Length < 10)
  {
   return false;
  }
  int checkDigit = this.DecodeCheckDigit(digits);
  if (checkDigit < 0)
  {
   return false;
  }
  byte[] values = new byte[5];
  int index = 1;
  int position = 0;
  while (index < 10)
  {
   if (digits[index] < 0)
   {
    return false;
   }
   // % 10 folds a reversed-form index back to its digit.
   values[position] = (byte)(digits[index] % 10);
   index += 2;
   position++;
  }
  if (this.IsValidSupplement5(values, checkDigit))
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
 /// Weights 3, 9, 3, 9, 3 by position; the last decimal digit of the sum must equal checkDigit. For
 /// 52495: 15 + 18 + 12 + 81 + 15 = 141, so the check digit must be 1.
 /// </summary>
 internal virtual bool IsValidSupplement5(byte[] digits, int checkDigit)
 {
  int sum = 0;
  for (int i = 0; i < 5; i++)
  {
   sum += digits[i] * ((i % 2 == 0) ? 3 : 9);
  }
  return sum % 10 == checkDigit;
 }
 /// <summary>
 /// Appends one decimal digit per digit segment, 1 for the reversed form and 0 otherwise. Maps the
 /// ten layouts that have exactly two reversed digits to 0–9. Leading zeros drop, so flags 0 1 1 0
 /// 0 read as 1100 and give 4, and flags 1 0 1 0 0 give 1. Any other layout returns -1.
 /// </summary>
 private int DecodeCheckDigit(int[] digits)
 {
  int parity = 0;
  for (int i = 1; i < 10; i += 2)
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
  case 11000:
   return 0;
  case 10100:
   return 1;
  case 10010:
   return 2;
  case 10001:
   return 3;
  case 1100:
   return 4;
  case 110:
   return 5;
  case 11:
   return 6;
  case 1010:
   return 7;
  case 1001:
   return 8;
  case 101:
   return 9;
  default:
   return -1;
  }
 }
 static Ean5Writer()
 {
  int[][] guards = new int[1][];
  {
   int index = 0;
   int[] pattern = new int[3];
   pattern[0] = 1;
   pattern[1] = 1;
   pattern[2] = 2;
   guards[index] = pattern;
  }
  Ean5Writer.startGuard = guards;
  Ean5Writer.endGuard = new int[][]
  {
   new int[0]
  };
  Ean5Writer.separator = new int[][]
  {
   new int[]
   {
    1,
    1
   }
  };
  Ean5Writer.digitPatterns = new int[][]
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
  // Entries 10–19 repeat digitPatterns reversed, so an index of 10 or more marks the reversed
  // form.
  Ean5Writer.parityPatterns = new int[][]
  {
   Ean5Writer.digitPatterns[0],
   Ean5Writer.digitPatterns[1],
   Ean5Writer.digitPatterns[2],
   Ean5Writer.digitPatterns[3],
   Ean5Writer.digitPatterns[4],
   Ean5Writer.digitPatterns[5],
   Ean5Writer.digitPatterns[6],
   Ean5Writer.digitPatterns[7],
   Ean5Writer.digitPatterns[8],
   Ean5Writer.digitPatterns[9],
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
  Ean5Writer.segmentPatterns = new int[][][]
  {
   Ean5Writer.startGuard,
   Ean5Writer.parityPatterns,
   Ean5Writer.separator
 };
  // After the guard, ten segments alternate digit and separator, matching the layout TryAccept
  // reads.
  Ean5Writer.segmentBars = new int[]
  {
   3,
   4,
   2,
   4,
   2,
   4,
   2,
   4,
   2,
   4
  };
  Ean5Writer.segmentModules = new int[]
  {
   4,
   7,
   2,
   7,
   2,
   7,
   2,
   7,
   2,
   7
  };
  Ean5Writer.segmentPatternIndexes = new int[]
  {
   0,
   1,
   2,
   1,
   2,
   1,
   2,
   1,
   2,
   1
  };
 }
}
