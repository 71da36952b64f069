/// <summary>
/// Recognises an eight-digit symbol: a three-bar guard, four digits, a five-bar middle, four digits
/// and the same guard, 67 modules in all. GetScanData lazily builds a PatternMatcher from the
/// static tables. TryAccept copies the digits from segment entries 1–4 and 6–9 and accepts them
/// only if their weighted checksum ends in 0. Both halves match only the plain digitPatterns, so no
/// digit is inferred from pattern form.
/// </summary>
internal class Ean8Writer : LineDetector
{

private static int[][] guardPattern;
private static int[][] middlePattern;
private static int[][] digitPatterns;
private static int[][][] segmentPatterns;
private static int[] segmentBars;
private static int[] segmentModules;
private static int[] segmentPatternIndexes;

 public Ean8Writer()
 {
  this.AngleTolerance = 0.69813174f;
 }
 internal override void GetScanData(out int[] startPattern, out int[] endPattern, out int minLength, out int maxLength)
 {
  endPattern = (startPattern = Ean8Writer.guardPattern[0]);
  // 67 is the sum of segmentModules: 3 + 4×7 + 5 + 4×7 + 3.
  maxLength = (minLength = 67);
  if (this.Model == null)
  {
   this.Model = new PatternMatcher(this.Context, Ean8Writer.segmentBars, Ean8Writer.segmentModules, Ean8Writer.segmentPatternIndexes, false, true, 1f, Ean8Writer.segmentPatterns, this.KeepBothDirections, null);
  }
 }
 public override Token GetIterator()
 {
  return Token.EAN8;
 }
 internal override bool TryAccept(Quad quad, int[] digits)
 {
  // Eleven entries: guard, four digits, middle, four digits, guard.
  if (digits.Length < 11)
  {
   return false;
  }
  byte[] values = new byte[8];
  for (int k = 1; k < 5; k++)
  {
   if (digits[k] < 0)
   {
    return false;
   }
   // No % 10 is needed: both digit segments match the ten plain patterns, so the index is the
   // digit itself.
   values[k - 1] = (byte)digits[k];
  }
  // Entries 6–9 fill values[4..7].
  for (int l = 6; l < values.Length + 2; l++)
  {
   if (digits[l] < 0)
   {
    return false;
   }
   values[l - 2] = (byte)digits[l];
  }
  if (this.IsValidEan8Checksum(values))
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
 /// The second-to-last digit and every other one leftward get weight 3, and the rest get weight 1.
 /// For 96385074: (7+5+3+9)*3 = 72, plus 4+0+8+6 = 18, gives 90, which passes.
 /// </summary>
 internal virtual bool IsValidEan8Checksum(byte[] digits)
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
 static Ean8Writer()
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
  Ean8Writer.guardPattern = guards;
  Ean8Writer.middlePattern = new int[][]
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
  Ean8Writer.digitPatterns = new int[][]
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
  Ean8Writer.segmentPatterns = new int[][][]
  {
   Ean8Writer.guardPattern,
   Ean8Writer.digitPatterns,
   Ean8Writer.middlePattern,
   Ean8Writer.digitPatterns,
   Ean8Writer.guardPattern
 };
  Ean8Writer.segmentBars = new int[]
  {
   3,
   4,
   4,
   4,
   4,
   5,
   4,
   4,
   4,
   4,
   3
  };
  Ean8Writer.segmentModules = new int[]
  {
   3,
   7,
   7,
   7,
   7,
   5,
   7,
   7,
   7,
   7,
   3
  };
  Ean8Writer.segmentPatternIndexes = new int[]
  {
   0,
   1,
   1,
   1,
   1,
   2,
   3,
   3,
   3,
   3,
   4
  };
 }
}
