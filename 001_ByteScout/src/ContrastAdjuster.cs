/*
 * Scales each RGB channel of a 24-bit bitmap toward or away from mid-grey, in place. It reads
 * pixels from a locked clone and writes the results into a lock on the original, so the edit lands
 * when that lock is disposed. Any other pixel format returns false with the image untouched.
 */
using System.Drawing;
using System.Drawing.Imaging;

internal class ContrastAdjuster
{
    public static bool AdjustContrast(ref Bitmap sourceImage, int value)
    {
        PixelFormat fmt = sourceImage.PixelFormat;
        if (fmt != PixelFormat.Format24bppRgb)
        {
            return false;
        }
        // The factor is ((100 + value) / 100) squared. Value 20 gives 1.44, value 0 gives 1 (no
        // change), and value -100 gives 0, which sends every channel to 127.
        float fValue = ((float)(100.0 + value)) / 100.0f;
        fValue = fValue * fValue;

        int width = sourceImage.Width;
        int height = sourceImage.Height;

        //create destination bitmap clone
        Bitmap destImage = (Bitmap)sourceImage.Clone();

        Argb32Bitmap resultImageData = new Argb32Bitmap(destImage);
        Argb32Bitmap sourceImageData = new Argb32Bitmap(sourceImage);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; ++x)
            {
                int position = resultImageData.GetRedIndex(x, y);
                byte pixelR = resultImageData[position];
                byte pixelG = resultImageData[position - 1];
                byte pixelB = resultImageData[position - 2];

                float valueFloat = pixelR / 255.0F;
                float valueGreen = pixelG / 255.0F;
                float valueBlue = pixelB / 255.0F;

                // Each channel is centred on 0.5, scaled and shifted back. For example, 200 with
                // factor 1.44 becomes about 231.9, which is truncated to 231.
                valueFloat = (((valueFloat - 0.5f) * fValue) + 0.5f) * 255.0f;
                valueGreen = (((valueGreen - 0.5f) * fValue) + 0.5f) * 255.0f;
                valueBlue = (((valueBlue - 0.5f) * fValue) + 0.5f) * 255.0f;

                // Results are truncated toward zero and then clamped into 0..255.
                int r = (int)valueFloat;
                r = r > 255 ? 255 : r;
                r = r < 0 ? 0 : r;

                int g = (int)valueGreen;
                g = g > 255 ? 255 : g;
                g = g < 0 ? 0 : g;

                int b = (int)valueBlue;
                b = b > 255 ? 255 : b;
                b = b < 0 ? 0 : b;

                int targetPosition = sourceImageData.GetRedIndex(x, y);
                sourceImageData[targetPosition] = (byte)r;
                sourceImageData[targetPosition - 1] = (byte)g;
                sourceImageData[targetPosition - 2] = (byte)b;
            }
        }

        sourceImageData.Dispose();
        resultImageData.Dispose();
        destImage.Dispose();

        return true;
    }
}
