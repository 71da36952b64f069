/*
 * Applies gamma correction in place through a 256-entry lookup table. Each byte v becomes
 * 255·(v/255)^gamma, truncated, so gamma 2 maps 128 to 64 and gamma below 1 brightens. The pixel
 * data is copied out with LockBits, remapped byte by byte, copied back and unlocked.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

class GammaCorrector
{
    public static void ApplyGammaCorrection(ref Bitmap bitmap, double gamma)
    {
        byte[] currentArray = BuideArray(gamma);
        Rectangle lockRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        BitmapData bmpData = bitmap.LockBits(lockRectangle, ImageLockMode.ReadWrite, bitmap.PixelFormat);
        int pixlWidth = Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
        int formatWidth = pixlWidth;
        // For 4-byte pixels, only the first three bytes are remapped, which leaves the fourth
        // (alpha in 32bpp ARGB) unchanged.
        if (formatWidth == 4)
        {
            formatWidth--;
        }
        int bytes = bmpData.Stride * bmpData.Height;
        byte[] valueRGB = new byte[bytes];
        System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, valueRGB, 0, bytes);
        for (int y = 0; y < bmpData.Height; ++y)
        {
            for (int x = 0; x < bmpData.Width; ++x)
            {
                for (int c = 0; c < formatWidth; ++c)
                {
                    // Row offsets use Stride, so any row padding bytes are skipped rather than
                    // remapped.
                    byte oldValue = valueRGB[y * bmpData.Stride + x * pixlWidth + c];
                    valueRGB[y * bmpData.Stride + x * pixlWidth + c] = currentArray[oldValue];
                }
            }
        }
        System.Runtime.InteropServices.Marshal.Copy(valueRGB, 0, bmpData.Scan0, bytes);
        bitmap.UnlockBits(bmpData);
    }
    private static byte[] BuideArray(double gamma)
    {
        byte[] array = new byte[256];
        for (int i = 0; i < array.Length; ++i)
        {
            // The cast truncates toward zero. Gamma 0.5 maps 64 to 255·0.501 = 127.8, stored as
            // 127.
            array[i] = ((byte)(255.0 * System.Math.Pow(i / 255.0, gamma)));
        }
        return array;
    }
}
