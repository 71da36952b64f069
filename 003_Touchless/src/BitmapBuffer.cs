/*
 * Copies a GDI+ bitmap's locked pixel memory into a managed byte array so pixels can be read and
 * changed by index, then writes the array back and unlocks the bitmap on Dispose. The base class
 * holds the shared state (bitmap, size, lock data, stride, byte copy) and the release logic. Each
 * subclass locks the bitmap in one pixel format in its constructor and adds addressing for that
 * format. Callers create a buffer, edit through its indexers or pixel properties, and must call
 * Dispose for their edits to reach the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal abstract class BitmapBuffer : IDisposable
{
    protected Bitmap SourceBitmap;
    protected int Width;
    protected int Height;
    protected BitmapData LockData;
    protected IntPtr ScanPointer;
    /// <summary>
    /// Stride is the byte length of one row including padding, stored as an absolute value, so row
    /// y starts at Stride * y in Bytes.
    /// </summary>
    protected int Stride;
    protected int ByteCount;
    /// <summary>
    /// Bytes is a working copy; writes to it do not touch the bitmap until Release copies it back.
    /// </summary>
    protected Byte[] Bytes;
    /// <summary>
    /// Makes Release run once, so a second Dispose does nothing.
    /// </summary>
    bool disposed;

    /// <summary>
    /// Only records the bitmap and its size; each derived constructor then calls LockBits with the
    /// Width and Height set here. A null bitmap fails here with NullReferenceException.
    /// </summary>
    public BitmapBuffer( Bitmap bitmap)
    {
        this.SourceBitmap = bitmap;
        this.Width = bitmap.Width;
        this.Height =  bitmap.Height;
    }

    
    /// <summary>
    /// Counts the whole copied buffer, padding included: a 10 pixel wide 24 bit image has 30 pixel
    /// bytes per row but a stride of 32, so Length is 32 * Height.
    /// </summary>
    public int Length
	{
		get
		{
			return  this.ByteCount;
		}
	}

    /// <summary>
    /// With writeBack, the whole array, padding included, is copied over the locked memory before
    /// UnlockBits; the finalizer passes false, which only sets the flag.
    /// </summary>
    void Release(bool writeBack)
    {
        if ( this.disposed)
            return;
        if (writeBack)
        {
            Marshal.Copy( this.Bytes, 0,  this.ScanPointer,  this.ByteCount);
            this.SourceBitmap.UnlockBits( this.LockData);
        }
         this.disposed = true;
    }

     public void Dispose()
    {
        this.Release(true);
        // The finalizer is skipped once Dispose has copied back and unlocked.
        GC.SuppressFinalize(this);
    }

    ~BitmapBuffer()
    {
        this.Release(false);
    }
}

internal class Argb32Buffer : BitmapBuffer
{
    int redIndex;
    int greenIndex;
    int blueIndex;
    int alphaIndex;


    /// <summary>
    /// Locks the full image as 32 bit ARGB for reading and writing and copies every row into Bytes.
    /// </summary>
    public Argb32Buffer( Bitmap bitmap) :  base(bitmap)
    {
        this.LockData = bitmap.LockBits(new  Rectangle(0,                 0,  this.Width,  this.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        this.ScanPointer =  this.LockData.Scan0;
        this.Stride =  Math.Abs( this.LockData.Stride);
        this.ByteCount =  this.Stride *  this.Height;
        this.Bytes = new Byte[ this.ByteCount];
        Marshal.Copy( this.ScanPointer,  this.Bytes, 0, this.ByteCount);
    }

    /// <summary>
    /// Each pixel takes four bytes, so the offset is Stride * y + x * 4 plus the channel's numeric
    /// value; only the array's own bounds check applies.
    /// </summary>
    public Byte this[int x, int y, ColorChannel rgb]
    {
        get
        {
             return  this.Bytes[ this.Stride * y + x * 4 + (int)rgb];
        }
        set
        {
             this.Bytes[ this.Stride * y + x * 4 + (int)rgb] = value;
        }
    }

    Byte this[int index]
    {
        get
        {
             return  this.Bytes[index];
        }
        set
        {
             this.Bytes[index] = value;
        }
    }

    /// <summary>
    /// GDI+ stores 32 bit ARGB pixels in memory as blue, green, red, alpha, so red is two bytes and
    /// alpha three bytes past the pixel start.
    /// </summary>
    public int RedOffset(int x, int y)
    {
    return  this.Stride * y + x * 4 + 2;
    }

    public int AlphaOffset(int x, int y)
    {
    return  this.Stride * y + x * 4 + 3;
    }

    /// <summary>
    /// Must be called before Red, Green, Blue or Alpha, which use the four indices it stores; with
    /// stride 40, pixel (3, 2) gives blue 92, green 93, red 94, alpha 95.
    /// </summary>
    public void LocatePixel(int x , int y)
    {
       this.blueIndex =  this.Stride * y + x * 4;

        this.greenIndex =  this.blueIndex + 1;
       this.redIndex =  this.greenIndex + 1;
       this.alphaIndex =  this.redIndex + 1;
    }

     /// <summary>
     /// Reads and writes go to whichever pixel LocatePixel last chose; before any call all indices
     /// are 0.
     /// </summary>
     public Byte Red
	{
		get
		{
			return  this.Bytes[ this.redIndex];
		}
		set
		{
			 this.Bytes[ this.redIndex] = value;
		}
	}

     public Byte Green
	{
		get
		{
			return  this.Bytes[ this.greenIndex];
		}
		set
		{
			 this.Bytes[ this.greenIndex] = value;
		}
	}

     public Byte Blue
	{
		get
		{
			return  this.Bytes[ this.blueIndex];
		}
		set
		{
			 this.Bytes[ this.blueIndex] = value;
		}
	}

     public Byte Alpha
	{
		get
		{
			return  this.Bytes[ this.alphaIndex];
		}
		set
		{
			 this.Bytes[ this.alphaIndex] = value;
		}
	}
}

internal class Rgb24Buffer : BitmapBuffer
{
    int redIndex;
    int greenIndex;
    int blueIndex;

    /// <summary>
    /// Works like the 32 bit buffer but locks as 24 bit RGB: three bytes per pixel, in blue, green,
    /// red order, with no alpha.
    /// </summary>
    public Rgb24Buffer( Bitmap bitmap) :  base(bitmap)
    {
        this.LockData = bitmap.LockBits(new  Rectangle(0,                 0,  this.Width,  this.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        this.ScanPointer =  this.LockData.Scan0;
        this.Stride =  Math.Abs( this.LockData.Stride);
        this.ByteCount =  this.Stride *  this.Height;
        this.Bytes = new Byte[ this.ByteCount];
        Marshal.Copy( this.ScanPointer,  this.Bytes, 0, this.ByteCount);
    }

    public Byte this[int x, int y, ColorChannel rgb]
    {
        get
        {
             return  this.Bytes[ this.Stride * y + x * 3 + (int)rgb];
        }
        set
        {
             this.Bytes[ this.Stride * y + x * 3 + (int)rgb] = value;
        }
    }

    public Byte this[int index]
    {
        get
        {
             return  this.Bytes[index];
        }
        set
        {
             this.Bytes[index] = value;
        }
    }

    public int RedOffset(int x, int y)
    {
    return  this.Stride * y + x * 3 + 2;
    }

    /// <summary>
    /// Pixel (3, 2) in a 10 pixel wide image with stride 32 gives blue 73, green 74, red 75.
    /// </summary>
    public void LocatePixel(int x , int y)
    {
       this.blueIndex =  this.Stride * y + x * 3;

        this.greenIndex =  this.blueIndex + 1;
       this.redIndex =  this.greenIndex + 1;
    }

     public Byte Red
	{
		get
		{
			return  this.Bytes[ this.redIndex];
		}
		set
		{
			 this.Bytes[ this.redIndex] = value;
		}
	}

     public Byte Green
	{
		get
		{
			return  this.Bytes[ this.greenIndex];
		}
		set
		{
			 this.Bytes[ this.greenIndex] = value;
		}
	}

     public Byte Blue
	{
		get
		{
			return  this.Bytes[ this.blueIndex];
		}
		set
		{
			 this.Bytes[ this.blueIndex] = value;
		}
	}
}

internal class Indexed8Buffer : BitmapBuffer
{
    ColorPalette palette;
    int pixelIndex;
    byte red;
    byte green;
    byte blue;
    /// <summary>
    /// Alpha starts opaque, so a color stored before any LoadPixelColor is opaque.
    /// </summary>
    byte alpha = 255;


    public Indexed8Buffer( Bitmap bitmap) :  base(bitmap)
    {
        // Bitmap.Palette returns a copy. Changes to it reach the bitmap only if the palette is
        // assigned back, which StorePaletteColor does.
        this.palette = bitmap.Palette;
        this.LockData = bitmap.LockBits(new  Rectangle(0,                 0,  this.Width,  this.Height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
        this.ScanPointer =  this.LockData.Scan0;
        this.Stride =  Math.Abs( this.LockData.Stride);
        this.ByteCount =  this.Stride *  this.Height;
        this.Bytes = new Byte[ this.ByteCount];
        Marshal.Copy( this.ScanPointer,  this.Bytes, 0, this.ByteCount);
    }

    /// <summary>
    /// One byte per pixel holds a palette index, so the offset is Stride * y + x.
    /// </summary>
    public Byte this[int x, int y]
    {
        get
        {
             return  this.Bytes[ this.Stride * y + x];
        }
        set
        {
             this.Bytes[ this.Stride * y + x] = value;
        }
    }

    /// <summary>
    /// Remembers the pixel's offset and copies the color of its palette entry into the four channel
    /// fields; an index beyond the palette's length throws IndexOutOfRangeException.
    /// </summary>
    public void LoadPixelColor(int x, int y)
    {
       this.pixelIndex =  this.Stride * y + x;
        Color color =  this.palette.Entries[ this.Bytes[ this.pixelIndex]];
       this.red = color.R;
        this.green = color.G;
        this.blue = color.B;
        this.alpha = color.A;
    }

    public Byte this[int index]
    {
        get
        {
             return  this.Bytes[index];
        }
        set
        {
             this.Bytes[index] = value;
        }
    }

    public int PixelOffset(int x, int y)
    {
    return  this.Stride * y + x;
    }

     /// <summary>
     /// The channel properties only change the cached fields; nothing reaches the palette until
     /// StorePaletteColor.
     /// </summary>
     public Byte Red
	{
		get
		{
			return  this.red;
		}
		set
		{
			 this.red = value;
		}
	}


     public Byte Green
	{
		get
		{
			return  this.green;
		}
		set
		{
			 this.green = value;
		}
	}


     public Byte Blue
	{
		get
		{
			return  this.blue;
		}
		set
		{
			 this.blue = value;
		}
	}


     public Byte Alpha
	{
		get
		{
			return  this.alpha;
		}
		set
		{
			 this.alpha = value;
		}
	}

    /// <summary>
    /// Writes the cached channels into the palette entry chosen by the pixel that LoadPixelColor
    /// last located, so every pixel sharing that index changes color. The entry must be changed
    /// before the palette is assigned.
    /// </summary>
    public void StorePaletteColor()
    {
         this.palette.Entries[ this.Bytes[ this.pixelIndex]] = Color.FromArgb(this.alpha,  this.red,  this.green,  this.blue);
         this.SourceBitmap.Palette =  this.palette;
    }
}

internal class Indexed1Buffer : BitmapBuffer
{
    byte currentByte;

    /// <summary>
    /// Locks as 1 bit indexed: each byte holds eight pixels, with the leftmost in the highest bit.
    /// </summary>
    public Indexed1Buffer( Bitmap bitmap) :  base(bitmap)
    {
        this.LockData = bitmap.LockBits(new  Rectangle(0,                 0,  this.Width,  this.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
        this.ScanPointer =  this.LockData.Scan0;
        this.Stride =  Math.Abs( this.LockData.Stride);
        this.ByteCount =  this.Stride *  this.Height;
        this.Bytes = new Byte[ this.ByteCount];
        Marshal.Copy( this.ScanPointer,  this.Bytes, 0, this.ByteCount);
    }

    /// <summary>
    /// Pixel x sits in byte x / 8 of row y at bit 7 - x % 8; for x = 10 that is byte 1, bit 5, mask
    /// 0x20. Getting tests that bit; setting ORs the mask in for true or ANDs its complement for
    /// false, leaving the other seven pixels unchanged.
    /// </summary>
    public Boolean this[int x, int y]
    {
        get
        {
             this.currentByte =  this.Bytes[ this.Stride * y + x / 8];
            return ((this.currentByte >> (7 - x % 8)) & 0x1) == 1;
        }
        set
        {
            {
                 this.currentByte =  this.Bytes[ this.Stride * y + x / 8];
                if (value)
                     this.Bytes[ this.Stride * y + x / 8] = (byte)(this.currentByte | (1 << (7 - x % 8)));
                else
                     this.Bytes[ this.Stride * y + x / 8] = (byte)(this.currentByte & ~(1 << (7 - x % 8)));
            }
        }
    }
}
