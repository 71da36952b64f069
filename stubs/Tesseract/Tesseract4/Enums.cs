// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the enumerations of the
// Tesseract4 namespace. Their values are those of the C API of libtesseract5 (tesseract/capi.h), the same as in
// the Tesseract namespace, so a value of one converts to the other.
namespace Tesseract4
{
    /// <summary>Which recognition engine Tesseract runs (TessOcrEngineMode).</summary>
    public enum Tone
    {
        TesseractOnly = 0,
        LstmOnly = 1,
        TesseractAndLstm = 2,
        Default = 3
    }

    /// <summary>Page segmentation mode (TessPageSegMode).</summary>
    public enum PageSegMode
    {
        OsdOnly = 0,
        AutoOsd = 1,
        AutoOnly = 2,
        Auto = 3,
        SingleColumn = 4,
        SingleBlockVertText = 5,
        SingleBlock = 6,
        SingleLine = 7,
        SingleWord = 8,
        CircleWord = 9,
        SingleChar = 10,
        SparseText = 11,
        SparseTextOsd = 12,
        RawLine = 13
    }

    /// <summary>The element an iterator walks over (TessPageIteratorLevel).</summary>
    public enum PageIteratorLevel
    {
        Block = 0,
        Para = 1,
        TextLine = 2,
        Word = 3,
        Symbol = 4
    }

    /// <summary>Where the top of the text points on the page (TessOrientation).</summary>
    public enum Orientation
    {
        PageUp = 0,
        PageRight = 1,
        PageDown = 2,
        PageLeft = 3
    }
}
