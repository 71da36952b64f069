/*
 * Applies a median filter in place over a matrixSize square. It reads only the first byte of each
 * pixel and writes the median into each colour byte, so the filtered area becomes gray. Pixels
 * within matrixSize/2 of an edge are left untouched. Results are written into the same buffer
 * being read, so windows later in the scan already see filtered pixels above and to the left.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

class MedianFilter2
{
    public static void ApplyMedianFilter(ref Bitmap bitmap, int matrixSize)
    {
        // For matrixSize 3, half is 1: the window runs from −1 to +1 and the buffer holds 9
        // values.
        int halfOfMatrixSize = matrixSize / 2;
        PixelFormat format = bitmap.PixelFormat;
        System.Drawing.Rectangle rectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        BitmapData bmpData = bitmap.LockBits(rectangle, ImageLockMode.ReadWrite, format);
        int pixlWidth = Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
        int formatWidth = pixlWidth;
        // In 4-byte pixels the fourth byte is skipped, so alpha is left unchanged.
        if (formatWidth == 4)
        {
            formatWidth--;
        }
        byte[] buffer = new byte[matrixSize * matrixSize];
        int bytes = bmpData.Stride * bmpData.Height;
        byte[] source = new byte[bytes];
        System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, source, 0, bytes);
        for (int y = halfOfMatrixSize; y < bitmap.Height - halfOfMatrixSize; ++y)
        {
            for (int x = halfOfMatrixSize; x < bitmap.Width - halfOfMatrixSize; ++x)
            {
                int k = 0;
                for (int ky = -halfOfMatrixSize; ky < matrixSize - halfOfMatrixSize; ++ky)
                {
                    for (int kx = -halfOfMatrixSize; kx < matrixSize - halfOfMatrixSize; ++kx)
                    {
                        buffer[k++] = source[(y + ky) * bmpData.Stride + (x + kx) * pixlWidth];
                    }
                }
                // After sorting, index Length/2 is the median, which is buffer[4] for a 3×3
                // window.
                Array.Sort(buffer);
                for (int c = 0; c < formatWidth; ++c)
                {
                    source[y * bmpData.Stride + x * pixlWidth + c] = buffer[buffer.Length / 2];
                }
            }
        }
        System.Runtime.InteropServices.Marshal.Copy(source, 0, bmpData.Scan0, bytes);
        bitmap.UnlockBits(bmpData);
    }
}
