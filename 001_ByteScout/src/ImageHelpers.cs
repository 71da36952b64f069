/*
 * Converts bitmaps to grayscale, binary and 1-bit images, and finds a global threshold with Otsu's
 * method. The nested Thresholding class works on locked 24bpp pixel buffers: BuildHistogram counts
 * the first byte of each pixel, and the Otsu methods score every split point from that histogram.
 * ConvertToGrayscale8bpp builds an 8bpp palette-indexed copy, either in memory or through
 * temporary files for very large images. ConvertToBlackAndWhite runs that conversion first and
 * then dithers the result into a 1bpp bitmap. Both conversions dispose the caller's bitmap and
 * replace the reference.
 */
using System.Drawing;
using System.CodeDom.Compiler;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System;

internal class ImageHelpers
{
	internal class Thresholding
	{
		/// <summary>
		/// Counts pixels with intensities from startPixel to endPixel, both ends included. The sum
		/// is kept as an int and only widened to float on return.
		/// </summary>
		private static float SumCounts(int startPixel, int endPixel, int[] intensity)
		{
			var num = 0;
			int i = startPixel;
			while (i <= endPixel)
			{
				num += intensity[i];
				i++;
			}
			return num;
		}

		/// <summary>
		/// First moment of the histogram over the inclusive range, the sum of intensity times
		/// count. Dividing it by SumCounts over the same range would give that class's mean.
		/// </summary>
		private static float SumWeighted(int startPixel, int endPixel, int[] intensity)
		{
			var num = 0;
			int i = startPixel;
			while (i <= endPixel)
			{
				num += i * intensity[i];
				i++;
			}
			return num;
		}

		/// <summary>
		/// Scans only indices 1 to arraySize-2, matching the split points the Otsu loops fill. It
		/// returns 0 when no score is above zero, and the strict comparison keeps the first index
		/// on ties.
		/// </summary>
		private static int FindMaxIndex(float[] vector, int arraySize)
		{
			var num = 0;
			var num2 = 0f;
			int i = 1;
			while (i < arraySize - 1)
			{
				if (vector[i] > num2)
				{
					num = i;
					num2 = vector[i];
				}
				i++;
			}
			return num;
		}

		/// <summary>
		/// Steps 3 bytes per pixel and row by stride, so only the first byte of each pixel is
		/// counted. In Format24bppRgb that byte is blue, so the histogram shows gray levels only
		/// for images whose channels are already equal.
		/// </summary>
		private static void BuildHistogram(byte[] memRGB, int iw, int ih, int sw, int[] intensity)
		{
			int[] array = intensity;
			array.Initialize();
			for (int i = 0; i < ih; i++)
			{
				for (int j = 0; j < iw * 3; j += 3)
				{
					int num = i * sw + j;
					intensity[memRGB[num]]++;
				}
			}
		}

		/// <summary>
		/// Takes a 24bpp copy of the pixels, builds the histogram, and returns the split level with
		/// the highest between-class score.
		/// </summary>
		public static int ComputeOtsuThreshold(Bitmap BMP)
		{
			var V = new float[256];
			var array = new int[256];
			var bitmapData = BMP.LockBits(new Rectangle(0, 0, BMP.Width, BMP.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			int num5 = bitmapData.Stride * bitmapData.Height;
			var array2 = new byte[num5];
			Marshal.Copy(bitmapData.Scan0, array2, 0, num5);
			BuildHistogram(array2, bitmapData.Width, bitmapData.Height, bitmapData.Stride, array);
			int rgb = 1;
			while (rgb < 255)
			{
				var num = SumCounts(0, rgb, array);
				var num2 = SumCounts(rgb + 1, 255, array);
				// When one side of the split is empty its count and its weighted sum are both 0,
				// so num4 is 0. Using 1 as the divisor avoids dividing by zero and gives that
				// split a score of 0.
				var num3 = num * num2;
				if (num3 == 0f)
				{
					num3 = 1f;
				}
				// W1*n2 - W2*n1 equals n1*n2*(mean1 - mean2), so num4 squared over n1*n2 is
				// n1*n2*(mean1 - mean2) squared, the unnormalised between-class variance.
				var num4 = SumWeighted(0, rgb, array) * num2 - SumWeighted(rgb + 1, 255, array) * num;
				V[rgb] = num4 * num4 / num3;
				rgb++;
			}
			BMP.UnlockBits(bitmapData);
			return (byte)FindMaxIndex(V, 256);
		}

		/// <summary>
		/// Same scoring as ComputeOtsuThreshold, applied to a caller-supplied buffer that must also
		/// use 3 bytes per pixel with the given stride.
		/// </summary>
		public static int ComputeOtsuThresholdFromBytes(byte[] VGray, int height, int width, int Stride)
		{
			var V = new float[256];
			var array = new int[256];
			BuildHistogram(VGray, width, height, Stride, array);
			int rgb = 1;
			while (rgb < 255)
			{
				var num = SumCounts(0, rgb, array);
				var num2 = SumCounts(rgb + 1, 255, array);
				var num3 = num * num2;
				if (num3 == 0f)
				{
					num3 = 1f;
				}
				var num4 = SumWeighted(0, rgb, array) * num2 - SumWeighted(rgb + 1, 255, array) * num;
				V[rgb] = num4 * num4 / num3;
				rgb++;
			}
			return (byte)FindMaxIndex(V, 256);
		}

		public static void ToGrayscale(Bitmap BMP)
		{
			int width = BMP.Width;
			int height = BMP.Height;
			BitmapData bitmapData = BMP.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			int num = bitmapData.Stride * bitmapData.Height;
			var array = new byte[num];
			Marshal.Copy(bitmapData.Scan0, array, 0, num);
			int i = 0;
			while (i < height)
			{
				int j = 0;
				while (j < width)
				{
					int num2 = bitmapData.Stride * i + j * 3;
					// Bytes sit in blue, green, red order, so offset +2 is red. The gray value is
					// written to all three channels so any one byte can later serve as the
					// intensity.
					array[num2] = (byte)(0.299 * array[num2 + 2] + 0.587 * array[num2 + 1] + 0.114 * array[num2]);
					array[num2 + 1] = array[num2];
					array[num2 + 2] = array[num2];
					j++;
				}
				i++;
			}
			Marshal.Copy(array, 0, bitmapData.Scan0, num);
			BMP.UnlockBits(bitmapData);
		}

		public static void ApplyBinaryThreshold(Bitmap BMP, int t)
		{
			int width = BMP.Width;
			int height = BMP.Height;
			BitmapData bitmapData = BMP.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			int num = bitmapData.Stride * bitmapData.Height;
			var array = new byte[num];
			Marshal.Copy(bitmapData.Scan0, array, 0, num);
			int i = 0;
			while (i < height)
			{
				int j = 0;
				while (j < width)
				{
					int num2 = bitmapData.Stride * i + j * 3;
					// Each channel is compared on its own. A value equal to t becomes 0, so t=128
					// maps 128 to 0 and 129 to 255.
					array[num2] = (byte)((array[num2] > t) ? 255 : 0);
					array[num2 + 1] = (byte)((array[num2 + 1] > t) ? 255 : 0);
					array[num2 + 2] = (byte)((array[num2 + 2] > t) ? 255 : 0);
					j++;
				}
				i++;
			}
			Marshal.Copy(array, 0, bitmapData.Scan0, num);
			BMP.UnlockBits(bitmapData);
		}
	}

	/// <summary>
	/// Returns true only when 0 &lt;= page &lt; IL.Count, so an empty list always gives false. A
	/// null list throws instead of returning false.
	/// </summary>
	public static bool ContainsIndex(IList IL, int page)
	{
		if (IL == null)
		{
			throw new ArgumentException("pages", "Pages not set");
		}
		if (page < 0 || page > IL.Count - 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Adds 0.5 and then applies Math.Round, which rounds midpoints to even: 1.2 gives 1.7 and then
	/// 2, and 2.0 gives 2.5 and then 2.
	/// </summary>
	public static int RoundSingleToInt(float x)
	{
		return (int)Math.Round((double)(x + 0.5f), 0);
	}

	public static int RoundDoubleToInt(double x)
	{
		return (int)Math.Round(x + 0.5, 0);
	}

	/// <summary>
	/// Returns the first installed encoder whose MimeType string equals the argument exactly, for
	/// example "image/jpeg", or null if none matches.
	/// </summary>
	internal static ImageCodecInfo FindImageCodec(string Mimetype)
	{
		foreach (ImageCodecInfo iMageEncoders in ImageCodecInfo.GetImageEncoders())
		{
			if (iMageEncoders.MimeType == Mimetype)
			{
				return iMageEncoders;
			}
		}
		return null;
	}

	internal static void ConvertToGrayscale8bpp(ref Bitmap bmp)
	{
		float horizontalResolution = bmp.HorizontalResolution;
		float verticalResolution = bmp.VerticalResolution;
		int num = 3 * bmp.Width * bmp.Height;
		// Below 50,000,000 bytes of RGB data (about 16.6 million pixels) the whole image is
		// buffered in memory. Larger images go through two temporary files.
		if (num < 50000000)
		{
			var array = new byte[num];
			int i = 0;
			int j = 0;
			while (i < bmp.Height)
			{
				int k = 0;
				while (k < bmp.Width)
				{
					Color pixel = bmp.GetPixel(k, i);
					array[j] = pixel.R;
					j++;
					array[j] = pixel.G;
					j++;
					array[j] = pixel.B;
					j++;
					k++;
				}
				i++;
			}
			// ColorPalette has no public constructor, so a palette is borrowed from a throwaway
			// 8bpp bitmap and filled with 256 gray entries where index l is gray level l.
			var bitmap = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
			ColorPalette palette = bitmap.Palette;
			bitmap.Dispose();
			for (int l = 0; l < 256; l++)
			{
				palette.Entries[l] = Color.FromArgb(255, l, l, l);
			}
			int num2 = num / 3;
			var array2 = new byte[num2];
			int num3 = 0;
			int m = 0;
			while (m < num2)
			{
				// The three weights add up to 1024, so the shift by 10 keeps the result in 0..255.
				// For example, 255 in every channel gives 255*1024>>10 = 255.
				int num4 = (array[num3++] & 255) * 117 + (array[num3++] & 255) * 601 + (array[num3++] & 255) * 306 >> 10;
				array2[m] = (byte)num4;
				m++;
			}
			array = null;
			var bmp2 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format8bppIndexed);
			bmp2.Palette = palette;
			BitmapData bitmapData = bmp2.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			IntPtr ptr = bitmapData.Scan0;
			long num5 = ptr.ToInt64();
			int n = 0;
			while (n < bmp.Height)
			{
				// Rows are copied one at a time because the 8bpp stride is padded to a multiple of
				// 4 bytes. A 10-pixel-wide image, for instance, has a stride of 12.
				IntPtr ptr2 = new IntPtr(num5 + Convert.ToInt32((int)(n * (long)bitmapData.Stride)));
				Marshal.Copy(array2, n * bmp.Width, ptr2, bmp.Width);
				n++;
			}
			bmp2.UnlockBits(bitmapData);
			bmp2.SetResolution(horizontalResolution, verticalResolution);
			bmp.Dispose();
			bmp = bmp2;
			return;
		}
		string tempFileName = Path.GetTempFileName();
		var fileStream = new FileStream(tempFileName, FileMode.Create);
		for (int num6 = 0; num6 < bmp.Height; num6++)
		{
			for (int num7 = 0; num7 < bmp.Width; num7++)
			{
				Color pixel2 = bmp.GetPixel(num7, num6);
				fileStream.WriteByte(pixel2.R);
				fileStream.WriteByte(pixel2.G);
				fileStream.WriteByte(pixel2.B);
			}
		}
		fileStream.Flush();
		fileStream.Position = 0L;
		var bitmap2 = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
		ColorPalette palette2 = bitmap2.Palette;
		bitmap2.Dispose();
		for (int num8 = 0; num8 < 256; num8++)
		{
			palette2.Entries[num8] = Color.FromArgb(255, num8, num8, num8);
		}
		int num9 = num / 3;
		string tempFileName2 = Path.GetTempFileName();
		var fileStream2 = new FileStream(tempFileName2, FileMode.Create);
		for (int num10 = 0; num10 < num9; num10++)
		{
			// Same weighted sum as the in-memory path, reading three bytes for each pixel in the
			// order in which the first file was written.
			int num11 = ((fileStream.ReadByte() & 255) * 117 + (fileStream.ReadByte() & 255) * 601 + (fileStream.ReadByte() & 255) * 306 >> 10) & 255;
			fileStream2.WriteByte((byte)num11);
		}
		fileStream.Close();
		try
		{
			File.Delete(tempFileName);
		}
		catch
		{
		}
		fileStream2.Flush();
		fileStream2.Position = 0L;
		var bmp3 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format8bppIndexed);
		bmp3.Palette = palette2;
		BitmapData bitmapData2 = bmp3.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
		IntPtr ptr4 = bitmapData2.Scan0;
		long num12 = ptr4.ToInt64();
		var array3 = new byte[bmp.Width];
		for (int num13 = 0; num13 < bmp.Height; num13++)
		{
			var ptr3 = new IntPtr(num12 + Convert.ToInt32((int)(num13 * (long)bitmapData2.Stride)));
			fileStream2.Read(array3, 0, bmp.Width);
			Marshal.Copy(array3, 0, ptr3, bmp.Width);
		}
		fileStream2.Close();
		try
		{
			File.Delete(tempFileName2);
		}
		catch
		{
		}
		bmp3.UnlockBits(bitmapData2);
		bmp3.SetResolution(horizontalResolution, verticalResolution);
		bmp.Dispose();
		bmp = bmp3;
	}

	/// <summary>
	/// Produces a 1bpp image with ordered dithering on top of the 8bpp grayscale conversion,
	/// keeping the original resolution.
	/// </summary>
	internal static void ConvertToBlackAndWhite(ref Bitmap bmp)
	{
		float horizontalResolution = bmp.HorizontalResolution;
		float verticalResolution = bmp.VerticalResolution;
		ConvertToGrayscale8bpp(ref bmp);
		var bitmap = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format1bppIndexed);
		bitmap.SetResolution(horizontalResolution, verticalResolution);
		BitmapData srcData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
		// Bytes per source pixel, which is 1 after the 8bpp conversion.
		int num = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
		int num2 = 4;
		int num3 = 1 << 2 * num2;
		var array = new byte[num3];
		for (int num4 = 0; num4 < num3; num4++)
		{
			int num5 = num2;
			int num6 = num4 / num5;
			int num7 = num4 % num5;
			int num8 = 0;
			while (num5-- > 0)
			{
				// Interleaves bits of x^y and x from each coordinate's lowest bit upward to form a
				// 4x4 Bayer threshold scaled to 0..240. For index 1 (x=1, y=0) this gives 3, then
				// 12, 48, 192. For index 5 (x=1, y=1) it gives 64.
				num8 = ((num8 << 1 | (num6 & 1 ^ (num7 & 1))) << 1 | num7 & 1);
				num6 >>= 1;
				num7 >>= 1;
			}
			array[num4] = (byte)num8;
		}
		int height = srcData.Height;
		int width = srcData.Width;
		int stride = srcData.Stride;
		IntPtr scan = srcData.Scan0;
		int num9 = Math.Max(0, 8 - 2 * num2);
		for (int num10 = 0; num10 < height; num10++)
		{
			for (int num11 = 0; num11 < width; num11++)
			{
				// The table index is x%4 + 4*(y%4), so only entries 0..15 are read. num9 is 0, so
				// the byte is compared unshifted, and pixels above their cell's threshold get
				// their bit set.
				if (Marshal.ReadByte(scan, num10 * stride + num11 * num) >> num9 > array[num11 % num2 + num2 * (num10 % num2)])
				{
					SetBit(bitmapData, num11, num10, true);
				}
			}
		}
		bitmap.UnlockBits(bitmapData);
		bmp.UnlockBits(srcData);
		bmp.Dispose();
		bmp = bitmap;
	}

	/// <summary>
	/// Addresses 1bpp data with the most significant bit first: pixel X sits in byte X&gt;&gt;3 of
	/// its row under mask 128&gt;&gt;(X&amp;7). For example, X=10 is byte 1 with mask 32.
	/// </summary>
	private static void SetBit(BitmapData SrcData, int X, int Y, bool Color)
	{
		int num = Y * SrcData.Stride + (X >> 3);
		byte b = Marshal.ReadByte(SrcData.Scan0, num);
		byte b2 = (byte)(128 >> (X & 7));
		if (Color)
		{
			b |= b2;
		}
		else
		{
			b &= (byte)(b2 ^ 255);
		}
		Marshal.WriteByte(SrcData.Scan0, num, b);
	}
}
