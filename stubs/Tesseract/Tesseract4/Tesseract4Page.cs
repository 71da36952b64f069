// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): one image given to
// the engine of the Tesseract4 namespace, with its layout and recognition results.
using System;
using Tesseract.Interop;

namespace Tesseract4
{
    public sealed class Tesseract4Page : IDisposable
    {
        private readonly OcrPageCore core;

        internal Tesseract4Page(OcrPageCore core)
        {
            this.core = core;
        }

        /// <summary>
        /// Runs Tesseract's layout analysis (with an OSD segmentation mode this includes orientation detection,
        /// which needs osd.traineddata) and keeps what it found for the first block.
        /// </summary>
        public Tesseract4Layout AnalyseLayout()
        {
            return new Tesseract4Layout(new Tesseract4OrientationInfo((Orientation)core.AnalyseLayoutOrientation()));
        }

        public Tesseract4ResultIterator GetIterator()
        {
            return new Tesseract4ResultIterator(core.GetIterator());
        }

        public void Dispose()
        {
            core.Dispose();
        }
    }
}
