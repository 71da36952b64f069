// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the engine of the
// Tesseract namespace, handing on to Debian's libtesseract5 (the version 3 wrapper's callers get version 5).
using System;
using Tesseract.Interop;

namespace Tesseract
{
    public sealed class Tesseract3Api : IDisposable
    {
        private readonly OcrEngineCore core;

        /// <param name="dataPath">Folder that holds the .traineddata files.</param>
        /// <param name="language">Language code(s), e.g. "eng" or "eng+deu".</param>
        public Tesseract3Api(string dataPath, string language, Stage engineMode)
        {
            core = new OcrEngineCore(dataPath, language, (int)engineMode, message => new TesseractException(message));
        }

        public bool SetDebugVariable(string name, string value)
        {
            return core.SetDebugVariable(name, value);
        }

        public Tesseract3Page Process(Tesseract3Image image, PageSegMode pageSegMode)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            return new Tesseract3Page(core.Process(image.Image, (int)pageSegMode));
        }

        public void Dispose()
        {
            core.Dispose();
        }
    }
}
