/*
 * Reads each start and length pair of byte ranges from the stream, feeds the bytes to a
 * PdfKeyDerivation, and encodes the result with the current local time. It then writes the result
 * as a string object back into the same stream at position ranges[1], which follows the first
 * range when that range starts at 0.
 */
using System;
using System.IO;

internal class SegmentReader
{
	private Stream stream;
	private int[] ranges;
	private PdfDocumentReader document;

	public SegmentReader( Stream source, int[] sections, PdfDocumentReader data )
	{
		stream = source;
		ranges = sections;
		document = data;
	}

	public void Process()
	{
		PdfKeyDerivation derivation = new PdfKeyDerivation( document.Catalog, document.Pages, null, ResourceStrings.DecodeString( "", 58747 ), true );
		for ( int i = 0; i < this.ranges.Length; i += 2 )
		{
			byte[] buffer = new byte[ this.ranges[ i + 1 ] ];
			this.stream.Position = this.ranges[i];
			int bytesRead = this.stream.Read( buffer, 0, this.ranges[ i + 1 ] );
			derivation.Update( buffer, 0, buffer.Length );
		}
		PdfString result = new PdfString( derivation.GetEncoded( null, DateTime.Now, null ), true );
		result.Accept( new WriteContext( stream ) { output = { Position = this.ranges[1] } } );
	}
}
