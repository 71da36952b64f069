using System;
using System.IO;

/// <summary>
/// A pass-through stream that computes a CRC32 over the data read from or
/// written to the underlying stream, and can limit how many bytes are read.
/// </summary>
class Crc32Stream : System.IO.Stream, System.IDisposable
{
    internal Stream baseStream;

    private Crc32 crc;

    /// <summary>
    /// -99 marks "no limit". The public limit constructors reject negative limits, so a real limit
    /// never equals it.
    /// </summary>
    private static readonly Int64 UnsetLengthLimit = -99;
    private Int64 lengthLimit = -99;
    private bool leaveOpen;

    /// <summary>
    /// Wraps the given stream; the wrapped stream is left open on close.
    /// </summary>
    /// <param name="stream">The stream which will be read or written.</param>
    public Crc32Stream(Stream stream)
        : this(true, UnsetLengthLimit, stream)
    {
    }

    /// <summary>
    /// Wraps the given stream, specifying whether it is left open on close.
    /// </summary>
    /// <param name="stream">The stream which will be read or written.</param>
    /// <param name="leaveOpen">true to leave the wrapped stream open on close.</param>
    public Crc32Stream(Stream stream, bool leaveOpen)
        : this(leaveOpen, UnsetLengthLimit, stream)
    {
    }

    /// <summary>
    /// Wraps the given stream, limiting the number of bytes read from it.
    /// </summary>
    /// <param name="stream">The stream which will be read or written.</param>
    /// <param name="lengthLimit">The maximum number of bytes this stream will read from the underlying stream.</param>
    public Crc32Stream(Stream stream, Int64 lengthLimit)
        : this(true, lengthLimit, stream)
    {
        if (lengthLimit < 0)
            throw new ArgumentException("lengthLimit");
    }

    /// <summary>
    /// Wraps the given stream, limiting the number of bytes read from it and
    /// specifying whether it is left open on close.
    /// </summary>
    /// <param name="stream">The stream which will be read or written.</param>
    /// <param name="lengthLimit">The maximum number of bytes this stream will read from the underlying stream.</param>
    /// <param name="leaveOpen">true to leave the wrapped stream open on close.</param>
    public Crc32Stream(Stream stream, Int64 lengthLimit, bool leaveOpen)
        : this(leaveOpen, lengthLimit, stream)
    {
        if (lengthLimit < 0)
            throw new ArgumentException("Length short.");
    }

    private Crc32Stream(bool leaveOpen,
                Int64 lengthLimit,
                Stream stream)
    {
        this.baseStream = stream;
        this.crc = new Crc32();
        this.lengthLimit = lengthLimit;
        this.leaveOpen = leaveOpen;
    }


    /// <summary>
    /// Indicates the value of the the last-computed CRC32 checksum.
    /// </summary>
    public Int32 ChecksumValue
    {
        get { return this.crc.Checksum; }
    }



    /// <summary>
    /// Indicates the total number of bytes that have passed through
    /// this stream so far.
    /// </summary>
    public Int64 BytesProcessed
    {
        get { return this.crc.TotalBytes; }
    }



    /// <summary>
    /// Indicates whether this stream should leave the captive stream open on close.
    /// </summary>
    public bool CloseBaseOnDispose
    {
        // Holds leaveOpen: true keeps the wrapped stream open when this one closes.
        get { return this.leaveOpen; }
        set { this.leaveOpen = value; }
    }


    #region System.IO.Stream methods


    /// <summary>
    /// Read data, and also update the running Crc.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        // Once the limit is reached, reads return 0 without touching the wrapped stream.
        if (lengthLimit != UnsetLengthLimit &&
            this.crc.TotalBytes >= this.lengthLimit)
            return 0;

        if (this.lengthLimit != UnsetLengthLimit)
        {
            Int64 remaining = this.lengthLimit - this.crc.TotalBytes;
            // Shrinks the request to what the limit still allows. The cast cannot overflow,
            // because remaining is below count, an int.
            if (remaining < count)
            {
                count = (int)remaining;
            }
        }

        int n = this.baseStream.Read(buffer, offset, count);
        // Only bytes actually returned are checksummed and counted, so Position tracks the real
        // amount read.
        if (n > 0)
            this.crc.Update(buffer, offset, n);

        return n;
    }

    /// <summary>
    /// Write data, and also update the running Crc.
    /// </summary>
    public override void Write(byte[] buffer, int offset, int count)
    {
        // Bytes are counted before the wrapped Write runs, so they stay counted even if that Write
        // throws.
        if (count > 0)
            this.crc.Update(buffer, offset, count);
        this.baseStream.Write(buffer, offset, count);
    }


    /// <summary>
    /// Indicates whether the stream supports read operations.
    /// </summary>
    public override bool CanRead
    {
        get { return this.baseStream.CanRead; }
    }


    /// <summary>
    ///  Indicates whether the stream supports seek operations.
    /// </summary>
    public override bool CanSeek
    {
        get { return this.baseStream.CanSeek; }
    }


    /// <summary>
    /// Indicates whether the stream supports write operations.
    /// </summary>
    public override bool CanWrite
    {
        get { return this.baseStream.CanWrite; }
    }


    /// <summary>
    /// Flush the captive stream.
    /// </summary>
    public override void Flush()
    {
        this.baseStream.Flush();
    }


    /// <summary>
    /// The length limit if one was set, otherwise the length of the captive stream.
    /// </summary>
    public override long Length
    {
        get
        {
            // With a limit, the limit is reported even when the wrapped stream is shorter.
            if (this.lengthLimit == UnsetLengthLimit)
                return this.baseStream.Length;
            else
                return this.lengthLimit;
        }
    }

    /// <summary>
    /// The number of bytes that have passed through this stream.
    /// Setting this property is unsupported.
    /// </summary>
    public override long Position
    {
        // Reads and writes feed the same Crc32, so this counts both together.
        get { return this.crc.TotalBytes; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// This method is not supported.
    /// </summary>
    /// <param name="offset">irrelevant</param>
    /// <param name="origin">irrelevant</param>
    /// <returns>nothing</returns>
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        throw new NotSupportedException();
    }


    /// <summary>
    /// This method is not supported.
    /// </summary>
    ///
    /// <param name="value">This parameter is not used.</param>
    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    #endregion


    #region IDisposable members

    /// <summary>
    /// Dispose goes through Close, so the leaveOpen rule applies either way.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        this.Close();
    }

    /// <summary>
    /// Closes this stream, and the captive stream too unless it is to be left open.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (!this.leaveOpen)
            this.baseStream.Close();
    }
    #endregion
}
