// The library's own namespaces, declared here too so that GlobalUsings.cs holds while the files that declare them are left out.
namespace Bytescout.PDF { }
namespace Bytescout.BarCodeReader { }
namespace Bytescout.PdfExtractor { }
namespace Bytescout.PDFExtractor { }
namespace Bytescout.Spreadsheet.Constants { }
namespace Bytescout.Spreadsheet.Charts { }
namespace Bytescout.Spreadsheet.OpenXML { }
namespace Bytescout.Spreadsheet.OpenXML.Types { }
namespace Bytescout.TableDetectorPT { }
namespace PDFCore.Converter { }
namespace PDFCore.Font { }
namespace PDFCore.Rendering { }
