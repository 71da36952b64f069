/*
 * Applies gamma correction in place. A 256-entry lookup table is built once, every colour byte of
 * the locked bitmap is replaced by its table entry, and the buffer is copied back before the
 * bitmap is unlocked.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal class GammaCorrection
{
    public static void ApplyGamma(ref Bitmap a, double dGamma)
    {
        byte[] gammaTable = GenerateGammaTable(dGamma);

        BitmapData sourceData = a.LockBits(
                new Rectangle(0, 0, a.Width, a.Height),
                ImageLockMode.ReadWrite, a.PixelFormat);

        int pixelSize = Image.GetPixelFormatSize(a.PixelFormat) / 8;
        int bytesPerPixel = pixelSize;
        // On 4-byte pixels the fourth (alpha) byte is skipped.
        if (bytesPerPixel == 4)
            bytesPerPixel--;
        
        int sourceDataSize = sourceData.Stride * sourceData.Height;

        //copy source data
        byte[] sourceBuffer = new byte[sourceDataSize];
        Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, sourceDataSize);

        for (int i = 0; i < sourceData.Height; ++i)
        {
            for (int j = 0; j < sourceData.Width; ++j)
            {
                for (int k = 0; k < bytesPerPixel; ++k)
                {
                    byte index = sourceBuffer[i * sourceData.Stride + j * pixelSize + k];
                    sourceBuffer[i * sourceData.Stride + j * pixelSize + k]
                            = gammaTable[index];
                }
            }
        }

        Marshal.Copy(sourceBuffer, 0, sourceData.Scan0, sourceDataSize);

        a.UnlockBits(sourceData);
    }

    /// <summary>
    /// Maps c to 255 × (c/255)^gamma, truncated. Gamma 2 sends 128 to 64, gamma 0.5 sends 128 to
    /// 180, and 255 maps to 255 for any finite gamma.
    /// </summary>
    static byte[] GenerateGammaTable(double dGamma)
    {
        byte[] gammaTable = new byte[256];
        for (int c = 0; c < gammaTable.Length; c++)
        {
            gammaTable[c] = (byte)(255 * Math.Pow(c / 255.0, dGamma));
        }
        return gammaTable;
    }
}
