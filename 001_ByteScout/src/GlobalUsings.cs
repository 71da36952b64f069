global using ByteScout.DocumentParser;
global using Bytescout.PDF;
global using Bytescout.Spreadsheet;
global using Bytescout.BarCodeReader;
global using Bytescout.PdfExtractor;
global using Bytescout.PDFExtractor;
global using OCRMode = Bytescout.PDFExtractor.OCRMode;
global using Bytescout.Spreadsheet.Constants;
global using Bytescout.Spreadsheet.Charts;

// The library's own namespaces, declared here too so that the lines below hold while the files that declare them are left out.
namespace Bytescout.PDF { }
namespace Bytescout.BarCodeReader { }
namespace Bytescout.PdfExtractor { }
namespace Bytescout.PDFExtractor { }
namespace Bytescout.Spreadsheet.Constants { }
namespace Bytescout.Spreadsheet.Charts { }
