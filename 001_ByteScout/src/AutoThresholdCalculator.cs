using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Picks a black and white split for a grey image by Otsu's method: the level that best
/// separates the histogram into two classes.
/// </summary>
internal class AutoThresholdCalculator
{
    /// <summary>
    /// Reads the bitmap as 24 bits per pixel and returns its split level.
    /// </summary>
    public int GetThreshold(Bitmap bitmap)
    {
        int width = bitmap.Width;
        int height = bitmap.Height;
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
        byte[] pixels = new byte[data.Stride * height];
        Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        int stride = data.Stride;
        bitmap.UnlockBits(data);
        return Calculate(pixels, height, width, stride);
    }

    /// <summary>
    /// pixels holds rows of 3 bytes per pixel in B, G, R order, stride bytes apart. Values at or
    /// below the returned level count as dark.
    /// </summary>
    public static int Calculate(byte[] pixels, int height, int width, int stride)
    {
        int[] histogram = new int[256];
        for (int y = 0; y < height; y++)
        {
            int index = y * stride;
            for (int x = 0; x < width; x++, index += 3)
            {
                // Fixed-point luma; the weights sum to 1024.
                int grey = (306 * pixels[index + 2] + 601 * pixels[index + 1] + 117 * pixels[index]) >> 10;
                histogram[grey]++;
            }
        }
        long total = (long)width * height;
        double sum = 0;
        for (int level = 0; level < 256; level++)
            sum += (double)level * histogram[level];
        double sumBelow = 0;
        long countBelow = 0;
        double bestVariance = -1;
        int threshold = 0;
        for (int level = 0; level < 256; level++)
        {
            countBelow += histogram[level];
            if (countBelow == 0)
                continue;
            long countAbove = total - countBelow;
            if (countAbove == 0)
                break;
            sumBelow += (double)level * histogram[level];
            double meanBelow = sumBelow / countBelow;
            double meanAbove = (sum - sumBelow) / countAbove;
            // Between-class variance; the level with the largest one splits best.
            double variance = (double)countBelow * countAbove * (meanBelow - meanAbove) * (meanBelow - meanAbove);
            if (variance > bestVariance)
            {
                bestVariance = variance;
                threshold = level;
            }
        }
        return threshold;
    }
}
