/*
 * Gives byte-level access to a bitmap locked as 24-bit RGB, using a managed copy of the rows that
 * the base class writes back on Dispose. Each pixel is three bytes in blue, green, red order at
 * Stride * y + x * 3. Rows can carry padding, which is why offsets use Stride rather than Width *
 * 3. Callers use the channel indexer, the raw indexer together with GetRedOffset, or SelectPixel
 * followed by Red, Green and Blue.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

class Rgb24Buffer : BitmapBuffer
{//Format24bppRgb
    private int redIndex;
    private int greenIndex;
    private int blueIndex;

    public Rgb24Buffer(Bitmap bitmap)
        : base(bitmap)
    {
        this.LockedData = bitmap.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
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
            // (int)rgb is added as the byte inside the pixel, so only ChannelIndex values 0 to 2
            // stay within this pixel.
            return this.PixelBytes[this.Stride * y + x * 3 + (int)rgb];
        }
        set
        {
            this.PixelBytes[this.Stride * y + x * 3 + (int)rgb] = value;
        }
    }

    public byte this[int index]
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
        // Example: Stride 16 (a 5-pixel row of 15 bytes padded to 16) and pixel (2, 1) give 16 + 6
        // + 2 = 24.
        return this.Stride * y + x * 3 + 2;
    }

    public void SelectPixel(int x, int y)
    {
        // For the same pixel this sets blue to 22, green to 23 and red to 24.
        this.greenIndex = (this.blueIndex = this.Stride * y + x * 3) + 1;
        this.redIndex = this.greenIndex + 1;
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
}
