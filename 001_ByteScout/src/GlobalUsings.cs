global using ByteScout.DocumentParser;
global using Bytescout.Spreadsheet;
global using Bytescout.PDFExtractor;
global using OCRMode = Bytescout.PDFExtractor.OCRMode;
