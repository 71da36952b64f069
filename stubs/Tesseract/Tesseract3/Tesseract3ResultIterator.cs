// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): walks the recognition
// results of a Tesseract3Page.
using System;
using Tesseract.Interop;

namespace Tesseract
{
    public sealed class Tesseract3ResultIterator : IDisposable
    {
        private readonly OcrResultIteratorCore core;

        internal Tesseract3ResultIterator(OcrResultIteratorCore core)
        {
            this.core = core;
        }

        public string GetText(PageIteratorLevel level)
        {
            return core.GetText((int)level);
        }

        public float GetConfidence(PageIteratorLevel level)
        {
            return core.GetConfidence((int)level);
        }

        public bool TryGetBoundingBox(PageIteratorLevel level, out Tesseract3Box bounds)
        {
            int left, top, right, bottom;
            bool found = core.TryGetBoundingBox((int)level, out left, out top, out right, out bottom);
            bounds = found ? new Tesseract3Box(left, top, right - left, bottom - top) : default(Tesseract3Box);
            return found;
        }

        public bool Next(PageIteratorLevel level)
        {
            return core.Next((int)level);
        }

        public void Dispose()
        {
            core.Dispose();
        }
    }
}
