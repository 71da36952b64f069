/*
 * Decompresses a zlib stream: it throws away the two header bytes, inflates the deflate data
 * behind them and, unless the predictor is 1, undoes the predictor through PredictorStream. Any
 * exception during a read is turned into end of stream.
 */
using System.IO;
using System.IO.Compression;

internal class LenientInflateStream : ReadOnlyStreamBase
{
	private readonly Stream innerStream;

	/// <summary>
	/// Set by the first read exception, after which every read reports end of stream without
	/// touching innerStream.
	/// </summary>
	private bool failed;

	// Opens a ZLib input stream
	internal LenientInflateStream(Stream input, PredictorParams2 predictorParams)
	{
		// Skip the two ZLIB header bytes
		int header = input.ReadByte();
		input.ReadByte();
		// Create decompressor
		innerStream = new DeflateStream(input, CompressionMode.Decompress, leaveOpen: true);
		if (predictorParams.Predictor != 1) {
			innerStream = new PredictorStream(innerStream, predictorParams);
		}
		failed = false;
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		if (failed) {
			return 0;
		}
		try {
			return innerStream.Read(buffer, offset, count);
		}
		catch {
			failed = true;
			return 0;
		}
	}

	public override int ReadByte()
	{
		if (failed) {
			return -1;
		}
		try {
			return innerStream.ReadByte();
		}
		catch {
			failed = true;
			return -1;
		}
	}
}
