using System.IO;
using JBig2Decoder.NETStandard;

/// <summary>
/// Decodes JBIG2Decode data (an embedded JBIG2 stream, with the global segments of /JBIG2Globals
/// when there are any) into one bit per pixel, rows padded to whole bytes, 0 meaning black as the
/// PDF specification has it. The decoding is JBig2Decoder.NETStandard's.
/// </summary>
internal static class Jbig2Decoding
{
	public static MemoryStream Decode(MemoryStream data, PdfDictionary2 parameters)
	{
		JBIG2StreamDecoder decoder = new JBIG2StreamDecoder();
		PdfStream globals = parameters == null ? null : parameters["JBIG2Globals"] as PdfStream;
		if (globals != null)
		{
			globals.ApplyFilters();
			byte[] globalData = globals.GetContentStream().ToArray();
			if (globalData.Length > 0)
			{
				decoder.SetGlobalData(globalData);
			}
		}
		int width;
		int height;
		decoder.DecodeJBIG2(data.ToArray(), out width, out height);
		// JBIG2 itself writes black as 1; the page is read back with the colours switched.
		return new MemoryStream(decoder.GetPageAsJBIG2Bitmap(0).GetData(true));
	}
}
