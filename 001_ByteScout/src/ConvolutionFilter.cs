/*
 * Blurs 24bpp bitmaps in place with a box kernel. ApplyBoxBlur builds an all-ones kernel of size
 * (2·range+1)² and passes its cell count as the divisor, so each channel becomes the mean of its
 * neighbourhood. ApplyMatrixFilter reads from a clone and writes into the original through
 * Rgb24Bitmap, so results never feed later pixels.
 */
using System.Drawing;
using System.Drawing.Imaging;

class ConvolutionFilter
{
    public static void ApplyBoxBlur(ref Bitmap bitmap, int range)
    {
        // For example, range 2 gives a 5×5 kernel and a divisor of 25. A range outside 1–10 leaves
        // the bitmap unchanged.
        int matrixRange = range * 2 + 1;
        if (range < 1 || range > 10)
        {
            return;
        }
        int[,] matrix = new int[matrixRange, matrixRange];
        for (int i = 0; i < matrixRange; i++)
        {
            for (int j = 0; j < matrixRange; j++)
            {
                matrix[i, j] = 1;
            }
        }
        ApplyMatrixFilter(ref bitmap, matrix, matrixRange * matrixRange, 0);
    }

    /// <summary>
    /// Returns false and changes nothing unless the bitmap is 24bpp. Otherwise each output byte is
    /// the weighted sum divided by factor, plus bias, clamped by CheckValue.
    /// </summary>
    private static bool ApplyMatrixFilter(ref Bitmap bitmap,
                          int[,] matrix, double factor, double bias)
    {
        PixelFormat src_fmt = bitmap.PixelFormat;
        if (src_fmt != PixelFormat.Format24bppRgb)
        {
            return false;
        }
        int width = bitmap.Width;
        int height = bitmap.Height;
        int filter_width = matrix.GetLength(0);
        int filter_height = matrix.GetLength(1);
        // These are the offsets from a kernel's corner to its centre, so a 5-wide kernel gives 2.
        int cx = (filter_width - 1) / 2;
        int cy = (filter_height - 1) / 2;
        int dest_x, dest_y, sample_x, sample_y;
        int r, g, b, fx, fy;
        Bitmap clonedBitmap = (Bitmap)bitmap.Clone();
        Rgb24Bitmap rbitmap = new Rgb24Bitmap(clonedBitmap);
        Rgb24Bitmap wbitmap = new Rgb24Bitmap(bitmap);
        // Despite the names, dest_x walks the rows and dest_y the columns, and sample_x and
        // sample_y follow the same pattern.
        for (dest_x = 0; dest_x < height; dest_x++)
        {
            for (dest_y = 0; dest_y < width; dest_y++)
            {
                r = g = b = 0;
                for (sample_x = dest_x - cy; sample_x <= dest_x + cy; sample_x++)
                {
                    for (sample_y = dest_y - cx; sample_y <= dest_y + cx; sample_y++)
                    {
                        // These offsets map a sample position to kernel cells from 0 to size−1.
                        // The kernel is indexed [fx, fy], with the column first.
                        fy = sample_x - dest_x + cy;
                        fx = sample_y - dest_y + cx;
                        if (matrix[fx, fy] != 0)
                        {
                            int xs = sample_y;
                            int ys = sample_x;
                            // A sample outside the image takes the current pixel's row or column
                            // on that axis only. At corner (0,0) with range 1, sample (−1,−1)
                            // reads (0,0) and sample (−1,1) reads row 0, column 1.
                            if (sample_x < 0 || sample_x > height - 1)
                            {
                                ys = dest_x;
                            }
                            if (sample_y < 0 || sample_y > width - 1)
                            {
                                xs = dest_y;
                            }
                            int destIndex = rbitmap.RedIndex(xs, ys);
                            r += rbitmap[destIndex] * matrix[fx, fy];
                            g += rbitmap[destIndex - 1] * matrix[fx, fy];
                            b += rbitmap[destIndex - 2] * matrix[fx, fy];
                        }
                    }
                }
                int temp = wbitmap.RedIndex(dest_y, dest_x);
                wbitmap[temp] = CheckValue(r / factor + bias);
                wbitmap[temp - 1] = CheckValue(g / factor + bias);
                wbitmap[temp - 2] = CheckValue(b / factor + bias);
            }
        }
        wbitmap.Dispose();
        rbitmap.Dispose();
        clonedBitmap.Dispose();
        return true;
    }

    /// <summary>
    /// Clamps to 0–255 and drops the fraction, so 127.9 becomes 127 and −3 becomes 0.
    /// </summary>
    private static byte CheckValue(double x)
    {
        if (x < 0)
        {
            return 0;
        }
        else if (x > 255)
        {
            return 255;
        }
        return (byte)(x);
    }
}
