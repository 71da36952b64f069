/// <summary>
/// A read position in a row of a <see cref="MonoBitmap"/> (see MonoBitmap.SetCursor and ReadBit):
/// Data the bitmap's bytes (null past the end of the row), Stride the index of the current byte,
/// Width the bit within that byte (7 = leftmost), Height the column of the next pixel (negative left
/// of the bitmap, where ReadBit gives 0).
/// </summary>
internal struct BitCursor {
  public byte[] Data;
  public int Stride;
  public int Width;
  public int Height;
}
