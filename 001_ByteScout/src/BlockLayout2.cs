/*
 * Holds a fixed table of symbol grid layouts and picks the ones nearest to a measured size. Each
 * BlockLayout2 derives its inner area, cell counts and byte capacity from the width, height, scale
 * and error figures it is given. GetRowIndices and GetColumnOffsets spread the data and error byte
 * positions round-robin over BlockCount interleaved blocks. FindNeighbors scans the static Layouts
 * table for the entry of the requested Kind that matches or lies nearest to a size, and returns it
 * with the entries stored just before and after it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Structure to parametrize sizes based on datacapacity
/// </summary>
internal class BlockLayout2
{
  public readonly int Width;
  public readonly int Height;
  public readonly int InnerWidth;
  public readonly int InnerHeight;
  public readonly int ByteCount;
  public readonly int DataByteCount;
  public readonly int XScale;
  public readonly int YScale;
  public readonly int Columns;
  public readonly int Rows;
  public readonly int ErrorBits;
  public readonly int BlockCount;
  public readonly Toggle2 Kind;

  public BlockLayout2(int width, int height, int xScale, int yScale, int errorBits, int blockCount, Toggle2 kind)
  {
    this.Width = width;
    this.Height = height;
    this.XScale = xScale;
    this.YScale = yScale;
    this.ErrorBits = errorBits;
    this.BlockCount = blockCount;
    // A border one scale unit thick comes off each side, so (10,10,1,1,5,1) gives an 8 by 8 inner
    // area, 64 bits, ByteCount 8 and DataByteCount 3, while (32,32,2,2,36,1) gives 28 by 28,
    // ByteCount 98 and DataByteCount 62.
    this.InnerWidth = this.Width - 2 * this.XScale;
    this.InnerHeight = this.Height - 2 * this.YScale;
    // Columns and Rows count scale units across the whole width and height, border included, so a
    // width of 32 with XScale 2 gives 16.
    this.Columns = this.Width / this.XScale;
    this.Rows = this.Height / this.YScale;
    this.ByteCount = this.InnerWidth * this.InnerHeight / 8;
    // ErrorBits is subtracted from a byte count, so it counts bytes here; it is 0 for the
    // Rectangular entries, where DataByteCount equals ByteCount.
    this.DataByteCount = this.ByteCount - this.ErrorBits;
    this.Kind = kind;
  }

  /// <summary>
  /// Error bytes in each block: ErrorBits split evenly over BlockCount.
  /// </summary>
  public int BlockLength
  {
    // Integer division: entries with BlockCount 0, as all the Rectangular ones, throw
    // DivideByZeroException here, and any remainder of ErrorBits is dropped.
    get { return this.ErrorBits / this.BlockCount; }
  }

  /// <summary>
  /// Deals data byte positions round-robin into BlockCount blocks, so block l gets l, l +
  /// BlockCount, l + 2 * BlockCount and so on below DataByteCount; with BlockCount 0 the result is
  /// an empty array.
  /// </summary>
  public int[][] GetRowIndices()
  {
    int[][] inx = new int[this.BlockCount][];

    for (int l = 0; l < this.BlockCount; ++l)
    {
      // p is the quotient rounded up, the count of positions for block l. For (52,52,2,2,84,2),
      // DataByteCount is 204, so block 0 gets 102 positions 0..202, and block 1 gets 203 / 2 = 101
      // plus one for the remainder, positions 1..203.
      int p = (this.DataByteCount - l) / this.BlockCount, q = (this.DataByteCount - l) % this.BlockCount;

      if (q > 0)
        ++p;

      inx[l] = new int[p];
      for (int s = l, t = 0; t < inx[l].Length; s += this.BlockCount, ++t)
        inx[l][t] = s;
    }

    return inx;
  }

  /// <summary>
  /// Same round-robin split as GetRowIndices, but over ErrorBits positions shifted up by
  /// DataByteCount, so every error position follows all data positions; for (52,52,2,2,84,2), block
  /// 0 gets 204, 206, …, 286 and block 1 gets 205, …, 287.
  /// </summary>
  public int[][] GetColumnOffsets()
  {
    int[][] inx = new int[this.BlockCount][];

    for (int l = 0; l < this.BlockCount; ++l)
    {
      int p = (this.ErrorBits - l) / this.BlockCount, q = (this.ErrorBits - l) % this.BlockCount;

      if (q > 0)
        ++p;

      inx[l] = new int[p];
      for (int s = l, t = 0; t < inx[l].Length; s += this.BlockCount, ++t)
        inx[l][t] = this.DataByteCount + s;
    }

    return inx;
  }

  /// <summary>
  /// Order matters: FindNeighbors returns the entries next to the best one by table position, so a
  /// neighbor can come from another group or Kind, as the (9,9) Rectangular entry just before
  /// (10,10).
  /// </summary>
  private static BlockLayout2[] Layouts =
    new BlockLayout2[]
    {
      new BlockLayout2(49, 49, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(47, 47, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(45, 45, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(43, 43, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(41, 41, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(39, 39, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(37, 37, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(35, 35, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(33, 33, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(31, 31, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(29, 29, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(27, 27, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(25, 25, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(23, 23, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(21, 21, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(19, 19, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(17, 17, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(15, 15, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(13, 13, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2(11, 11, 1, 1, 0, 0, Toggle2.Rectangular),
      new BlockLayout2( 9,  9, 1, 1, 0, 0, Toggle2.Rectangular),

      new BlockLayout2(10, 10, 1, 1,  5, 1, Toggle2.Square),
      new BlockLayout2(12, 12, 1, 1,  7, 1, Toggle2.Square),
      new BlockLayout2(14, 14, 1, 1, 10, 1, Toggle2.Square),
      new BlockLayout2(16, 16, 1, 1, 12, 1, Toggle2.Square),
      new BlockLayout2(18, 18, 1, 1, 14, 1, Toggle2.Square),
      new BlockLayout2(20, 20, 1, 1, 18, 1, Toggle2.Square),
      new BlockLayout2(22, 22, 1, 1, 20, 1, Toggle2.Square),
      new BlockLayout2(24, 24, 1, 1, 24, 1, Toggle2.Square),
      new BlockLayout2(26, 26, 1, 1, 28, 1, Toggle2.Square),

      new BlockLayout2(32, 32, 2, 2, 36, 1, Toggle2.Square),
      new BlockLayout2(36, 36, 2, 2, 42, 1, Toggle2.Square),
      new BlockLayout2(40, 40, 2, 2, 48, 1, Toggle2.Square),
      new BlockLayout2(44, 44, 2, 2, 56, 1, Toggle2.Square),
      new BlockLayout2(48, 48, 2, 2, 68, 1, Toggle2.Square),
      new BlockLayout2(52, 52, 2, 2, 84, 2, Toggle2.Square),
      new BlockLayout2(64, 64, 4, 4, 112, 2, Toggle2.Square),
      new BlockLayout2(72, 72, 4, 4, 144, 4, Toggle2.Square),
      new BlockLayout2(80, 80, 4, 4, 192, 4, Toggle2.Square),
      new BlockLayout2(88, 88, 4, 4, 224, 4, Toggle2.Square),
      new BlockLayout2(96, 96, 4, 4, 272, 4, Toggle2.Square),
      new BlockLayout2(104, 104, 4, 4, 336, 6, Toggle2.Square),
      new BlockLayout2(120, 120, 6, 6, 408, 6, Toggle2.Square),
      new BlockLayout2(132, 132, 6, 6, 496, 8, Toggle2.Square),
      new BlockLayout2(144, 144, 6, 6, 620, 10, Toggle2.Square),

      new BlockLayout2(18,  8, 1, 1,  7, 1, Toggle2.Square),
      new BlockLayout2(32,  8, 2, 1, 11, 1, Toggle2.Square),
      new BlockLayout2(26, 12, 1, 1, 14, 1, Toggle2.Square),
      new BlockLayout2(36, 12, 2, 1, 18, 1, Toggle2.Square),
      new BlockLayout2(36, 16, 2, 1, 24, 1, Toggle2.Square),
      new BlockLayout2(48, 16, 2, 1, 28, 1, Toggle2.Square),
    };

  public static LinkedList<BlockLayout2> FindNeighbors(float width, float height, bool square)
  {
    // Starting at 1000 means an entry is chosen only when its squared distance is below 1000; if
    // none is, bestIndex stays -1.
    float bestDistance = 1000f;
    int bestIndex = -1;
    for (int index = 0; index < Layouts.Length; ++index)
    {
      var item = Layouts[index];
      // Only entries whose Kind matches the requested shape are matched or measured.
      var cond = (square ? Toggle2.Square : Toggle2.Rectangular) == item.Kind;

      // exact match
      if ((item.Width == (int)System.Math.Round(width)) &&
          (item.Height == (int)System.Math.Round(height)) &&
          cond)
      {
        bestIndex = index;
        bestDistance = 0f;
        break;
      }

      if (cond)
      {
        // Squared distance on the unrounded sizes; strict less-than keeps the earlier entry on a
        // tie. For a Rectangular request of 20 by 20, (21,21) and (19,19) both give 2, and (21,21)
        // wins because it comes first.
        float distance =
          (width - item.Width) * (width - item.Width) +
          (height - item.Height) * (height - item.Height);
        if (distance < bestDistance)
        {
          bestIndex = index;
          bestDistance = distance;
        }
      }
    }

    bool close;
    // A squared distance is compared with a bound linear in the size: for 20 by 20 the bound is 8,
    // so distance 2 passes and the result is (21,21), (23,23), (19,19).
    close = bestDistance < 0.2f * (width + height);

    var items = new LinkedList<BlockLayout2>();
    if (close)
    {
      // The best entry comes first, then the one before it and the one after it, each only when
      // that index lies inside the table.
      items.AddLast(Layouts[bestIndex]);
      if (0 < bestIndex)
        items.AddLast(Layouts[bestIndex - 1]);

      if (bestIndex < Layouts.Length - 1)
        items.AddLast(Layouts[bestIndex + 1]);

      return items;
    }

    // Nothing is close enough, so the list is empty.
    return items;
  }
}
