/*
 * Holds a rendered glyph image with its horizontal bearings; Dispose releases the image through
 * PdfUtil.DisposeBitmap, which receives the field by reference.
 */
using System;
using System.Drawing;
using SharpFont;

internal class GlyphBitmap : IDisposable
{
    public Bitmap Image;

    public double BearingX;

    public double BearingY;

    public GlyphBitmap(Bitmap image, double bearingX, double bearingY)
    {
        this.Image = image;
        this.BearingX = bearingX * 1.0;
        this.BearingY = bearingY * 1.0;
    }

    public void Dispose()
    {
        PdfUtil.DisposeBitmap(ref this.Image);
    }
}
