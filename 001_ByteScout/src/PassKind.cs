/// <summary>
/// The three coding passes of a JPEG 2000 code-block bit plane (T.800 D.3), in their coding order.
/// </summary>
internal enum PassKind {
  SignificancePropagation,
  MagnitudeRefinement,
  Cleanup
}
