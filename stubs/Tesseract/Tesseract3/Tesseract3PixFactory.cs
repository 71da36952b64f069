// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): makes a
// Tesseract3Image from a System.Drawing bitmap.
using System.Drawing;
using Tesseract.Interop;

namespace Tesseract
{
    public static class Tesseract3PixFactory
    {
        public static Tesseract3Image ToPix(Bitmap bitmap)
        {
            return new Tesseract3Image(PixImage.FromBitmap(bitmap));
        }
    }
}
