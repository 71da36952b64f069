/*
 * Blurs a 24-bit RGB bitmap in place by replacing each pixel with the mean of a square
 * neighbourhood. ApplyBoxBlur builds an all-ones kernel and passes it, with a divisor, to Filter.
 * Filter reads from a locked copy of the image and writes into a lock on the original, so every
 * output is computed from unblurred input. Disposing the write lock is what copies the results
 * back into the bitmap.
 */
using System.Drawing.Imaging;
using System.Drawing;

internal class BoxBlurFilter
{
    /// <summary>
    /// breadth is the kernel radius; a value outside 1..10 returns without touching the image.
    /// </summary>
    public static void ApplyBoxBlur(ref Bitmap image, int breadth)
    {
        if ((breadth > 10) || (breadth < 1))
        {
            return;
        }

        // Example: breadth 2 gives a 5×5 kernel of 25 ones and a divisor of 25, so each output is
        // the plain average of 25 samples.
        int dim = breadth * 2 + 1;
        int size = dim * dim;
        int[,] filter = new int[dim, dim];

        for (int i = 0; i < dim; i++)
        {
            for (int j = 0; j < dim; j++)
            {
                filter[i, j] = 1;
            }
        }

        int Factor = size;
        int Bias = 0;

        // The bool from Filter is not checked, so a bitmap that is not 24bpp comes back unchanged.
        Filter(ref image, filter, Factor, Bias);
    }

    static bool Filter(ref Bitmap source, int[,] filterMatrix,
        double factor, double bias)
    {
        if (source.PixelFormat != PixelFormat.Format24bppRgb)
            return false;

        int width = source.Width;
        int height = source.Height;
        int filterSizeX = filterMatrix.GetLength(0);
        int filterSizeY = filterMatrix.GetLength(1);
        int filterOffsetX = (filterSizeX - 1) / 2;
        int filterOffsetY = (filterSizeY - 1) / 2;
        Bitmap bitmapSource = (Bitmap)source.Clone();
        // Both views are 32bpp BGRA locks, so GetRedIndex points at red, one byte before it is
        // green and two bytes before it is blue.
        Argb32Bitmap clonedSource = new Argb32Bitmap(bitmapSource);
        Argb32Bitmap clonedImage = new Argb32Bitmap(source);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int red = 0;
                int green = 0;
                int blue = 0;

                for (int imageY = y - filterOffsetY; imageY <= y + filterOffsetY; imageY++)
                {
                    for (int imageX = x - filterOffsetX; imageX <= x + filterOffsetX; imageX++)
                    {
                        int filterX = imageX - x + filterOffsetX;
                        int filterY = imageY - y + filterOffsetY;
                        int filterValue = filterMatrix[filterX, filterY];
                        if (filterValue == 0)
                            continue;

                        int sampleX = imageX;
                        int sampleY = imageY;
                        // A sample past an edge is pulled back to the current pixel's row or
                        // column on that axis alone, so border pixels reuse their own in-range
                        // line instead of reading outside the buffer.
                        if (imageY < 0 || imageY > height - 1)
                            sampleY = y;
                        if (imageX < 0 || imageX > width - 1)
                            sampleX = x;

                        int position = clonedSource.GetRedIndex(sampleX, sampleY);
                        red += clonedSource[position] * filterValue;
                        green += clonedSource[position - 1] * filterValue;
                        blue += clonedSource[position - 2] * filterValue;
                    }
                }

                int target = clonedImage.GetRedIndex(x, y);
                clonedImage[target] = ClampToByte(red / factor + bias);
                clonedImage[target - 1] = ClampToByte(green / factor + bias);
                clonedImage[target - 2] = ClampToByte(blue / factor + bias);
            }
        }

        // Disposing clonedImage first writes the new values into source; the cloned bitmap is
        // released only after its lock has been undone.
        clonedImage.Dispose();
        clonedSource.Dispose();
        bitmapSource.Dispose();

        return true;
    }

    /// <summary>
    /// Truncates after clamping, so 127.9 becomes 127.
    /// </summary>
    static byte ClampToByte(double value)
    {
        if (value < 0)
            return 0;
        if (value > 255)
            return 255;
        return (byte)value;
    }
}
