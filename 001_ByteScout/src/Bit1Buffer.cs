/*
 * Reads and writes single pixels of a 1-bit-per-pixel bitmap in a managed copy of its rows, which
 * the base class writes back on Dispose. Each byte holds eight pixels, with the leftmost in the
 * highest bit.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

class Bit1Buffer : BitmapBuffer
{//Format1bppIndexed
    byte currentByte;

    public Bit1Buffer(Bitmap bitmap)
        : base(bitmap)
    {
        this.LockedData = bitmap.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
        this.Scan0 = this.LockedData.Scan0;
        this.Stride = Math.Abs(this.LockedData.Stride);
        this.ByteCount = this.Stride * this.Height;
        this.PixelBytes = new byte[this.ByteCount];
        Marshal.Copy(this.Scan0, this.PixelBytes, 0, this.ByteCount);
    }

    public bool this[int x, int y]
    {
        get
        {
            this.currentByte = this.PixelBytes[this.Stride * y + x / 8];
            // This parses as (byte >> (7 - x % 8)) & 1. For example, x = 10 reads byte 1 of the
            // row, bit 5.
            return (currentByte >> 7 - x % 8 & 1) == 1;
        }
        set
        {
            byte current = this.PixelBytes[this.Stride * y + x / 8];
            this.currentByte = current;
            byte largure = this.currentByte;
            // Setting ORs in the pixel's mask and clearing ANDs with its complement, so the other
            // seven pixels in the byte keep their bits.
            if (value)
            {
                this.PixelBytes[this.Stride * y + x / 8] = (byte)(largure | 1 << 7 - x % 8);
            }
            else
            {
                this.PixelBytes[this.Stride * y + x / 8] = (byte)(largure & ~(1 << 7 - x % 8));
            }
        }
    }
}
