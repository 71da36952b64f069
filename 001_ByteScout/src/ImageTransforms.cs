/*
 * Resampling helpers that draw an image through GDI+ into a new bitmap with the same pixel format
 * and resolution. RotateImage returns a new bitmap and leaves disposal of the input to the caller.
 * ResizeImage disposes its input and swaps the result into the ref.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

internal class ImageTransforms
{
    public static Bitmap RotateImage(Image inputImage, float angle)
    {
        // The new width is 1.1 × width × cos(angle), truncated, and the height stays the same; for
        // example, 1000 pixels at 5 degrees gives 1095.
        int newWidth = (int)(1.1 * (inputImage.Width * Math.Cos((Math.PI * angle) / 180)));

        Rectangle area = new Rectangle(0, 0, inputImage.Width, inputImage.Height);

        Bitmap bmp = new Bitmap(newWidth, inputImage.Height, inputImage.PixelFormat);
        bmp.SetResolution(inputImage.HorizontalResolution, inputImage.VerticalResolution);

        // Graphics.FromImage throws for indexed pixel formats, so indexed input fails here.
        using (Graphics graphics = Graphics.FromImage(bmp))
        {
            graphics.CompositingMode = CompositingMode.SourceCopy;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.Bilinear;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;

            using (ImageAttributes wrapMode = new ImageAttributes())
            {
                wrapMode.SetWrapMode(WrapMode.Clamp);
                // RotateTransform turns the drawing about the bitmap's top-left corner, so any
                // part rotated past the new bounds is cut off.
                graphics.RotateTransform(angle);
                graphics.DrawImage(inputImage, area, 0, 0, inputImage.Width, inputImage.Height, GraphicsUnit.Pixel, wrapMode);
            }
        }
        return bmp;
    }

    public static void ResizeImage(ref Bitmap inputImage, int width, int height)
    {
        Rectangle area = new Rectangle(0, 0, width, height);
        Bitmap bmp = new Bitmap(width, height, inputImage.PixelFormat);
        bmp.SetResolution(inputImage.HorizontalResolution, inputImage.VerticalResolution);

        using (Graphics graphics = Graphics.FromImage(bmp))
        {
            graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

            using (System.Drawing.Imaging.ImageAttributes wrapMode = new System.Drawing.Imaging.ImageAttributes())
            {
                // Mirror tiling gives the bilinear filter reflected pixels beyond the edges, so
                // the border is not blended with empty space.
                wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                graphics.DrawImage(inputImage, area, 0, 0, inputImage.Width, inputImage.Height, GraphicsUnit.Pixel, wrapMode);
            }
        }
        inputImage.Dispose();
        inputImage = bmp;
    }

}
