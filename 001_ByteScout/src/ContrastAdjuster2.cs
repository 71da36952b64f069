/*
 * Changes contrast in place, but only for 24bpp RGB bitmaps; other formats return unchanged.
 * Pixels are read from a clone and written into the original through two Rgb24Bitmap wrappers, so
 * every output pixel uses unmodified input. The argument sets the gain: brightness 20 gives (1.2)²
 * = 1.44. A red value of 200 is normalised to 0.784, centred to 0.284, scaled to 0.409, shifted
 * back to 0.909 and multiplied by 255, giving 231.
 */
using System.Drawing;
using System.Drawing.Imaging;

class ContrastAdjuster2
{
    public static void AdjustContrast(ref Bitmap bitmap, int brightness)
    {
        if (bitmap.PixelFormat != PixelFormat.Format24bppRgb)
        {
            return;
        }
        float factor = (100f + brightness) / 100f;
        float grayValue = factor * factor;
        int width = bitmap.Width;
        int height = bitmap.Height;
        Bitmap clonedBitmap = (Bitmap)bitmap.Clone();
        Rgb24Bitmap r = new Rgb24Bitmap(clonedBitmap);
        Rgb24Bitmap w = new Rgb24Bitmap(bitmap);
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                int index;
                // RedIndex gives the red byte; green and blue sit one and two bytes before it.
                index = r.RedIndex(j, i);
                byte r1 = r[index];
                byte g = r[index - 1];
                byte b = r[index - 2];
                float _r = r1 / 255f;
                float _g = g / 255f;
                float _b = b / 255f;
                _r = (((_r - 0.5f) * grayValue) + 0.5f) * 255f;
                _g = (((_g - 0.5f) * grayValue) + 0.5f) * 255f;
                _b = (((_b - 0.5f) * grayValue) + 0.5f) * 255f;
                int R = (int)(_r);
                // The scaled values can leave 0–255, for example below 0 when a dark pixel gets a
                // high gain, so each channel is clamped.
                R = R > 255 ? 255 : R;
                R = R < 0 ? 0 : R;
                int G = (int)(_g);
                G = G > 255 ? 255 : G;
                G = G < 0 ? 0 : G;
                int B = (int)(_b);
                B = B > 255 ? 255 : B;
                B = B < 0 ? 0 : B;
                int index1 = w.RedIndex(j, i);
                w[index1] = (byte)R;
                w[index1 - 1] = (byte)G;
                w[index1 - 2] = (byte)B;
            }
        }
        // Both wrappers are disposed before the clone one of them wraps.
        w.Dispose();
        r.Dispose();
        clonedBitmap.Dispose();
    }
}
