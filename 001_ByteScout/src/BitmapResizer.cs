/*
 * Scales a bitmap by a factor, swaps the caller's reference for the result through the ref
 * parameter and returns the new size. Graphics.FromImage cannot draw onto 1bpp or 8bpp indexed
 * bitmaps, so those are first turned into a non-indexed bitmap by the Bitmap(Image, Size)
 * constructor. The real resize then draws that bitmap into a fresh one of the same pixel format,
 * using the requested interpolation. Every bitmap that gets replaced is disposed, so callers must
 * not keep the old reference.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

class BitmapResizer
{
    public static Size ResizeBitmap(ref Bitmap bitmap,
                                    double scaleFactor,
                                    InterpolationMode interpolation)
    {
        // Each size is truncated toward zero, so a 1001-pixel width at factor 0.25 becomes 250.
        int newWidth = (int)(bitmap.Width * scaleFactor);
        int newHeight = (int)(bitmap.Height * scaleFactor);
        PixelFormat format = bitmap.PixelFormat;
        if (format.Equals(PixelFormat.Format8bppIndexed) || format.Equals(PixelFormat.Format1bppIndexed))
        {
            Bitmap tempBitmap = new Bitmap(bitmap, new Size(newWidth, newHeight));
            tempBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            bitmap.Dispose();
            bitmap = tempBitmap;
        }
        Rectangle rectangle = new Rectangle(0, 0, newWidth, newHeight);
        Bitmap tempNewBitmap = new Bitmap(newWidth, newHeight, bitmap.PixelFormat);
        tempNewBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
        using (Graphics graphics = Graphics.FromImage(tempNewBitmap))
        {
            // SourceCopy overwrites destination pixels instead of alpha-blending onto the blank
            // new bitmap, so transparency is kept as drawn.
            graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            graphics.InterpolationMode = interpolation;
            using (ImageAttributes ia = new ImageAttributes())
            {
                graphics.DrawImage(bitmap,
                                   rectangle,
                                   0,
                                   0,
                                   bitmap.Width,
                                   bitmap.Height,
                                   GraphicsUnit.Pixel,
                                   ia);
            }
        }
        // This disposes either the caller's original or the indexed-format intermediate. The ref
        // parameter then points at the new bitmap.
        bitmap.Dispose();
        bitmap = tempNewBitmap;
        return new Size(newWidth, newHeight);
    }
}
