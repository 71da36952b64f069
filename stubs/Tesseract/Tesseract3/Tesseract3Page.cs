// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): one image given to
// the engine of the Tesseract namespace, with its recognition results.
using System;
using Tesseract.Interop;

namespace Tesseract
{
    public sealed class Tesseract3Page : IDisposable
    {
        private readonly OcrPageCore core;

        internal Tesseract3Page(OcrPageCore core)
        {
            this.core = core;
        }

        /// <summary>Orientation and its confidence from Tesseract's orientation detection (needs osd.traineddata).</summary>
        public void DetectOrientation(out Orientation orientation, out float confidence)
        {
            int value;
            core.DetectOrientation(out value, out confidence);
            orientation = (Orientation)value;
        }

        public Tesseract3ResultIterator GetIterator()
        {
            return new Tesseract3ResultIterator(core.GetIterator());
        }

        public void Dispose()
        {
            core.Dispose();
        }
    }
}
