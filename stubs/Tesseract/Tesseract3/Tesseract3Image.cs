// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): an image (a Leptonica
// PIX) for the engine of the Tesseract namespace.
using System;
using Tesseract.Interop;

namespace Tesseract
{
    public sealed class Tesseract3Image : IDisposable
    {
        private readonly PixImage image;

        internal Tesseract3Image(PixImage image)
        {
            this.image = image;
        }

        internal PixImage Image
        {
            get { return image; }
        }

        public static Tesseract3Image LoadFromFile(string path)
        {
            return new Tesseract3Image(PixImage.Load(path));
        }

        public void Dispose()
        {
            image.Dispose();
        }
    }
}
