// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the error the
// Tesseract namespace raises when libtesseract5 refuses a call.
using System;

namespace Tesseract
{
    public class TesseractException : Exception
    {
        public TesseractException(string message)
            : base(message)
        {
        }
    }
}
