using System.IO;
using System.IO.Compression;

internal class ZlibStreams
{
	// Compresses an input stream into an output stream
	public static void CompressStream(Stream input, Stream output) {
		ZlibCompressor writer = new ZlibCompressor(output, -1);
		byte[] buffer = new byte[4096];
		 int read;
		while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
			writer.Write(buffer, 0, read);
		}
		writer.Finish();
	}

	// Decompresses an input stream into a memory stream
	public static MemoryStream DecompressToMemory(Stream input, PdfDictionary2 parameters) {
		MemoryStream result = new MemoryStream();
		// Damaged data ends the copy early instead of throwing, so the result holds only the bytes
		// decoded before the damage.
		LenientInflateStream inflater = new LenientInflateStream(input, new PredictorParams2(parameters));
		byte[] buffer = new byte[4096];
		int read;
		while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0) {
			result.Write(buffer, 0, read);
		}
		// The position is left at the end of the written data, so callers must rewind before
		// reading.
		return result;
	}
}
