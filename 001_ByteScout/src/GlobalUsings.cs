global using ByteScout.DocumentParser;
global using Bytescout.Spreadsheet;
