/*
 * Tests that run the barcode program and the library scanner on input made at run time: Code 128
 * images drawn with ZXing, hand-drawn bars and rules, an empty temporary file for the file tree,
 * and a minimal PDF for the page loader. Files are written under the temp folder and are not
 * removed afterwards.
 */
extern alias ByteScout;
extern alias BarCodeReader;
using System.Drawing;
using System.IO;
using Xunit;
using BarcodeScanner2 = ByteScout::BarcodeScanner2;
using BarcodeTypeSelector = ByteScout::Bytescout.BarCodeReader.BarcodeTypeSelector;
using FileBrowser = BarCodeReader::FileBrowser;
using ImageLoadException = BarCodeReader::ImageLoadException;
using ScanOptions = BarCodeReader::ScanOptions;

// The barcode program's read: its windows hand image files to ScanOptions, which reads them with the library's scanner.
public class BarcodeTests
{
    /// <summary>
    /// Draws text as a barcode of the given format, 300 by 120 pixels with a 10-pixel margin. The
    /// caller owns the bitmap and disposes of it.
    /// </summary>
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
        // Without a licence, ReadFrom must return no results and set LicenseIsInvalid.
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
            // With only QRCode selected, the same Code 128 image must yield no match. The ?? turns
            // a null result into an empty array so the assertion still runs.
            scanner.SymbologySelector = new BarcodeTypeSelector { QRCode = true };
            Assert.DoesNotContain(scanner.Scan(image, new Rectangle(0, 0, image.Width, image.Height)) ?? new ByteScout::ScanResult[0], r => r.Value == "ABC-12345");
        }
    }

    [Fact]
    public void AScanThatMakesNoReadJobsEnds()
    {
        // Check boxes only and no left-to-right direction: no image is read, so no job is queued.
        using (var image = new Bitmap(50, 50))
        {
            var scanner = new BarcodeScanner2 { Orientation = ByteScout::Bytescout.BarCodeReader.OrientationType.HorizontalFromRightToLeft };
            scanner.SymbologySelector = new BarcodeTypeSelector { Checkbox = true };
            // The scan runs on a task and is given 10 seconds, so a scan that never ends fails the
            // test rather than hanging it.
            var scan = System.Threading.Tasks.Task.Run(() => scanner.Scan(image, new Rectangle(0, 0, 50, 50)));
            Assert.True(scan.Wait(10000));
            Assert.Empty(scan.Result);
        }
    }

    // Samples three bars with the four-state reader's own bar sampling.
    private class BarSampler : ByteScout::LineScanner
    {
        public bool[][] Bars;

        protected override ByteScout::DecodeResult[] BuildShapes()
        {
            var quad = new ByteScout::Quad(new ByteScout::FloatPoint(0, 0), new ByteScout::FloatPoint(20, 0), new ByteScout::FloatPoint(20, 29), new ByteScout::FloatPoint(0, 29));
            // Samples three segments along the row y = 15, from x = 2 to x = 20, inside a quad
            // spanning 0 to 20 by 0 to 29. Bars keeps the samples for the test, and no shape is
            // returned.
            Bars = SampleSegments(new ByteScout::GridPoint(2, 15), new ByteScout::GridPoint(20, 15), quad, 3);
            return new ByteScout::DecodeResult[0];
        }
    }

    [Fact]
    public void AShortWhiteBarAtTheRightBorderStaysShort()
    {
        // White bars on black: two full ones and a short one (rows 12 to 17) ending a pixel from the right border.
        using (var image = new Bitmap(21, 30))
        {
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.Black);
                g.FillRectangle(Brushes.White, 2, 0, 2, 30);
                g.FillRectangle(Brushes.White, 10, 0, 2, 30);
                // Two bars cover x 2 to 3 and x 10 to 11 over the full height. The third covers x
                // 18 to 19 for rows 12 to 17 only, one pixel short of the right border at x 20.
                g.FillRectangle(Brushes.White, 18, 12, 2, 6);
            }
            var sampler = new BarSampler();
            // The assertions read Bars, which only BuildShapes sets, so they depend on Prepare
            // having called it.
            using (var grid = new ByteScout::BitGrid(image, 1, ByteScout::SubToken.FixedThreshold, 128))
                sampler.Prepare(grid);
            Assert.Equal(new[] { true, true }, sampler.Bars[0]);
            Assert.Equal(new[] { false, false }, sampler.Bars[2]);
        }
    }

    [Fact]
    public void TheBinarizersKeepFaintBarsAtTheTopAndRightEdges()
    {
        // Gray bars on white: the top block rows and the partial block group at the right edge
        // get the same threshold as the rest of the page.
        using (var image = new Bitmap(200, 200))
        {
            // Columns with x % 8 below 4 are gray (200) and the rest are white.
            for (int y = 0; y < 200; y++)
                for (int x = 0; x < 200; x++)
                    image.SetPixel(x, y, x % 8 < 4 ? Color.FromArgb(200, 200, 200) : Color.White);
            foreach (var mode in new[] { ByteScout::SubToken.Block, ByteScout::SubToken.Adaptive })
                using (var grid = new ByteScout::BitGrid(image, 1, mode, 24))
                {
                    // Both checked indexes, 82 and 194, are 2 modulo 8, so each lands on a gray
                    // stripe and must come out set.
                    Assert.True(grid.GetColumn(2)[82], mode + " top edge");
                    Assert.True(grid.GetColumn(100)[194], mode + " right edge");
                }
        }
    }

    [Fact]
    public void RemovingHorizontalLinesErasesARule()
    {
        var image = new Bitmap(300, 200, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        using (var g = Graphics.FromImage(image))
        {
            g.Clear(Color.White);
            g.FillRectangle(Brushes.Black, 10, 100, 280, 1);
        }
        // The call takes the bitmap by ref and may replace it, so the image is disposed only
        // afterwards. The one-pixel black rule at y = 100 must be gone, leaving pixel (150, 100)
        // with red 255.
        ByteScout::LineFinder.DetectAndDraw(ref image, false);
        using (image)
            Assert.Equal(255, image.GetPixel(150, 100).R);
    }

    [Fact]
    public void TheFileTreeFindsAFileAsTheOpenDialogDoes()
    {
        string folder = Path.Combine(Path.GetTempPath(), "tree-test");
        string file = Path.Combine(folder, "code.png");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(file, new byte[0]);
        using (var tree = new FileBrowser())
        {
            // The folder is looked up first. The node then returned for the file must be the same
            // object as SelectedNode, and not null.
            tree.FindNode(folder);
            Assert.Same(tree.FindNode(file), tree.SelectedNode);
            Assert.NotNull(tree.SelectedNode);
        }
    }

    [Fact]
    public void APdfPageGoesThroughThePageRenderer()
    {
        string file = Path.Combine(Path.GetTempPath(), "page-test.pdf");
        // A minimal PDF holding a catalog, a page tree and one 200 by 100 page with no content
        // stream.
        File.WriteAllText(file, "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n"
            + "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n"
            + "3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] >> endobj\n"
            + "trailer << /Root 1 0 R >>\n%%EOF\n");
        int pageCount;
        // Loading must fail with an ImageLoadException that wraps a DocumentException and repeats
        // its message.
        var e = Assert.Throws<ImageLoadException>(() => new ScanOptions().GetBitmap(file, 0, out pageCount));
        Assert.IsAssignableFrom<ByteScout::DocumentException>(e.InnerException);
        Assert.Equal(e.InnerException.Message, e.Message);
    }
}
