/*
 * Converts GDI+ bitmaps, loaded from a file path, an http or https address, a stream or an
 * existing Image, into a PdfStream of raw image samples plus dictionary entries for size, bit
 * depth and color space, and can write such a stream back out as a bitmap file. Each public
 * constructor goes through Initialize, which records the size, creates the stream and picks a
 * Write method by pixel format, or by an embedded profile, to write the samples. The compression
 * overloads run that path first and then, for Jpeg, set Compression and encode the source into the
 * same content stream. The internal constructor wraps an existing PdfStream instead, and Save can
 * rebuild a bitmap for only one image kind, throwing UnsupportedFormatException for the rest.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

internal class PdfImage
{
	/// <summary>
	/// Pixel size, set by Initialize or read from the wrapped stream's dictionary; InitializeMask
	/// and the indexed writers read these fields, so they must be set before WritePixels runs.
	/// </summary>
	private int width;

	private int height;

	/// <summary>
	/// Holds the image dictionary and its sample bytes; null only between construction and
	/// Initialize, or until the Compression setter creates it.
	/// </summary>
	private PdfStream stream;

	/// <summary>
	/// Set to true only by WriteArgb, which attaches a separate mask stream, or by the PdfStream
	/// constructor when its dictionary has a particular entry.
	/// </summary>
	private bool hasAlpha;

	private ImageCompression compression;

	public float Width => width;

	public float Height => height;

	internal bool HasAlpha => hasAlpha;

	public PdfImage(string path)
	{
		Image image = null;
		try
		{
			// Only absolute http and https URIs are downloaded; any other string, including a
			// relative path, is opened as a local file by the Bitmap constructor.
			if (Uri.TryCreate(path, UriKind.Absolute, out var result) && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps))
			{
				using WebClient webClient = new WebClient();
				MemoryStream memoryStream = new MemoryStream(webClient.DownloadData(result));
				Bitmap bitmap = (Bitmap)Image.FromStream(memoryStream, false, false);
				// GDI+ needs the source stream to stay open for the bitmap's whole life, so the
				// MemoryStream rides along in Tag and is disposed in the finally block after the
				// image.
				bitmap.Tag = memoryStream;
				image = bitmap;
			}
			else
			{
				image = new Bitmap(path);
			}
			hasAlpha = false;
			Initialize((Bitmap)image);
		}
		finally
		{
			if (image != null)
			{
				// Tag is read before Dispose so the download buffer can still be released
				// afterwards; for a file-loaded bitmap Tag holds no stream and nothing more is
				// disposed.
				var disposable = image.Tag as IDisposable;
				image.Dispose();
				disposable?.Dispose();
			}
		}
	}

	/// <summary>
	/// Defaults the JPEG quality to 75.
	/// </summary>
	public PdfImage(string path, ImageCompression compression)
		: this(path, compression, 75)
	{
	}

	/// <summary>
	/// Runs the plain path constructor first, so the stream, size and raw samples already exist
	/// before the compression is applied.
	/// </summary>
	public PdfImage(string path, ImageCompression compression, int quality)
		: this(path)
	{
		Compression = compression;
		if (compression == ImageCompression.Jpeg)
		{
			// For Jpeg the file is opened a second time and its encoded bytes go into the same
			// content stream that Initialize wrote to.
			Image image = Image.FromFile(path);
			JpegEncoder.Encode(image, stream.GetContentStream(), quality);
			image.Dispose();
		}
	}

	/// <summary>
	/// Reads the image without embedded color management or validation; the temporary bitmap is
	/// disposed whether or not Initialize succeeds.
	/// </summary>
	public PdfImage(Stream source)
	{
		Bitmap bitmap = null;
		try
		{
			Image image = Image.FromStream(source, false, false);
			hasAlpha = false;
			bitmap = (Bitmap)image;
			Initialize(bitmap);
		}
		finally
		{
			bitmap?.Dispose();
		}
	}

	public PdfImage(Stream source, ImageCompression compression)
		: this(source, compression, 75)
	{
	}

	/// <summary>
	/// Chains to the stream constructor and then, for Jpeg, decodes the same source stream again
	/// for the encoder.
	/// </summary>
	public PdfImage(Stream source, ImageCompression compression, int quality)
		: this(source)
	{
		Compression = compression;
		if (compression == ImageCompression.Jpeg)
		{
			Image image = Image.FromStream(source);
			JpegEncoder.Encode(image, stream.GetContentStream(), quality);
			image.Dispose();
		}
	}

	/// <summary>
	/// Works on a clone so the caller's Image is neither changed nor disposed; a source whose clone
	/// is not a Bitmap fails the cast and nothing is initialized.
	/// </summary>
	public PdfImage(Image source)
	{
		Bitmap bitmap = null;
		try
		{
			Image image = (Image)source.Clone();
			hasAlpha = false;
			bitmap = (Bitmap)image;
			Initialize(bitmap);
		}
		finally
		{
			bitmap?.Dispose();
		}
	}

	public PdfImage(Image source, ImageCompression compression)
		: this(source, compression, 75)
	{
	}

	/// <summary>
	/// Unlike the path and stream overloads, the JPEG encoder here is given the caller's original
	/// image rather than a newly loaded copy.
	/// </summary>
	public PdfImage(Image source, ImageCompression compression, int quality)
		: this(source)
	{
		Compression = compression;
		if (compression == ImageCompression.Jpeg)
		{
			JpegEncoder.Encode(source, stream.GetContentStream(), quality);
		}
	}

	/// <summary>
	/// Wraps an already parsed PdfStream; width and height come from two numeric dictionary
	/// entries, and alpha is assumed whenever a third entry is present.
	/// </summary>
	internal PdfImage(PdfStream source)
	{
		if (source == null)
		{
			throw new UnsupportedFormatException();
		}
		stream = source;
		width = (int)(source.Dictionary[ResourceStrings.DecodeString("", 57357)] as PdfNumber).GetValue();
		height = (int)(source.Dictionary[ResourceStrings.DecodeString("", 60564)] as PdfNumber).GetValue();
		hasAlpha = source.Dictionary[ResourceStrings.DecodeString("", 62687)] != null;
	}

	/// <summary>
	/// Calls ApplyFilters on the stored stream before reading its kind and samples, so the work
	/// happens on that shared instance itself.
	/// </summary>
	internal void Save(string path, ImageFormat format)
	{
		PdfStream pdfStream = stream;
		pdfStream.ApplyFilters();
		string kind = GetImageKind();
		// Only one image kind reaches SaveRgb; four other recognised kinds and any unrecognised
		// kind end in UnsupportedFormatException.
		if (!(kind == ResourceStrings.DecodeString("", 57452)))
		{
			if (kind == ResourceStrings.DecodeString("", 59552))
			{
				SaveUnsupportedA(path, format);
				return;
			}
			if (kind == ResourceStrings.DecodeString("", 59933))
			{
				SaveUnsupportedD(path, format);
				return;
			}
			if (kind == ResourceStrings.DecodeString("", 62666))
			{
				SaveUnsupportedB(path, format);
				return;
			}
			if (kind == ResourceStrings.DecodeString("", 58670))
			{
				SaveUnsupportedC(path, format);
				return;
			}
			throw new UnsupportedFormatException();
		}
		SaveRgb(path, format);
	}

	internal PdfStream GetPdfStream()
	{
		return stream;
	}

	internal ImageCompression Compression
	{
		get
		{
			return compression;
		}
		set
		{
			// Creates an empty stream when the setter runs before any pixels were written; when
			// the value is not Jpeg, no existing dictionary entry is removed.
			PdfStream current = stream;
			if (current == null)
			{
				stream = new PdfStream(new PdfDictionary2(), new MemoryStream());
			}
			compression = value;
			if (value == ImageCompression.Jpeg)
			{
				stream.Dictionary.Set(ResourceStrings.DecodeString("", 59950), new PdfName(ResourceStrings.DecodeString("", 63651)));
			}
		}
	}

	internal void WriteStream(MemoryStream output, FileOptions options)
	{
		if (stream != null)
		{
			// The options object resolves the stream as an XObject resource first, and the
			// resulting operator writes into the caller's output.
			new XObjectOperator(options.Resolve(ResourceKind.XObject, stream)).DecodeFromStream(output);
		}
	}

	/// <summary>
	/// Rebuilds a 24-bit bitmap from the stored samples: each pixel takes three components of the
	/// bit width given by the dictionary and stores them in reverse order, because GDI+ keeps
	/// 24-bit pixels as blue, green, red.
	/// </summary>
	private void SaveRgb(string path, ImageFormat format)
	{
		using Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
		int bitsPerComponent = (int)(stream.Dictionary[ResourceStrings.DecodeString("", 61777)] as PdfNumber).GetValue();
		// Rewinds the content stream, which may have been left at its end after writing or
		// filtering.
		stream.GetContentStream().Position = 0L;
		byte[] array = new byte[bitmapData.Stride * bitmapData.Height];
		BitReader2 reader = new BitReader2(stream.GetContentStream());
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				// Rows are addressed by Stride because GDI+ pads each row to a multiple of four
				// bytes; for width 5 a row holds 15 bytes of pixels but Stride is 16.
				array[i * bitmapData.Stride + j * 3 + 2] = (byte)reader.ReadBits(bitsPerComponent);
				array[i * bitmapData.Stride + j * 3 + 1] = (byte)reader.ReadBits(bitsPerComponent);
				array[i * bitmapData.Stride + j * 3] = (byte)reader.ReadBits(bitsPerComponent);
			}
		}
		Marshal.Copy(array, 0, bitmapData.Scan0, array.Length);
		bitmap.UnlockBits(bitmapData);
		bitmap.Save(path, format);
	}

	private void SaveUnsupportedA(string path, ImageFormat format)
	{
		throw new UnsupportedFormatException();
	}

	private void SaveUnsupportedB(string path, ImageFormat format)
	{
		throw new UnsupportedFormatException();
	}

	private void SaveUnsupportedC(string path, ImageFormat format)
	{
		throw new UnsupportedFormatException();
	}

	private void SaveUnsupportedD(string path, ImageFormat format)
	{
		throw new UnsupportedFormatException();
	}

	/// <summary>
	/// Reads the kind as a name entry; a missing entry or one of another type throws instead of
	/// returning null.
	/// </summary>
	private string GetImageKind()
	{
		if (!(stream.Dictionary[ResourceStrings.DecodeString("", 61088)] is PdfName result))
		{
			throw new UnsupportedFormatException();
		}
		return result.GetName();
	}

	private void Initialize(Bitmap bitmap)
	{
		width = bitmap.Width;
		height = bitmap.Height;
		// Each call creates a new stream and dictionary, replacing any earlier one.
		stream = new PdfStream(new PdfDictionary2(), new MemoryStream());
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 57759), new PdfName(ResourceStrings.DecodeString("", 59601)));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 62887), new PdfName(ResourceStrings.DecodeString("", 59713)));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 58213), new PdfNumber(bitmap.Width));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 58932), new PdfNumber(bitmap.Height));
		WritePixels(bitmap);
	}

	private void WritePixels(Bitmap bitmap)
	{
		// Looks for property item 34675; if present and its DocumentLoader reports any Version
		// other than 1, the profile-based writers are used instead of the pixel-format switch.
		int profileIndex = Array.IndexOf(bitmap.PropertyIdList, 34675);
		if (profileIndex != -1)
		{
			DocumentLoader profile = new DocumentLoader(bitmap.PropertyItems[profileIndex].Value);
			if (profile.Version != 1)
			{
				WriteWithProfile(bitmap);
				return;
			}
		}
		// Each listed format returns; the formats in the last group return without writing any
		// samples, leaving the content stream empty.
		switch (bitmap.PixelFormat)
		{
		case PixelFormat.Format24bppRgb:
			WriteRgb24(bitmap);
			return;
		case PixelFormat.Format32bppArgb:
			WriteArgb(bitmap);
			return;
		case PixelFormat.Format32bppRgb:
		case PixelFormat.Format32bppPArgb:
			WriteRgb32(bitmap);
			return;
		case PixelFormat.Format1bppIndexed:
		case PixelFormat.Format4bppIndexed:
		case PixelFormat.Format8bppIndexed:
		case PixelFormat.Indexed:
			WriteIndexed(bitmap);
			return;
		case PixelFormat.Undefined:
		case PixelFormat.Max:
		case PixelFormat.Gdi:
		case PixelFormat.Format16bppRgb555:
		case PixelFormat.Format16bppRgb565:
		case PixelFormat.Alpha:
		case PixelFormat.Format16bppArgb1555:
		case PixelFormat.PAlpha:
		case PixelFormat.Extended:
		case PixelFormat.Format16bppGrayScale:
		case PixelFormat.Format48bppRgb:
		case PixelFormat.Format64bppPArgb:
		case PixelFormat.Canonical:
		case PixelFormat.Format64bppArgb:
			return;
		}
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 59176), new PdfNumber(8.0));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 60726), new PdfName(ResourceStrings.DecodeString("", 57810)));
		stream.GetContentStream().Write(destination, 0, destination.Length);
		bitmap.UnlockBits(bitmapData);
	}

	/// <summary>
	/// GDI+ stores 32-bit ARGB in memory as blue, green, red, alpha, so each 4-byte pixel becomes
	/// three colour bytes in the main stream and one alpha byte in a separate mask stream that the
	/// image dictionary references.
	/// </summary>
	private void WriteArgb(Bitmap bitmap)
	{
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 60067), new PdfNumber(8.0));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 63673), new PdfName(ResourceStrings.DecodeString("", 60426)));
		PdfStream mask = new PdfStream(new PdfDictionary2(), new MemoryStream());
		InitializeMask(mask);
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 58871), mask);
		hasAlpha = true;
		MemoryStream memoryStream = stream.GetContentStream();
		memoryStream.SetLength(destination.Length);
		MemoryStream maskStream = mask.GetContentStream();
		// Stepping through the whole buffer by 4 works because 32-bit rows never need padding, so
		// Stride equals Width times 4.
		for (int i = 0; i < destination.Length; i += 4)
		{
			memoryStream.WriteByte(destination[i + 2]);
			memoryStream.WriteByte(destination[i + 1]);
			memoryStream.WriteByte(destination[i]);
			maskStream.WriteByte(destination[i + 3]);
		}
		bitmap.UnlockBits(bitmapData);
	}

	/// <summary>
	/// Used for 32bppRgb and 32bppPArgb: the fourth byte of each pixel is dropped, and
	/// premultiplied colour values are written as they are stored.
	/// </summary>
	private void WriteRgb32(Bitmap bitmap)
	{
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 61029), new PdfNumber(8.0));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 61865), new PdfName(ResourceStrings.DecodeString("", 62297)));
		MemoryStream memoryStream = stream.GetContentStream();
		memoryStream.SetLength(destination.Length);
		for (int i = 0; i < destination.Length; i += 4)
		{
			memoryStream.WriteByte(destination[i + 2]);
			memoryStream.WriteByte(destination[i + 1]);
			memoryStream.WriteByte(destination[i]);
		}
		bitmap.UnlockBits(bitmapData);
	}

	/// <summary>
	/// Unlike the 32-bit writers, this one loops by row and column through Stride so that the
	/// padding bytes at the end of each 24-bit row are skipped.
	/// </summary>
	private void WriteRgb24(Bitmap bitmap)
	{
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 63505), new PdfNumber(8.0));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 62238), new PdfName(ResourceStrings.DecodeString("", 62725)));
		MemoryStream memoryStream = stream.GetContentStream();
		memoryStream.SetLength(destination.Length);
		for (int i = 0; i < bitmap.Height; i++)
		{
			for (int j = 0; j < bitmap.Width; j++)
			{
				memoryStream.WriteByte(destination[i * bitmapData.Stride + j * 3 + 2]);
				memoryStream.WriteByte(destination[i * bitmapData.Stride + j * 3 + 1]);
				memoryStream.WriteByte(destination[i * bitmapData.Stride + j * 3]);
			}
		}
		bitmap.UnlockBits(bitmapData);
	}

	/// <summary>
	/// Copies packed palette indices row by row with padding removed, and builds an indexed color
	/// space from the palette; a 1-bit image gets a fixed two-entry table of 0 and 255 and its own
	/// palette is ignored.
	/// </summary>
	private void WriteIndexed(Bitmap bitmap)
	{
		// pixelsPerWord is how many pixels fit in a 32-bit word: 32 at 1 bit, 8 at 4 bits, 4 at 8
		// bits; a quarter of it is the number of pixels per byte.
		int pixelsPerWord = 32;
		switch (bitmap.PixelFormat)
		{
		case PixelFormat.Format1bppIndexed:
			pixelsPerWord /= 1;
			stream.Dictionary.Set(ResourceStrings.DecodeString("", 57818), new PdfNumber(1.0));
			break;
		case PixelFormat.Format4bppIndexed:
			pixelsPerWord /= 4;
			stream.Dictionary.Set(ResourceStrings.DecodeString("", 57818), new PdfNumber(4.0));
			break;
		case PixelFormat.Format8bppIndexed:
		case PixelFormat.Indexed:
			pixelsPerWord /= 8;
			stream.Dictionary.Set(ResourceStrings.DecodeString("", 57818), new PdfNumber(8.0));
			break;
		}
		PdfArray colorSpace = new PdfArray();
		colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 61322)));
		if (bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
		{
			byte[] bytes = new byte[2] { 0, 255 };
			colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 61413)));
			colorSpace.Add(new PdfNumber(1.0));
			colorSpace.Add(new PdfString(bytes, true));
		}
		else
		{
			Color[] entries = bitmap.Palette.Entries;
			byte[] array = new byte[entries.Length * 3];
			for (int i = 0; i < entries.Length; i++)
			{
				array[i * 3] = entries[i].R;
				array[i * 3 + 1] = entries[i].G;
				array[i * 3 + 2] = entries[i].B;
			}
			colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 58104)));
			// The high index is one less than the palette size, so a 256-entry palette yields 255
			// and a 768-byte lookup string.
			colorSpace.Add(new PdfNumber(entries.Length - 1));
			colorSpace.Add(new PdfString(array, true));
		}
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 58031), colorSpace);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		// wordsPerRow is width divided by pixelsPerWord, rounded up; bytesInLastWord is the last
		// word's pixels divided by pixels per byte, rounded up. For 4 bits and width 13:
		// pixelsPerWord 8, wordsPerRow 2, 5 pixels in the last word, 3 bytes, so each row copies 4
		// + 3 = 7 bytes instead of the 8-byte stride.
		int wordsPerRow = (width - width % pixelsPerWord) / pixelsPerWord + 1;
		if (width % pixelsPerWord == 0)
		{
			wordsPerRow--;
		}
		int pixelsInLastWord = width - (wordsPerRow - 1) * pixelsPerWord;
		int bytesInLastWord = (pixelsInLastWord - pixelsInLastWord % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
		if (pixelsInLastWord % (pixelsPerWord / 4) == 0)
		{
			bytesInLastWord--;
		}
		MemoryStream memoryStream = stream.GetContentStream();
		for (int row = 0; row < height; row++)
		{
			memoryStream.Write(destination, row * bitmapData.Stride, (wordsPerRow - 1) * 4 + bytesInLastWord);
		}
		bitmap.UnlockBits(bitmapData);
	}

	/// <summary>
	/// Describes the mask as an image with the same width and height as the main image, using 8
	/// bits per sample; it depends on width and height being set already.
	/// </summary>
	private void InitializeMask(PdfStream mask)
	{
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 58379), new PdfName(ResourceStrings.DecodeString("", 61758)));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 57375), new PdfName(ResourceStrings.DecodeString("", 62403)));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 61024), new PdfNumber(width));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 59293), new PdfNumber(height));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 60617), new PdfNumber(8.0));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 61058), new PdfName(ResourceStrings.DecodeString("", 58575)));
	}

	/// <summary>
	/// Reached from WritePixels only after the property was found, so the MissingPropertyException
	/// branch guards direct calls; indexed formats go to the palette writer and all others go to
	/// the direct writer.
	/// </summary>
	private void WriteWithProfile(Bitmap bitmap)
	{
		int profileIndex = Array.IndexOf(bitmap.PropertyIdList, 34675);
		if (profileIndex == -1)
		{
			throw new MissingPropertyException();
		}
		DocumentLoader profile = new DocumentLoader(bitmap.PropertyItems[profileIndex].Value);
		switch (bitmap.PixelFormat)
		{
		default:
			WriteDirectWithProfile(bitmap, profile);
			break;
		case PixelFormat.Indexed:
		case PixelFormat.Format1bppIndexed:
		case PixelFormat.Format4bppIndexed:
		case PixelFormat.Format8bppIndexed:
			WriteIndexedWithProfile(bitmap, profile);
			break;
		}
	}

	/// <summary>
	/// Chooses the format that LockBits converts pixels into from the profile version: 1 gives
	/// 1-bit indexed, 3 gives 24-bit RGB (a 32bppArgb bitmap goes to WriteArgb instead), and any
	/// other version gives 32-bit ARGB.
	/// </summary>
	private void WriteDirectWithProfile(Bitmap bitmap, DocumentLoader profile)
	{
		PixelFormat pixelFormat;
		if (profile.Version == 1)
		{
			pixelFormat = PixelFormat.Format1bppIndexed;
		}
		else if (profile.Version == 3)
		{
			if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
			{
				WriteArgb(bitmap);
				return;
			}
			pixelFormat = PixelFormat.Format24bppRgb;
		}
		else
		{
			pixelFormat = PixelFormat.Format32bppArgb;
		}
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, pixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 58138), new PdfNumber(8.0));
		// The profile object itself is stored as a dictionary entry of the image.
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 63560), profile);
		MemoryStream memoryStream = stream.GetContentStream();
		// Version 4 copies the locked buffer as it is, in GDI+ blue, green, red, alpha order;
		// version 3 reorders each 24-bit pixel to red, green, blue; other versions besides 1 write
		// no samples.
		if (profile.Version != 4)
		{
			if (profile.Version != 3)
			{
				if (profile.Version == 1)
				{
					if (bitmapData.PixelFormat == PixelFormat.Format1bppIndexed)
					{
						for (int i = 0; i < bitmap.Height; i++)
						{
							for (int j = 0; j < bitmapData.Stride; j++)
							{
								byte packed = destination[i * bitmapData.Stride + j];
								// Expands each packed byte into eight bytes of 0 or 255, taking
								// bit 0 first, and walks the full stride, so padding bits at the
								// end of each row are expanded too.
								for (int k = 0; k < 8; k++)
								{
									if (((packed >> k) & 1) == 1)
									{
										memoryStream.WriteByte(byte.MaxValue);
									}
									else
									{
										memoryStream.WriteByte(0);
									}
								}
							}
						}
					}
					else
					{
						for (int row = 0; row < bitmap.Height; row++)
						{
							for (int column = 0; column < bitmap.Width; column++)
							{
								memoryStream.WriteByte(destination[row * bitmapData.Stride + column]);
							}
						}
					}
				}
			}
			else
			{
				for (int row = 0; row < bitmap.Height; row++)
				{
					for (int column = 0; column < bitmap.Width; column++)
					{
						memoryStream.WriteByte(destination[row * bitmapData.Stride + column * 3 + 2]);
						memoryStream.WriteByte(destination[row * bitmapData.Stride + column * 3 + 1]);
						memoryStream.WriteByte(destination[row * bitmapData.Stride + column * 3]);
					}
				}
			}
		}
		else
		{
			memoryStream.Write(destination, 0, destination.Length);
		}
		bitmap.UnlockBits(bitmapData);
	}

	/// <summary>
	/// Builds the same unpadded index rows as WriteIndexed, but the color space array carries the
	/// profile object between its name and the high index.
	/// </summary>
	private void WriteIndexedWithProfile(Bitmap bitmap, DocumentLoader profile)
	{
		int pixelsPerWord = 32;
		switch (bitmap.PixelFormat)
		{
		case PixelFormat.Format1bppIndexed:
			pixelsPerWord /= 1;
			stream.Dictionary.Set(ResourceStrings.DecodeString("", 61444), new PdfNumber(1.0));
			break;
		case PixelFormat.Format4bppIndexed:
			pixelsPerWord /= 4;
			stream.Dictionary.Set(ResourceStrings.DecodeString("", 61444), new PdfNumber(4.0));
			break;
		case PixelFormat.Format8bppIndexed:
		case PixelFormat.Indexed:
			pixelsPerWord /= 8;
			stream.Dictionary.Set(ResourceStrings.DecodeString("", 61444), new PdfNumber(8.0));
			break;
		}
		Color[] entries = bitmap.Palette.Entries;
		byte[] array;
		// With profile version 4 each palette entry takes four bytes in alpha, red, green, blue
		// order; otherwise three bytes of red, green, blue.
		if (profile.Version == 4)
		{
			array = new byte[entries.Length * 4];
			for (int i = 0; i < entries.Length; i++)
			{
				array[i * 4] = entries[i].A;
				array[i * 4 + 1] = entries[i].R;
				array[i * 4 + 2] = entries[i].G;
				array[i * 4 + 3] = entries[i].B;
			}
		}
		else
		{
			array = new byte[entries.Length * 3];
			for (int i = 0; i < entries.Length; i++)
			{
				array[i * 3] = entries[i].R;
				array[i * 3 + 1] = entries[i].G;
				array[i * 3 + 2] = entries[i].B;
			}
		}
		PdfArray colorSpace = new PdfArray();
		colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 62287)));
		colorSpace.Add(profile);
		colorSpace.Add(new PdfNumber(entries.Length - 1));
		colorSpace.Add(new PdfString(array, true));
		stream.Dictionary.Set(ResourceStrings.DecodeString("", 58959), colorSpace);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
		byte[] destination = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, destination, 0, destination.Length);
		// Same row-length arithmetic as WriteIndexed: for 1 bit and width 20 there is one word
		// holding 20 pixels, which round up to 3 bytes per row.
		int wordsPerRow = (width - width % pixelsPerWord) / pixelsPerWord + 1;
		if (width % pixelsPerWord == 0)
		{
			wordsPerRow--;
		}
		int pixelsInLastWord = width - (wordsPerRow - 1) * pixelsPerWord;
		int bytesInLastWord = (pixelsInLastWord - pixelsInLastWord % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
		if (pixelsInLastWord % (pixelsPerWord / 4) == 0)
		{
			bytesInLastWord--;
		}
		MemoryStream memoryStream = stream.GetContentStream();
		for (int row = 0; row < height; row++)
		{
			memoryStream.Write(destination, row * bitmapData.Stride, (wordsPerRow - 1) * 4 + bytesInLastWord);
		}
		bitmap.UnlockBits(bitmapData);
	}
}
