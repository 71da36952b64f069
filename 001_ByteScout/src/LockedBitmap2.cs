using System;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Locks all of a bitmap's pixels in the bitmap's own pixel format for the object's lifetime and
/// gives direct access to them: Scan0 points at the first pixel of the top row, Stride is the
/// length of a row in bytes and PixelSize the bytes of one pixel (GDI+ order B, G, R, A).
/// Dispose unlocks; with ImageLockMode.ReadOnly changes made through Scan0 may not reach the bitmap.
/// </summary>
internal unsafe class LockedBitmap2 : IDisposable
{
    private Bitmap bitmap;
    private BitmapData data;

    public LockedBitmap2(Bitmap image, ImageLockMode mode)
    {
        bitmap = image;
        data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), mode, image.PixelFormat);
    }

    public int Width
    {
        get { return data.Width; }
    }

    public int Height
    {
        get { return data.Height; }
    }

    public int Stride
    {
        get { return data.Stride; }
    }

    public int PixelSize
    {
        get { return Image.GetPixelFormatSize(data.PixelFormat) / 8; }
    }

    public byte* Scan0
    {
        get { return (byte*)data.Scan0; }
    }

    public void Dispose()
    {
        if (data != null)
        {
            bitmap.UnlockBits(data);
            data = null;
        }
    }
}
