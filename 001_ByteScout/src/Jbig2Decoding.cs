using System.IO;

/// <summary>
/// JBIG2Decode for PDF streams: decodes the stream's segments (with the symbol dictionaries of the
/// /JBIG2Globals stream named in the decode parameters) into the first page, one bit a pixel, rows
/// padded to whole bytes, 0 meaning black as PDF images take it.
/// </summary>
internal static class Jbig2Decoding
{
	public static MemoryStream Decode(MemoryStream data, PdfDictionary2 parameters)
	{
		Jbig2Decoder decoder = new Jbig2Decoder();
		PdfStream globals = parameters == null ? null : parameters["JBIG2Globals"] as PdfStream;
		if (globals != null)
		{
			globals.ApplyFilters();
			decoder.AddGlobals(globals.GetContentStream().ToArray());
		}
		decoder.AddData(data.ToArray());
		return new MemoryStream(decoder.GetPageData(0, true));
	}
}
