// The library's own namespaces, declared here too so that GlobalUsings.cs holds while the files that declare them are left out.
namespace Bytescout.PDF { }
namespace Bytescout.BarCodeReader { }
namespace Bytescout.PdfExtractor { }
namespace Bytescout.PDFExtractor { }
namespace Bytescout.Spreadsheet.Constants { }
namespace Bytescout.Spreadsheet.Charts { }
