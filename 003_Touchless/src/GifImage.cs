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
		this.bkpo.Set("Type", new PdfName("XObject"));
		this.bkpo.Set("Subtype", new PdfName("Image"));
		this.Load(a);
	}
	private void Load(FileStream a) {
		a.Position = 6L;
		byte[] array = new byte[2];
		a.Read(array, 0, array.Length);
		this.width = (int)BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		this.height = (int)BitConverter.ToInt16(array, 0);
		byte b = (byte)a.ReadByte();
		int bits = (b & 7) + 1;
		this.bkpo.Set("BitsPerComponent", new PdfNumber(8.0));
		this.bkpo.Set("Width", new PdfNumber(this.width));
		this.bkpo.Set("Height", new PdfNumber(this.height));
		a.Position += 2L;
		array = new byte[(1 << bits) * 3];
		a.Read(array, 0, array.Length);
		PdfArray colorSpace = new PdfArray();
		colorSpace.Add(new PdfName("Indexed"));
		colorSpace.Add(new PdfName("DeviceRGB"));
		colorSpace.Add(new PdfNumber((1 << bits) - 1));
		colorSpace.Add(new PdfString(array, true));
		this.bkpo.Set("ColorSpace", colorSpace);
		b = (byte)a.ReadByte();
		if (ByteText.asro(new byte[] { b }) == "!") {
			while (ByteText.asro(new byte[] { b }) != "(") {
				b = (byte)a.ReadByte();
			}
		}
		array = new byte[2];
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		a.Read(array, 0, array.Length);
		BitConverter.ToInt16(array, 0);
		b = (byte)a.ReadByte();
		if ((b & 128) != 0) {
			bits = (b & 7) + 1;
			array = new byte[(1 << bits) * 3];
			a.Read(array, 0, array.Length);
			colorSpace = new PdfArray();
			colorSpace.Add(new PdfName("Indexed"));
			colorSpace.Add(new PdfName("DeviceRGB"));
			colorSpace.Add(new PdfNumber((1 << bits) - 1));
			colorSpace.Add(new PdfString(array, true));
			this.bkpo.Set("ColorSpace", colorSpace);
		}
		MemoryStream memoryStream = new MemoryStream();
		PdfStream2 mask = new PdfStream2(new PdfDictionary2(), (Stream)memoryStream);
		this.SetMaskProperties(mask);
		this.bkpo.Set("SMask", mask);
		this.bkpo.Set("ColorSpace", new PdfName("DeviceRGB"));
		Bitmap bitmap = new Bitmap((Stream)a);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		array = new byte[bitmapData.Stride * bitmapData.Height];
		Marshal.Copy(bitmapData.Scan0, array, 0, array.Length);
		bitmap.UnlockBits(bitmapData);
		for (int i = 0; i < array.Length; i += 4) {
			this.awdi().WriteByte(array[i + 2]);
			this.awdi().WriteByte(array[i + 1]);
			this.awdi().WriteByte(array[i]);
			memoryStream.WriteByte(array[i + 3]);
		}
	}
	private void SetMaskProperties(PdfStream2 a) {
		a.bkpo.Set("Type", new PdfName("XObject"));
		a.bkpo.Set("Subtype", new PdfName("Image"));
		a.bkpo.Set("Width", new PdfNumber(this.width));
		a.bkpo.Set("Height", new PdfNumber(this.height));
		a.bkpo.Set("BitsPerComponent", new PdfNumber(8.0));
		a.bkpo.Set("ColorSpace", new PdfName("DeviceGray"));
	}
}
