/*
 * Median-filters a bitmap in place through a single locked buffer. Each pixel's window is gathered
 * and sorted, and its middle value is written to that pixel's colour bytes.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Drawing;

internal class MedianFilter
{
    /// <summary>
    /// Filters in place using only the first channel, breadth wide by length tall; even sizes put
    /// the extra row and column before the centre pixel.
    /// </summary>
    public static void ApplyMedian(ref Bitmap a, int breadth, int length)
    {
        // block is the horizontal half-size and width the vertical one; a border of that many
        // columns and rows is left unfiltered.
        var block = breadth / 2;
        var width = length / 2;

        BitmapData tempData = a.LockBits(new System.Drawing.Rectangle(0, 0, a.Width, a.Height), ImageLockMode.ReadWrite, a.PixelFormat);

        var pixelSize = Image.GetPixelFormatSize(a.PixelFormat) / 8;
        var copyPixelSize = pixelSize;
        if (copyPixelSize == 4)
            copyPixelSize--;

        // The window buffer is reused and fully overwritten for each pixel, so it never needs
        // clearing.
        byte[] data = new byte[length * breadth];

        int tempDataSize = tempData.Stride * tempData.Height;
        byte[] tempPixels = new byte[tempDataSize];

        //copy source data
        Marshal.Copy(tempData.Scan0, tempPixels, 0, tempDataSize);

        for (var i = width; i < a.Height - width; i++)
        {
            for (var j = block; j < a.Width - block; j++)
            {
                var k1 = 0;
                for (var kk = -width; kk < length - width; kk++)
                {
                    for (var ll = -block; ll < breadth - block; ll++)
                    {
                        // Reads come from the same buffer the results go into, so windows above
                        // and to the left already contain filtered values.
                        data[k1++] = tempPixels[(i + kk) * tempData.Stride + (j + ll) * pixelSize];
                    }
                }
                Array.Sort(data);

                for (int k = 0; k < copyPixelSize; k++)
                {
                    // For a 3×3 window the index is 9 / 2 = 4, the true median; for even counts it
                    // takes the upper of the two middle values. On 4-byte pixels the fourth byte
                    // is left as it is.
                    tempPixels[i * tempData.Stride + j * pixelSize + k] = data[data.Length / 2];
                }
            }
        }

        Marshal.Copy(tempPixels, 0, tempData.Scan0, tempDataSize);

        a.UnlockBits(tempData);
    }
}
