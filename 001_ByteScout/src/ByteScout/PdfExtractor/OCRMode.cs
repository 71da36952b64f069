namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Where the extractors take text from: Off reads the PDF text only, Auto adds OCR where a page
    /// has no usable text, Forced recognizes whole rendered pages, and the TextFrom... modes name
    /// the sources (images, vectors, fonts, fonts repaired by OCR) used. AutoRepairFonts is Auto
    /// with a second pass that repairs broken fonts.
    /// </summary>
    internal enum OCRMode
    {
        Off = 0,
        Auto,
        AutoRepairFonts,
        Forced,
        TextFromImagesOnly,
        TextFromVectorsOnly,
        TextFromImagesAndVectorsOnly,
        TextFromRepairedFontsOnly,
        TextFromImagesAndFonts,
        TextFromImagesAndRepairedFonts,
        TextFromImagesAndVectorsAndFonts,
        TextFromImagesAndVectorsAndRepairedFonts,
        TextFromVectorsAndFonts,
        TextFromVectorsAndRepairedFonts
    }
}
