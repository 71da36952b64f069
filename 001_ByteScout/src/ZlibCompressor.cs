using System.IO;
using System.IO.Compression;

/// <summary>
/// Writes data in the zlib format (RFC 1950) that PDF's FlateDecode expects: a two-byte header,
/// the deflated data, and the Adler-32 checksum of the uncompressed bytes. Nothing is complete in
/// the output stream before Finish is called; the output stream stays open.
/// </summary>
internal class ZlibCompressor
{
	private readonly Stream output;

	private readonly DeflateStream deflater;

	private readonly Adler32Checksum adler = new Adler32Checksum();

	private long checksum = 1L;

	private bool finished;

	/// <summary>
	/// The level runs from 0 (store) to 9 (best); -1 asks for the default level. Levels 1 to 3 are
	/// written as the fastest setting, the others as the optimal one.
	/// </summary>
	public ZlibCompressor(Stream output, int level)
	{
		this.output = output;
		CompressionLevel compression;
		int headerLevel;
		if (level == 0)
		{
			compression = CompressionLevel.NoCompression;
			headerLevel = 0;
		}
		else if (level > 0 && level <= 3)
		{
			compression = CompressionLevel.Fastest;
			headerLevel = 1;
		}
		else
		{
			compression = CompressionLevel.Optimal;
			headerLevel = level >= 7 ? 3 : 2;
		}
		// CMF 0x78: deflate with a 32K window. FLG carries the level and makes CMF * 256 + FLG a
		// multiple of 31.
		int flags = headerLevel << 6;
		flags += 31 - (0x78 * 256 + flags) % 31;
		output.WriteByte(0x78);
		output.WriteByte((byte)flags);
		this.deflater = new DeflateStream(output, compression, true);
	}

	public void Write(byte[] buffer, int offset, int count)
	{
		this.checksum = this.adler.ComputeAdler32(this.checksum, buffer, offset, count);
		this.deflater.Write(buffer, offset, count);
	}

	/// <summary>
	/// Ends the deflated data and writes the checksum. Later calls do nothing.
	/// </summary>
	public void Finish()
	{
		if (this.finished)
		{
			return;
		}
		this.finished = true;
		this.deflater.Dispose();
		this.output.WriteByte((byte)(this.checksum >> 24));
		this.output.WriteByte((byte)(this.checksum >> 16));
		this.output.WriteByte((byte)(this.checksum >> 8));
		this.output.WriteByte((byte)this.checksum);
	}
}
