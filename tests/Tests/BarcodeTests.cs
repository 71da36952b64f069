extern alias ByteScout;
extern alias BarCodeReader;
using System.Drawing;
using System.IO;
using Xunit;
using BarcodeScanner2 = ByteScout::BarcodeScanner2;
using BarcodeTypeSelector = ByteScout::Bytescout.BarCodeReader.BarcodeTypeSelector;
using ScanOptions = BarCodeReader::ScanOptions;

// The barcode program's read: its windows hand image files to ScanOptions, which reads them with the library's scanner.
public class BarcodeTests
{
    private static Bitmap Draw(ZXing.BarcodeFormat format, string text)
    {
        var writer = new ZXing.BarcodeWriter { Format = format, Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 120, Margin = 10 } };
        return writer.Write(text);
    }

    [Fact]
    public void TheProgramReadsNothingWithoutALicence()
    {
        string file = Path.Combine(Path.GetTempPath(), "code128-test.png");
        using (var image = Draw(ZXing.BarcodeFormat.CODE_128, "ABC-12345"))
            image.Save(file);
        var options = new ScanOptions();
        Assert.Empty(options.ReadFrom(file, -1, null));
        Assert.True(options.LicenseIsInvalid);
    }

    [Fact]
    public void ScannerReadsCode128AndSkipsTypesNotSelected()
    {
        using (var image = Draw(ZXing.BarcodeFormat.CODE_128, "ABC-12345"))
        {
            var scanner = new BarcodeScanner2();
            scanner.SymbologySelector = new BarcodeTypeSelector { Code128 = true };
            var found = scanner.Scan(image, new Rectangle(0, 0, image.Width, image.Height));
            Assert.Contains(found, r => r.Value == "ABC-12345");
            scanner.SymbologySelector = new BarcodeTypeSelector { QRCode = true };
            Assert.DoesNotContain(scanner.Scan(image, new Rectangle(0, 0, image.Width, image.Height)) ?? new ByteScout::ScanResult[0], r => r.Value == "ABC-12345");
        }
    }
}
