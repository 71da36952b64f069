/*
 * Gives byte-level read and write access to a bitmap locked as 32-bit ARGB. The constructor locks
 * the whole image and copies its pixel bytes into a managed array, and every accessor reads or
 * writes that array, not the bitmap. Each pixel is four bytes in blue, green, red, alpha order,
 * starting at Stride * y + x * 4. Callers either use the channel indexer, or call SelectPixel once
 * and then use Red, Green, Blue and Alpha. Changes reach the image only when Dispose copies the
 * array back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

class Argb32Buffer : BitmapBuffer
{
    private int redIndex;
    private int greenIndex;
    private int blueIndex;
    private int alphaIndex;

    public Argb32Buffer(Bitmap bitmap)
        : base(bitmap)
    {
        // Locks in the 32-bit ARGB format whatever the bitmap's own format, so the four-byte
        // layout used by every offset below holds.
        this.LockedData = bitmap.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        this.Scan0 = this.LockedData.Scan0;
        this.Stride = Math.Abs(this.LockedData.Stride);
        this.ByteCount = this.Stride * this.Height;
        this.PixelBytes = new byte[this.ByteCount];
        Marshal.Copy(this.Scan0, this.PixelBytes, 0, this.ByteCount);
    }

    public byte this[int x, int y, ChannelIndex rgb]
    {
        get
        {
            // (int)rgb is added as the byte inside the pixel, so ChannelIndex values must be 0 to
            // 3 to stay within this pixel.
            return this.PixelBytes[this.Stride * y + x * 4 + (int)rgb];
        }
        set
        {
            this.PixelBytes[this.Stride * y + x * 4 + (int)rgb] = value;
        }
    }

    private byte this[int index]
    {
        get
        {
            return this.PixelBytes[index];
        }
        set
        {
            this.PixelBytes[index] = value;
        }
    }

    public int GetRedOffset(int x, int y)
    {
        return this.Stride * y + x * 4 + 2;
    }

    public int GetAlphaOffset(int x, int y)
    {
        return this.Stride * y + x * 4 + 3;
    }

    public void SelectPixel(int x, int y)
    {
        // Example: Stride 40 and pixel (3, 2) give blue 92, green 93, red 94 and alpha 95,
        // matching GetRedOffset and GetAlphaOffset. The four properties below use these indices
        // until the next call.
        this.redIndex = (this.greenIndex = (this.blueIndex = this.Stride * y + x * 4) + 1) + 1;
        this.alphaIndex = this.redIndex + 1;
    }

    public byte Red
    {
        get
        {
            return this.PixelBytes[this.redIndex];
        }
        set
        {
            this.PixelBytes[this.redIndex] = value;
        }
    }

    public byte Green
    {
        get
        {
            return this.PixelBytes[this.greenIndex];
        }
        set
        {
            this.PixelBytes[this.greenIndex] = value;
        }
    }

    public byte Blue
    {
        get
        {
            return this.PixelBytes[this.blueIndex];
        }
        set
        {
            this.PixelBytes[this.blueIndex] = value;
        }
    }

    public byte Alpha
    {
        get
        {
            return this.PixelBytes[this.alphaIndex];
        }
        set
        {
            this.PixelBytes[this.alphaIndex] = value;
        }
    }
}
