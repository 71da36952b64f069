/*
 * Gives byte-array access to a bitmap's pixels. The derived Argb32Bitmap locks the bitmap as
 * 32-bit ARGB and copies the pixels into PixelBytes, and callers then read and write that array.
 * Dispose copies the array back and unlocks the bitmap. Edits reach the bitmap only through an
 * explicit Dispose, because the finalizer path only marks the object as disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal abstract class LockedBitmap : IDisposable
{
    private bool _isDisposed;
    protected Bitmap Bitmap;
    protected int Width;
    protected int Height;
    protected BitmapData BitmapData;
    protected IntPtr Scan0;
    protected int Stride;
    protected int TotalBytes;
    protected byte[] PixelBytes;

    public int ByteCount { get { return TotalBytes; } }

    public LockedBitmap(Bitmap image)
    {
        Bitmap = image;
        Width = image.Width;
        Height = image.Height;
    }

    /// <summary>
    /// The _isDisposed guard makes a second Dispose a no-op, so the buffer is never copied back or
    /// unlocked twice.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_isDisposed)
            return;
        if (disposing)
        {
            Marshal.Copy(PixelBytes, 0, Scan0, TotalBytes);
            Bitmap.UnlockBits(BitmapData);
        }
        _isDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~LockedBitmap()
    {
        Dispose(false);
    }
}

internal class Argb32Bitmap : LockedBitmap
{
    private int _redOffset;
    private int _greenOffset;
    private int _blueOffset;
    private int _alphaOffset;

    public Argb32Bitmap(Bitmap image) : base(image)
    {
        // The bitmap is locked as Format32bppArgb whatever its own format, so every pixel here is
        // four bytes. GDI+ converts the pixels on lock and converts them back when Dispose
        // unlocks.
        BitmapData = image.LockBits(
            new Rectangle(0, 0, Width, Height),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        Scan0 = BitmapData.Scan0;
        // Stride is made positive so that TotalBytes is a plain row length times the height.
        Stride = Math.Abs(BitmapData.Stride);
        TotalBytes = Stride * Height;
        PixelBytes = new byte[TotalBytes];
        Marshal.Copy(Scan0, PixelBytes, 0, TotalBytes);
    }

    /// <summary>
    /// Returns the byte at the pixel's base offset plus the integer value of rgb.
    /// </summary>
    public byte this[int x, int y, Orientation2 rgb]
    {
        get { return PixelBytes[Stride * y + x * 4 + (int)rgb]; }
        set { PixelBytes[Stride * y + x * 4 + (int)rgb] = value; }
    }

    public byte this[int index]
    {
        get { return PixelBytes[index]; }
        set { PixelBytes[index] = value; }
    }

    /// <summary>
    /// Pixels are stored as blue, green, red, alpha, so red is at +2; for example, stride 400, x 3
    /// and y 2 give 800 + 12 + 2 = 814.
    /// </summary>
    public int GetRedIndex(int x, int y)
    {
        return Stride * y + x * 4 + 2;
    }

    public int GetAlphaIndex(int x, int y)
    {
        return Stride * y + x * 4 + 3;
    }

    /// <summary>
    /// Red, Green, Blue and Alpha act on the pixel chosen here until the next call; before any call
    /// all four offsets are 0.
    /// </summary>
    public void SetOffsets(int x, int y)
    {
        _blueOffset = Stride * y + x * 4;
        _greenOffset = _blueOffset + 1;
        _redOffset = _greenOffset + 1;
        _alphaOffset = _redOffset + 1;
    }

    public byte Red
    {
        get { return PixelBytes[_redOffset]; }
        set { PixelBytes[_redOffset] = value; }
    }

    public byte Green
    {
        get { return PixelBytes[_greenOffset]; }
        set { PixelBytes[_greenOffset] = value; }
    }

    public byte Blue
    {
        get { return PixelBytes[_blueOffset]; }
        set { PixelBytes[_blueOffset] = value; }
    }

    public byte Alpha
    {
        get { return PixelBytes[_alphaOffset]; }
        set { PixelBytes[_alphaOffset] = value; }
    }
}
