using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// JPEG 2000 (JPXDecode) image data of a PDF stream, decoded with Jpeg2000Decoder.
/// </summary>
internal class ImageCodec
{
    // Decodes the data to an image: 1 component is grey, 2 grey and alpha, 3 RGB, 4 RGB and alpha.
    // channels holds the same pixels as separate alpha, red, green and blue planes (alpha 255 where the data has none).
    public static void DecodeImage(byte[] data, out ChannelBuffer channels, out Image image)
    {
        Jpeg2000Decoder decoder = Decode(data);
        byte[] samples = decoder.Output.ToArray();
        int width = decoder.Width;
        int height = decoder.Height;
        int components = decoder.ComponentCount;
        bool hasAlpha = components == 2 || components >= 4;

        channels = new ChannelBuffer(width, height, ChannelBuffer.PixelFlags.Argb);

        for (int pixel = 0; pixel < width * height; pixel++)
        {
            int index = pixel * components;

            if (components < 3)
            {
                byte grey = SampleAt(samples, index);
                channels.RedChannel[pixel] = grey;
                channels.GreenChannel[pixel] = grey;
                channels.BlueChannel[pixel] = grey;
                channels.AlphaChannel[pixel] = hasAlpha ? SampleAt(samples, index + 1) : (byte)255;
            }
            else
            {
                channels.RedChannel[pixel] = SampleAt(samples, index);
                channels.GreenChannel[pixel] = SampleAt(samples, index + 1);
                channels.BlueChannel[pixel] = SampleAt(samples, index + 2);
                channels.AlphaChannel[pixel] = hasAlpha ? SampleAt(samples, index + 3) : (byte)255;
            }
        }

        PixelFormat format = hasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
        int pixelSize = hasAlpha ? 4 : 3;
        Bitmap bitmap = new Bitmap(width, height, format);
        BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);

        try
        {
            byte[] row = new byte[width * pixelSize];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int pixel = y * width + x;
                    int offset = x * pixelSize;

                    // GDI+ keeps the bytes of a pixel as blue, green, red (, alpha)
                    row[offset] = channels.BlueChannel[pixel];
                    row[offset + 1] = channels.GreenChannel[pixel];
                    row[offset + 2] = channels.RedChannel[pixel];

                    if (hasAlpha)
                    {
                        row[offset + 3] = channels.AlphaChannel[pixel];
                    }
                }

                Marshal.Copy(row, 0, new IntPtr(locked.Scan0.ToInt64() + (long)y * locked.Stride), row.Length);
            }
        }
        finally
        {
            bitmap.UnlockBits(locked);
        }

        image = bitmap;
    }

    // The decoded samples as they are (the palette indices of an indexed image), one byte a sample, rows from the top.
    public static byte[] ReadIndexedSamples(byte[] data)
    {
        return Decode(data).Output.ToArray();
    }

    // The decoded samples as they are (cyan, magenta, yellow and black of a CMYK image), one byte a sample, rows from the top.
    public static byte[] ReadCmykSamples(byte[] data)
    {
        return Decode(data).Output.ToArray();
    }

    private static Jpeg2000Decoder Decode(byte[] data)
    {
        using (MemoryStream input = new MemoryStream(data))
        {
            return new Jpeg2000Decoder(input);
        }
    }

    // Output can stop short of the last pixels when the tiles leave them unwritten; those read as 0.
    private static byte SampleAt(byte[] samples, int index)
    {
        return index < samples.Length ? samples[index] : (byte)0;
    }
}
