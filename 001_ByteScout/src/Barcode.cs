using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;

#region SelectorBase

/// <summary>
/// Each symbology has its own flag, and GTIN8, GTIN12, GTIN13 and GTIN14 are separate members from
/// EAN8, UPCA, EAN13 and ITF14. OMR elements such as Checkbox and BorderedTable share this
/// interface with the barcode flags.
/// </summary>
internal interface SelectorBase
{
	/// <summary>
	/// Determines if EAN-8 bar codes will be scanned.
	/// </summary>
	bool EAN8 {get; set;}
	/// <summary>
	/// Determines if GTIN-8 bar codes will be scanned.
	/// </summary>
	bool GTIN8 { get; set; }
	/// <summary>
	/// Determines if EAN-13 bar codes will be scanned.
	/// </summary>
	bool EAN13 { get; set; }
	/// <summary>
	/// Determines if GTIN-13 bar codes will be scanned.
	/// </summary>
	bool GTIN13 { get; set; }
	/// <summary>
	/// Determines if UPC-E bar codes will be scanned.
	/// </summary>
	bool UPCE { get; set; }
	/// <summary>
	/// Determines if UPC-A bar codes will be scanned.
	/// </summary>
	bool UPCA { get; set; }
	/// <summary>
	/// Determines if GTIN-12 bar codes will be scanned.
	/// </summary>
	bool GTIN12 { get; set; }
	/// <summary>
	/// Determines if Inteleaved 2of5 bar codes will be scanned.
	/// </summary>
	bool Interleaved2of5 { get; set; }
	/// <summary>
	/// Determines if Circular Italian Post 2 of 5 (I2of5) barcode type will be scanned
	/// </summary>
	bool CircularI2of5 { get; set; }
	/// <summary>
	/// Determines if ITF-14 bar codes will be scanned.
	/// </summary>
	bool ITF14 { get; set; }
	/// <summary>
	/// Determines if GTIN-14 bar codes will be scanned.
	/// </summary>
	bool GTIN14 { get; set; }
	/// <summary>
	/// Determines if Code-39 bar codes will be scanned.
	/// </summary>
	bool Code39 { get; set; }
	/// <summary>
	/// Determines if Code-39 Extended bar codes will be scanned.
	/// </summary>
	bool Code39Extended { get; set; }
	/// <summary>
	/// Determines if Code-39 Mod 43 bar codes will be scanned.
	/// </summary>
	bool Code39Mod43 { get; set; }
	/// <summary>
	/// Determines if a combination of Code-39 and Mod43 with a custom character set will be scanned.
	/// </summary>
	bool Code39Mod43Extended { get; set; }
	/// <summary>
	/// Determines if pharmaceutical bar codes (PZN) will be scanned.
	/// </summary>
	bool PZN { get; set; }
	/// <summary>
	/// Determines if UPU 13 digit bar codes will be scanned.
	/// </summary>
	bool UPU { get; set; }
	/// <summary>
	/// Determines if Pharmacode bar codes will be scanned.
	/// </summary>
	bool Pharmacode { get; set; }
	/// <summary>
	/// Determines if Code-128 bar codes will be scanned.
	/// </summary>
	bool Code128 { get; set; }
	/// <summary>
	/// Determines if EAN-2 supplementary bar codes will be scanned.
	/// </summary>
	bool EAN2 { get; set; }
	/// <summary>
	/// Determines if EAN-5 supplementary bar codes will be scanned.
	/// </summary>
	bool EAN5 { get; set; }
	/// <summary>
	/// Determines if GS1 bar codes will be scanned.
	/// </summary>
	bool GS1 { get; set; }
	/// <summary>
	/// Determines if Codabar bar codes will be scanned.
	/// </summary>
	bool Codabar { get; set; }
	/// <summary>
	/// Determines if Trioptic bar codes will be scanned.
	/// </summary>
	bool Trioptic { get; set; }
	/// <summary>
	/// Determines if Patch Codes will be scanned.
	/// </summary>
	bool PatchCode { get; set; }
	/// <summary>
	/// Determines if GS1 DataBar Omnidirectional bar codes will be scanned.
	/// </summary>
	bool GS1DataBarOmnidirectional { get; set; }
	/// <summary>
	/// Determines if GS1 DataBar Expanded bar codes will be scanned.
	/// </summary>
	bool GS1DataBarExpanded { get; set; }
	/// <summary>
	/// Determines if GS1 DataBar Limited bar codes will be scanned.
	/// </summary>
	bool GS1DataBarLimited { get; set; }
	/// <summary>
	/// Determines if GS1 DataBar Stacked bar codes will be scanned.
	/// </summary>
	bool GS1DataBarStacked { get; set; }
	/// <summary>
	/// Determines if GS1 DataBar Expanded Stacked bar codes will be scanned.
	/// </summary>
	bool GS1DataBarExpandedStacked { get; set; }
	/// <summary>
	/// Determines if PDF417 bar codes will be scanned.
	/// </summary>
	bool PDF417 { get; set; }
	/// <summary>
	/// Determines if Data Matrix bar codes will be scanned.
	/// </summary>
	bool DataMatrix { get; set; }
	/// <summary>
	/// Determines if Direct Part Mark Data Matrix will be scanned.
	/// </summary>
	bool DPMDataMatrix { get; set; }
	/// <summary>
	/// Determines if QR Code bar codes will be scanned.
	/// </summary>
	bool QRCode { get; set; }
	/// <summary>
	/// Determines if Aztec bar codes will be scanned.
	/// </summary>
	bool Aztec { get; set; }
	/// <summary>
	/// Determines if MaxiCode will be scanned.
	/// </summary>
	bool MaxiCode { get; set; }
	/// <summary>
	/// Determines if MICR bar codes will be scanned.
	/// </summary>
	bool MICR { get; set; }
	/// <summary>
	/// Determines if Intelligent mail bar codes will be scanned.
	/// </summary>
	bool IntelligentMail { get; set; }
	/// <summary>
	/// Determines if Royal Mail Barcodes will be scanned.
	/// </summary>
	bool RoyalMail { get; set; }
	/// <summary>
	/// Determines if Royal Mail 4-state Customer Barcodes will be scanned.
	/// </summary>
	bool RoyalMailKIX { get; set; }
	/// <summary>
	/// Determines if Australian Post Code bar codes will be scanned.
	/// </summary>
	bool AustralianPostCode { get; set; }
	/// <summary>
	/// Determines if CodablockF bar codes will be scanned.
	/// </summary>
	bool CodablockF { get; set; }
	/// <summary>
	/// Determines if Code-16K bar codes will be scanned.
	/// </summary>
	bool Code16K { get; set; }
	/// <summary>
	/// Determines if PostNet bar codes will be scanned.
	/// </summary>
	bool PostNet { get; set; }
	/// <summary>
	/// Determines if MicroPDF bar codes will be scanned.
	/// </summary>
	bool MicroPDF { get; set; }
	/// <summary>
	/// Determines if Code-93 bar codes will be scanned.
	/// </summary>
	bool Code93 { get; set; }
	/// <summary>
	/// Determines if bar code type MSI will be scanned.
	/// </summary>
	bool MSI { get; set; }

	/// <summary>
	/// These two properties have setters of their own alongside SetAll1D and SetAll2D.
	/// </summary>
	bool All1D { get; set; }
	bool All2D { get; set; }

	/// <summary>
	/// Determines if all bar code types should be scanned
	/// </summary>
	bool All { get; set; }

	/// <summary>
	/// Sets all supported 1D barcode symbologies to be scanned.
	/// </summary>
	void SetAll1D();

	/// <summary>
	/// Sets all supported 2D barcode symbologies to be scanned.
	/// </summary>
	void SetAll2D();

	/// <summary>
	/// Sets all supported barcodes and marks symbologies to be scanned.
	/// </summary>
	void SetAll();

	/// <summary>
	/// Resets all the symbologies to be scanned to the default state.
	/// </summary>
	void Reset();

	/// <summary>
	/// Checks if some of the 1D barcode symbologies are selected to be scanned.
	/// </summary>
	/// <returns></returns>
	bool IsAny1DSelected();

	/// <summary>
	/// Checks if some of the 2D barcode symbologies are selected to be scanned.
	/// </summary>
	/// <returns></returns>
	bool IsAny2DSelected();

	/// <summary>
	/// Checks if any one of supported barcode and mark symbologies are selected to be scanned.
	/// </summary>
	/// <returns></returns>
	bool IsAnySelected();

	/// <summary>
	/// Determines if segment elements will be scanned.
	/// </summary>
	bool Segment { get; set; }

	/// <summary>
	/// Determines if circle elements will be scanned.
	/// </summary>
	bool Circle { get; set; }

	/// <summary>
	/// Determines if oval elements will be scanned.
	/// </summary>
	bool Oval { get; set; }

	/// <summary>
	/// Determines if checkbox elements will be scanned.
	/// </summary>
	bool Checkbox { get; set; }

	/// <summary>
	/// Determines if rectangle elements will be scanned.
	/// </summary>
	bool Rectangle { get; set; }

	/// <summary>
	/// Determines if horizontal lines will be scanned.
	/// </summary>
	bool HorizontalLine { get; set; }

	/// <summary>
	/// Determines if vertical lines will be scanned.
	/// </summary>
	bool VerticalLine { get; set; }

	/// <summary>
	/// Determines if underlined fields will be scanned.
	/// </summary>
	bool UnderlinedField { get; set; }

	/// <summary>
	/// Determines if bordered tables will be scanned.
	/// </summary>
	bool BorderedTable { get; set; }

	/// <summary>
	/// Determines if all OMR types should be scanned
	/// </summary>
	bool AllOMRElements { get; set; }

	/// <summary>
	/// Sets all supported OMR elements to be scanned.
	/// </summary>
	void SetAllOMRElements();

	/// <summary>
	/// Checks if any one of supported OMR symbologies are selected to be scanned.
	/// </summary>
	/// <returns></returns>
	bool IsAnyOMRElementsSelected();
}

#endregion

#region IBarcodeReader

/// <summary>
/// Every ReadBarcodes overload is hidden from COM. COM callers supply input through LoadImage,
/// LoadImageAt, LoadFromHandle, LoadFromStream with an IStream, LoadFromBytes or LoadFromArray.
/// </summary>
internal interface IBarcodeReader
{
	String Key { get; set; }

	String Name { get; set; }

	/// <summary>
	/// ScanArea is hidden from COM; COM callers set the area through the four ScanArea integers
	/// that follow.
	/// </summary>
	[ComVisible(false)]
	Rectangle ScanArea { get; set; }

	Int32 ScanAreaX { get; set; }

	Int32 ScanAreaY { get; set; }

	Int32 ScanAreaWidth { get; set; }

	Int32 ScanAreaHeight { get; set; }

	Bytescout.BarCodeReader.ScanAreaType AreaType { get; set; }

	Bytescout.BarCodeReader.BarcodeTypeSelector BarcodeTypes { get; set; }

	Bytescout.BarCodeReader.OrientationType Orientation { get; set; }

	/// <summary>
	/// Obsolete without the error flag, so any use still compiles with only a warning. The same
	/// holds for SearchInverted and Timeout.
	/// </summary>
	[Obsolete]
	Boolean UseLegacyScan { get; set; }

	Boolean EnableDeblur { get; set; }

	Int32 MinModuleSize { get; set; }

	Int32 MaxBarcodes { get; set; }

	[Obsolete]
	Boolean SearchInverted { get; set; }

	[Obsolete]
	Int32 Timeout { get; set; }

	Int32 Sensitivity { get; set; }

	Boolean AllowDuplicates { get; set; }

	Int32 Dpi { get; set; }

	Boolean EnableParallel { get; set; }

	String LibraryVersion { get; }

	SystemInfo ReaderSettings { get; }

	/// <summary>
	/// Hidden from COM, so COM callers count barcodes by file name through the overload below.
	/// </summary>
	[ComVisible(false)]
	Int32 CountBarcodes(Image SourceImage);

	Int32 CountBarcodes(String FileName);

	/// <summary>
	/// LastResults is hidden from COM, so COM callers read LastResultCount and pass an index to the
	/// getters below.
	/// </summary>
	[ComVisible(false)]
	ScanResult[] LastResults { get; }

	Int32 LastResultCount { get; }

	String LastError { get; set; }

	Boolean HasError { get; set; }

	FilterChain FieldDetector { get; }

	Bytescout.BarCodeReader.SymbologyType ToSymbology(Int32 Index);

	String GetSymbologyName(Int32 Index);

	Int32 GetBarHeight(Int32 Index);

	Int32 GetBarWidth(Int32 Index);

	Int32 GetModuleCount(Int32 Index);

	Int32 GetErrorCode(Int32 Index);

	Int32 GetQuality(Int32 Index);

	Single GetConfidence(Int32 Index);

	[ComVisible(false)]
	ScanResult[] ReadBarcodes(Bitmap BitmapImage);

	[ComVisible(false)]
	ScanResult[] ReadBarcodes(Bitmap BitmapImage, Int32 Width);

	[ComVisible(false)]
	ScanResult[] ReadBarcodes(Bitmap BitmapImage, Int32 Width, Int32 Height);

	[ComVisible(false)]
	ScanResult[] ReadBarcodes(String FileName);

	void LoadImage(String FileName);

	[ComVisible(false)]
	ScanResult[] ReadBarcodes(String FileName, Int32 Width);

	[ComVisible(false)]
	ScanResult[] ReadBarcodes(String FileName, Int32 Width, Int32 Height);

	void LoadImageAt(String FileName, Int32 PageIndex);

	void LoadFromHandle(IntPtr HBitmap);

	void LoadFromHandle(IntPtr HBitmap, Int32 Width, Int32 Height);

	/// <summary>
	/// This IStream overload is the COM form; the System.IO.Stream overloads below are hidden from
	/// COM.
	/// </summary>
	void LoadFromStream(IStream StreamImage);

	void LoadFromStream(IStream StreamImage, Int32 Width, Int32 Height);

	[ComVisible(false)]
	void LoadFromStream(Stream StreamImage);

	[ComVisible(false)]
	void LoadFromStream(Stream StreamImage, Int32 Width, Int32 Height);

	void LoadFromBytes(Byte[] ImageBytes);

	void LoadFromBytes(Byte[] ImageBytes, Int32 Width, Int32 Height);

	void LoadFromArray(Object[] ImageData);

	void LoadFromArray(Object[] ImageData, Int32 Width, Int32 Height);

	Bytescout.BarCodeReader.PDFReadingMode PdfMode { get; set; }

	Int32 PdfPageCount { get; set; }

	Boolean PdfExtractText { get; set; }

	Boolean PdfExtractImages { get; set; }

	Boolean PdfSkipHidden { get; set; }

	Boolean PdfDeepScan { get; set; }

	Boolean PdfUseOcr { get; set; }

	Int32 CountPdfPages(String FileName);

	/// <summary>
	/// The Stream forms of CountPdfPages, CountPdfBarcodes and ScanPdfRange are hidden from COM;
	/// COM callers pass a file name.
	/// </summary>
	[ComVisible(false)]
	Int32 CountPdfPages(Stream PdfStream);

	Int32 CountPdfBarcodes(String FileName);

	[ComVisible(false)]
	Int32 CountPdfBarcodes(Stream PdfStream);

	Int32 ScanPdfRange(String FileName, Int32 StartPage, Int32 EndPage);

	[ComVisible(false)]
	Int32 ScanPdfRange(Stream PdfStream, Int32 StartPage, Int32 EndPage);

	Boolean UseCache { get; set; }

	Int32 CacheSize { get; set; }

	SwitchState InvertState { get; set; }

	Bytescout.BarCodeReader.ColorConversionMode ColorConversion { get; set; }

	Boolean AutoRotate { get; set; }

	Int32 MinimumWidth { get; set; }

	Int32 MaximumWidth { get; set; }

	Boolean IsLicensed { get; }

	ScanResults PdfSettings { get; }

	Encoding TextEncoding { get; set; }

	Int32 RetryCount { get; set; }

	Boolean ShowProgress { get; set; }

	void ExportResults(String FilePath, String Format, String Separator, Int32 Index);

	String[] ExportResults(String Format, String Separator);

	Object ReadMetadata(String Section, String Key);

	void WriteMetadata(String Section, String Key, Int32 Value);

	void SetOutputPath(String Path);

	String GetOutputPath();

	void SetLogFile(String FilePath);

	String GetLogFile();

	/// <summary>
	/// Default parameter values are compiled into each caller, so changing true here reaches
	/// callers only once they are rebuilt. A call made through an implementing class, not this
	/// interface, uses that class's own default.
	/// </summary>
	XmlDocument ToXml(bool isBase64Encoded = true);

	void SaveToFile(String FilePath);

	void SaveToFile(String FilePath, String Password, String ProfileName);

	void SaveToFile(String FilePath, String Password, String ProfileName, Encoding encoding);

	String GetText();

	String GetText(String Password, String ProfileName);

	/// <summary>
	/// encoding defaults to null; what null selects is left to the implementing class.
	/// </summary>
	void WriteJson(String FilePath, bool Indented = false, Encoding encoding = null);

	String ToJson(bool Indented = false);

	void LoadTemplate(String FilePath);

	void ApplyTemplate(String Template);

	void ValidateTemplate(String Template);

	/// <summary>
	/// The same rule applies to these three false defaults and to the ones on ToCsv. A call through
	/// this interface uses these values even if an implementing class declares others.
	/// </summary>
	void ExportCsv(String FilePath, String Separator, bool IncludeHeader = false, bool IncludeCoordinates = false, bool QuoteValues = false);

	String ToCsv(String Separator, bool IncludeHeader = false, bool IncludeCoordinates = false, bool QuoteValues = false);

	ScanSettings PostProcessor { get; }
}

#endregion

#region Enums

/// <summary>
/// default(SwitchState) is Off.
/// </summary>
internal enum SwitchState
{
	Off = 0,
	On = 1
}

/// <summary>
/// default(ColorChannel) is Fast, the value an unset field takes.
/// </summary>
internal enum ColorChannel
{
	Fast = 0,
	Balanced = 1,
	Thorough = 2,
	Exhaustive = 3
}

#endregion
