using System;
using System.IO;
using BitMiracle.LibTiff.Classic;

/// <summary>
/// Encodes rows of one bit per pixel (padded to whole bytes, 1 meaning black) as CCITT Group 4 fax
/// data, as a /CCITTFaxDecode stream with /K -1 holds it. The rows are written as a Group 4 TIFF
/// strip in memory by LibTiff's fax codec, and the strip's raw data is read back.
/// </summary>
internal static class CcittFaxEncoder
{
	public static byte[] EncodeGroup4(byte[] data, int columns, int rows)
	{
		int rowLength = (columns + 7) / 8;
		MemoryStream tiffData = new MemoryStream();
		using (Tiff writer = Tiff.ClientOpen("ccitt", "w", tiffData, new TiffStream()))
		{
			writer.SetField(TiffTag.IMAGEWIDTH, columns);
			writer.SetField(TiffTag.IMAGELENGTH, rows);
			writer.SetField(TiffTag.BITSPERSAMPLE, 1);
			writer.SetField(TiffTag.SAMPLESPERPIXEL, 1);
			writer.SetField(TiffTag.ROWSPERSTRIP, rows);
			writer.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
			writer.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
			writer.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
			byte[] row = new byte[rowLength];
			for (int index = 0; index < rows; index++)
			{
				Array.Copy(data, index * rowLength, row, 0, rowLength);
				writer.WriteScanline(row, index);
			}
			writer.WriteDirectory();
		}
		using (Tiff reader = Tiff.ClientOpen("ccitt", "r", new MemoryStream(tiffData.ToArray()), new TiffStream()))
		{
			byte[] encoded = new byte[reader.RawStripSize(0)];
			reader.ReadRawStrip(0, encoded, 0, encoded.Length);
			return encoded;
		}
	}
}
