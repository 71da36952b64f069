using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Turns image XObjects (and inline images) of a PDF into bitmaps. The stream is decoded through
/// its filters first: DCT data (and the converted CMYK JPEGs) are image files that GDI+ reads;
/// every other image is a grid of samples read with its width, height, bits per component,
/// colour space (gray, RGB, CMYK, indexed) and /Decode array. Masks are applied afterwards as an
/// alpha channel: a soft mask (/SMask), an explicit mask (/Mask stream) or, for a stencil mask
/// (/ImageMask), the fill colour of the element that paints it.
/// </summary>
internal static class ImageLoader
{
	/// <summary>
	/// The image as a 24-bit bitmap, or null when its data cannot be decoded.
	/// </summary>
	public static Bitmap LoadBitmap(StreamObject image, PdfDocument document)
	{
		if (image == null || image.Dictionary == null)
		{
			return null;
		}
		PdfDictionary dictionary = image.Dictionary;
		byte[] data = PdfFilterDecoder.DecodeStreamData(image, document);
		if (data == null || data.Length == 0)
		{
			return null;
		}
		string filter = document.GetFilterName(dictionary) ?? "";
		if (filter.IndexOf("DCT", StringComparison.Ordinal) > -1)
		{
			Bitmap file = ReadImageFile(data);
			if (file != null)
			{
				return file;
			}
		}
		int width = document.GetImageWidth(dictionary);
		int height = document.GetImageHeight(dictionary);
		if (width <= 0 || height <= 0)
		{
			return null;
		}
		bool stencil = IsTrue(dictionary["/ImageMask"]) || IsTrue(dictionary["/IM"]);
		int bits = stencil ? 1 : dictionary.BitsPerComponent;
		if (bits != 1 && bits != 2 && bits != 4 && bits != 8 && bits != 16)
		{
			bits = 8;
		}
		string colorSpace = stencil ? "/DeviceGray" : document.GetColorSpaceName(ref image);
		double[] decode = ParseNumbers(document.ResolveIndirect(dictionary["/Decode"] ?? dictionary["/D"]));

		byte[][] palette = null;
		int components;
		if (PdfUtil.StartsWithText(colorSpace, "[/Indexed") || PdfUtil.StartsWithText(colorSpace, "[/I "))
		{
			palette = ReadPalette(colorSpace, out components);
			if (palette == null)
			{
				return null;
			}
		}
		else
		{
			components = ComponentCount(colorSpace);
		}
		int samples = palette != null ? 1 : components;
		return BuildBitmap(data, width, height, bits, samples, components, palette, decode);
	}

	/// <summary>
	/// Applies the mask of the image described by dictionary to bitmap, which becomes a 32-bit
	/// bitmap with alpha. A stencil mask is painted in the element's fill colour.
	/// </summary>
	public static void ApplyImageMask(PdfDictionary dictionary, PdfDocument document, ref Bitmap bitmap, TextSegment element)
	{
		if (dictionary == null || bitmap == null)
		{
			return;
		}
		if (IsTrue(dictionary["/ImageMask"]) || IsTrue(dictionary["/IM"]))
		{
			// The samples tell where to paint (black after decoding) and where to leave the page.
			Color paint = (element != null && element.Scheme != null) ? element.Scheme.FillColor : Color.Black;
			bitmap = Combine(bitmap, bitmap, paint, true);
			return;
		}
		int maskNumber;
		if (PdfUtil.TryParseReference(dictionary["/SMask"], out maskNumber))
		{
			Bitmap alpha = LoadBitmap(document.GetStreamByNumber(maskNumber), document);
			if (alpha != null)
			{
				bitmap = Combine(bitmap, alpha, Color.Empty, false);
				alpha.Dispose();
			}
			return;
		}
		if (PdfUtil.TryParseReference(dictionary["/Mask"], out maskNumber))
		{
			StreamObject maskStream = document.GetStreamByNumber(maskNumber);
			if (maskStream != null && maskStream.Data != null)
			{
				Bitmap mask = LoadBitmap(maskStream, document);
				if (mask != null)
				{
					// An explicit mask is a stencil: its painted (black) samples show the image.
					bitmap = Combine(bitmap, mask, Color.Empty, true);
					mask.Dispose();
				}
			}
		}
	}

	private static Bitmap ReadImageFile(byte[] data)
	{
		try
		{
			using (MemoryStream stream = new MemoryStream(data))
			using (Image file = Image.FromStream(stream))
			{
				Bitmap copy = new Bitmap(file.Width, file.Height, PixelFormat.Format24bppRgb);
				using (Graphics graphics = Graphics.FromImage(copy))
				{
					graphics.DrawImage(file, 0, 0, file.Width, file.Height);
				}
				return copy;
			}
		}
		catch (ArgumentException)
		{
			return null;
		}
		catch (OutOfMemoryException)
		{
			return null;
		}
	}

	private static bool IsTrue(string value)
	{
		return value != null && value.Trim() == "true";
	}

	private static double[] ParseNumbers(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return null;
		}
		string[] parts = value.Split(new char[] { ' ', '[', ']', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		double[] numbers = new double[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
			{
				return null;
			}
		}
		return numbers;
	}

	private static int ComponentCount(string colorSpace)
	{
		if (colorSpace == null)
		{
			return 1;
		}
		if (colorSpace.IndexOf("CMYK", StringComparison.Ordinal) > -1)
		{
			return 4;
		}
		if (colorSpace.IndexOf("RGB", StringComparison.Ordinal) > -1 || colorSpace.IndexOf("/Lab", StringComparison.Ordinal) > -1)
		{
			return 3;
		}
		return 1;
	}

	/// <summary>
	/// The RGB colours of an indexed colour space written as "[/Indexed base hival &lt;table&gt; ]"
	/// (the form the document's colour space reader gives).
	/// </summary>
	private static byte[][] ReadPalette(string colorSpace, out int baseComponents)
	{
		baseComponents = 3;
		int start = colorSpace.IndexOf('<');
		int end = colorSpace.LastIndexOf('>');
		if (start < 0 || end <= start)
		{
			return null;
		}
		string head = colorSpace.Substring(0, start);
		baseComponents = ComponentCount(head);
		string hex = colorSpace.Substring(start + 1, end - start - 1);
		byte[] table = new byte[hex.Length / 2];
		int count = 0;
		int high = -1;
		foreach (char c in hex)
		{
			int value = Uri.IsHexDigit(c) ? Uri.FromHex(c) : -1;
			if (value < 0)
			{
				continue;
			}
			if (high < 0)
			{
				high = value;
			}
			else
			{
				table[count++] = (byte)(high * 16 + value);
				high = -1;
			}
		}
		int entries = count / baseComponents;
		byte[][] palette = new byte[Math.Max(entries, 1)][];
		for (int i = 0; i < palette.Length; i++)
		{
			byte[] entry = new byte[baseComponents];
			if (i < entries)
			{
				Array.Copy(table, i * baseComponents, entry, 0, baseComponents);
			}
			palette[i] = ToRgb(entry, baseComponents);
		}
		return palette;
	}

	private static byte[] ToRgb(byte[] values, int components)
	{
		switch (components)
		{
			case 1:
				return new byte[] { values[0], values[0], values[0] };
			case 4:
				{
					// Plain CMYK to RGB: each ink takes away its share of the colour.
					int k = values[3];
					return new byte[]
					{
						(byte)(255 - Math.Min(255, values[0] + k)),
						(byte)(255 - Math.Min(255, values[1] + k)),
						(byte)(255 - Math.Min(255, values[2] + k))
					};
				}
			default:
				return new byte[] { values[0], values[1], values[2] };
		}
	}

	/// <summary>
	/// Reads the samples (rows padded to whole bytes) into a 24-bit bitmap. Samples are scaled to
	/// 0..255 and mapped through /Decode; indexed samples pick their palette colour.
	/// </summary>
	private static Bitmap BuildBitmap(byte[] data, int width, int height, int bits, int samples, int components, byte[][] palette, double[] decode)
	{
		int rowBytes = (width * samples * bits + 7) / 8;
		int maxValue = (1 << Math.Min(bits, 8)) - 1;
		Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		try
		{
			byte[] row = new byte[locked.Stride];
			byte[] values = new byte[Math.Max(components, 1)];
			for (int y = 0; y < height; y++)
			{
				int rowStart = y * rowBytes;
				for (int x = 0; x < width; x++)
				{
					byte[] rgb;
					if (palette != null)
					{
						int index = ReadSample(data, rowStart, x, bits);
						if (decode != null && decode.Length >= 2)
						{
							index = (int)Math.Round(decode[0] + index * (decode[1] - decode[0]) / maxValue);
						}
						rgb = palette[Math.Max(0, Math.Min(palette.Length - 1, index))];
					}
					else
					{
						for (int c = 0; c < samples; c++)
						{
							int sample = ReadSample(data, rowStart, x * samples + c, bits);
							double value = (double)sample / maxValue;
							if (decode != null && decode.Length >= 2 * (c + 1))
							{
								value = decode[2 * c] + value * (decode[2 * c + 1] - decode[2 * c]);
							}
							values[c] = (byte)Math.Max(0, Math.Min(255, (int)Math.Round(value * 255.0)));
						}
						rgb = ToRgb(values, samples);
					}
					// GDI+ keeps the channels in blue, green, red order.
					row[x * 3] = rgb[2];
					row[x * 3 + 1] = rgb[1];
					row[x * 3 + 2] = rgb[0];
				}
				Marshal.Copy(row, 0, new IntPtr(locked.Scan0.ToInt64() + (long)y * locked.Stride), locked.Stride);
			}
		}
		finally
		{
			bitmap.UnlockBits(locked);
		}
		return bitmap;
	}

	/// <summary>
	/// The sample with the given index in the row that starts at rowStart; 16-bit samples give
	/// their high byte. Samples past the data read as 0.
	/// </summary>
	private static int ReadSample(byte[] data, int rowStart, int index, int bits)
	{
		if (bits == 8)
		{
			int position = rowStart + index;
			return position < data.Length ? data[position] : 0;
		}
		if (bits == 16)
		{
			int position = rowStart + index * 2;
			return position < data.Length ? data[position] : 0;
		}
		long bit = (long)index * bits;
		int offset = rowStart + (int)(bit / 8);
		if (offset >= data.Length)
		{
			return 0;
		}
		int shift = 8 - bits - (int)(bit % 8);
		return (data[offset] >> shift) & ((1 << bits) - 1);
	}

	/// <summary>
	/// A 32-bit copy of image whose alpha comes from the brightness of mask, scaled to the
	/// image's size. For a stencil, dark mask pixels are opaque and light ones transparent; with
	/// a paint colour the opaque pixels take that colour. Otherwise (a soft mask) the brightness is
	/// the alpha itself.
	/// </summary>
	private static Bitmap Combine(Bitmap image, Bitmap mask, Color paint, bool stencil)
	{
		Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
		using (Graphics graphics = Graphics.FromImage(result))
		{
			graphics.DrawImage(image, 0, 0, image.Width, image.Height);
		}
		Bitmap scaled = mask;
		if (mask.Width != image.Width || mask.Height != image.Height)
		{
			scaled = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
			using (Graphics graphics = Graphics.FromImage(scaled))
			{
				graphics.DrawImage(mask, 0, 0, image.Width, image.Height);
			}
		}
		Rectangle area = new Rectangle(0, 0, image.Width, image.Height);
		BitmapData target = result.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		BitmapData source = scaled.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		try
		{
			byte[] pixels = new byte[target.Stride * image.Height];
			byte[] maskPixels = new byte[source.Stride * image.Height];
			Marshal.Copy(target.Scan0, pixels, 0, pixels.Length);
			Marshal.Copy(source.Scan0, maskPixels, 0, maskPixels.Length);
			for (int y = 0; y < image.Height; y++)
			{
				for (int x = 0; x < image.Width; x++)
				{
					int p = y * target.Stride + x * 4;
					int m = y * source.Stride + x * 4;
					int brightness = (maskPixels[m] + maskPixels[m + 1] + maskPixels[m + 2]) / 3;
					if (stencil)
					{
						bool painted = brightness < 128;
						pixels[p + 3] = painted ? (byte)255 : (byte)0;
						if (painted && !paint.IsEmpty)
						{
							pixels[p] = paint.B;
							pixels[p + 1] = paint.G;
							pixels[p + 2] = paint.R;
						}
					}
					else
					{
						pixels[p + 3] = (byte)brightness;
					}
				}
			}
			Marshal.Copy(pixels, 0, target.Scan0, pixels.Length);
		}
		finally
		{
			scaled.UnlockBits(source);
			result.UnlockBits(target);
		}
		if (!object.ReferenceEquals(scaled, mask))
		{
			scaled.Dispose();
		}
		// The image is replaced by the result (for a stencil the image is its own mask).
		image.Dispose();
		return result;
	}
}
