/// <summary>
/// Represents 1-bit images, tagged segments and codestream layout records, together with two
/// low-level readers. MonoBitmap stores an image as byte-padded rows with the leftmost pixel in
/// each byte's high bit. It offers pixel access, cropping, growth, a row cursor, and Blit, which
/// merges one bitmap into another with a chosen logic operation. The segment classes derive from
/// Segment5 and report their role through Kind; the dictionaries hold MonoBitmap objects by index.
/// BitSource is a static bit reader that keeps only the low 7 bits of any byte following 0xFF, and
/// BoxReader reads length-prefixed boxes and buffers most payloads.
/// </summary>
internal class MonoBitmap : Segment5 {
  private int width;
  private int height;
  private int stride;
  private byte[] data;
  public MonoBitmap(uint segmentId, int bitmapWidth, int bitmapHeight) : base(segmentId) {
    width = bitmapWidth;
    height = bitmapHeight;
    // Rows are padded to whole bytes, so width 10 gives (10 + 7) >> 3 = 2 bytes per row; pixel x
    // lives in byte x >> 3 at bit 7 - (x & 7).
    stride = bitmapWidth + 7 >> 3;
    // The division test keeps height * stride + 1 within int range. A zero, negative or too large
    // size leaves data null instead of allocating.
    if (width > 0 && height > 0 && stride > 0 && !(height >= 2147483646 / stride)) {
      // One extra byte past the last row is allocated and zeroed, so an index one past the final
      // row's bytes still lands inside the array; GetByteCount leaves this byte out.
      data = new byte[height * stride + 1];
      data[height * stride] = 0;
    } else {
      data = null;
    }
  }
  public override SegmentKind Kind {
    get {
      return SegmentKind.Bitmap;
    }
  }
  /// <summary>
  /// Deep copy through the private copy constructor; the copy gets segment id 0, not this bitmap's
  /// id.
  /// </summary>
  public MonoBitmap Duplicate() {
    return new MonoBitmap(0u, this);
  }
  /// <summary>
  /// Copies a cropWidth by cropHeight window starting at (left, top) into a new bitmap with segment
  /// id 0. Window pixels outside this bitmap read as 0 through GetPixel's bounds check, so a window
  /// running past an edge comes out zero-padded.
  /// </summary>
  public MonoBitmap Crop(uint left, uint top, uint cropWidth, uint cropHeight) {
    MonoBitmap result = new MonoBitmap(0u, (int)cropWidth, (int)cropHeight);
    // Starts from all-clear pixels, so the loop only has to write the set ones.
    result.Clear();
    for (uint row = 0u; row < cropHeight; row++) {
      for (uint col = 0u; col < cropWidth; col++) {
        int pixel = GetPixel((int)(left + col), (int)(top + row));
        if (pixel == 0) {
          continue;
        }
        result.SetPixel((int)col, (int)row);
      }
    }
    return result;
  }
  /// <summary>
  /// Appends rows at the bottom and keeps the existing ones. It does nothing when newHeight is not
  /// larger, when stride is not positive, or when the new size would overflow. A fillValue of 0
  /// makes the new rows clear; any other value makes them fully set with 0xFF bytes.
  /// </summary>
  public void GrowHeight(int newHeight, uint fillValue) {
    if (newHeight <= height) {
      return;
    }
    if (stride <= 0) {
      return;
    }
    if (newHeight >= 2147483646 / stride) {
      return;
    }
    // The new buffer again carries the trailing extra byte; only the old height * stride pixel
    // bytes are copied into it.
    byte[] grown = new byte[newHeight * stride + 1];
    System.Array.Copy(data, grown, height * stride);
    data = grown;
    if (fillValue == 0u) {
      FillRange(data, height * stride, newHeight * stride, 0);
    } else {
      FillRange(data, height * stride, newHeight * stride, 255);
    }
    // height changes only after the fill, because the fill ranges above start at the old height's
    // byte offset; the extra byte at the new end is then zeroed as in the constructor.
    height = newHeight;
    data[height * stride] = 0;
  }
  /// <summary>
  /// Clear and Fill touch only the pixel bytes, not the trailing extra byte. Fill writes whole
  /// bytes, so the padding bits past width in each row become 1 as well.
  /// </summary>
  public void Clear() {
    FillRange(data, 0, height * stride, 0);
  }
  public void Fill() {
    FillRange(data, 0, height * stride, 255);
  }
  public int Width {
    get {
      return width;
    }
  }
  public int Height {
    get {
      return height;
    }
  }
  /// <summary>
  /// Returns the pixel as 0 or 1, and 0 for any coordinate outside the bitmap instead of throwing.
  /// Example: x = 10 reads byte 1 of the row shifted right by 7 - 2 = 5.
  /// </summary>
  public int GetPixel(int x, int y) {
    if (x >= 0 && (x < width && y >= 0) && y < height) {
      return data[y * stride + (x >> 3)] >> 7 - (x & 7) & 1;
    }
    return 0;
  }
  /// <summary>
  /// Unlike GetPixel there is no bounds check, so x and y must lie inside the bitmap.
  /// </summary>
  public void SetPixel(int x, int y) {
    data[y * stride + (x >> 3)] |= (byte)(1 << 7 - (x & 7));
  }
  public void ClearPixel(int x, int y) {
    // ANDs with a byte that has only this column's bit clear. For x & 7 = 1, the shifted
    // constant's low byte is 0xBF, which clears bit 6. Like SetPixel, it has no bounds check.
    data[y * stride + (x >> 3)] &= (byte)(32639 >> (x & 7));
  }
  /// <summary>
  /// Prepares cursor so that ReadBit streams row y from column x rightward. Data holds the buffer,
  /// Stride the byte index, Width the bit position inside that byte (7 is leftmost), and Height the
  /// current column. A row outside the bitmap, or x at or past width, nulls Data, so every later
  /// ReadBit gives 0.
  /// </summary>
  public void SetCursor(int x, int y, ref BitCursor cursor) {
    if (x < width && y >= 0 && y < height) {
      // For negative x the cursor sits on the row's first pixel while Height keeps the negative
      // column, so ReadBit first returns -x zero bits of left padding. Example: x = -2 yields 0,
      // 0, then column 0.
      if (x < 0) {
        cursor.Data = data;
        cursor.Stride = y * stride;
        cursor.Width = 7;
        cursor.Height = x;
        return;
      }
      cursor.Data = data;
      cursor.Stride = y * stride + (x >> 3);
      cursor.Width = 7 - (x & 7);
      cursor.Height = x;
    } else {
      cursor.Data = null;
    }
  }
  /// <summary>
  /// Returns the pixel under the cursor and moves one column right. Once column width - 1 has been
  /// read the cursor drops its buffer, so reads past the right edge return 0.
  /// </summary>
  public int ReadBit(ref BitCursor cursor) {
    if (cursor.Data == null) {
      return 0;
    }
    if (cursor.Height < 0) {
      cursor.Height++;
      return 0;
    }
    int bit = 0;
    bit = cursor.Data[cursor.Stride] >> cursor.Width & 1;
    if (++cursor.Height == width) {
      cursor.Data = null;
    } else {
      // Bits are walked from bit 7 down to bit 0, then on to bit 7 of the next byte.
      if (cursor.Width != 0) {
        cursor.Width--;
      } else {
        cursor.Stride++;
        cursor.Width = 7;
      }
    }
    return bit;
  }
  /// <summary>
  /// Copies a whole row, padding bits included, within the same buffer; Array.Copy copes with
  /// overlapping ranges. Both rows must lie inside the bitmap.
  /// </summary>
  public void CopyRow(int targetRow, int sourceRow) {
    System.Array.Copy(data, sourceRow * stride, data, targetRow * stride, stride);
  }
  /// <summary>
  /// Combines source into this bitmap with its top-left corner at (x, y), clipped to this bitmap.
  /// op selects the combine: 0 OR, 1 AND, 2 XOR, 3 XOR with inverted source, 4 replace; any other
  /// op writes the destination bytes back unchanged. Each row is processed a byte at a time, with
  /// source bytes shifted right by x &amp; 7 to line up with destination bytes.
  /// </summary>
  public void Blit(MonoBitmap source, int x, int y, uint op) {
    int startRow;
    // startRow and endRow count source rows, so source rows falling above or below this bitmap are
    // skipped. Example: y = -3 starts at source row 3.
    if (y < 0) {
      startRow = -y;
    } else {
      startRow = 0;
    }
    int endRow;
    if (y + source.height > height) {
      endRow = height - y;
    } else {
      endRow = source.height;
    }
    if (startRow >= endRow) {
      return;
    }
    int startCol;
    // startCol rounds x down to a byte boundary, so x = 13 gives 8. endCol is the exclusive
    // destination column where copying stops, clipped to width.
    if (x >= 0) {
      startCol = x & -8;
    } else {
      startCol = 0;
    }
    int endCol = x + source.width;
    if (endCol > width) {
      endCol = width;
    }
    if (startCol >= endCol) {
      return;
    }
    // shift is the bit offset of x inside its byte. For an unaligned endCol, keepMask covers the
    // last byte's bits after endCol, which are preserved, and lastMask the bits before it.
    // Example: endCol = 13 gives keepMask 0x07 and a lastMask low byte of 0xF8.
    uint shift = (uint)(x & 7);
    uint keepShift = 8u - shift;
    uint keepMask = (uint)(255 >> (endCol & 7));
    uint lastMask = (uint)(255 << ((endCol & 7) == 0 ? 0 : 8 - (endCol & 7)));
    // singleMask is the part of one byte between x and endCol. Example: x = 2 and endCol = 6 give
    // 0x3F & 0x3FC = 0x3C, which covers columns 2 to 5. singleByte is true when the first byte
    // boundary is also the byte holding column endCol - 1.
    uint singleMask = (uint)(255 >> (int)shift & (long)(ulong)lastMask);
    bool singleByte = startCol == (endCol - 1 & -8);
    int row = startRow;
    int col;
    byte[] srcData;
    int srcIndex;
    byte[] dstData;
    int dstIndex;
    uint dstByte;
    uint srcByte;
    uint merged;
    // A do-while is used because the startRow < endRow check above guarantees at least one row.
    do {
      // The row's first source byte, shifted right by shift, lands in the destination byte holding
      // x; lastMask trims it to end at endCol.
      if (singleByte) {
        if (x >= 0) {
          dstData = data;
          dstIndex = (y + row) * stride + (x >> 3);
          srcData = source.data;
          srcIndex = row * source.stride;
          dstByte = dstData[dstIndex];
          srcByte = srcData[srcIndex];
          switch (op) {
          case 0:
              dstByte |= srcByte >> (int)shift & lastMask;
              break;
          case 1:
              // 65280 feeds ones into the bits shifted in from the left, so the AND keeps
              // destination pixels before x, while keepMask keeps those after endCol. Example:
              // shift 3 and srcByte 0x0F give 0xFF0F >> 3, whose low byte is 0xE1.
              dstByte &= (65280u | srcByte) >> (int)shift | keepMask;
              break;
          case 2:
              dstByte ^= srcByte >> (int)shift & lastMask;
              break;
          case 3:
              dstByte ^= (srcByte ^ 255u) >> (int)shift & lastMask;
              break;
          case 4:
              dstByte = dstByte & ~singleMask | srcByte >> (int)shift & singleMask;
              break;
          }
          dstData[dstIndex] = (byte)dstByte;
        } else {
          dstData = data;
          dstIndex = (y + row) * stride;
          srcData = source.data;
          srcIndex = row * source.stride + (-x >> 3);
          dstByte = dstData[dstIndex];
          srcByte = srcData[srcIndex];
          switch (op) {
          case 0:
              dstByte |= srcByte & lastMask;
              break;
          case 1:
              dstByte &= srcByte | keepMask;
              break;
          case 2:
              dstByte ^= srcByte & lastMask;
              break;
          case 3:
              dstByte ^= (srcByte ^ 255u) & lastMask;
              break;
          case 4:
              dstByte = srcByte & lastMask | dstByte & keepMask;
              break;
          }
          dstData[dstIndex] = (byte)dstByte;
        }
      } else if (x >= 0) {
        dstData = data;
        dstIndex = (y + row) * stride + (x >> 3);
        srcData = source.data;
        srcIndex = row * source.stride;
        srcByte = srcData[srcIndex++];
        dstByte = dstData[dstIndex];
        switch (op) {
        case 0:
            dstByte |= srcByte >> (int)shift;
            break;
        case 1:
            dstByte &= (65280u | srcByte) >> (int)shift;
            break;
        case 2:
            dstByte ^= srcByte >> (int)shift;
            break;
        case 3:
            dstByte ^= (srcByte ^ 255u) >> (int)shift;
            break;
        case 4:
            // 255 << keepShift keeps the top shift bits of the destination, which lie left of x.
            // Example: shift 3 gives a low byte of 0xE0; shift 0 keeps nothing.
            dstByte = (uint)((long)(ulong)dstByte & 255 << (int)keepShift) | srcByte >> (int)shift;
            break;
        }
        dstData[dstIndex++] = (byte)dstByte;
        // col advances one destination byte at a time. The loop handles the full middle bytes and
        // stops while the last, possibly partial, byte is still left for the masked tail below.
        col = startCol + 8;
        while (col < endCol - 8) {
          dstByte = dstData[dstIndex];
          uint previous = srcByte;
          srcByte = srcData[srcIndex++];
          // Each middle byte joins two neighbouring source bytes. With shift 3 it takes the low 3
          // bits of previous and the high 5 bits of the new byte.
          merged = (previous << 8 | srcByte) >> (int)shift & 255u;
          switch (op) {
          case 0:
              dstByte |= merged;
              break;
          case 1:
              dstByte &= merged;
              break;
          case 2:
              dstByte ^= merged;
              break;
          case 3:
              dstByte ^= merged ^ 255u;
              break;
          case 4:
              dstByte = merged;
              break;
          }
          dstData[dstIndex++] = (byte)dstByte;
          col += 8;
        }
        // The final destination byte is combined under lastMask and keepMask so that pixels past
        // endCol survive; this step reads one more source byte.
        dstByte = dstData[dstIndex];
        uint lastPrevious = srcByte;
        srcByte = srcData[srcIndex++];
        merged = (lastPrevious << 8 | srcByte) >> (int)shift & 255u;
        switch (op) {
        case 0:
            dstByte |= merged & lastMask;
            break;
        case 1:
            dstByte &= merged | keepMask;
            break;
        case 2:
            dstByte ^= merged & lastMask;
            break;
        case 3:
            dstByte ^= (merged ^ 255u) & lastMask;
            break;
        case 4:
            dstByte = merged & lastMask | dstByte & keepMask;
            break;
        }
        dstData[dstIndex] = (byte)dstByte;
      } else {
        dstData = data;
        dstIndex = (y + row) * stride;
        srcData = source.data;
        srcIndex = row * source.stride + (-x >> 3);
        srcByte = srcData[srcIndex++];
        col = startCol;
        while (col < endCol - 8) {
          dstByte = dstData[dstIndex];
          uint previous = srcByte;
          srcByte = srcData[srcIndex++];
          merged = (previous << 8 | srcByte) >> (int)shift & 255u;
          switch (op) {
          case 0:
              dstByte |= merged;
              break;
          case 1:
              dstByte &= merged;
              break;
          case 2:
              dstByte ^= merged;
              break;
          case 3:
              dstByte ^= merged ^ 255u;
              break;
          case 4:
              dstByte = merged;
              break;
          }
          dstData[dstIndex++] = (byte)dstByte;
          col += 8;
        }
        dstByte = dstData[dstIndex];
        uint lastPrevious = srcByte;
        srcByte = srcData[srcIndex++];
        merged = (lastPrevious << 8 | srcByte) >> (int)shift & 255u;
        switch (op) {
        case 0:
            dstByte |= merged & lastMask;
            break;
        case 1:
            dstByte &= merged | keepMask;
            break;
        case 2:
            dstByte ^= merged & lastMask;
            break;
        case 3:
            dstByte ^= (merged ^ 255u) & lastMask;
            break;
        case 4:
            dstByte = merged & lastMask | dstByte & keepMask;
            break;
        }
        dstData[dstIndex] = (byte)dstByte;
      }
    } while (++row < endRow);
  }
  /// <summary>
  /// Returns the live buffer, not a copy, so writes through it change this bitmap. Its length is
  /// one more than GetByteCount.
  /// </summary>
  public byte[] GetData() {
    return data;
  }
  public int GetByteCount() {
    return height * stride;
  }
  /// <summary>
  /// Deep-copies original's pixel bytes under the same size rules as the public constructor.
  /// </summary>
  private MonoBitmap(uint segmentId, MonoBitmap original) : base(segmentId) {
    width = original.width;
    height = original.height;
    stride = original.stride;
    if (width > 0 && height > 0 && stride > 0 && !(height >= 2147483646 / stride)) {
      data = new byte[height * stride + 1];
      System.Array.Copy(original.data, data, height * stride);
      data[height * stride] = 0;
    } else {
      data = null;
    }
  }
  /// <summary>
  /// Writes value from buffer[start] up to but excluding buffer[end]; an empty range never touches
  /// buffer, even when it is null.
  /// </summary>
  private static void FillRange(byte[] buffer, int start, int end, byte value) {
    for (int index = start; index < end; index++) {
      buffer[index] = value;
    }
  }
}
/// <summary>
/// Holds a TableEntry array by reference; GetTables hands back that same array, so no copy is made
/// on the way in or out.
/// </summary>
internal class TableSegment : Segment5 {
  private TableEntry[] tables;
  public TableSegment(uint segmentId, TableEntry[] tables) : base(segmentId) {
    this.tables = tables;
  }
  public override SegmentKind Kind {
    get {
      return SegmentKind.Table;
    }
  }
  public TableEntry[] GetTables() {
    return tables;
  }
}
/// <summary>
/// Fixed store of count pattern bitmaps. Slots are null until SetItem fills them, and an index
/// outside 0 to count - 1 throws IndexOutOfRangeException.
/// </summary>
internal class PatternDictionary : Segment5 {
  private int count;
  private MonoBitmap[] patterns;
  public PatternDictionary(uint segmentId, int count) : base(segmentId) {
    this.count = count;
    patterns = new MonoBitmap[this.count];
  }
  public override SegmentKind Kind {
    get {
      return SegmentKind.PatternDictionary;
    }
  }
  public int Count {
    get {
      return count;
    }
  }
  public void SetItem(int index, MonoBitmap pattern) {
    patterns[index] = pattern;
  }
  public MonoBitmap GetItem(int index) {
    return patterns[index];
  }
}
/// <summary>
/// Base for the segment types: carries a mutable segment id and a Kind that each subclass
/// overrides; the base reports Other.
/// </summary>
internal class Segment5 {
  private uint segmentId;
  public Segment5(uint segmentId) {
    this.segmentId = segmentId;
  }
  public uint SegmentId {
    get {
      return segmentId;
    }
    set {
      segmentId = value;
    }
  }
  public virtual SegmentKind Kind {
    get {
      return SegmentKind.Other;
    }
  }
}
/// <summary>
/// Like PatternDictionary, a fixed array of count bitmaps, here indexed by uint cast to int, plus
/// two ContextTable slots that stay null until set.
/// </summary>
internal class SymbolDictionary : Segment5 {
  private int count;
  private MonoBitmap[] symbols;
  private ContextTable firstTable;
  private ContextTable secondTable;
  public SymbolDictionary(uint segmentId, int count) : base(segmentId) {
    this.count = count;
    symbols = new MonoBitmap[this.count];
    firstTable = null;
    secondTable = null;
  }
  public override SegmentKind Kind {
    get {
      return SegmentKind.SymbolDictionary;
    }
  }
  public int Count {
    get {
      return count;
    }
  }
  public void SetSymbol(uint index, MonoBitmap symbol) {
    symbols[(int)index] = symbol;
  }
  public MonoBitmap GetSymbol(uint index) {
    return symbols[(int)index];
  }
  public void SetFirstTable(ContextTable table) {
    firstTable = table;
  }
  public void SetSecondTable(ContextTable table) {
    secondTable = table;
  }
  public ContextTable GetFirstTable() {
    return firstTable;
  }
  public ContextTable GetSecondTable() {
    return secondTable;
  }
}
/// <summary>
/// Reads bit fields most significant bit first under a byte budget. All state is static, so every
/// caller shares one reader: Begin comes before a run of TryRead calls and End after it, and reads
/// from two streams interleaved would share the same buffered bits.
/// </summary>
internal class BitSource {
  private static uint buffer;
  private static int bitCount;
  private static bool afterMarker;
  private static int remaining;
  /// <summary>
  /// Refills one byte at a time until count bits are buffered, then returns the next count bits. A
  /// byte following 0xFF contributes only its low 7 bits, so bytes 0xFF then 0x05 buffer 8 + 7 = 15
  /// bits. It returns false when the budget or the stream runs out, with value unchanged and
  /// already buffered bits kept.
  /// </summary>
  internal static bool TryRead(System.IO.Stream stream, int count, ref int value) {
    while (bitCount < count) {
      if (remaining == 0) {
        return false;
      }
      int next = stream.ReadByte();
      if (next == -1) {
        return false;
      }
      if (afterMarker) {
        buffer = buffer << 7 | (byte)(next & 127);
        bitCount += 7;
      } else {
        buffer = buffer << 8 | (byte)(next & 255);
        bitCount += 8;
      }
      afterMarker = next == 255;
      remaining--;
    }
    // bitCount is the number of unread bits at the bottom of buffer. Shifting right by bitCount -
    // count brings the wanted bits down, and the mask keeps count of them; for example, bitCount
    // 15 and count 4 shift by 11.
    value = (int)((long)(ulong)(buffer >> bitCount - count) & (1 << count) - 1);
    bitCount -= count;
    return true;
  }
  /// <summary>
  /// Sets the byte budget and discards buffered bits by zeroing bitCount. Older bits left in buffer
  /// sit above the mask and never reach a result.
  /// </summary>
  internal static void Begin(int length) {
    bitCount = 0;
    afterMarker = false;
    remaining = length;
  }
  /// <summary>
  /// If the last byte read was 0xFF, the byte after it is consumed and charged to the budget. The
  /// remaining budget is then returned, telling the caller how many declared bytes are left.
  /// </summary>
  internal static int End(System.IO.Stream stream) {
    if (afterMarker) {
      stream.ReadByte();
      remaining--;
    }
    return remaining;
  }
  public BitSource() {
  }
}
/// <summary>
/// Reads one box header per ReadNext call and keeps the kind, the payload length and, for most
/// kinds, a buffered copy of the payload.
/// </summary>
internal class BoxReader {
  private int length;
  private int payloadLength;
  private System.IO.MemoryStream payload;
  private BoxKind format;
  public BoxReader() {
  }
  /// <summary>
  /// Returns false when the header cannot be read, when the computed payload length is negative, or
  /// when a payload to be buffered is longer than what the stream still holds.
  /// </summary>
  public bool ReadNext(System.IO.Stream stream) {
    payloadLength = 0;
    payload = null;
    int kindValue = 0;
    if (!StreamReadHelpers.TryReadUInt32(stream, ref length) || !StreamReadHelpers.TryReadUInt32(stream, ref kindValue)) {
      return false;
    }
    format = (BoxKind)kindValue;
    // Length 1 means an extended length follows, and 16 header bytes are subtracted; length 0
    // gives a payload length of 0. Any other length loses the 8 header bytes, so 20 gives 12.
    if (length == 1) {
      if (!StreamReadHelpers.TryReadCombinedUInt32(stream, ref length)) {
        return false;
      }
      payloadLength = length - 16;
    } else if (length == 0) {
      payloadLength = 0;
    } else {
      payloadLength = length - 8;
    }
    if (payloadLength < 0) {
      return false;
    }
    // Kinds with a nonzero class are not read here: Content stays null and the stream is left at
    // the start of their payload for the caller. Class 0 kinds are copied into Content.
    if (GetBoxClass(format) != 0 || ReadPayload(stream, payloadLength)) {
      return true;
    }
    return false;
  }
  public BoxKind Kind {
    get {
      return format;
    }
  }
  public System.IO.MemoryStream Content {
    get {
      return payload;
    }
  }
  public int Length {
    get {
      return payloadLength;
    }
  }
  /// <summary>
  /// Class 1 covers header, resolution and uuid-info boxes, class 2 the contiguous codestream, and
  /// 0 every other kind; ReadNext only tests zero against nonzero.
  /// </summary>
  private int GetBoxClass(BoxKind kind) {
    if (kind == BoxKind.JP2Header || kind == BoxKind.Resolution || kind == BoxKind.UuidInfo) {
      return 1;
    }
    if (kind == BoxKind.ContiguousCodestream) {
      return 2;
    }
    return 0;
  }
  /// <summary>
  /// Uses the stream's Length and Position, so the stream must support seeking. The MemoryStream is
  /// rewound to 0 so that it can be read from the start.
  /// </summary>
  private bool ReadPayload(System.IO.Stream stream, int count) {
    long available = stream.Length - stream.Position;
    if (available < count) {
      return false;
    }
    byte[] bytes = new byte[count];
    stream.Read(bytes, 0, count);
    payload = new System.IO.MemoryStream();
    payload.Write(bytes, 0, bytes.Length);
    payload.Position = 0L;
    return true;
  }
}
/// <summary>
/// Mutable record for one code block. Property names differ from the backing fields (ZeroPlanes
/// reads depth, DataLength reads stepX, Pass reads quantizer), so go by the properties.
/// </summary>
internal class CodeBlock : System.ICloneable {
  private int leftBound;
  private int topBound;
  private int rightBound;
  private int bottomBound;
  private bool isCoded;
  private int depth;
  private PassKind quantizer;
  private int precision;
  private SampleState[] passes;
  private int levels;
  private int stepX;
  private int stepY;
  private ArithmeticDecoder style;
  private ContextTable table;
  public int X0 {
    get {
      return leftBound;
    }
    set {
      leftBound = value;
    }
  }
  public int Y0 {
    get {
      return topBound;
    }
    set {
      topBound = value;
    }
  }
  public int X1 {
    get {
      return rightBound;
    }
    set {
      rightBound = value;
    }
  }
  public int Y1 {
    get {
      return bottomBound;
    }
    set {
      bottomBound = value;
    }
  }
  public bool Included {
    get {
      return isCoded;
    }
    set {
      isCoded = value;
    }
  }
  public int ZeroPlanes {
    get {
      return depth;
    }
    set {
      depth = value;
    }
  }
  public PassKind Pass {
    get {
      return quantizer;
    }
    set {
      quantizer = value;
    }
  }
  public int LengthIndicator {
    get {
      return precision;
    }
    set {
      precision = value;
    }
  }
  public SampleState[] Samples {
    get {
      return passes;
    }
    set {
      passes = value;
    }
  }
  public int PassCount {
    get {
      return levels;
    }
    set {
      levels = value;
    }
  }
  public int DataLength {
    get {
      return stepX;
    }
    set {
      stepX = value;
    }
  }
  public int Inclusion {
    get {
      return stepY;
    }
    set {
      stepY = value;
    }
  }
  public ArithmeticDecoder Decoder {
    get {
      return style;
    }
    set {
      style = value;
    }
  }
  public ContextTable Contexts {
    get {
      return table;
    }
    set {
      table = value;
    }
  }
  /// <summary>
  /// Copies bounds, flags and counters and gives the copy its own Samples array holding the same
  /// elements. Decoder and Contexts are not carried over and stay null in the copy.
  /// </summary>
  public object Clone() {
    return new CodeBlock() {
      leftBound = leftBound,
      topBound = topBound,
      rightBound = rightBound,
      bottomBound = bottomBound,
      passes = (SampleState[])passes.Clone(),
      levels = levels,
      stepX = stepX,
      stepY = stepY,
      precision = precision,
      quantizer = quantizer,
      depth = depth,
      isCoded = isCoded
    };
  }
}
/// <summary>
/// Method and Precedence are backed by fields named rows and columns. Parameters is created in the
/// constructor, so it is non-null unless replaced.
/// </summary>
internal class HeaderInfo {
  private int rows;
  private int columns;
  private ComponentParameters frame;
  public HeaderInfo() {
    frame = new ComponentParameters();
  }
  public int Method {
    get {
      return rows;
    }
    set {
      rows = value;
    }
  }
  public int Precedence {
    get {
      return columns;
    }
    set {
      columns = value;
    }
  }
  public ComponentParameters Parameters {
    get {
      return frame;
    }
    set {
      frame = value;
    }
  }
}
/// <summary>
/// ColourSpace is backed by profile. Lab is created in the constructor, so it is non-null unless
/// replaced.
/// </summary>
internal class ComponentParameters {
  private MarkerKind profile;
  private ComponentParams parameters;
  public ComponentParameters() {
    parameters = new ComponentParams();
  }
  public MarkerKind ColourSpace {
    get {
      return profile;
    }
    set {
      profile = value;
    }
  }
  public ComponentParams Lab {
    get {
      return parameters;
    }
    set {
      parameters = value;
    }
  }
}
/// <summary>
/// Range and offset pairs for three components plus an illuminant value, all public and zero until
/// assigned.
/// </summary>
internal class ComponentParams {
  public int RangeL;
  public int OffsetL;
  public int RangeA;
  public int OffsetA;
  public int RangeB;
  public int OffsetB;
  public int Illuminant;
  public ComponentParams() {
  }
}
/// <summary>
/// Image and tile geometry plus one ChannelBank per tile. OffsetX and OffsetY read fields named
/// subsampleX and subsampleY, and ComponentCount reads depth.
/// </summary>
internal class CodestreamInfo {
  private HeaderInfo info;
  private int width;
  private int height;
  private int subsampleX;
  private int subsampleY;
  private int tileWidth;
  private int tileHeight;
  private int tileOffsetX;
  private int tileOffsetY;
  private int depth;
  private ChannelBank[] tiles;
  public CodestreamInfo() {
    info = new HeaderInfo();
  }
  public HeaderInfo ColourSpec {
    get {
      return info;
    }
  }
  public int Width {
    get {
      return width;
    }
    set {
      width = value;
    }
  }
  public int Height {
    get {
      return height;
    }
    set {
      height = value;
    }
  }
  public int OffsetX {
    get {
      return subsampleX;
    }
    set {
      subsampleX = value;
    }
  }
  public int OffsetY {
    get {
      return subsampleY;
    }
    set {
      subsampleY = value;
    }
  }
  public int TileWidth {
    get {
      return tileWidth;
    }
    set {
      tileWidth = value;
    }
  }
  public int TileHeight {
    get {
      return tileHeight;
    }
    set {
      tileHeight = value;
    }
  }
  public int TileOffsetX {
    get {
      return tileOffsetX;
    }
    set {
      tileOffsetX = value;
    }
  }
  public int TileOffsetY {
    get {
      return tileOffsetY;
    }
    set {
      tileOffsetY = value;
    }
  }
  public int ComponentCount {
    get {
      return depth;
    }
    set {
      depth = value;
    }
  }
  /// <summary>
  /// Ceiling division of the width past TileOffsetX by TileWidth, and likewise for TilesDown.
  /// Example: Width 1000, offset 0 and TileWidth 256 give (1000 + 255) / 256 = 4; a zero tile size
  /// throws DivideByZeroException.
  /// </summary>
  public int TilesAcross {
    get {
      return (Width - TileOffsetX + TileWidth - 1) / TileWidth;
    }
  }
  public int TilesDown {
    get {
      return (Height - TileOffsetY + TileHeight - 1) / TileHeight;
    }
  }
  public ChannelBank[] Tiles {
    get {
      return tiles;
    }
  }
  /// <summary>
  /// Sets all geometry at once. Arguments map to fields in order, so the third and fourth end up in
  /// OffsetX and OffsetY.
  /// </summary>
  public void SetSize(int width, int height, int subsampleX, int subsampleY, int tileWidth, int tileHeight, int tileOffsetX, int tileOffsetY, int depth) {
    this.width = width;
    this.height = height;
    this.subsampleX = subsampleX;
    this.subsampleY = subsampleY;
    this.tileWidth = tileWidth;
    this.tileHeight = tileHeight;
    this.tileOffsetX = tileOffsetX;
    this.tileOffsetY = tileOffsetY;
    this.depth = depth;
  }
  /// <summary>
  /// Replaces Tiles with count new banks, each sized by ComponentCount at call time, so SetSize has
  /// to come first. Tiles is null before the first call.
  /// </summary>
  public void CreateTiles(int count) {
    tiles = new ChannelBank[count];
    for (int index = 0; index < count; index++) {
      tiles[index] = new ChannelBank(ComponentCount);
    }
  }
}
/// <summary>
/// Clone copies the bounds and gives the copy a new Precincts array that still holds the same
/// Precinct objects, so precinct state stays shared.
/// </summary>
internal class Subband : System.ICloneable {
  private int offsetX;
  private int offsetY;
  private int sizeX;
  private int sizeY;
  private Precinct[] components;
  public int X0 {
    get {
      return offsetX;
    }
    set {
      offsetX = value;
    }
  }
  public int Y0 {
    get {
      return offsetY;
    }
    set {
      offsetY = value;
    }
  }
  public int X1 {
    get {
      return sizeX;
    }
    set {
      sizeX = value;
    }
  }
  public int Y1 {
    get {
      return sizeY;
    }
    set {
      sizeY = value;
    }
  }
  public Precinct[] Precincts {
    get {
      return components;
    }
    set {
      components = value;
    }
  }
  public object Clone() {
    return new Subband() {
      Precincts = (Precinct[])components.Clone(),
      offsetX = offsetX,
      offsetY = offsetY,
      sizeX = sizeX,
      sizeY = sizeY
    };
  }
}
/// <summary>
/// Starts with four three-element arrays exposed as BandX0, BandY0, BandX1 and BandY1. The scalar
/// properties read differently named fields: X0 reads layers and PrecinctWidthExponent reads mode.
/// </summary>
internal class ChannelTap : System.ICloneable {
  private int layers;
  private int levels;
  private int flags;
  private int spacing;
  private int[] exponents;
  private int[] mantissas;
  private int[] steps;
  private int[] weights;
  private int mode;
  private int order;
  private Subband band;
  public ChannelTap() {
    exponents = new int[3];
    mantissas = new int[3];
    steps = new int[3];
    weights = new int[3];
  }
  public int PrecinctWidthExponent {
    get {
      return mode;
    }
    set {
      mode = value;
    }
  }
  public int PrecinctHeightExponent {
    get {
      return order;
    }
    set {
      order = value;
    }
  }
  public int X0 {
    get {
      return layers;
    }
    set {
      layers = value;
    }
  }
  public int Y0 {
    get {
      return levels;
    }
    set {
      levels = value;
    }
  }
  public int X1 {
    get {
      return flags;
    }
    set {
      flags = value;
    }
  }
  public int Y1 {
    get {
      return spacing;
    }
    set {
      spacing = value;
    }
  }
  public int[] BandX0 {
    get {
      return exponents;
    }
  }
  public int[] BandY0 {
    get {
      return mantissas;
    }
  }
  public int[] BandX1 {
    get {
      return steps;
    }
  }
  public int[] BandY1 {
    get {
      return weights;
    }
  }
  public Subband Band {
    get {
      return band;
    }
    set {
      band = value;
    }
  }
  /// <summary>
  /// Scalars are copied, but the four band arrays are shared with the original, so writing an
  /// element through the copy's BandX0 changes the original too. Only Band is cloned, and it stays
  /// null when unset.
  /// </summary>
  public object Clone() {
    ChannelTap copy = new ChannelTap();
    copy.mode = mode;
    copy.order = order;
    copy.layers = layers;
    copy.levels = levels;
    copy.flags = flags;
    copy.spacing = spacing;
    copy.exponents = exponents;
    copy.mantissas = mantissas;
    copy.steps = steps;
    copy.weights = weights;
    if (band != null) {
      copy.band = (Subband)band.Clone();
    }
    return copy;
  }
}
/// <summary>
/// BlocksWide and BlocksHigh are backed by fields named precision and flags.
/// </summary>
internal class Precinct : System.ICloneable {
  private int originX;
  private int originY;
  private int endX;
  private int endY;
  private int precision;
  private int levels;
  private int flags;
  private TagTreeNode[] resolutions;
  private TagTreeNode[] precincts;
  private CodeBlock[] codeBlocks;
  public int X0 {
    get {
      return originX;
    }
    set {
      originX = value;
    }
  }
  public int Y0 {
    get {
      return originY;
    }
    set {
      originY = value;
    }
  }
  public int X1 {
    get {
      return endX;
    }
    set {
      endX = value;
    }
  }
  public int Y1 {
    get {
      return endY;
    }
    set {
      endY = value;
    }
  }
  public int BlocksWide {
    get {
      return precision;
    }
    set {
      precision = value;
    }
  }
  public int Levels {
    get {
      return levels;
    }
    set {
      levels = value;
    }
  }
  public int BlocksHigh {
    get {
      return flags;
    }
    set {
      flags = value;
    }
  }
  public TagTreeNode[] InclusionTree {
    get {
      return resolutions;
    }
    set {
      resolutions = value;
    }
  }
  public TagTreeNode[] ZeroPlaneTree {
    get {
      return precincts;
    }
    set {
      precincts = value;
    }
  }
  public CodeBlock[] Blocks {
    get {
      return codeBlocks;
    }
    set {
      codeBlocks = value;
    }
  }
  /// <summary>
  /// Gives the copy its own tree and block arrays, but the TagTreeNode and CodeBlock objects inside
  /// them are shared with this precinct.
  /// </summary>
  public object Clone() {
    return new Precinct() {
      originX = originX,
      originY = originY,
      endX = endX,
      endY = endY,
      precision = precision,
      levels = levels,
      flags = flags,
      InclusionTree = (TagTreeNode[])resolutions.Clone(),
      ZeroPlaneTree = (TagTreeNode[])precincts.Clone(),
      Blocks = (CodeBlock[])codeBlocks.Clone()
    };
  }
}
