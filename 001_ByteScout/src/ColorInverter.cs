/*
 * Inverts colours by drawing through a ColorMatrix. The -1 scale on red, green and blue plus the
 * +1 translation row turns each channel value c into 1 − c, so 0.2 becomes 0.8, while alpha stays
 * unchanged. The result is always a new 24bpp RGB bitmap, and the original is disposed and
 * replaced through ref.
 */
using System.Drawing;
using System.Drawing.Imaging;

class ColorInverter
{
    public static void InvertColors(ref Bitmap bitmap)
    {
        Bitmap tempBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
        using (Graphics graphic = Graphics.FromImage(tempBitmap))
        {
            ImageAttributes attribute = new ImageAttributes();
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = -1;
            matrix.Matrix33 = matrix.Matrix44 = 1;
            matrix.Matrix40 = matrix.Matrix41 = matrix.Matrix42 = 1;
            attribute.SetColorMatrix(matrix);
            graphic.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attribute);
        }
        bitmap.Dispose();
        bitmap = tempBitmap;
    }
}
