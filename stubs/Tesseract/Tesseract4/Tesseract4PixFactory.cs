// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): makes a Pix from a
// System.Drawing bitmap.
using System.Drawing;
using Tesseract.Interop;

namespace Tesseract4
{
    public static class Tesseract4PixFactory
    {
        public static Pix ToPix(Bitmap bitmap)
        {
            return new Pix(PixImage.FromBitmap(bitmap));
        }
    }
}
