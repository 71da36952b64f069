// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): an image (a Leptonica
// PIX) for the engine of the Tesseract4 namespace.
using System;
using Tesseract.Interop;

namespace Tesseract4
{
    public sealed class Pix : IDisposable
    {
        private readonly PixImage image;

        internal Pix(PixImage image)
        {
            this.image = image;
        }

        internal PixImage Image
        {
            get { return image; }
        }

        public static Pix LoadFromFile(string path)
        {
            return new Pix(PixImage.Load(path));
        }

        public void Dispose()
        {
            image.Dispose();
        }
    }
}
