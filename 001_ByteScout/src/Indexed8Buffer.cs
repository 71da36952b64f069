/*
 * Works on an 8-bit indexed bitmap, where each pixel is one palette index byte at Stride * y + x.
 * Reads and writes go to a managed copy of the rows, which the base class writes back on Dispose.
 * The palette is read once, in the constructor. SelectPixel loads the selected pixel's palette
 * color into the four Palette properties, and the caller may then change them. WritePaletteEntry
 * stores them into the held palette at the entry that pixel's index names, an entry shared by
 * every pixel with that index.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

class Indexed8Buffer : BitmapBuffer
{//Format8bppIndexed
    ColorPalette palette;
    int pixelOffset;
    byte red;
    byte green;
    byte blue;
    /// <summary>
    /// Alpha starts opaque, so a WritePaletteEntry before any SelectPixel writes full alpha with
    /// red, green and blue at zero.
    /// </summary>
    byte alpha = 255;

    public Indexed8Buffer(Bitmap bitmap)
        : base(bitmap)
    {
        this.palette = bitmap.Palette;
        this.LockedData = bitmap.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
        this.Scan0 = this.LockedData.Scan0;
        this.Stride = Math.Abs(this.LockedData.Stride);
        this.ByteCount = this.Stride * this.Height;
        this.PixelBytes = new byte[this.ByteCount];
        Marshal.Copy(this.Scan0, this.PixelBytes, 0, this.ByteCount);
    }

    public byte this[int x, int y]
    {
        get
        {
            // There is one byte per pixel, so x is the byte offset within the row; for example,
            // Stride 12 and pixel (3, 2) give byte 27.
            return this.PixelBytes[this.Stride * y + x];
        }
        set
        {
            this.PixelBytes[this.Stride * y + x] = value;
        }
    }

    public void SelectPixel(int x, int y)
    {
        this.pixelOffset = this.Stride * y + x;
        // The pixel byte indexes the palette entries. Its channels are copied out, so edits
        // through the Palette properties stay local until WritePaletteEntry.
        Color negative = this.palette.Entries[this.PixelBytes[this.pixelOffset]];
        this.red = negative.R;
        this.green = negative.G;
        this.blue = negative.B;
        this.alpha = negative.A;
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

    public int GetPixelOffset(int x, int y)
    {
        return this.Stride * y + x;
    }

    public byte PaletteRed
    {
        get
        {
            return this.red;
        }
        set
        {
            this.red = value;
        }
    }

    public byte PaletteGreen
    {
        get
        {
            return this.green;
        }
        set
        {
            this.green = value;
        }
    }

    public byte PaletteBlue
    {
        get
        {
            return this.blue;
        }
        set
        {
            this.blue = value;
        }
    }

    public byte PaletteAlpha
    {
        get
        {
            return this.alpha;
        }
        set
        {
            this.alpha = value;
        }
    }

    public void WritePaletteEntry()
    {
        // Reads the index currently stored at pixelOffset, so changing that pixel byte after
        // SelectPixel writes a different entry.
        this.palette.Entries[this.PixelBytes[this.pixelOffset]] = Color.FromArgb(alpha, red, green, blue);
    }
}
