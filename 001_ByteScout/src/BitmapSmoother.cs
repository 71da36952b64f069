/*
 * Turns a bitmap into rows of bytes that are each 0 or 255, then serves them by row. LoadPixels
 * reads a 24-bit copy of the image, sharpens it with ApplyKernel and runs SmoothEdges passes
 * times. It then picks a level with AutoThresholdCalculator and binarizes with ApplyThreshold, and
 * ToRows keeps one byte per pixel. The public fields passes, kernel, divisor and edgeThreshold are
 * read by LoadPixels, which the constructor runs once, so changing them afterwards leaves the
 * stored rows as they are.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

class BitmapSmoother : IBitmapSource, IDisposable
{
    private byte[][] rows;
    public int passes = 1;
    /// <summary>
    /// Sharpening weights: a centre of 12 against eight neighbours of -1 sums to 4, matching
    /// divisor. A flat area therefore keeps its value: 12·100 − 8·100 = 400, and 400 / 4 = 100.
    /// </summary>
    public int[][] kernel = new int[3][]
    {
        new int[3]{ -1, -1, -1 },
        new int[3]{ -1, 12, -1 },
        new int[3]{ -1, -1, -1 }
    };
    public int divisor = 4;
    /// <summary>
    /// Largest neighbour-difference sum at which SmoothEdges still averages a pixel.
    /// </summary>
    public int edgeThreshold = 32;
    /// <summary>
    /// The bitmap passed in, not the processed copy.
    /// </summary>
    private Bitmap source;
    private int width;
    private int height;

    public Bitmap Source
    {
        get
        {
            return this.source;
        }
        private set
        {
            this.source = value;
        }
    }

    public int Width4
    {
        get
        {
            return this.width;
        }
        private set
        {
            this.width = value;
        }
    }

    public int Height3
    {
        get
        {
            return this.height;
        }
        private set
        {
            this.height = value;
        }
    }

    int IBitmapSource.Width
    {
        get
        {
            return this.Width4;
        }
    }

    int IBitmapSource.Height
    {
        get
        {
            return this.Height3;
        }
    }

    Bitmap IBitmapSource.Image
    {
        get
        {
            return this.Source;
        }
    }

    private BitmapSmoother()
    {
    }

    public BitmapSmoother(Bitmap bitmap)
    {
        this.rows = this.LoadPixels(bitmap);
    }

    public IBitmapSource Clone()
    {
        BitmapSmoother ret = new BitmapSmoother();
        // Rows are copied deeply and the source bitmap is cloned, so the copy's data does not
        // share arrays with this one.
        if (this.rows == null)
            ret.rows = null;
        else
        {
            ret.rows = new byte[this.rows.Length][];
            for (int index = 0; index < this.rows.Length; ++index)
            {
                if (this.rows[index] != null)
                {
                    ret.rows[index] = new byte[this.rows[index].Length];
                    Array.Copy(this.rows[index], ret.rows[index], this.rows[index].Length);
                }
            }
        }
        ret.passes = this.passes;
        ret.divisor = this.divisor;
        ret.edgeThreshold = this.edgeThreshold;
        ret.Source = this.Source == null ? null : (Bitmap)this.Source.Clone();
        ret.Width4 = this.Width4;
        ret.Height3 = this.Height3;
        return ret;
    }

    public void Dispose()
    {
    }

    public byte[] GetPixels(int row)
    {
        // Rows outside 0..Height3-1 throw. The stored array itself is returned, so any writes by a
        // caller change later reads.
        if (row < 0 || row >= this.Height3)
            throw new ArgumentException();
        return this.rows[row];
    }

    public byte[][] LoadPixels(Bitmap bitmap)
    {
        byte[][] result;
        this.Source = bitmap;
        this.Width4 = bitmap.Width;
        this.Height3 = bitmap.Height;
        // Work is done on a clone locked as 24-bit RGB, so the caller's bitmap is not written to;
        // the processed bytes written back at the end are discarded with the copy.
        using (Bitmap copy = (Bitmap)bitmap.Clone())
        {
            BitmapData bitmapdata = copy.LockBits(new Rectangle(0, 0, this.Width4, this.Height3), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int pixelSize = 3;
            int channels = pixelSize;
            // The buffer covers Stride bytes per row, including row padding, so every later step
            // indexes with stride and a pixel size of 3.
            int length = bitmapdata.Stride * bitmapdata.Height;
            byte[] pixels = new byte[length];
            Marshal.Copy(bitmapdata.Scan0, pixels, 0, length);
            pixels = this.ApplyKernel(pixels, this.Height3, this.Width4, channels, pixelSize, bitmapdata.Stride);
            for (int index = 0; index < this.passes; ++index)
                pixels = this.SmoothEdges(pixels, this.Height3, this.Width4, channels, pixelSize, bitmapdata.Stride);
            // The level is computed from the sharpened and smoothed buffer, not from the original
            // pixels.
            int level = AutoThresholdCalculator.Calculate(pixels, this.Height3, this.Width4, bitmapdata.Stride);
            pixels = this.ApplyThreshold(pixels, this.Height3, this.Width4, channels, pixelSize, bitmapdata.Stride, level);
            Marshal.Copy(pixels, 0, bitmapdata.Scan0, length);
            copy.UnlockBits(bitmapdata);
            result = this.ToRows(pixels, bitmapdata.Stride);
        }
        return result;
    }

    private byte[][] ToRows(byte[] pixels, int stride)
    {
        byte[][] result = new byte[this.Height3][];
        for (int y = 0; y < this.Height3; ++y)
        {
            byte[] row = new byte[this.Width4];
            int offset = y * stride;
            for (int x = 0; x < this.Width4; ++x)
            {
                // Only the first byte of each 3-byte pixel is kept; after ApplyThreshold all three
                // bytes are equal.
                row[x] = pixels[offset];
                offset += 3;
            }
            result[y] = row;
        }
        return result;
    }

    public byte[] ApplyKernel(byte[] pixels, int rowCount, int columnCount, int channels, int pixelSize, int stride)
    {
        // Border rows and columns are skipped and keep their values. Neighbours are read from an
        // unmodified copy, so every pixel sees the original values. Only the first byte of
        // each pixel is read, and the result goes to all channels.
        int lastRow = rowCount - 1;
        int lastColumn = columnCount - 1;
        byte[] source = (byte[])pixels.Clone();
        /*  окрестность 3x3
         * 1 2 3
         * 4 5 6
         * 7 8 9
         */
        for (int y = 1; y < lastRow; ++y)
        {
            for (int x = 1; x < lastColumn; ++x)
            {
                int sum = 0;
                for (int dy = -1; dy < 2; ++dy)
                {
                    for (int dx = -1; dx < 2; ++dx)
                        sum += source[(y + dy) * stride + (x + dx) * pixelSize] * this.kernel[dy + 1][dx + 1];
                }
                // Negative sums clamp to 0 and results clamp to 255: a pixel of 200 among
                // neighbours of 100 gives (2400 − 800) / 4 = 400, which is stored as 255.
                if (sum < 0)
                    sum = 0;
                int value = sum / this.divisor;
                if (value > 255)
                    value = 255;
                for (int channel = 0; channel < channels; ++channel)
                    pixels[y * stride + x * pixelSize + channel] = (byte)value;
            }
        }
        return pixels;
    }

    public byte[] SmoothEdges(byte[] pixels, int rowCount, int columnCount, int channels, int pixelSize, int stride)
    {
        int[] differences = new int[4];
        /*  алгоритм:
         *  рассматриваем 4 направления: горизонталь, вертикаль и 2 диагонали
         *  выбираем то, где соседи ближе всего к пикселю (по значениям), и усредняем пиксель с ними
         */
        for (int y = 1; y < rowCount - 1; ++y)
        {
            for (int x = 1; x < columnCount - 1; ++x)
            {
                // Works in place, so the up and left neighbours already hold this pass's smoothed
                // values when a pixel is read; border rows and columns are skipped.
                byte center = pixels[y * stride + x * pixelSize];
                byte left = pixels[y * stride + (x - 1) * pixelSize];
                byte right = pixels[y * stride + (x + 1) * pixelSize];
                differences[0] = Math.Abs(right - center) + Math.Abs(left - center);
                byte up = pixels[(y - 1) * stride + x * pixelSize];
                byte down = pixels[(y + 1) * stride + x * pixelSize];
                differences[1] = Math.Abs(down - center) + Math.Abs(up - center);
                byte upLeft = pixels[(y - 1) * stride + (x - 1) * pixelSize];
                byte downRight = pixels[(y + 1) * stride + (x + 1) * pixelSize];
                differences[2] = Math.Abs(downRight - center) + Math.Abs(upLeft - center);
                byte upRight = pixels[(y - 1) * stride + (x + 1) * pixelSize];
                byte downLeft = pixels[(y + 1) * stride + (x - 1) * pixelSize];
                differences[3] = Math.Abs(downLeft - center) + Math.Abs(upRight - center);
                int minimum = differences[0];
                int best = 0;
                // Ties keep the earlier direction, so horizontal wins over vertical and the
                // diagonals.
                for (int index = 1; index < 4; ++index)
                {
                    if (differences[index] < minimum)
                    {
                        minimum = differences[index];
                        best = index;
                    }
                }
                // Pixels on strong edges are left alone; a pixel is averaged only when its closest
                // pair stays within edgeThreshold. With left 100, centre 110 and right 120, the
                // horizontal sum is 20, and under the default 32 the centre becomes 330 / 3 = 110.
                if (differences[best] <= this.edgeThreshold)
                {
                    switch (best)
                    {
                        case 0:
                            center = (byte)((left + right + center) / 3);
                            break;
                        case 1:
                            center = (byte)((up + down + center) / 3);
                            break;
                        case 2:
                            center = (byte)((upLeft + downRight + center) / 3);
                            break;
                        case 3:
                            center = (byte)((upRight + downLeft + center) / 3);
                            break;
                    }
                    for (int channel = 0; channel < channels; ++channel)
                        pixels[y * stride + x * pixelSize + channel] = center;
                }
            }
        }
        return pixels;
    }

    public byte[] ApplyThreshold(byte[] pixels, int rowCount, int columnCount, int channels, int pixelSize, int stride, int level)
    {
        for (int y = 0; y < rowCount; ++y)
        {
            for (int x = 0; x < columnCount; ++x)
            {
                byte value = pixels[y * stride + x * pixelSize];
                // Values at or below level become 0 and all others become 255, written to every
                // channel.
                byte result = value <= level ? (byte)0 : byte.MaxValue;
                for (int channel = 0; channel < channels; ++channel)
                    pixels[y * stride + x * pixelSize + channel] = result;
            }
        }
        return pixels;
    }
}
