/// <summary>
/// Constant tables of the JPEG 2000 decoder: the lifting coefficients of the 9-7 irreversible wavelet
/// (T.800 Table F.4) and the contexts of the bit-plane coder (T.800 Tables D.1 and D.3).
/// </summary>
internal static class CodingTables {
  public const double Alpha = -1.586134342059924;
  public const double Beta = -0.052980118572961;
  public const double Gamma = 0.882911075530934;
  public const double Delta = 0.443506852043971;
  // K scales the low-pass samples, 1/K the high-pass samples
  public const double OddScale = 1.230174104914001;
  public const double EvenScale = 1.0 / 1.230174104914001;

  // [horizontal, vertical, diagonal, orientation]: the number of significant neighbours in each
  // direction; orientation 0 = HL, 1 = LL and LH, 2 = HH. Gives the zero coding context 0..8.
  public static readonly int[,,,] ZeroCodingContexts;

  // [2 + horizontal signs, 2 + vertical signs, 0]: sign coding context 9..13;
  // [.., .., 1]: the bit that is XORed with the decoded sign.
  public static readonly int[,,] SignContexts;

  static CodingTables() {
    ZeroCodingContexts = new int[3, 3, 5, 3];
    for (int horizontal = 0; horizontal < 3; horizontal++) {
      for (int vertical = 0; vertical < 3; vertical++) {
        for (int diagonal = 0; diagonal < 5; diagonal++) {
          ZeroCodingContexts[horizontal, vertical, diagonal, 0] = ZeroCodingContext(vertical, horizontal, diagonal);
          ZeroCodingContexts[horizontal, vertical, diagonal, 1] = ZeroCodingContext(horizontal, vertical, diagonal);
          ZeroCodingContexts[horizontal, vertical, diagonal, 2] = DiagonalContext(horizontal + vertical, diagonal);
        }
      }
    }
    SignContexts = new int[5, 5, 2];
    for (int horizontalSign = 0; horizontalSign < 5; horizontalSign++) {
      for (int verticalSign = 0; verticalSign < 5; verticalSign++) {
        int horizontal = System.Math.Max(-1, System.Math.Min(1, horizontalSign - 2));
        int vertical = System.Math.Max(-1, System.Math.Min(1, verticalSign - 2));
        int flip = 0;
        if (horizontal < 0 || horizontal == 0 && vertical < 0) {
          // the table is symmetric: negate both contributions and flip the decoded sign
          horizontal = -horizontal;
          vertical = -vertical;
          flip = 1;
        }
        int context;
        if (horizontal == 1) {
          context = 12 + vertical;
        } else {
          context = 9 + vertical;
        }
        SignContexts[horizontalSign, verticalSign, 0] = context;
        SignContexts[horizontalSign, verticalSign, 1] = flip;
      }
    }
  }

  // LL and LH subbands (T.800 Table D.1); HL swaps the horizontal and vertical counts
  private static int ZeroCodingContext(int horizontal, int vertical, int diagonal) {
    if (horizontal == 2) {
      return 8;
    }
    if (horizontal == 1) {
      if (vertical >= 1) {
        return 7;
      }
      return diagonal >= 1 ? 6 : 5;
    }
    if (vertical == 2) {
      return 4;
    }
    if (vertical == 1) {
      return 3;
    }
    if (diagonal >= 2) {
      return 2;
    }
    return diagonal;
  }

  // HH subband (T.800 Table D.1)
  private static int DiagonalContext(int horizontalAndVertical, int diagonal) {
    if (diagonal >= 3) {
      return 8;
    }
    if (diagonal == 2) {
      return horizontalAndVertical >= 1 ? 7 : 6;
    }
    if (diagonal == 1) {
      return 3 + System.Math.Min(horizontalAndVertical, 2);
    }
    return System.Math.Min(horizontalAndVertical, 2);
  }
}
