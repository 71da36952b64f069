using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using BitMiracle.LibJpeg.Classic;

/// <summary>
/// Decodes a four-component (CMYK or YCCK) JPEG, which GDI+ cannot read reliably, through BitMiracle's LibJpeg.NET,
/// and gives the picture back as a 24-bit RGB bitmap file
/// </summary>
internal static class CmykJpegDecoder
{
	/// <summary>
	/// Decode JPEG data into bitmap file bytes
	/// </summary>
	/// <param name="data">The JPEG data</param>
	/// <param name="invert">True when the samples are stored inverted (a /Decode of [1 0 ...])</param>
	/// <returns>The picture as a BMP file</returns>
	public static byte[] Decode(byte[] data, bool invert)
	{
		jpeg_decompress_struct decoder = new jpeg_decompress_struct(new jpeg_error_mgr());
		
		try
		{
			decoder.jpeg_stdio_src(new MemoryStream(data));
			decoder.jpeg_read_header(true);
			decoder.jpeg_start_decompress();
			
			int width = decoder.Output_width;
			int height = decoder.Output_height;
			int components = decoder.Output_components;
			
			byte[][] line = new byte[][]{ new byte[width * components] };
			byte[] row = new byte[width * 3];
			
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			
			try
			{
				for(int y = 0; y < height; y++)
				{
					decoder.jpeg_read_scanlines(line, 1);
					byte[] samples = line[0];
					
					if(invert == true)
					{
						for(int i = 0; i < samples.Length; i++)
							samples[i] = (byte)(255 - samples[i]);
					}
					
					for(int x = 0; x < width; x++)
					{
						int s = x * components;
						int d = x * 3;
						
						if(components == 4)
						{
							// Plain CMYK to RGB with no colour profile
							int k = 255 - samples[s + 3];
							row[d + 2] = (byte)((255 - samples[s]) * k / 255);
							row[d + 1] = (byte)((255 - samples[s + 1]) * k / 255);
							row[d] = (byte)((255 - samples[s + 2]) * k / 255);
						}
						else if(components == 3)
						{
							row[d + 2] = samples[s];
							row[d + 1] = samples[s + 1];
							row[d] = samples[s + 2];
						}
						else
						{
							row[d] = row[d + 1] = row[d + 2] = samples[s];
						}
					}
					
					Marshal.Copy(row, 0, new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), row.Length);
				}
			}
			finally
			{
				bitmap.UnlockBits(bits);
			}
			
			decoder.jpeg_finish_decompress();
			
			MemoryStream output = new MemoryStream();
			bitmap.Save(output, ImageFormat.Bmp);
			bitmap.Dispose();
			
			return output.ToArray();
		}
		finally
		{
			decoder.jpeg_destroy();
		}
	}
}
