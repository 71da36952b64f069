/*
 * Whitens pixels that sit in the middle of a mostly dark vertical strip. For each column it keeps
 * a running count of dark samples in a window 101 rows tall and 3 columns wide; a sample is dark
 * when the first byte of its pixel is below 127. The count is seeded at the top of the image and
 * then slid down one row at a time. Pixels whose window holds more than 202 dark samples are set
 * to 255 in a copy, and that copy then replaces the caller's bitmap.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Drawing;

[Obsolete]
internal class DarkRegionEnhancer
{
    /// <summary>
    /// Window height in rows; the window is centred, so 50 rows lie above and 50 below each tested
    /// pixel.
    /// </summary>
    static private int numberOfRows = 101;

    public static void ApplyDarkRegionEnhancement(ref Bitmap a)
    {
        int numberOfCells = 3;
        int halfCells = numberOfCells / 2;
        int halfRows = numberOfRows / 2;

        Bitmap src = a;
        Bitmap res = new Bitmap(a);

        BitmapData srcData = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
        BitmapData resData = res.LockBits(new Rectangle(0, 0, res.Width, res.Height), ImageLockMode.WriteOnly, res.PixelFormat);

        // Pixel sizes are taken per bitmap because the copy need not share the source's pixel
        // format.
        int srcPixelSize = Image.GetPixelFormatSize(src.PixelFormat) / 8;
        int resPixelSize = Image.GetPixelFormatSize(res.PixelFormat) / 8;

        // On 4-byte pixels only the first three bytes are written, so the fourth (alpha) byte
        // keeps its value.
        int resPixelSizeCopy = resPixelSize;
        if (resPixelSizeCopy == 4)
            resPixelSizeCopy--;

        int srcDataSize = srcData.Stride * srcData.Height;
        int resDataSize = resData.Stride * resData.Height;

        //copy source data
        byte[] srcBuffer = new byte[srcDataSize];
        byte[] resBuffer = new byte[resDataSize];
        Marshal.Copy(srcData.Scan0, srcBuffer, 0, srcDataSize);
        // resBuffer starts as the copy's own pixels, so every pixel that is not whitened keeps its
        // value.
        Marshal.Copy(resData.Scan0, resBuffer, 0, resDataSize);

        int[] vertExtent = new int[src.Width];

        // Seeds each column's dark count for the window covering rows 0..100; images shorter
        // than 101 rows are skipped.
        for (int x = halfCells; src.Height >= numberOfRows && x < src.Width - halfCells; x++)
        {
            int dotCounter = 0;
            for (int j = -halfRows; j < halfRows + 1; j++)
            {
                for (int i = -halfCells; i < halfCells + 1; i++)
                {
                    if (srcBuffer[(halfRows + j) * srcData.Stride + ((x + i) * srcPixelSize)] < 127)
                    {
                        dotCounter++;
                    }
                }
            }
            vertExtent[x] = dotCounter;
         }

        // The first tested row is 51, one slide after the seeded window centred on row 50. Rows 0
        // to 50 and the last 50 rows are never changed, and nothing runs when the height is under
        // 102.
        for (int y = halfRows + 1; y < src.Height - halfRows; y++)
        {
            for (int x = halfCells; x < src.Width - halfCells; x++)
            {
                int dotCounter = 0; 

                // Row k1 leaves the window and row k2 enters it, so this column's window moves
                // from rows y-51..y+49 to rows y-50..y+50.
                int k1 = y - halfRows - 1;
                for (int i = -halfCells; i < halfCells + 1; i++)
                {
                    if (srcBuffer[k1 * srcData.Stride + ((x + i) * srcPixelSize)] < 127)
                    {
                        dotCounter++;
                    }
                }

                int dotCounter2 = 0;
                int k2 = y + halfRows;
                for (int i = -halfCells; i < halfCells + 1; i++)
                {
                    if (srcBuffer[k2 * srcData.Stride + ((x + i) * srcPixelSize)] < 127)
                    {
                        dotCounter2++;
                    }
                }

                int extent = (vertExtent[x] - dotCounter + dotCounter2);
                vertExtent[x] = extent;

                // 2 * 3 * 101 / 3 evaluates to 202 in integer arithmetic, so more than two thirds
                // of the 303 samples must be dark.
                if (extent > 2 * numberOfCells * numberOfRows / 3)
                {
                    for (int k = 0; k < resPixelSizeCopy; k++)
                        resBuffer[y * resData.Stride + x * resPixelSize + k] = 255;
                }
            }
        }

        Marshal.Copy(resBuffer, 0, resData.Scan0, resDataSize);

        src.UnlockBits(srcData);
        res.UnlockBits(resData);

        // The caller's bitmap is disposed and the ref now points at the result.
        a.Dispose();
        a = res;
    }
}
