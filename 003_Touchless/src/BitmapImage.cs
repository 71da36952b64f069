/*
 * Builds a PDF image XObject from a System.Drawing bitmap read from a file stream. The constructor
 * sets Type and Subtype, then LoadBitmap records the size and picks a writer by pixel format.
 * Indexed formats get an Indexed DeviceRGB palette and raw packed rows. 24-bit rows have their
 * bytes reordered to RGB. 32-bit pixels are split into RGB data and a one-byte-per-pixel soft mask
 * attached under SMask. 64-bit ARGB and every other format throw CacheErrorThirteen. Pixel bytes
 * are appended to the stream returned by GetData.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

internal class BitmapImage : PdfStream2 {
	private int width;
	private int height;
	public int Width {
		get {
			return this.width;
		}
	}
	public int Height {
		get {
			return this.height;
		}
	}
	public BitmapImage(FileStream a) {
		this.Dictionary.Set("Type", new PdfName("XObject"));
		this.Dictionary.Set("Subtype", new PdfName("Image"));
		Bitmap bitmap = new Bitmap(a);
		this.LoadBitmap(bitmap);
	}
	private void LoadBitmap(Bitmap bitmap) {
		this.width = bitmap.Width;
		this.height = bitmap.Height;
		this.Dictionary.Set("Width", new PdfNumber(this.width));
		this.Dictionary.Set("Height", new PdfNumber(this.height));
		switch (bitmap.PixelFormat) {
			case PixelFormat.Format1bppIndexed:
			case PixelFormat.Format4bppIndexed:
			case PixelFormat.Format8bppIndexed:
				this.WriteIndexed(bitmap);
				break;
			case PixelFormat.Format24bppRgb:
				this.WriteRgb(bitmap);
				break;
			case PixelFormat.Format32bppRgb:
				this.WriteRgbWithMask(bitmap);
				break;
			case PixelFormat.Format64bppArgb:
				this.WriteRgb64(bitmap);
				break;
			default:
				throw new CacheErrorThirteen();
		}
	}
	private void WriteIndexed(Bitmap bitmap) {
		// pixelsPerWord ends up as the number of pixels in one 32-bit word: 32, 8 or 4 at 1, 4 or
		// 8 bits per pixel.
		int pixelsPerWord = 32;
		switch (bitmap.PixelFormat) {
			case PixelFormat.Format1bppIndexed:
				pixelsPerWord /= 1;
				this.Dictionary.Set("BitsPerComponent", new PdfNumber(1.0));
				break;
			case PixelFormat.Format4bppIndexed:
				pixelsPerWord /= 4;
				this.Dictionary.Set("BitsPerComponent", new PdfNumber(4.0));
				break;
			case PixelFormat.Format8bppIndexed:
				pixelsPerWord /= 8;
				this.Dictionary.Set("BitsPerComponent", new PdfNumber(8.0));
				break;
		}
		// The palette becomes an Indexed DeviceRGB colour space whose highest index is
		// entries.Length - 1 and whose lookup string holds R, G, B for each entry.
		Color[] entries = bitmap.Palette.Entries;
		byte[] rgbArray = new byte[entries.Length * 3];
		for (int i = 0; i < entries.Length; i++) {
			rgbArray[i * 3] = entries[i].R;
			rgbArray[i * 3 + 1] = entries[i].G;
			rgbArray[i * 3 + 2] = entries[i].B;
		}
		PdfArray colorSpace = new PdfArray();
		colorSpace.Add(new PdfName("Indexed"));
		colorSpace.Add(new PdfName("DeviceRGB"));
		colorSpace.Add(new PdfNumber(entries.Length - 1));
		colorSpace.Add(new PdfString(rgbArray, true));
		this.Dictionary.Set("ColorSpace", colorSpace);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
		IntPtr scan = bitmapData.Scan0;
		rgbArray = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(scan, rgbArray, 0, rgbArray.Length);
		// words is the ceiling of width / pixelsPerWord, lastPixels is the count of pixels in the
		// final word, and lastBytes is the ceiling of lastPixels / pixels-per-byte. At 4 bpp with
		// width 10 this gives words 2, lastPixels 2 and lastBytes 1, so each row writes 4 + 1 = 5
		// bytes and leaves out the stride padding.
		int words = (this.width - this.width % pixelsPerWord) / pixelsPerWord + 1;
		if (this.width % pixelsPerWord == 0) {
			words--;
		}
		int lastPixels = this.width - (words - 1) * pixelsPerWord;
		int lastBytes = (lastPixels - lastPixels % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
		if (lastPixels % (pixelsPerWord / 4) == 0) {
			lastBytes--;
		}
		for (int row = 0; row < this.height; row++) {
			this.GetData().Write(rgbArray, row * bitmapData.Stride, (words - 1) * 4 + lastBytes);
		}
		bitmap.UnlockBits(bitmapData);
	}
	private void WriteRgb(Bitmap bitmap) {
		this.Dictionary.Set("ColorSpace", new PdfName("DeviceRGB"));
		this.Dictionary.Set("BitsPerComponent", new PdfNumber(8.0));
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
		IntPtr scan = bitmapData.Scan0;
		byte[] rgbArray = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(scan, rgbArray, 0, rgbArray.Length);
		// GDI+ stores 24-bit pixels as B, G, R, so the loop swaps the first and third byte of each
		// pixel and jumps over each row's padding.
		int padding = bitmapData.Stride - this.width * 3;
		int row = 1;
		for (int i = 0; i < rgbArray.Length - padding; i += 3) {
			byte value = rgbArray[i];
			rgbArray[i] = rgbArray[i + 2];
			rgbArray[i + 2] = value;
			// The left side is the pixel number counted without earlier rows' padding, plus one,
			// and it ends the row on reaching width * row. With width 2 and stride 8 (padding 2),
			// i = 3 triggers it, i becomes 5, and the loop's += 3 lands on 8, the start of the
			// next row.
			if ((i - padding * (row - 1)) / 3 + 1 >= this.width * row) {
				i += padding;
				row++;
			}
		}
		// Only width * 3 bytes per row are written, so stride padding never reaches the output
		// stream.
		for (int line = 0; line < this.height; line++) {
			this.GetData().Write(rgbArray, line * bitmapData.Stride, this.width * 3);
		}
		bitmap.UnlockBits(bitmapData);
	}
	private void WriteRgbWithMask(Bitmap bitmap) {
		// The mask is a separate 8-bit image, and the loop below writes its samples, one byte per
		// pixel, into this MemoryStream, the same one given to the mask's constructor.
		MemoryStream memoryStream = new MemoryStream();
		PdfStream2 mask = new PdfStream2(new PdfDictionary2(), memoryStream);
		mask.Dictionary.Set("Type", new PdfName("XObject"));
		mask.Dictionary.Set("Subtype", new PdfName("Image"));
		mask.Dictionary.Set("Width", new PdfNumber(this.width));
		mask.Dictionary.Set("Height", new PdfNumber(this.height));
		mask.Dictionary.Set(StringTable.bdnr(285855), new PdfName(StringTable.bdnr(285842)));
		mask.Dictionary.Set("BitsPerComponent", new PdfNumber(8.0));
		PdfDictionary2 dictionary = this.Dictionary;
		string key = "SMask";
		PdfStream2 value = mask;
		dictionary.Set(key, value);
		this.Dictionary.Set(StringTable.bdnr(285855), new PdfName("DeviceRGB"));
		this.Dictionary.Set("BitsPerComponent", new PdfNumber(8.0));
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
		IntPtr scan = bitmapData.Scan0;
		byte[] rgbArray = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(scan, rgbArray, 0, rgbArray.Length);
		// Each 4-byte pixel is stored B, G, R, then a fourth byte. After the swap, the first three
		// bytes go to the image data as R, G, B and the fourth goes to the mask.
		for (int i = 0; i < rgbArray.Length; i += 4) {
			byte value2 = rgbArray[i];
			rgbArray[i] = rgbArray[i + 2];
			rgbArray[i + 2] = value2;
			this.GetData().Write(rgbArray, i, 3);
			memoryStream.WriteByte(rgbArray[i + 3]);
		}
		bitmap.UnlockBits(bitmapData);
	}
	private void WriteRgb64(Bitmap bitmap) {
		throw new CacheErrorThirteen();
	}
}
