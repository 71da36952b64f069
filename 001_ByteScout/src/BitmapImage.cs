/// <summary>
/// Turns a System.Drawing bitmap into a PDF image stream: the constructor sets two fixed name
/// entries and decodes the file, then LoadBitmap records the size and branches on the pixel format.
/// Each writer fills the dictionary with format entries and appends raw rows to the content stream.
/// 24-bit rows are swapped to RGB order and trimmed of padding. 32-bit pixels are split into RGB
/// data and a separate 8-bit mask stream. Indexed rows keep their packed bits, and the palette is
/// stored as RGB triples. Other formats, 64-bit ARGB included, raise UnsupportedFormatException.
/// </summary>
internal class BitmapImage : PdfStream
{
	private int _width;

	private int _height;

	public int PixelWidth => _width;

	public int PixelHeight => _height;

	public BitmapImage(System.IO.FileStream stream)
	{
		Dictionary.Set(ResourceStrings.DecodeString("", 61104), new PdfName(ResourceStrings.DecodeString("", 59616)));
		Dictionary.Set(ResourceStrings.DecodeString("", 62445), new PdfName(ResourceStrings.DecodeString("", 57659)));
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);
		LoadBitmap(bitmap);
	}

	private void LoadBitmap(System.Drawing.Bitmap bitmap)
	{
		_width = bitmap.Width;
		_height = bitmap.Height;
		Dictionary.Set(ResourceStrings.DecodeString("", 62281), new PdfNumber(_width));
		Dictionary.Set(ResourceStrings.DecodeString("", 59957), new PdfNumber(_height));
		// Formats not listed, such as 16-bit or 32-bit ARGB, end in UnsupportedFormatException.
		switch (bitmap.PixelFormat)
		{
		case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
			WriteRgb24(bitmap);
			return;
		case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
			WriteRgb32(bitmap);
			return;
		case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
		case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
		case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
			WriteIndexed(bitmap);
			return;
		case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
			WriteArgb64(bitmap);
			return;
		default:
			throw new UnsupportedFormatException();
		}
	}

	private void WriteIndexed(System.Drawing.Bitmap bitmap)
	{
		// Starts as pixels per 32-bit word at 1 bit per pixel and is divided below to 8 for 4-bit
		// and 4 for 8-bit pixels, so pixelsPerWord / 4 is always pixels per byte.
		int pixelsPerWord = 32;
		switch (bitmap.PixelFormat)
		{
		case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
			Dictionary.Set(ResourceStrings.DecodeString("", 62349), new PdfNumber(1.0));
			break;
		case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
			pixelsPerWord /= 4;
			Dictionary.Set(ResourceStrings.DecodeString("", 62349), new PdfNumber(4.0));
			break;
		case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
			pixelsPerWord /= 8;
			Dictionary.Set(ResourceStrings.DecodeString("", 62349), new PdfNumber(8.0));
			break;
		}
		System.Drawing.Color[] palette = bitmap.Palette.Entries;
		// The palette is flattened to R, G, B bytes per entry, and the highest index, palette
		// length minus one, is stored beside it in the color space array.
		byte[] data = new byte[palette.Length * 3];
		for (int n = 0; n < palette.Length; n++)
		{
			data[n * 3] = palette[n].R;
			data[n * 3 + 1] = palette[n].G;
			data[n * 3 + 2] = palette[n].B;
		}
		PdfArray colorSpace = new PdfArray();
		colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 60897)));
		colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 61513)));
		colorSpace.Add(new PdfNumber(palette.Length - 1));
		colorSpace.Add(new PdfString(data, true));
		Dictionary.Set(ResourceStrings.DecodeString("", 61486), colorSpace);
		System.Drawing.Imaging.BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, _width, _height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
		System.IntPtr scan0 = bits.Scan0;
		data = new byte[bits.Stride * bits.Height];
		System.Runtime.InteropServices.Marshal.Copy(scan0, data, 0, data.Length);
		// words is the row width in 32-bit words rounded up, rest is the pixels in the last word
		// and lastBytes is the bytes they fill; e.g. 1 bpp, width 70: words 3, rest 6, lastBytes
		// 1, so each row writes 2*4+1 = 9 bytes and drops the stride padding.
		int words = (_width - _width % pixelsPerWord) / pixelsPerWord + 1;
		if (_width % pixelsPerWord == 0)
		{
			words--;
		}
		int rest = _width - (words - 1) * pixelsPerWord;
		int lastBytes = (rest - rest % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
		if (rest % (pixelsPerWord / 4) == 0)
		{
			lastBytes--;
		}
		for (int row = 0; row < _height; row++)
		{
			GetContentStream().Write(data, row * bits.Stride, (words - 1) * 4 + lastBytes);
		}
		bitmap.UnlockBits(bits);
	}

	private void WriteRgb24(System.Drawing.Bitmap bitmap)
	{
		Dictionary.Set(ResourceStrings.DecodeString("", 59371), new PdfName(ResourceStrings.DecodeString("", 62874)));
		Dictionary.Set(ResourceStrings.DecodeString("", 59400), new PdfNumber(8.0));
		System.Drawing.Imaging.BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, _width, _height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		System.IntPtr scan0 = bits.Scan0;
		byte[] data = new byte[bits.Stride * bits.Height];
		System.Runtime.InteropServices.Marshal.Copy(scan0, data, 0, data.Length);
		// Counts the bytes after the width*3 pixel bytes in each row that exist only to align rows
		// to the stride.
		int padding = bits.Stride - _width * 3;
		int row = 1;
		// Swaps the first and third byte of each pixel, turning the BGR memory order into RGB, and
		// skips the padding once a full row of pixels is done; e.g. width 3, stride 12: at h = 6
		// the test gives 3 >= 3, h jumps to 9 and the loop step lands on 12, the start of row 2.
		for (int h = 0; h < data.Length - padding; h += 3)
		{
			byte swap = data[h];
			data[h] = data[h + 2];
			data[h + 2] = swap;
			if ((h - padding * (row - 1)) / 3 + 1 >= _width * row)
			{
				h += padding;
				row++;
			}
		}
		for (int i = 0; i < _height; i++)
		{
			// Only width*3 bytes per row are written, so the padding never reaches the output.
			GetContentStream().Write(data, i * bits.Stride, _width * 3);
		}
		bitmap.UnlockBits(bits);
	}

	private void WriteRgb32(System.Drawing.Bitmap bitmap)
	{
		System.IO.MemoryStream maskData = new System.IO.MemoryStream();
		PdfStream mask = new PdfStream(new PdfDictionary2(), maskData);
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 62909), new PdfName(ResourceStrings.DecodeString("", 62703)));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 61360), new PdfName(ResourceStrings.DecodeString("", 62095)));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 63613), new PdfNumber(_width));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 58369), new PdfNumber(_height));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 59467), new PdfName(ResourceStrings.DecodeString("", 61498)));
		mask.Dictionary.Set(ResourceStrings.DecodeString("", 58915), new PdfNumber(8.0));
		Dictionary.Set(ResourceStrings.DecodeString("", 61072), mask);
		Dictionary.Set(ResourceStrings.DecodeString("", 59467), new PdfName(ResourceStrings.DecodeString("", 61803)));
		Dictionary.Set(ResourceStrings.DecodeString("", 58915), new PdfNumber(8.0));
		System.Drawing.Imaging.BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, _width, _height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
		System.IntPtr scan0 = bits.Scan0;
		byte[] data = new byte[bits.Stride * bits.Height];
		System.Runtime.InteropServices.Marshal.Copy(scan0, data, 0, data.Length);
		// Each 4-byte pixel yields three swapped color bytes in the content stream and its fourth
		// byte in the mask, so both streams stay in pixel order.
		for (int g = 0; g < data.Length; g += 4)
		{
			byte swap = data[g];
			data[g] = data[g + 2];
			data[g + 2] = swap;
			GetContentStream().Write(data, g, 3);
			maskData.WriteByte(data[g + 3]);
		}
		bitmap.UnlockBits(bits);
	}

	private void WriteArgb64(System.Drawing.Bitmap bitmap)
	{
		throw new UnsupportedFormatException();
	}
}
