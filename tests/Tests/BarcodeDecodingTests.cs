/*
 * Unit tests for decoding helpers from the two aliased assemblies. They cover codeword text
 * decoding, image buffers, dithering, sharpening, stacked-row and finder decoding, profile
 * serialization, extended-mode text, Hough cell outlines, line projection and delta templates.
 * Each test builds a small input by hand and asserts an exact output, so a change in rounding,
 * order or bounds in those helpers shows up here.
 */
extern alias ByteScout;
extern alias Touchless;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;
using BarcodeTypeSelector = ByteScout::Bytescout.BarCodeReader.BarcodeTypeSelector;
using AccumulatorCell = ByteScout::AccumulatorCell;
using BitRow = ByteScout::BitRow;
using FloatPoint = ByteScout::FloatPoint;
using HoughAccumulator = ByteScout::HoughAccumulator;
using LineFit = ByteScout::LineFit;
using Pair = ByteScout::Pair;
using PatternMatcher = ByteScout::PatternMatcher;
using StackedRowDecoder = ByteScout::Bytescout.PdfExtractor.StackedRowDecoder;
using StatefulTrackDecoder = ByteScout::StatefulTrackDecoder;
using CodewordDecoder = Touchless::CodewordDecoder;
using DitheredBitmap = Touchless::DitheredBitmap;
using ErrorLevel = Touchless::ErrorLevel;
using ImageBuffer = Touchless::ImageBuffer;
using SmoothedBitmapSource = Touchless::SmoothedBitmapSource;

public class BarcodeDecodingTests
{
    [Fact]
    public void EmptyTextSegmentBeforeByteShiftDecodes()
    {
        int position = 0;
        // For these three codewords the decoder must return null and leave position at 0.
        Assert.Null(new CodewordDecoder().DecodeText(new[] { 913, 65, 900 }, ref position, false));
        Assert.Equal(0, position);
    }

    [Fact]
    public void GrayImageBufferConvertsToRgbaAndTga()
    {
        var image = new ImageBuffer(1, 1, ImageBuffer.ChannelFlags.Gray);
        image.Red[0] = 77;
        Assert.Equal(new byte[] { 77, 77, 77, 255 }, image.ToRgbaBytes());
        byte[] tga = image.ToTga();
        // A TGA file starts with an 18-byte header, so bytes 18 to 20 are the first pixel. A gray
        // value is repeated in all three.
        Assert.Equal(new byte[] { 77, 77, 77 }, new[] { tga[18], tga[19], tga[20] });
    }

    [Fact]
    public void DitheredBitmapToBitmapShowsTheImage()
    {
        using (var bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb))
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, 0, 0, 8, 16);
            }
            // The left half, x 0 to 7, is black and the right half is white. Pixel (3, 4) lies in
            // the black half and (12, 4) in the white one.
            using (var result = new DitheredBitmap(bitmap, 1, ErrorLevel.Threshold, 24).ToBitmap())
            {
                Assert.Equal(Color.Black.ToArgb(), result.GetPixel(3, 4).ToArgb());
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(12, 4).ToArgb());
            }
        }
    }

    [Fact]
    public void SharpenReadsOriginalNeighbours()
    {
        byte[] pixels = { 0, 0, 0, 0, 0, 40, 40, 0, 0, 0, 0, 0 };
        using (var bitmap = new Bitmap(3, 3))
            new SmoothedBitmapSource(bitmap).ApplyKernel(pixels, 3, 4, 1, 1, 4);
        // Only the two 40 bytes change, both to 110; the zero bytes stay zero.
        Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 110, 110, 0, 0, 0, 0, 0 }, pixels);
    }

    // A row of runs given in modules of two pixels, light first.
    private static BitRow Row(params int[] modules)
    {
        // Example: Row(1, 2) gives 6 pixels, 2 light (false) followed by 4 dark (true).
        int length = 0;
        foreach (int module in modules)
            length += 2 * module;
        var row = new BitRow(length);
        int position = 0;
        for (int run = 0; run < modules.Length; run++)
            for (int end = position + 2 * modules[run]; position < end; position++)
                row[position] = run % 2 == 1;
        return row;
    }

    [Fact]
    public void ExpandedStackedRowWithMoreCharactersThanItsSizeIsSkipped()
    {
        // Check character 321 gives a size of 5 characters (finders A, B, B), but the row holds six.
        BitRow row = Row(10, 1, 4, 1, 3, 1, 1, 2, 4, 1, 1, 8, 4, 1, 1,
            2, 2, 2, 3, 4, 2, 1, 1, 1, 1, 2, 4, 3, 2, 2, 2, 1, 1, 4, 6, 3,
            2, 2, 2, 3, 4, 2, 1, 1, 1, 1, 2, 4, 3, 2, 2, 2, 3, 6, 4, 1, 1,
            2, 2, 2, 3, 4, 2, 1, 1, 1, 10);
        Assert.Null(new StackedRowDecoder().DecodeRow(0, row));
    }

    private class FinderProbe : StatefulTrackDecoder
    {
        /// <summary>
        /// Exposes the protected FindCandidates so the test can call it on its own widths array.
        /// </summary>
        public void Find(int[] widths, Pair kind) { FindCandidates(widths, kind); }
    }

    [Fact]
    public void RightFinderCheckLeavesTheScanWidthsInOrder()
    {
        int[] widths = { 1, 1, 4, 4, 5 };
        new FinderProbe().Find(widths, Pair.Right);
        // The array passed in must come back in its original order.
        Assert.Equal(new[] { 1, 1, 4, 4, 5 }, widths);
    }

    [Fact]
    public void ProfileKeepsTheUnderlinedFieldSelection()
    {
        var profile = new Newtonsoft.Json.Linq.JObject();
        new BarcodeTypeSelector { UnderlinedField = true }.SerializeForProfile(ref profile);
        // SerializeForProfile writes through the ref parameter, so the flag is read back from the
        // same JObject.
        Assert.True((bool)profile["UnderlinedField"]);
    }

    [Fact]
    public void ExtendedModePunctuationAndSpaceDecodeFromTheirTable()
    {
        // header, latch to alphanumeric, latch to ISO 646, then the 8-bit codes of '!' and space
        Assert.Equal("! ", new ByteScout::TextElement("00000" + "0000" + "11101" + "01101000" + "01111100").Output);
    }

    [Fact]
    public void ObtuseCellWithNegativeDistanceMeetsTheRightEdgeOnItsLine()
    {
        // 10 x 100 image, 45 degree angle steps, distance steps of 1: angle 135 degrees, distance -5
        Point[] outline = new HoughAccumulator(10, 100, 4, 202).GetCellOutline(new AccumulatorCell(3, 96));
        Assert.Equal(new Point(10, 2), outline[3]);
    }

    [Fact]
    public void ProjectionFitsTheLineOfPointsAddedBefore()
    {
        var fit = new LineFit(new FloatPoint(0f, 0f));
        fit.AddFirstPoint(new FloatPoint(0f, 1f));
        fit.AddFirstPoint(new FloatPoint(10f, 1f));
        FloatPoint projected = fit.ProjectPoint(new FloatPoint(5f, 4f));
        // (5, 1) is the foot of the perpendicular from (5, 4) onto the horizontal line y = 1
        // through the two added points.
        Assert.Equal(new[] { 5f, 1f }, new[] { projected.X, projected.Y });
    }

    [Fact]
    public void DeltaTemplateWithoutWrapComparesTheLastStep()
    {
        float error, score;
        Assert.Equal(0, PatternMatcher.FindBestDeltaTemplate(new[] { 0f, 0f, 2f }, new[] { new[] { 0, 0, 0 } }, false, out error, out score));
        // With wrap off, the only template is chosen (index 0), and the reported error must be 4.
        Assert.Equal(4f, error);
    }
}
