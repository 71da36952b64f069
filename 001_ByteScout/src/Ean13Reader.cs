/*
 * Reads a six-digit barcode symbol from pattern-matched element indices, with its check digit and
 * a leading number system carried in which digits used mirrored patterns. GetScanData hands back
 * the start and end guard patterns and lazily builds the instance's PatternMatcher from static
 * tables that the static constructor fills in. TryAccept then takes the matched indices, decodes
 * the check digit and number system from the parity flags, and expands the six digits into a
 * 12-digit frame with BuildParityFrame. It stores eight digits on the Quad only if the inherited
 * IsValidChecksum accepts that frame.
 */
using System;

internal class Ean13Reader : Ean13Writer
{
  /// <summary>
  /// Shared lookup tables, built once by the static constructor and passed to each PatternMatcher
  /// this class creates.
  /// </summary>
  private static int[][] StartGuard;
  private static int[][] EndGuard;
  private static int[][] OddDigitPatterns;
  private static int[][] DigitPatterns;
  private static int[][][] PatternSets;
  private static int[] ElementCounts;
  private static int[] ModuleCounts;
  private static int[] PatternSetIndices;

  internal override void GetScanData(out int[] startPattern, out int[] stopPattern, out int startLimit, out int stopLimit)
  {
    startPattern = StartGuard[0];
    stopPattern = EndGuard[0];
    // Both scan limits are 50; the ModuleCounts table also sums to 50 (3 + 6 × 7 + 5).
    stopLimit = (startLimit = 50);

    // The matcher is built on the first call for this instance and reused afterward.
    if (this.Model == null)
      this.Model =
          new PatternMatcher(Context,
                  ElementCounts,
                  ModuleCounts,
                  PatternSetIndices,
                  false,
                  true,
                  1f,
                  PatternSets,
                  this.KeepBothDirections,
                  null);
  }

  /// <summary>
  /// Retrieve the symbologies this scanner supports.
  /// </summary>
  public override Token GetIterator()
  {
    return Token.UPCE;
  }

  internal override bool TryAccept(Quad quad, int[] elements)
  {
    // Eight entries are needed: positions 0 and 7 are the guards and 1..6 the digits, as
    // PatternSetIndices lays out.
    if (elements.Length >= 8)
    {
      // A negative result means the six parity flags fit none of the twenty accepted patterns, so
      // the symbol is rejected.
      int checkDigit = this.DecodeCheckDigit(elements);
      if (checkDigit >= 0)
      {
        byte[] digits = new byte[7];
        digits[6] = (byte)checkDigit;

        for (int l = 1; l < 7; ++l)
        {
          // Negative entries reject the symbol; otherwise % 10 maps an index in the mirrored half
          // of DigitPatterns (10..19) to the same digit as the first half.
          if (elements[l] < 0)
            return false;

          digits[l - 1] = (byte)(elements[l] % 10);
        }

        // digits has seven entries, so BuildParityFrame uses the first six; positions 0 and 11 of
        // the frame are then overwritten with the decoded number system and check digit before
        // validation.
        byte[] expanded = BuildParityFrame(digits);
        expanded[0] = (byte)this.DecodeNumberSystem(elements);
        expanded[11] = (byte)checkDigit;
        if (!IsValidChecksum(expanded))
          return false;

        int numberSystem = this.DecodeNumberSystem(elements);

        // Shifts the seven digits right by one to make room, giving number system, six digits,
        // check digit; for number system 0, digits 1..6 and check 5 the result is
        // {0,1,2,3,4,5,6,5}.
        Array.Resize<byte>(ref digits, digits.Length + 1);
        for (int t = digits.Length - 1; t >= 1; --t)
          digits[t] = digits[t - 1];
        digits[0] = (byte)numberSystem;

        quad.Values = new DataValue[] { new ByteValue(digits) };

        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Takes 6 digits as they are, 7 by dropping the last, or 8 by dropping the first and last; other
  /// lengths give null. The last of the six digits decides where the other five land in a 12-place
  /// frame, and places not written stay 0, position 0 included.
  /// </summary>
  public static byte[] BuildParityFrame(byte[] source)
  {
    byte[] digits;
    if (source.Length == 6)
    {
      digits = source;
    }
    else if (source.Length == 7)
    {
      digits = new byte[6];
      Array.Copy(source, digits, 6);
    }
    else if (source.Length == 8)
    {
      digits = new byte[6];
      Array.Copy(source, 1, digits, 0, 6);
    }
    else
      return null;

    byte[] expanded = new byte[12];

    byte last = digits[5];

    // For 1,2,3,4,5,6 the default case gives places 0..10 as 0,1,2,3,4,5,0,0,0,0,6; for
    // 1,2,3,4,5,0 the first case gives 0,1,2,0,0,0,0,0,3,4,5.
    switch (last)
    {
      case 0:
      case 1:
      case 2:
        expanded[1] = digits[0];
        expanded[2] = digits[1];
        expanded[3] = last;
        expanded[8] = digits[2];
        expanded[9] = digits[3];
        expanded[10] = digits[4];
        break;
      case 3:
        expanded[1] = digits[0];
        expanded[2] = digits[1];
        expanded[3] = digits[2];
        expanded[9] = digits[3];
        expanded[10] = digits[4];
        break;
      case 4:
        expanded[1] = digits[0];
        expanded[2] = digits[1];
        expanded[3] = digits[2];
        expanded[4] = digits[3];
        expanded[10] = digits[4];
        break;
      default:
        expanded[1] = digits[0];
        expanded[2] = digits[1];
        expanded[3] = digits[2];
        expanded[4] = digits[3];
        expanded[5] = digits[4];
        expanded[10] = last;
        break;
    }

    // Place 11 is still 0 here, so it adds nothing; for 0,1,2,3,4,5,0,0,0,0,6 the even places sum
    // to 12, times 3 is 36, plus 9 from the odd places gives 45, so the result is 5.
    int check = ComputeCheckDigit(expanded);
    if (check <= -1)
      return expanded;

    expanded[11] = (byte)check;
    return expanded;
  }

  /// <summary>
  /// Weight 3 goes to every second digit counting back from the second-last one, and weight 1 to
  /// the last digit and every second one before it. The result is 10 minus the sum modulo 10, taken
  /// modulo 10 again, so it lies in 0..9.
  /// </summary>
  protected static int ComputeCheckDigit(byte[] from)
  {
    int k = 0;

    for (int l = from.Length - 2; l >= 0; l -= 2)
      k += from[l];

    k *= 3;

    for (int m = from.Length - 1; m >= 0; m -= 2)
      k += from[m];

    int n = (10 - k % 10) % 10;

    return n;
  }

  /// <summary>
  /// Packs flags for positions 1..6, 1 where the index is 10 or more (a mirrored pattern), into a
  /// decimal number whose leading zero flags vanish, so flags 0,0,0,1,1,1 give 111. Each accepted
  /// value has three flags set, and each digit has two values that are flag-by-flag complements,
  /// such as 111 and 111000.
  /// </summary>
  private int DecodeCheckDigit(int[] elements)
  {
    int pattern = 0;

    for (int index = 1; index < 7; ++index)
      pattern = 10 * pattern + ((elements[index] >= 10) ? 1 : 0);

    switch (pattern)
    {
      case 111:
      case 111000:
        return 0;
      case 1011:
      case 110100:
        return 1;
      case 1101:
      case 110010:
        return 2;
      case 1110:
      case 110001:
        return 3;
      case 10011:
      case 101100:
        return 4;
      case 11001:
      case 100110:
        return 5;
      case 11100:
      case 100011:
        return 6;
      case 10101:
      case 101010:
        return 7;
      case 10110:
      case 101001:
        return 8;
      case 11010:
      case 100101:
        return 9;
      default:
        return -1;
    }
  }

  /// <summary>
  /// Uses the same flag number as DecodeCheckDigit: values whose first flag is 0 give 1 and their
  /// complements, with first flag 1, give 0, so one parity pattern yields both the check digit and
  /// the number system.
  /// </summary>
  private int DecodeNumberSystem(int[] elements)
  {
    int pattern = 0;

    for (int index = 1; index < 7; ++index)
      pattern = 10 * pattern + ((elements[index] >= 10) ? 1 : 0);

    switch (pattern)
    {
      case 111:
      case 1011:
      case 1101:
      case 1110:
      case 10011:
      case 10101:
      case 10110:
      case 11001:
      case 11010:
      case 11100:
        return 1;
      case 100011:
      case 100101:
      case 100110:
      case 101001:
      case 101010:
      case 101100:
      case 110001:
      case 110010:
      case 110100:
      case 111000:
        return 0;
      default:
        return -1;
    }
  }

  static Ean13Reader()
  {
    StartGuard =
      new int[][]
      {
        new int[]{ 1, 1, 1 }
      };

    EndGuard =
      new int[][]
      {
      new int[]{ 1, 1, 1, 1, 1 }
      };

    OddDigitPatterns =
      new int[][]
      {
        new int[]{ 3, 2, 1, 1 },
        new int[]{ 2, 2, 2, 1 },
        new int[]{ 2, 1, 2, 2 },
        new int[]{ 1, 4, 1, 1 },
        new int[]{ 1, 1, 3, 2 },
        new int[]{ 1, 2, 3, 1 },
        new int[]{ 1, 1, 1, 4 },
        new int[]{ 1, 3, 1, 2 },
        new int[]{ 1, 2, 1, 3 },
        new int[]{ 3, 1, 1, 2 }
      };

    // Indices 0..9 reuse OddDigitPatterns and 10..19 hold each of those widths in reverse order,
    // so index d and d + 10 stand for the same digit d; every pattern spans 7 modules in 4
    // elements.
    DigitPatterns =
      new int[][]
      {
      OddDigitPatterns[0], OddDigitPatterns[1], OddDigitPatterns[2], OddDigitPatterns[3], OddDigitPatterns[4], OddDigitPatterns[5], OddDigitPatterns[6], OddDigitPatterns[7], OddDigitPatterns[8], OddDigitPatterns[9],
      new int[]{ 1 , 1 , 2 , 3 },
      new int[]{ 1 , 2 , 2 , 2 },
      new int[]{ 2 , 2 , 1 , 2 },
      new int[]{ 1 , 1 , 4 , 1 },
      new int[]{ 2 , 3 , 1 , 1 },
      new int[]{ 1 , 3 , 2 , 1 },
      new int[]{ 4 , 1 , 1 , 1 },
      new int[]{ 2 , 1 , 3 , 1 },
      new int[]{ 3 , 1 , 2 , 1 },
      new int[]{ 2 , 1 , 1 , 3 }
      };

    PatternSets =
      new int[][][]
      {
      StartGuard,
      DigitPatterns,
      EndGuard
      };

    // These three tables describe eight positions in order: a start guard of 3 elements and 3
    // modules, six digits of 4 elements and 7 modules, and an end guard of 5 elements and 5
    // modules; PatternSetIndices picks StartGuard, DigitPatterns or EndGuard from PatternSets for
    // each.
    ElementCounts =
      new int[]{ 3, 4, 4, 4, 4, 4, 4, 5 };

    ModuleCounts =
      new int[]{ 3, 7, 7, 7, 7, 7, 7, 5 };

    PatternSetIndices =
      new int[]{ 0, 1, 1, 1, 1, 1, 1, 2 };
  }
}
