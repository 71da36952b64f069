/*
 * Base class for the pixel buffers. It records the source bitmap and its size, and each subclass
 * constructor locks the bits and fills PixelBytes. Dispose copies PixelBytes back into the locked
 * memory and then unlocks the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

abstract class BitmapBuffer : IDisposable
{
    bool disposed;
    protected Bitmap Source;
    protected int Width=0;
    protected int Height=0;

    protected BitmapData LockedData;
    protected IntPtr Scan0;
    protected int Stride=0;
    protected int ByteCount;
    protected byte[] PixelBytes;

    public int Length
    {
        get
        {
            return this.ByteCount;
        }
    }

    public BitmapBuffer(Bitmap bitmap)
    {
        this.Source = bitmap;
        this.Width = bitmap.Width;
        this.Height = bitmap.Height;
    }

    void Release(bool writeBack)
    {
        // The flag makes repeat calls do nothing, so the bits are unlocked only once.
        if (!this.disposed)
        {
            if (writeBack)
            {
                Marshal.Copy(this.PixelBytes, 0, this.Scan0, this.ByteCount);
            }
            this.Source.UnlockBits(this.LockedData);
        }
        this.disposed = true;
    }

    public void Dispose()
    {
        this.Release(true);
        GC.SuppressFinalize(this);
    }

    ~BitmapBuffer()
    {
        // The finalizer unlocks without writing back, so edits are kept only if Dispose is called.
        this.Release(false);
    }
}
