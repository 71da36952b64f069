/*
 * Presents a seekable stream over a base stream laid out as an 8-byte logical length followed by
 * data in 4096-byte blocks, each run through a CryptoHelper3 transform built from the cipher
 * factory and the block index. Only the block containing Position is cached in blockBuffer. Read
 * and Write copy through that cache, and MoveTo swaps blocks, writing the cached one back first
 * when it is dirty. The length header and any pending block reach the base stream only on Flush or
 * Dispose.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal class EncryptedStream : Stream
{
  private ICipherFactory cipherFactory;
  private Stream baseStream;
  /// <summary>
  /// Cache of the one block that holds Position; its length sets the block size used in all offset
  /// arithmetic below.
  /// </summary>
  private byte[] blockBuffer;
  private long position;
  private long length;
  /// <summary>
  /// Set when the logical length no longer matches the header last written; Flush rewrites the
  /// header and clears it.
  /// </summary>
  private bool lengthChanged;
  /// <summary>
  /// True while blockBuffer holds writes that have not yet been transformed and stored in the base
  /// stream.
  /// </summary>
  private bool bufferDirty;

  public override bool CanRead
  {
    get
    {
      return this.baseStream.CanRead;
    }
  }

  public override bool CanSeek
  {
    get
    {
      return this.baseStream.CanSeek;
    }
  }

  public override bool CanWrite
  {
    get
    {
      return this.baseStream.CanWrite;
    }
  }

  public override long Length
  {
    get
    {
      return this.length;
    }
  }

  public override long Position
  {
    get
    {
      return this.position;
    }
    set
    {
      this.MoveTo(value, false);
    }
  }

  public EncryptedStream(ICipherFactory cipherFactory, Stream baseStream)
  {
    this.blockBuffer = new byte[4096];
    this.cipherFactory = cipherFactory;
    this.baseStream = baseStream;
    // An empty base stream is treated as new: length stays zero and no block is loaded.
    if (baseStream.Length <= 0L)
      return;
    baseStream.Position = 0L;
    this.length = CryptoHelper3.ReadInt64(baseStream);
    // Forced, because Position is already 0 and MoveTo would otherwise see no block change and
    // skip the load.
    this.MoveTo(0L, true);
  }

  public override void SetLength(long value)
  {
    // The base stream gets the aligned length plus the 8-byte header, e.g. 112 + 8 = 120.
    long physicalLength = this.ToPhysicalOffset(this.AlignToBlock(value));
    this.baseStream.SetLength(physicalLength);
    this.UpdateLength(value);
  }

  public override long Seek(long offset, SeekOrigin origin)
  {
    switch (origin)
    {
      case SeekOrigin.Begin:
        long num1;
        this.Position = num1 = offset;
        return num1;
      case SeekOrigin.Current:
        long position;
        this.Position = position = this.Position + offset;
        return position;
      case SeekOrigin.End:
        long length;
        this.Position = length = this.Length + offset;
        return length;
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    int start = offset;
    // Clamps count to the bytes left before Length; Max keeps it at zero when Position is past the
    // end.
    count = (int) Math.Min((long) count, Math.Max(0L, this.Length - this.Position));
    // Example: Position 5000 gives offset 904, so the first copy takes at most 3192 bytes before
    // MoveTo loads the next block.
    int bufferOffset = (int) (this.Position % (long) this.blockBuffer.Length);
    while (count > 0)
    {
      int num = Math.Min(this.blockBuffer.Length - bufferOffset, count);
      Buffer.BlockCopy(this.blockBuffer, bufferOffset, buffer, offset, num);
      // Reaching the block end makes MoveTo load the next block, so later passes copy from offset
      // zero.
      this.MoveTo(this.Position + (long) num, false);
      offset += num;
      count -= num;
      bufferOffset = 0;
    }
    return offset - start;
  }

  public override void Write(byte[] buffer, int offset, int count)
  {
    int bufferOffset = (int) (this.Position % (long) this.blockBuffer.Length);
    while (count > 0)
    {
      int num = Math.Min(this.blockBuffer.Length - bufferOffset, count);
      Buffer.BlockCopy(buffer, offset, this.blockBuffer, bufferOffset, num);
      // Set before MoveTo so that a chunk filling the block to its end is written back when MoveTo
      // leaves that block.
      this.bufferDirty = true;
      this.MoveTo(this.Position + (long) num, false);
      offset += num;
      count -= num;
      bufferOffset = 0;
    }
    // Writes inside the existing range leave Length alone; only writing past the end extends it.
    if (this.Position <= this.Length)
      return;
    this.UpdateLength(this.Position);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.Flush();
    base.Dispose(disposing);
  }

  public override void Flush()
  {
    if (this.bufferDirty)
    {
      long position = this.Position;
      // A forced move to the current position writes the dirty block back and reloads it, leaving
      // Position unchanged.
      this.MoveTo(position, true);
    }
    if (this.lengthChanged)
    {
      // A zero-length stream is truncated to nothing, so a later constructor treats it as new and
      // skips the header.
      if (this.Length > 0L)
      {
        long alignedLength = this.AlignToBlock(this.Length);
        this.baseStream.SetLength(this.ToPhysicalOffset(alignedLength));
        this.baseStream.Position = 0L;
        CryptoHelper3.WriteInt64(this.baseStream, this.Length);
      }
      else
        this.baseStream.SetLength(0L);
      this.lengthChanged = false;
    }
    this.baseStream.Flush();
  }

  private void UpdateLength(long newLength)
  {
    long length = this.Length;
    if (length == newLength)
      return;
    this.lengthChanged = true;
    this.length = newLength;
  }

  private long ToPhysicalOffset(long offset)
  {
    // Skips the 8-byte length header stored at offset 0.
    return offset + 8L;
  }

  private long AlignToBlock(long value)
  {
    // Rounds up to a whole number of cipher blocks, e.g. 100 with block size 16 gives 112; 0 stays
    // 0.
    return (value + (long) this.cipherFactory.BlockSize - 1L) / (long) this.cipherFactory.BlockSize * (long) this.cipherFactory.BlockSize;
  }

  private void MoveTo(long newPosition, bool forceReload)
  {
    long currentBlock = this.Position / (long) this.blockBuffer.Length;
    long targetBlock = newPosition / (long) this.blockBuffer.Length;
    if (currentBlock != targetBlock | forceReload)
    {
      if (this.bufferDirty)
      {
        // The dirty block goes through the jxx transform for its own index, then is stored at that
        // block's physical offset.
        using (ICryptoTransform cryptoTransform = CryptoHelper3.jxx(this.cipherFactory, (int) currentBlock, 0))
          CryptoHelper3.TransformInPlace(cryptoTransform, this.blockBuffer, 0, this.blockBuffer.Length);
        this.baseStream.Position = this.ToPhysicalOffset(currentBlock * (long) this.blockBuffer.Length);
        this.baseStream.Write(this.blockBuffer, 0, this.blockBuffer.Length);
        this.bufferDirty = false;
      }
      this.baseStream.Position = this.ToPhysicalOffset(targetBlock * (long) this.blockBuffer.Length);
      int length = this.baseStream.Read(this.blockBuffer, 0, this.blockBuffer.Length);
      // Bytes past the end of the base stream are filled with random data; only the bytes actually
      // read go through the jxz transform.
      if (length < this.blockBuffer.Length)
      {
        byte[] numArray = new byte[this.blockBuffer.Length - length];
        RandomNumberGenerator.Create().GetBytes(numArray);
        Array.Copy(numArray, 0, this.blockBuffer, length, numArray.Length);
      }
      using (ICryptoTransform cryptoTransform = CryptoHelper3.jxz(this.cipherFactory, (int) targetBlock, 0))
        CryptoHelper3.TransformInPlace(cryptoTransform, this.blockBuffer, 0, length);
    }
    this.position = newPosition;
  }
}
