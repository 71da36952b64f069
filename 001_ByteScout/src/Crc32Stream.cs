/*
 * Wraps another stream and feeds every byte read through it or written through it into a Crc325,
 * so CrcValue and ByteCount describe all data that has passed. An optional length limit caps
 * reads, and -99 means no limit. Seeking and setting the length throw NotSupportedException, and
 * Position reports the count of bytes seen. Close closes the wrapped stream only when leaveOpen is
 * false.
 */
using System;
using System.IO;

internal class Crc32Stream : Stream, IDisposable
{
	/// <summary>
	/// Marks "no limit"; the public constructors that take a length reject negative values, so a
	/// caller's length can never equal it.
	/// </summary>
	private static readonly long UnsetLengthLimit = -99L;

	internal Stream baseStream;

	private Crc325 crc;

	private long lengthLimit = -99L;

	private bool leaveOpen;

	public long ByteCount
	{
		get
		{
			return crc.TotalBytes;
		}
	}

	/// <summary>
	/// The single-argument form leaves the wrapped stream open on Close.
	/// </summary>
	public Crc32Stream(Stream stream)
		: this(true, UnsetLengthLimit, stream)
	{
	}

	public Crc32Stream(Stream stream, bool leaveOpen)
		: this(leaveOpen, UnsetLengthLimit, stream)
	{
	}

	public Crc32Stream(Stream stream, long length)
		: this(true, length, stream)
	{
		if (length < 0L)
		{
			throw new ArgumentException(ResourceStrings.DecodeString("", 60727));
		}
	}

	public Crc32Stream(Stream stream, long length, bool leaveOpen)
		: this(leaveOpen, length, stream)
	{
		if (length < 0L)
		{
			throw new ArgumentException(ResourceStrings.DecodeString("", 61382));
		}
	}

	private Crc32Stream(bool leaveOpen, long length, Stream stream)
	{
		baseStream = stream;
		crc = new Crc325();
		lengthLimit = length;
		this.leaveOpen = leaveOpen;
	}

	public int CrcValue
	{
		get
		{
			return crc.Crc;
		}
	}

	public bool LeaveOpen
	{
		get
		{
			return leaveOpen;
		}
		set
		{
			leaveOpen = value;
		}
	}

	/// <summary>
	/// With a limit, the request is cut down to the bytes still allowed. Example: with a limit of
	/// 10 and 8 bytes counted, a count of 4096 reads at most 2. Once 10 are counted it returns 0
	/// without touching the wrapped stream.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count)
	{
		int bytesToRead = count;
		if (lengthLimit != UnsetLengthLimit)
		{
			if (crc.TotalBytes >= lengthLimit)
			{
				return 0;
			}
			long remaining = lengthLimit - crc.TotalBytes;
			if (remaining < count)
			{
				bytesToRead = (int)remaining;
			}
		}
		int read = baseStream.Read(buffer, offset, bytesToRead);
		if (read > 0)
		{
			crc.Update(buffer, offset, read);
		}
		return read;
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		if (count > 0)
		{
			crc.Update(buffer, offset, count);
		}
		baseStream.Write(buffer, offset, count);
	}

	public override bool CanRead
	{
		get
		{
			return baseStream.CanRead;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return baseStream.CanSeek;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return baseStream.CanWrite;
		}
	}

	public override void Flush()
	{
		baseStream.Flush();
	}

	public override long Length
	{
		get
		{
			if (lengthLimit == UnsetLengthLimit)
			{
				return baseStream.Length;
			}
			return lengthLimit;
		}
	}

	public override long Position
	{
		get
		{
			return crc.TotalBytes;
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		throw new NotSupportedException();
	}

	public override void SetLength(long value)
	{
		throw new NotSupportedException();
	}

	void IDisposable.Dispose()
	{
		Close();
	}

	public override void Close()
	{
		base.Close();
		if (!leaveOpen)
		{
			baseStream.Close();
		}
	}
}
