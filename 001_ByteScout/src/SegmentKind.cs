/// <summary>
/// The kinds of JBIG2 segment results that a decoder keeps for later segments to refer to.
/// </summary>
internal enum SegmentKind {
  Other,
  Bitmap,
  SymbolDictionary,
  PatternDictionary,
  Table
}
