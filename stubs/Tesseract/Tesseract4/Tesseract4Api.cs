// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the engine of the
// Tesseract4 namespace, handing on to Debian's libtesseract5.
using System;
using Tesseract.Interop;

namespace Tesseract4
{
    public sealed class Tesseract4Api : IDisposable
    {
        private readonly OcrEngineCore core;

        /// <param name="dataPath">Folder that holds the .traineddata files.</param>
        /// <param name="language">Language code(s), e.g. "eng" or "eng+deu".</param>
        public Tesseract4Api(string dataPath, string language, Tone engineMode)
        {
            core = new OcrEngineCore(dataPath, language, (int)engineMode, message => new TesseractException(message));
        }

        public bool SetDebugVariable(string name, string value)
        {
            return core.SetDebugVariable(name, value);
        }

        public Tesseract4Page Process(Pix image, PageSegMode pageSegMode)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            return new Tesseract4Page(core.Process(image.Image, (int)pageSegMode));
        }

        public void Dispose()
        {
            core.Dispose();
        }
    }
}
