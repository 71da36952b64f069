/*
 * Turns a Bitmap into rows of 0 or 255 bytes. It copies the pixels of a 24-bit clone, sharpens
 * them with a 3x3 kernel, runs SmoothingPasses rounds of directional smoothing, then binarizes
 * with the threshold from ImageFilters.ComputeOtsuThresholdFromBytes and keeps the first byte of
 * each pixel. After the threshold step all three bytes of every pixel are equal, so that one byte
 * stands for the pixel. The tuning fields are read during construction, so their initializer
 * values are the ones applied; changing them later affects only a further ProcessBitmap call.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;


internal class SmoothedBitmapSource : ISampleSource, IDisposable
{

    public Bitmap SourceBitmap
    {
        get;
        private set;
    }


    public int Width
    {
        get;
        private set;
    }


    public int Height
    {
        get;
        private set;
    }


    private SmoothedBitmapSource()
    {
    }


    public SmoothedBitmapSource(Bitmap bitmap)
    {
        this.rows = this.ProcessBitmap(bitmap);
    }


    /// <summary>
    /// Rows are copied array by array and the bitmap is cloned. Kernel is not copied, so the copy
    /// holds the initializer kernel.
    /// </summary>
    public ISampleSource Clone()
    {
        SmoothedBitmapSource copy = new SmoothedBitmapSource();
        if (this.rows != null)
        {
            copy.rows = new byte[this.rows.Length][];
            for (int i = 0; i < this.rows.Length; i++)
            {
                if (this.rows[i] != null)
                {
                    copy.rows[i] = new byte[this.rows[i].Length];
                    Array.Copy(this.rows[i], copy.rows[i], this.rows[i].Length);
                }
            }
        }

        copy.SmoothingPasses = this.SmoothingPasses;
        copy.KernelDivisor = this.KernelDivisor;
        copy.EdgeThreshold = this.EdgeThreshold;
        copy.SourceBitmap = ((this.SourceBitmap == null) ? null : ((Bitmap)this.SourceBitmap.Clone()));
        copy.Width = this.Width;
        copy.Height = this.Height;
        return copy;
    }


    public void Dispose()
    {
    }


    /// <summary>
    /// Returns the stored array itself, so a caller that writes to it changes this source.
    /// </summary>
    public byte[] GetRow(int index)
    {
        if (index < 0 || index >= this.Height)
        {
            throw new ArgumentException();
        }
        return this.rows[index];
    }


    /// <summary>
    /// SourceBitmap is the bitmap passed in, not the clone, and Width and Height are set before any
    /// processing. The work runs on a clone locked as Format24bppRgb, so the caller's bitmap keeps
    /// its pixels; the results written back into the clone are dropped when the using block ends.
    /// </summary>
    public byte[][] ProcessBitmap(Bitmap bitmap)
    {
        this.SourceBitmap = bitmap;
        this.Width = bitmap.Width;
        this.Height = bitmap.Height;
        using (Bitmap copy = (Bitmap)bitmap.Clone())
        {
            BitmapData bitmapData = copy.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int pixelSize = 3;
            int channels = pixelSize;
            int length = bitmapData.Stride * bitmapData.Height;
            byte[] pixels = new byte[length];
            Marshal.Copy(bitmapData.Scan0, pixels, 0, length);
            // Every stage uses stride for row offsets, because rows may be padded past 3 * Width
            // bytes.
            pixels = this.ApplyKernel(pixels, this.Height, this.Width, channels, pixelSize, bitmapData.Stride);
            for (int i = 0; i < this.SmoothingPasses; i++)
            {
                pixels = this.SmoothEdges(pixels, this.Height, this.Width, channels, pixelSize, bitmapData.Stride);
            }

            int threshold = ImageFilters.ComputeOtsuThresholdFromBytes(pixels, this.Height, this.Width, bitmapData.Stride);
            pixels = this.ApplyThreshold(pixels, this.Height, this.Width, channels, pixelSize, bitmapData.Stride, threshold);
            Marshal.Copy(pixels, 0, bitmapData.Scan0, length);
            copy.UnlockBits(bitmapData);
            return this.ToRows(pixels, bitmapData.Stride);
        }
    }


    /// <summary>
    /// Pixel x of row y is the byte at y * stride + 3 * x.
    /// </summary>
    private byte[][] ToRows(byte[] pixels, int stride)
    {
        byte[][] result = new byte[this.Height][];
        for (int i = 0; i < this.Height; i++)
        {
            byte[] row = new byte[this.Width];
            result[i] = row;
            int offset = i * stride;
            for (int x = 0; x < this.Width; x++)
            {
                row[x] = pixels[offset];
                offset += 3;
            }
        }
        return result;
    }


    /// <summary>
    /// Reads the first byte of each pixel in the 3x3 neighbourhood and leaves the border rows and
    /// columns unchanged. The default weights sum to 4, matching KernelDivisor, so flat areas keep
    /// their value: all 100 gives (1200 - 800) / 4 = 100. A centre of 200 among 100s gives (2400 -
    /// 800) / 4 = 400, clamped to 255; negative sums become 0 before the division.
    /// </summary>
    public byte[] ApplyKernel(byte[] pixels, int height, int width, int channels, int pixelSize, int stride)
    {
        int lastRow = height - 1;
        int lastColumn = width - 1;
        byte[] source = (byte[])pixels.Clone();
        for (int i = 1; i < lastRow; i++)
        {
            for (int j = 1; j < lastColumn; j++)
            {
                int sum = 0;
                for (int k = -1; k < 2; k++)
                {
                    for (int l = -1; l < 2; l++)
                    {
                        // Neighbours are read from an unmodified copy, so every pixel sees the
                        // original values.
                        sum += source[(i + k) * stride + (j + l) * pixelSize] * this.Kernel[k + 1][l + 1];
                    }
                }

                if (sum < 0)
                {
                    sum = 0;
                }

                int value = sum / this.KernelDivisor;
                if (value > 255)
                {
                    value = 255;
                }

                for (int m = 0; m < channels; m++)
                {
                    pixels[i * stride + j * pixelSize + m] = (byte)value;
                }
            }
        }
        return pixels;
    }


    /// <summary>
    /// Works in place, so later pixels in the scan see neighbours above and to the left that are
    /// already smoothed. The direction with the smallest sum of differences wins, with ties going
    /// to the earlier index (horizontal first). The pixel is averaged along that line only if the
    /// sum is at most EdgeThreshold. Example: centre 100, left 90, right 104 gives 4 + 10 = 14, so
    /// the centre becomes (104 + 90 + 100) / 3 = 98.
    /// </summary>
    public byte[] SmoothEdges(byte[] pixels, int height, int width, int channels, int pixelSize, int stride)
    {
        int[] gradients = new int[4];
        for (int i = 1; i < height - 1; i++)
        {
            for (int j = 1; j < width - 1; j++)
            {
                byte center = pixels[i * stride + j * pixelSize];
                byte left = pixels[i * stride + (j - 1) * pixelSize];
                byte right = pixels[i * stride + (j + 1) * pixelSize];
                gradients[0] = Math.Abs(right - center) + Math.Abs(left - center);
                byte up = pixels[(i - 1) * stride + j * pixelSize];
                byte down = pixels[(i + 1) * stride + j * pixelSize];
                gradients[1] = Math.Abs(down - center) + Math.Abs(up - center);
                byte upLeft = pixels[(i - 1) * stride + (j - 1) * pixelSize];
                byte downRight = pixels[(i + 1) * stride + (j + 1) * pixelSize];
                gradients[2] = Math.Abs(downRight - center) + Math.Abs(upLeft - center);
                byte upRight = pixels[(i - 1) * stride + (j + 1) * pixelSize];
                byte downLeft = pixels[(i + 1) * stride + (j - 1) * pixelSize];
                gradients[3] = Math.Abs(downLeft - center) + Math.Abs(upRight - center);
                int minGradient = gradients[0];
                int direction = 0;
                for (int k = 1; k < 4; k++)
                {
                    if (gradients[k] < minGradient)
                    {
                        minGradient = gradients[k];
                        direction = k;
                    }
                }
                if (gradients[direction] <= this.EdgeThreshold)
                {
                    switch (direction)
                    {
                        case 0:
                            center = (byte)((right + left + center) / 3);
                            break;
                        case 1:
                            center = (byte)((down + up + center) / 3);
                            break;
                        case 2:
                            center = (byte)((downRight + upLeft + center) / 3);
                            break;
                        case 3:
                            center = (byte)((downLeft + upRight + center) / 3);
                            break;
                    }

                    for (int l = 0; l < channels; l++)
                    {
                        pixels[i * stride + j * pixelSize + l] = center;
                    }
                }
            }
        }
        return pixels;
    }


    /// <summary>
    /// Covers every pixel including the borders; a value equal to the threshold becomes 0.
    /// </summary>
    public byte[] ApplyThreshold(byte[] pixels, int height, int width, int channels, int pixelSize, int stride, int threshold)
    {
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                byte value = pixels[i * stride + j * pixelSize];
                int limit = threshold;
                int result = (value <= limit) ? 0 : 255;
                for (int k = 0; k < channels; k++)
                {
                    pixels[i * stride + j * pixelSize + k] = (byte)result;
                }
            }
        }
        return pixels;
    }


    private byte[][] rows;

    /// <summary>
    /// Centre weight 12 with eight weights of -1; the total of 4 is what KernelDivisor divides out.
    /// </summary>
    public int[][] Kernel = new int[][]
    {
        new int[]
        {
            -1,
            -1,
            -1
        },
        new int[]
        {
            -1,
            12,
            -1
        },
        new int[]
        {
            -1,
            -1,
            -1
        }
    };

    public int SmoothingPasses = 1;

    public int KernelDivisor = 4;

    /// <summary>
    /// Largest summed difference along the smoothest direction that still allows averaging in
    /// SmoothEdges.
    /// </summary>
    public int EdgeThreshold = 32;
}
