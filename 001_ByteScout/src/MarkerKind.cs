/// <summary>
/// Enumerated colour spaces of a JP2 colour specification box (EnumCS, T.800 Table I.10 and T.801).
/// </summary>
internal enum MarkerKind {
  Bilevel = 0,
  YCbCr1 = 1,
  YCbCr2 = 3,
  YCbCr3 = 4,
  PhotoYcc = 9,
  Cmy = 11,
  Cmyk = 12,
  Ycck = 13,
  CieLab = 14,
  Srgb = 16,
  Greyscale = 17,
  Sycc = 18,
  ESrgb = 20,
  RommRgb = 21,
  YPbPr112560 = 22,
  YPbPr125050 = 23,
  ESycc = 24
}
