/*
 * Declares the contracts for pulling text from documents: options that tune layout analysis and
 * filtering, extractors that return or save text, the glyph and block shapes that search results
 * are built from, and an OCR engine. Block groups Element3 glyphs, reachable both as a list and by
 * index, and ITextExtractor hands out Blocks as its current page and as FindAllLocations results.
 * The extract and save methods accept the same page selections: all pages, a start and end pair, a
 * range string, or a list of numbers. Every member hidden from COM here uses a .NET type such as
 * Stream, Encoding, IList, Color, Bitmap or RegexOptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;

/// <summary>
/// An implementation must supply every IDocumentOptions member as well as the extraction settings
/// declared here.
/// </summary>
internal interface ITextExtractionOptions : IDocumentOptions
{
	/// <summary>
	/// The tolerances are doubles while ColumnOverlap and RowOverlap are whole numbers, so the
	/// overlaps cannot take fractional values.
	/// </summary>
	double XTolerance { get; set; }
	double YTolerance { get; set; }
	Int32 ColumnOverlap { get; set; }
	Int32 RowOverlap { get; set; }
	bool DetectRightToLeft { get; set; }
	bool ExtractInvisibleText { get; set; }
	bool ExtractShadowText { get; set; }
	bool ExtractAnnotationText { get; set; }
	bool AlignToHeader { get; set; }
	Bytescout.PDFExtractor.LineGroupingMode LineGroupingMode { get; set; }
	Bytescout.PDFExtractor.ColumnDetectionMode ColumnDetectionMode { get; set; }
	bool ReconstructTables { get; set; }
	float ColumnSpacingRatio { get; set; }
	Bytescout.PDFExtractor.ColumnDetectionByTextAlignment ColumnAlignment { get; set; }
	bool ConsiderFontNames { get; set; }
	bool ConsiderFontSizes { get; set; }
	bool ConsiderFontColors { get; set; }
	bool ConsiderBackgroundColors { get; set; }
	bool ConsiderVerticalBorders { get; set; }
	Int32 CodePage { get; set; }
	Bytescout.PDFExtractor.RotationAngle RotationAngle { get; set; }
	bool PreserveFormatting { get; set; }
	bool LegacyDetectLines { get; set; }
	bool TrimCellText { get; set; }
	bool ConsiderHorizontalBorders { get; set; }
	bool UnwrapCells { get; set; }
	bool RemoveHyphenation { get; set; }

	void DisposePage(Int32 nRotation);

	/// <summary>
	/// DetectedColumns and ScanInfo are read-only, while CustomColumns can also be set.
	/// </summary>
	double[] DetectedColumns { get; }

	/// <summary>
	/// Declared as a double array here, while SetCustomColumns below takes an object array, which
	/// gives COM callers a form they can pass.
	/// </summary>
	double[] CustomColumns { get; set; }

	bool ReplaceMultipleSpaces { get; set; }

	bool KeepTemporaryFiles { get; set; }

	ViewState ScanInfo { get; }

	float ScanThreshold { get; set; }

	bool NormalizeText { get; set; }

	void AddPatternFilter(String sText, bool bfBold, bool bfNewLine);

	void AddReplaceFilter(String sText, String sFontName, bool bfBold, bool bfNewLine);

	void AddColorFilter(String sText, Int32 nFontSize, bool bfNewLine);

	/// <summary>
	/// Unlike AddColorFilter, which pairs the text with a font size, this takes an integer
	/// rectangle given as x, y, width and height.
	/// </summary>
	void AddArgbColorFilter(String sText, Int32 nX, Int32 nY, Int32 nWidth, Int32 nHeight, bool bfNewLine);

	[ComVisible(false)]
	void AddNamedColorFilter(String sText, Int32 nFontSize, Color clrText, bool bfNewLine);

	void ClearFilters();

	void SetCustomColumns(object[] arrValues);

	[ComVisible(false)]
	Bitmap RenderPage(Int32 nPageNumber);

	void SavePageImage(Int32 nPageNumber, String sTitle);
}

/// <summary>
/// Each save overload exists with and without an explicit Encoding, and only the overloads taking
/// Encoding, Stream or IList are hidden from COM.
/// </summary>
internal interface IDocumentExtractor
{
	String CsvSeparator { get; set; }
	String CsvQuote { get; set; }
	bool AllowStandalonePunctuation { get; set; }
	bool SameColumnCount { get; set; }
	String PageSeparator { get; set; }
	bool DetectUnderline { get; set; }
	bool DetectStrikeout { get; set; }

	String ExtractText();

	String ExtractRange(Int32 nStartPage, Int32 nEndPage);

	String ExtractRange(String sPageRange);

	[ComVisible(false)]
	String ExtractPages(IList<int> PageNumbers);

	/// <summary>
	/// Takes a single index rather than a range, unlike ExtractRange and ExtractPages.
	/// </summary>
	String ExtractPage2(Int32 nIndex);

	void SaveText(String sTargetFilePath);

	[ComVisible(false)]
	void SaveText(String sTargetFilePath, System.Text.Encoding encoding);

	void SaveText(Int32 nStartPage, Int32 nEndPage, String sTargetFilePath);

	[ComVisible(false)]
	void SaveText(Int32 nStartPage, Int32 nEndPage, String sTargetFilePath, System.Text.Encoding encoding);

	void SaveText(String sPageRange, String sTargetFilePath);

	[ComVisible(false)]
	void SaveText(String sPageRange, String sTargetFilePath, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SaveText(IList<int> PageNumbers, String sTargetFilePath);

	[ComVisible(false)]
	void SaveText(IList<int> PageNumbers, String sTargetFilePath, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SaveToStream(System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveToStream(System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SaveToStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveToStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SaveToStream(String sPageRange, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveToStream(String sPageRange, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SaveToStream(IList<int> PageNumbers, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveToStream(IList<int> PageNumbers, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void SavePage(Int32 nPageNumber, String sTargetFilePath);

	[ComVisible(false)]
	void SavePage(Int32 nPageNumber, String sTargetFilePath, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SavePageToStream(Int32 nPageNumber, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SavePageToStream(Int32 nPageNumber, System.IO.Stream TargetStream, System.Text.Encoding encoding);
}

/// <summary>
/// Bounds is a single-precision RectangleF, while Left, Top, Width and Height are doubles.
/// </summary>
internal interface Element3
{
	Int32 Code { get; }
	double Left { get; }
	double Top { get; }
	double Width { get; }
	double Height { get; }
	double Advance { get; }
	string FontName { get; }
	bool IsBold { get; }
	bool IsItalic { get; }
	bool IsVisible { get; }
	String Value { get; }
	Int32 Level { get; }
	[ComVisible(false)]
	Color Color { get; }
	Int32 Order { get; }
	String Label { get; }
	[ComVisible(false)]
	RectangleF Bounds { get; }
}

/// <summary>
/// Unlike Element3, the box is given by its four edges, Left, Top, Right and Bottom, with no width
/// or height.
/// </summary>
internal interface Block
{
	String Text { get; }
	double Left { get; }
	double Top { get; }
	double Right { get; }
	double Bottom { get; }
	Int32 Index { get; }
	Int32 CharCount { get; }
	[ComVisible(false)]
	List<Element3> Glyphs { get; }

	/// <summary>
	/// GetGlyph takes a plain index, so COM callers, who cannot see the Glyphs list, can still
	/// reach the glyphs one at a time.
	/// </summary>
	Element3 GetGlyph(int nIndex);

	[ComVisible(false)]
	RectangleF Bounds { get; }
}

internal interface IDataSource
{
	void ApplySelection(Int32 nPageNumber);
	Int32 GetItemSize(Int32 nIndex);
	Int32 GetItemValueAt(Int32 nFirstIndex, Int32 nSecondIndex);
	/// <summary>
	/// The text is selected by page, then by starting index and count within that page.
	/// </summary>
	String GetItemText(Int32 nPageNumber, Int32 nIndex, Int32 nCount);
}

/// <summary>
/// The search methods take a page number and a pattern, with case sensitivity given either as a
/// flag or through RegexOptions.
/// </summary>
internal interface ITextExtractor
{
	Block CurrentPage { get; }

	bool WholeWordMatch { get; set; }

	bool Multiline { get; set; }

	Int32 ResultLimit { get; set; }

	String Prefix { get; set; }

	ExtractionMode TextMode { get; set; }

	String PageSeparator { get; set; }

	String GetText();

	String GetText(Int32 nStartPage, Int32 nEndPage);

	String GetText(String sPageRange);

	[ComVisible(false)]
	String GetText(IList<int> PageNumbers);

	String GetTextFrom(Int32 nPageNumber);

	void RecognizeTextAndSaveToFile(String sTargetFilePath);

	[ComVisible(false)]
	void RecognizeTextAndSaveToFile(String sTargetFilePath, System.Text.Encoding encoding);

	void RecognizeTextAndSaveToFile(Int32 nStartPage, Int32 nEndPage, String sTargetFilePath);

	[ComVisible(false)]
	void RecognizeTextAndSaveToFile(Int32 nStartPage, Int32 nEndPage, String sTargetFilePath, System.Text.Encoding encoding);

	void RecognizeTextAndSaveToFile(String sPageRange, String sTargetFilePath);

	[ComVisible(false)]
	void RecognizeTextAndSaveToFile(String sPageRange, String sTargetFilePath, System.Text.Encoding encoding);

	[ComVisible(false)]
	void RecognizeTextAndSaveToFile(IList<int> PageNumbers, String sTargetFilePath);

	[ComVisible(false)]
	void RecognizeTextAndSaveToFile(IList<int> PageNumbers, String sTargetFilePath, System.Text.Encoding encoding);

	void RecognizeTextAndSaveToStream(System.IO.Stream TargetStream);

	[ComVisible(false)]
	void RecognizeTextAndSaveToStream(System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void RecognizeTextAndSaveToStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void RecognizeTextAndSaveToStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void RecognizeTextAndSaveToStream(String sPageRange, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void RecognizeTextAndSaveToStream(String sPageRange, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void RecognizeTextAndSaveToStream(IList<int> PageNumbers, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void RecognizeTextAndSaveToStream(IList<int> PageNumbers, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void RecognizeTextFromPageAndSaveToFile(Int32 nPageNumber, String sTargetFilePath);

	[ComVisible(false)]
	void RecognizeTextFromPageAndSaveToFile(Int32 nPageNumber, String sTargetFilePath, System.Text.Encoding encoding);

	void RecognizeTextFromPageAndSaveToStream(Int32 nPageNumber, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void RecognizeTextFromPageAndSaveToStream(Int32 nPageNumber, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	bool FindLocation(Int32 nPageNumber, String sPattern, bool bfCaseSensitive);

	/// <summary>
	/// Here case sensitivity travels inside Options, for example RegexOptions.IgnoreCase, instead
	/// of the bool flag used by the other overload.
	/// </summary>
	[ComVisible(false)]
	bool FindLocation(Int32 nPageNumber, String sPattern, RegexOptions Options);

	/// <summary>
	/// Takes no page or pattern, so it relies on search state held by the instance, such as that
	/// left by FindLocation.
	/// </summary>
	bool FindNextLocation();

	/// <summary>
	/// Returns one Block per match, and each Block carries its text and edge coordinates.
	/// </summary>
	Block[] FindAllLocations(Int32 nPageNumber, String sPattern, bool bfCaseSensitive);

	String FindText(Int32 nPageNumber, String sPattern, bool bfCaseSensitive);
}

internal enum ExtractionMode
{
	Default = 0,
	Strict = 1,
	Lenient = 2
}

/// <summary>
/// Which way the top of the page points, in the order of the OCR engine's orientation values
/// (the engines cast those to this type); zero means upright.
/// </summary>
internal enum PageOrientation2
{
	/// <summary>
	/// C# enum casts do not check range, so casting an engine value of 4 produces a
	/// PageOrientation2 that matches none of these names.
	/// </summary>
	PageUp = 0,
	PageRight = 1,
	PageDown = 2,
	PageLeft = 3
}

/// <summary>
/// Extends IDisposable, so the owner of an engine must dispose it when finished.
/// </summary>
internal interface OcrEngine : IDisposable
{
	/// <summary>
	/// Whitelist and Blacklist are plain strings, so characters are allowed or barred by listing
	/// them in the string.
	/// </summary>
	String Whitelist { get; set; }

	String Blacklist { get; set; }

	bool UseSparseText { get; set; }

	/// <summary>
	/// orientation and confidence come back as out parameters, which an implementation must assign on
	/// every normal return.
	/// </summary>
	void DetectOrientation(Image image, String datapath, String language, out PageOrientation2 orientation, out float confidence);

	/// <summary>
	/// Unlike DetectOrientation, this takes only the image and language and no data path.
	/// </summary>
	RecognizedWord[] GetWords(Image image, String language);
}
