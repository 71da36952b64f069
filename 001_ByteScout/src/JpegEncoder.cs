using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// DCTDecode (baseline JPEG) through GDI+: Encode writes an image as JPEG data of the given
/// quality, Decode turns JPEG data into the samples a PDF image holds: one gray byte a pixel for a
/// grayscale JPEG, else three bytes (red, green, blue), rows one after another without padding.
/// The decode parameters (/ColorTransform) need no handling, as GDI+ applies the transform the
/// data declares.
/// </summary>
internal static class JpegEncoder
{
	/// <summary>
	/// Appends the image as JPEG data to the target stream. Quality runs from 0 to 100.
	/// </summary>
	public static void Encode(Image image, MemoryStream target, int quality)
	{
		ImageCodecInfo codec = null;
		foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
		{
			if (info.FormatID == ImageFormat.Jpeg.Guid)
			{
				codec = info;
				break;
			}
		}
		using (EncoderParameters parameters = new EncoderParameters(1))
		{
			parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
			image.Save(target, codec, parameters);
		}
	}

	public static MemoryStream Decode(MemoryStream data, PdfDictionary2 parameters)
	{
		data.Position = 0L;
		MemoryStream output = new MemoryStream();
		using (Bitmap source = new Bitmap(data))
		{
			bool gray = (source.Flags & (int)System.Drawing.Imaging.ImageFlags.ColorSpaceGray) != 0 || source.PixelFormat == PixelFormat.Format8bppIndexed;
			int width = source.Width;
			int height = source.Height;
			using (Bitmap rgb = new Bitmap(width, height, PixelFormat.Format24bppRgb))
			{
				using (Graphics graphics = Graphics.FromImage(rgb))
				{
					graphics.DrawImage(source, 0, 0, width, height);
				}
				BitmapData bits = rgb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				try
				{
					byte[] row = new byte[bits.Stride];
					byte[] samples = new byte[gray ? width : width * 3];
					for (int y = 0; y < height; y++)
					{
						System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), row, 0, row.Length);
						for (int x = 0; x < width; x++)
						{
							// GDI+ keeps 24-bit pixels as blue, green, red.
							if (gray)
							{
								samples[x] = row[x * 3 + 1];
							}
							else
							{
								samples[x * 3] = row[x * 3 + 2];
								samples[x * 3 + 1] = row[x * 3 + 1];
								samples[x * 3 + 2] = row[x * 3];
							}
						}
						output.Write(samples, 0, samples.Length);
					}
				}
				finally
				{
					rgb.UnlockBits(bits);
				}
			}
		}
		output.Position = 0L;
		return output;
	}
}
