using System.IO;
using System.IO.Compression;

/// <summary>
/// Reads zlib data (a two-byte header, then deflate data) inflated. Unlike LenientInflateStream it
/// lets damaged data raise the decompressor's exception, so that a caller can tell a whole
/// stream from a broken one.
/// </summary>
internal class ZlibInputStream : ReadOnlyStreamBase
{
	private readonly DeflateStream inflater;

	public ZlibInputStream(Stream input)
	{
		// DeflateStream reads raw deflate data, so the two header bytes are passed over first.
		input.ReadByte();
		input.ReadByte();
		this.inflater = new DeflateStream(input, CompressionMode.Decompress, true);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		return this.inflater.Read(buffer, offset, count);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.inflater.Dispose();
		}
		base.Dispose(disposing);
	}
}
