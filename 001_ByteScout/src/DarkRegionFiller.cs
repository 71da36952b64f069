/*
 * Whitens pixels lying inside a mostly dark horizontal band. For each pixel it counts samples
 * whose first byte is below 127 in a window 3 rows tall and 101 columns wide, centred on that
 * pixel, and it recounts the whole window every time. When more than 202 of the 303 samples are
 * dark, the pixel's colour bytes are set to 255 in a copy. The copy then replaces the caller's
 * bitmap, which is disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

[Obsolete]
internal class DarkRegionFiller
{
    static private int numberOfColumns = 101;

    public static void ApplyDarkRegionFill(ref Bitmap a)
    {
        int numberOfCells = 3;
        int halfColumns = numberOfColumns / 2;
        int halfCells = numberOfCells / 2;

        Bitmap src = a;
        Bitmap res = new Bitmap(a);

        BitmapData srcData = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
        BitmapData resData = res.LockBits(new Rectangle(0, 0, res.Width, res.Height), ImageLockMode.WriteOnly, res.PixelFormat);

        // Sizes are read separately because the copy made by new Bitmap(a) may use a different
        // pixel format. On 4-byte pixels the alpha byte is left alone.
        int srcPixelSize = Image.GetPixelFormatSize(a.PixelFormat) / 8;
        int resPixelSize = Image.GetPixelFormatSize(res.PixelFormat) / 8;

        int resPixelSizeCopy = resPixelSize;
        if (resPixelSizeCopy == 4)
            resPixelSizeCopy--;

        int srcDataSize = srcData.Stride * srcData.Height;
        int resDataSize = resData.Stride * resData.Height;

        //copy source data
        byte[] srcBuffer = new byte[srcDataSize];
        byte[] resBuffer = new byte[resDataSize];
        Marshal.Copy(srcData.Scan0, srcBuffer, 0, srcDataSize);
        Marshal.Copy(resData.Scan0, resBuffer, 0, resDataSize);

        // The loops skip the top and bottom rows and 50 columns at each side, so those pixels keep
        // their original values. Inside, x walks row offsets and y walks column offsets.
        for (int j = halfCells; j < src.Height - halfCells; j++)
        {
            for (int i = halfColumns; i < src.Width - halfColumns; i++)
            {
                int dotCounter = 0;
                for (int x = -halfCells; x < halfCells + 1; x++)
                {
                    for (int y = -halfColumns; y < halfColumns + 1; y++)
                    {
                        if (srcBuffer[(j + x) * srcData.Stride + ((i + y) * srcPixelSize)] < 127)
                        {
                            dotCounter++;
                        }
                    }
                }

                // Counting reads only srcBuffer, so a pixel that has been whitened never affects
                // later counts.
                if (dotCounter > 2 * numberOfColumns * numberOfCells / 3)
                {
                    for (int k = 0; k < resPixelSizeCopy; k++)
                        resBuffer[j * resData.Stride + i * resPixelSize + k] = 255;
                }
            }
        }

        Marshal.Copy(resBuffer, 0, resData.Scan0, resDataSize);

        src.UnlockBits(srcData);
        res.UnlockBits(resData);

        a.Dispose();
        a = res;
    }
}
