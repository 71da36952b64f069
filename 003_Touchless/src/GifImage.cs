/*
 * Turns a GIF file into a PDF image XObject with an 8-bit soft mask. Load walks the header by hand
 * to read the logical screen size and any global or local colour table. It then decodes the pixels
 * with System.Drawing from the same stream. Decoded pixels are written as RGB to the image data,
 * with alpha going to a DeviceGray mask whose dictionary SetMaskProperties fills.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

internal class GifImage : PdfStream2 {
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
	public GifImage(FileStream a) {
		this.Dictionary.Set("Type", new PdfName("XObject"));
		this.Dictionary.Set("Subtype", new PdfName("Image"));
		this.Load(a);
	}
	private void Load(FileStream a) {
		// Offset 6 skips the GIF signature and version. The logical screen width and height follow
		// as 16-bit values read with BitConverter.
		a.Position = 6L;
		byte[] array = new byte[2];
		a.Read(array, 0, array.Length);
		this.width = BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		this.height = BitConverter.ToInt16(array, 0);
		byte b = (byte)a.ReadByte();
		// The low three bits of the packed byte give the colour table size: 0xF7 gives bits 8, so
		// 256 entries, 768 bytes and an index range of 0 to 255.
		int bits = (b & 7) + 1;
		this.Dictionary.Set("BitsPerComponent", new PdfNumber(8.0));
		this.Dictionary.Set("Width", new PdfNumber(this.width));
		this.Dictionary.Set("Height", new PdfNumber(this.height));
		a.Position += 2L;
		array = new byte[(1 << bits) * 3];
		a.Read(array, 0, array.Length);
		PdfArray colorSpace = new PdfArray();
		colorSpace.Add(new PdfName("Indexed"));
		colorSpace.Add(new PdfName("DeviceRGB"));
		colorSpace.Add(new PdfNumber((1 << bits) - 1));
		colorSpace.Add(new PdfString(array, true));
		this.Dictionary.Set("ColorSpace", colorSpace);
		b = (byte)a.ReadByte();
		// If the next byte is "!", bytes are skipped up to and including the first "(" byte.
		if (ByteConverter.BytesToString(new byte[] { b }) == "!") {
			while (ByteConverter.BytesToString(new byte[] { b }) != "(") {
				b = (byte)a.ReadByte();
			}
		}
		array = new byte[2];
		a.Read(array, 0, array.Length);
		// Four 16-bit values are read only to move the stream forward, and their results are
		// discarded.
		BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		b = (byte)a.ReadByte();
		// When bit 7 is set, a local colour table follows and replaces the global one in
		// ColorSpace.
		if ((b & 128) != 0) {
			bits = (b & 7) + 1;
			array = new byte[(1 << bits) * 3];
			a.Read(array, 0, array.Length);
			colorSpace = new PdfArray();
			colorSpace.Add(new PdfName("Indexed"));
			colorSpace.Add(new PdfName("DeviceRGB"));
			colorSpace.Add(new PdfNumber((1 << bits) - 1));
			colorSpace.Add(new PdfString(array, true));
			this.Dictionary.Set("ColorSpace", colorSpace);
		}
		MemoryStream memoryStream = new MemoryStream();
		PdfStream2 mask = new PdfStream2(new PdfDictionary2(), memoryStream);
		this.SetMaskProperties(mask);
		this.Dictionary.Set("SMask", mask);
		// The final ColorSpace is DeviceRGB, which replaces any palette set above, because the
		// pixels are written as decoded RGB.
		this.Dictionary.Set("ColorSpace", new PdfName("DeviceRGB"));
		Bitmap bitmap = new Bitmap(a);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		array = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, array, 0, array.Length);
		bitmap.UnlockBits(bitmapData);
		// Locked 32bppArgb pixels sit in memory as B, G, R, A. They are written out as R, G, B,
		// and A becomes the mask sample.
		for (int i = 0; i < array.Length; i += 4) {
			this.GetData().WriteByte(array[i + 2]);
			this.GetData().WriteByte(array[i + 1]);
			this.GetData().WriteByte(array[i]);
			memoryStream.WriteByte(array[i + 3]);
		}
	}
	private void SetMaskProperties(PdfStream2 a) {
		a.Dictionary.Set("Type", new PdfName("XObject"));
		a.Dictionary.Set("Subtype", new PdfName("Image"));
		a.Dictionary.Set("Width", new PdfNumber(this.width));
		a.Dictionary.Set("Height", new PdfNumber(this.height));
		a.Dictionary.Set("BitsPerComponent", new PdfNumber(8.0));
		a.Dictionary.Set("ColorSpace", new PdfName("DeviceGray"));
	}
}
