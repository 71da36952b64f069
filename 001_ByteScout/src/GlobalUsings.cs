global using ByteScout.DocumentParser;
global using Bytescout.PDF;
global using Bytescout.Spreadsheet;
global using Bytescout.BarCodeReader;
global using Bytescout.PdfExtractor;
global using Bytescout.PDFExtractor;
global using OCRMode = Bytescout.PDFExtractor.OCRMode;
global using Bytescout.Spreadsheet.Constants;
global using Bytescout.Spreadsheet.Charts;
