extern alias ByteScout;
extern alias Touchless;

global using Bytescout = ByteScout::Bytescout;
global using ByteScout::Bytescout.BarCodeReader;
global using BarcodeResult = ByteScout::ScanResult;
