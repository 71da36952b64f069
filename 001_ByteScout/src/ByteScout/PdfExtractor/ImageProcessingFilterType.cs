namespace PDFCore.Converter
{
    /// <summary>
    /// Image filters applied to page images before OCR (ImagePreprocessingFilterList and the
    /// extractors' PreprocessingFilters).
    /// </summary>
    internal enum ImageProcessingFilterType
    {
        Deskew = 0,
        Dilate,
        RemoveVerticalLines,
        RemoveHorizontalLines,
        Median,
        Gamma,
        Contrast,
        Grayscale,
        Invert,
        Scale,
        Fit,
        Binarize
    }
}
