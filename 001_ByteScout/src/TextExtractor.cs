using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;

internal interface ITextExtractionOptions : IDocumentOptions
{
	double MarginLeft { get; set; }
	double MarginTop { get; set; }
	Int32 PageWidth { get; set; }
	Int32 PageHeight { get; set; }
	bool KeepLayout { get; set; }
	bool DetectTables { get; set; }
	bool MergeLines { get; set; }
	bool RemoveHeaders { get; set; }
	bool RemoveFooters { get; set; }
	Bytescout.PDFExtractor.LineGroupingMode LineGrouping { get; set; }
	Bytescout.PDFExtractor.ColumnDetectionMode ColumnDetection { get; set; }
	bool SplitColumns { get; set; }
	float ColumnSpacing { get; set; }
	Bytescout.PDFExtractor.ColumnDetectionByTextAlignment ColumnAlignment { get; set; }
	bool PreserveSpaces { get; set; }
	bool TrimWhitespace { get; set; }
	bool JoinHyphenated { get; set; }
	bool ExtractImages { get; set; }
	bool ExtractAnnotations { get; set; }
	Int32 PageLimit { get; set; }
	Bytescout.PDFExtractor.RotationAngle Rotation { get; set; }
	bool IncludeHidden { get; set; }
	bool IncludeBookmarks { get; set; }
	bool ShowDebugBoxes { get; set; }
	bool UseCache { get; set; }
	bool SortByPosition { get; set; }
	bool LogProgress { get; set; }

	void SetPageRotation(Int32 nRotation);

	/// <summary>
	/// ColumnBounds and Metadata are read-only, while RowBounds can also be set.
	/// </summary>
	double[] ColumnBounds { get; }

	double[] RowBounds { get; set; }

	bool AutoDeskew { get; set; }

	bool UseOcr { get; set; }

	ViewState Metadata { get; }

	float Scale { get; set; }

	bool IsEnabled2 { get; set; }

	void AddText(String sText, bool bfBold, bool bfNewLine);

	void AddText(String sText, String sFontName, bool bfBold, bool bfNewLine);

	void AddText(String sText, Int32 nFontSize, bool bfNewLine);

	void AddText(String sText, Int32 nX, Int32 nY, Int32 nWidth, Int32 nHeight, bool bfNewLine);

	/// <summary>
	/// This overload is hidden from COM, so COM clients cannot pass a text colour through AddText.
	/// </summary>
	[ComVisible(false)]
	void AddText(String sText, Int32 nFontSize, Color clrText, bool bfNewLine);

	void ClearPage();

	void WriteRow(object[] arrValues);

	/// <summary>
	/// Hidden from COM, so page images reach only .NET callers.
	/// </summary>
	[ComVisible(false)]
	Bitmap GetPageImage(Int32 nPageNumber);

	void SetPageTitle(Int32 nPageNumber, String sTitle);
}

/// <summary>
/// Pages can be chosen four ways: all pages, a start and end page, a range string or a list of
/// numbers. The list overloads are hidden from COM, so COM callers use the other three.
/// </summary>
internal interface IDocumentExtractor
{
	String FileName { get; set; }
	String Title { get; set; }
	bool IsReadOnly { get; set; }
	bool IsCompressed { get; set; }
	String Password { get; set; }
	bool AutoClose { get; set; }
	bool KeepOpen { get; set; }

	String ReadText();

	String ReadText(Int32 nStartPage, Int32 nEndPage);

	String ReadText(String sPageRange);

	[ComVisible(false)]
	String ReadText(IList<int> PageNumbers);

	String ReadLine(Int32 nIndex);

	void WriteText(String sTargetFilePath);

	[ComVisible(false)]
	void WriteText(String sTargetFilePath, System.Text.Encoding encoding);

	void WriteText(Int32 nStartPage, Int32 nEndPage, String sTargetFilePath);

	[ComVisible(false)]
	void WriteText(Int32 nStartPage, Int32 nEndPage, String sTargetFilePath, System.Text.Encoding encoding);

	void WriteText(String sPageRange, String sTargetFilePath);

	[ComVisible(false)]
	void WriteText(String sPageRange, String sTargetFilePath, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteText(IList<int> PageNumbers, String sTargetFilePath);

	[ComVisible(false)]
	void WriteText(IList<int> PageNumbers, String sTargetFilePath, System.Text.Encoding encoding);

	/// <summary>
	/// In this interface every Stream overload is hidden from COM, so COM clients write output
	/// through WriteText to a file path.
	/// </summary>
	[ComVisible(false)]
	void WriteStream(System.IO.Stream TargetStream);

	[ComVisible(false)]
	void WriteStream(System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void WriteStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteStream(String sPageRange, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void WriteStream(String sPageRange, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteStream(IList<int> PageNumbers, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void WriteStream(IList<int> PageNumbers, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void WriteTextAt(Int32 nPageNumber, String sTargetFilePath);

	[ComVisible(false)]
	void WriteTextAt(Int32 nPageNumber, String sTargetFilePath, System.Text.Encoding encoding);

	[ComVisible(false)]
	void WriteStreamAt(Int32 nPageNumber, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void WriteStreamAt(Int32 nPageNumber, System.IO.Stream TargetStream, System.Text.Encoding encoding);
}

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
	/// <summary>
	/// Bounds is hidden from COM, so COM callers read Left, Top, Width and Height instead.
	/// </summary>
	[ComVisible(false)]
	RectangleF Bounds { get; }
}

internal interface Block
{
	String Text { get; }
	double Left { get; }
	double Top { get; }
	double Right { get; }
	double Bottom { get; }
	Int32 Index { get; }
	Int32 CharCount { get; }
	/// <summary>
	/// Glyphs is hidden from COM; GetGlyph is the COM-visible way to reach a glyph by index.
	/// </summary>
	[ComVisible(false)]
	List<Element3> Glyphs { get; }

	Element3 GetGlyph(int nIndex);

	[ComVisible(false)]
	RectangleF Bounds { get; }
}

internal interface IDataSource
{
	void Initialize(Int32 nPageNumber);
	Int32 MeasureWidth(Int32 nIndex);
	Int32 MeasureGap(Int32 nFirstIndex, Int32 nSecondIndex);
	String ExtractSegment(Int32 nPageNumber, Int32 nIndex, Int32 nCount);
}

/// <summary>
/// Most COM-visible Stream overloads take no encoding. Every overload taking a list, an Encoding or
/// RegexOptions is hidden from COM, and so is the encoding-taking SaveText.
/// </summary>
internal interface ITextExtractor
{
	Block RootLine { get; }

	bool IsOpen { get; set; }

	bool IsValid { get; set; }

	Int32 PageCount { get; set; }

	String Source { get; set; }

	ExtractionMode ParseMode { get; set; }

	String Language { get; set; }

	String ExtractText();

	String ExtractText(Int32 nStartPage, Int32 nEndPage);

	String ExtractText(String sPageRange);

	[ComVisible(false)]
	String ExtractText(IList<int> PageNumbers);

	String GetPageText(Int32 nPageNumber);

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

	void SaveStream(System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveStream(System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void SaveStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveStream(Int32 nStartPage, Int32 nEndPage, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void SaveStream(String sPageRange, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveStream(String sPageRange, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	[ComVisible(false)]
	void SaveStream(IList<int> PageNumbers, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveStream(IList<int> PageNumbers, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	void SaveTextAt(Int32 nPageNumber, String sTargetFilePath);

	[ComVisible(false)]
	void SaveTextAt(Int32 nPageNumber, String sTargetFilePath, System.Text.Encoding encoding);

	void SaveStreamAt(Int32 nPageNumber, System.IO.Stream TargetStream);

	[ComVisible(false)]
	void SaveStreamAt(Int32 nPageNumber, System.IO.Stream TargetStream, System.Text.Encoding encoding);

	bool Search(Int32 nPageNumber, String sPattern, bool bfCaseSensitive);

	/// <summary>
	/// Hidden from COM, so COM callers can only choose case sensitivity and not other regex
	/// options.
	/// </summary>
	[ComVisible(false)]
	bool Search(Int32 nPageNumber, String sPattern, RegexOptions Options);

	bool IsEmpty();

	Block[] FindLines(Int32 nPageNumber, String sPattern, bool bfCaseSensitive);

	String FindText(Int32 nPageNumber, String sPattern, bool bfCaseSensitive);
}

/// <summary>
/// default(ExtractionMode) is Default.
/// </summary>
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
	PageUp = 0,
	PageRight = 1,
	PageDown = 2,
	PageLeft = 3
}

/// <summary>
/// OcrEngine is IDisposable, so each instance needs Dispose or a using block once scanning is done.
/// </summary>
internal interface OcrEngine : IDisposable
{
	String Whitelist { get; set; }

	String Blacklist { get; set; }

	bool UseSparseText { get; set; }

	/// <summary>
	/// orientation and confidence come back as out parameters, which an implementation must assign on
	/// every normal return.
	/// </summary>
	void DetectOrientation(Image image, String datapath, String language, out PageOrientation2 orientation, out float confidence);

	RecognizedWord[] GetWords(Image image, String language);
}
