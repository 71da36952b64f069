/// <summary>
/// Recognises a two-digit add-on: a four-module start guard, a digit, a two-module separator and a
/// second digit, with no end guard. GetScanData caps Tolerance at 3 and lazily builds a
/// PatternMatcher from the static tables. TryAccept reads the digits from segment entries 1 and 3
/// and derives a parity value from which pattern form each one matched. It keeps the pair only if
/// its value modulo 4 equals that parity. Ean13Writer.FindSupplement creates this detector to look
/// beside a 13-digit result.
/// </summary>
internal class Ean2Writer : LineDetector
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

 public Ean2Writer()
 {
  this.AngleTolerance = 0.5235988f;
 }
 internal override void GetScanData(out int[] startPattern, out int[] endPattern, out int minLength, out int maxLength)
 {
  startPattern = Ean2Writer.startGuard[0];
  endPattern = Ean2Writer.endGuard[0];
  // Only values above 3 are lowered; smaller tolerances are kept.
  if (this.Tolerance > 3f)
  {
   this.Tolerance = 3f;
  }
  // 20 is the sum of segmentModules: 4 + 7 + 2 + 7.
  maxLength = (minLength = 20);
  if (this.Model == null)
  {
   this.Model = new PatternMatcher(this.Context, Ean2Writer.segmentBars, Ean2Writer.segmentModules, Ean2Writer.segmentPatternIndexes, false, true, 1f, Ean2Writer.segmentPatterns, this.KeepBothDirections, null);
  }
 }
 public override Token GetIterator()
 {
  return Token.EAN2;
 }
 internal override bool TryAccept(Quad quad, int[] digits)
 {
  // Four entries: guard, digit, separator, digit; only entries 1 and 3 are read.
  if (digits.Length < 4)
  {
   return false;
  }
  int parity = this.DecodeParity(digits);
  if (parity < 0)
  {
   return false;
  }
  byte[] values = new byte[2];
  int index = 1;
  int position = 0;
  while (index < 4)
  {
   if (digits[index] < 0)
   {
    return false;
   }
   // % 10 turns a reversed-form index (10–19) back into its digit.
   values[position] = (byte)(digits[index] % 10);
   index += 2;
   position++;
  }
  if (this.IsValidSupplement2(values, parity))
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
 /// For 34, 34 % 4 = 2, so the first digit must match the reversed form and the second the plain
 /// form.
 /// </summary>
 internal virtual bool IsValidSupplement2(byte[] digits, int parity)
 {
  return (digits[0] % 10 * 10 + digits[1] % 10) % 4 == parity;
 }
 /// <summary>
 /// A reversed first digit adds 2 and a reversed second digit adds 1, giving a value from 0 to 3.
 /// </summary>
 private int DecodeParity(int[] digits)
 {
  int parity = 0;
  if (digits[1] >= 10)
  {
   parity += 2;
  }
  if (digits[3] >= 10)
  {
   parity++;
  }
  return parity;
 }
 static Ean2Writer()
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
  Ean2Writer.startGuard = guards;
  // Empty end pattern: the symbol stops after its last digit.
  Ean2Writer.endGuard = new int[][]
  {
   new int[0]
  };
  Ean2Writer.separator = new int[][]
  {
   new int[]
   {
    1,
    1
   }
  };
  Ean2Writer.digitPatterns = new int[][]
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
  // Entries 10–19 repeat digitPatterns reversed; this is the alternate form that carries the
  // parity.
  Ean2Writer.parityPatterns = new int[][]
  {
   Ean2Writer.digitPatterns[0],
   Ean2Writer.digitPatterns[1],
   Ean2Writer.digitPatterns[2],
   Ean2Writer.digitPatterns[3],
   Ean2Writer.digitPatterns[4],
   Ean2Writer.digitPatterns[5],
   Ean2Writer.digitPatterns[6],
   Ean2Writer.digitPatterns[7],
   Ean2Writer.digitPatterns[8],
   Ean2Writer.digitPatterns[9],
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
  Ean2Writer.segmentPatterns = new int[][][]
  {
   Ean2Writer.startGuard,
   Ean2Writer.parityPatterns,
   Ean2Writer.separator
 };
  // Four segments; segmentPatternIndexes points each one at startGuard, parityPatterns or
  // separator.
  Ean2Writer.segmentBars = new int[]
  {
   3,
   4,
   2,
   4
  };
  Ean2Writer.segmentModules = new int[]
  {
   4,
   7,
   2,
   7
  };
  Ean2Writer.segmentPatternIndexes = new int[]
  {
   0,
   1,
   2,
   1
  };
 }
}
