/*
 * Darkens and thickens dark strokes along each row. A first pass replaces every pixel with the
 * minimum of itself and its left and right neighbours when any of the three is below the
 * threshold, and with their maximum otherwise. A second pass sets to 0 each originally dark pixel
 * that has a brighter neighbour. Both passes read only the first byte of each pixel from the input
 * and write into a clone, which then replaces the caller's bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal class GrayMorphology
{
    /// <summary>
    /// Although a 3×3 size is declared, only the horizontal neighbours are sampled; filterHeight
    /// only keeps the top and bottom rows out of the loops.
    /// </summary>
    static private int threshold = 127;
    static private int filterWidth = 3;
    static private int filterHeight = 3;

    public static void ApplyGrayMorphology(ref Bitmap a)
    {
        int marginX = filterWidth / 2;
        int marginY = filterHeight / 2;
        int bottom = a.Height - marginY;
        int right = a.Width - marginX;

        Bitmap tempBitmap = (Bitmap)a.Clone();
        tempBitmap.SetResolution(a.HorizontalResolution, a.VerticalResolution);

        BitmapData tempData = tempBitmap.LockBits(new Rectangle(0, 0, tempBitmap.Width, tempBitmap.Height), ImageLockMode.WriteOnly, tempBitmap.PixelFormat);
        BitmapData resultData = a.LockBits(new Rectangle(0, 0, a.Width, a.Height), ImageLockMode.ReadOnly, a.PixelFormat);

        int pixelSize = Image.GetPixelFormatSize(a.PixelFormat) / 8;
        int count = pixelSize;
        if (count == 4)
            count--;

        // One size and stride serve both buffers, which holds because the clone has a's dimensions
        // and pixel format.
        int dataSize = resultData.Stride * resultData.Height;
        byte[] resPixels = new byte[dataSize];
        byte[] tempPixels = new byte[dataSize];

        //copy source data
        Marshal.Copy(resultData.Scan0, resPixels, 0, dataSize);
        Marshal.Copy(tempData.Scan0, tempPixels, 0, dataSize);

        for (int y = marginY; y < bottom; y++)
        {
            int offset = y * resultData.Stride + marginX * pixelSize;
            for (int x = marginX; x < right; x++)
            {
                byte value = 0;
                // Example: in a row 200, 100, 200 the middle pixel takes the minimum, 100. Each
                // 200 next to it also drops to at most 100, which widens the dark run by one pixel
                // on each side.
                if (resPixels[offset] < threshold || resPixels[offset - pixelSize] < threshold || resPixels[offset + pixelSize] < threshold)
                {
                    value = Math.Min(resPixels[offset], resPixels[offset - pixelSize]);
                    value = Math.Min(value, resPixels[offset + pixelSize]);
                }
                else
                {
                    value = Math.Max(resPixels[offset], resPixels[offset - pixelSize]);
                    value = Math.Max(value, resPixels[offset + pixelSize]);
                }

                for (int c = 0; c < count; c++)
                {
                    tempPixels[offset + c] = value;
                }
                offset += pixelSize;
            }
        }

        for (int y = marginY; y < bottom; y++)
        {
            int offset = y * resultData.Stride + marginX * pixelSize;
            for (int x = marginX; x < right; x++)
            {
                byte value = 0;
                // The tests use the unmodified input, so in the example above the 100 pixel, which
                // is dark and has a neighbour above 127, is forced to 0. A neighbour of exactly
                // 127 does not count as brighter.
                if (resPixels[offset] < threshold)
                {
                    if (resPixels[offset - pixelSize] > threshold || resPixels[offset + pixelSize] > threshold)
                    {
                        for (int c = 0; c < count; c++)
                        {
                            tempPixels[offset + c] = value;
                        }
                    }
                }
                offset += pixelSize;
            }
        }

        // The result is copied into the clone and both locks are released; then the caller's
        // bitmap is disposed and swapped for the clone.
        Marshal.Copy(tempPixels, 0, tempData.Scan0, dataSize);

        a.UnlockBits(resultData);
        tempBitmap.UnlockBits(tempData);

        a.Dispose();
        a = tempBitmap;
    }
}
