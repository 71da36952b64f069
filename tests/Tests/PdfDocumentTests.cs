extern alias ByteScout;
using System.IO;
using System.Text;
using Xunit;
using Annotation = ByteScout::Annotation;
using CacheFileWriter = ByteScout::CacheFileWriter;
using ContentParser = ByteScout::ContentParser;
using CurveFile = ByteScout::CurveFile;
using DescriptorList = ByteScout::DescriptorList;
using Outline2 = ByteScout::Outline2;
using OperatorKind = ByteScout::OperatorKind;
using OutputMode = ByteScout::OutputMode;
using PdfArray = ByteScout::PdfArray;
using PdfDictionary2 = ByteScout::PdfDictionary2;
using EllipseShape = ByteScout::Bytescout.PDF.EllipseShape;
using PageSize = ByteScout::PageSize;
using PdfCanvas = ByteScout::PdfCanvas;
using PdfNumber = ByteScout::PdfNumber;
using ResourceBuilder = ByteScout::ResourceBuilder;
using RectangleShape2 = ByteScout::Bytescout.PDF.RectangleShape2;
using ResourceStrings = ByteScout::ResourceStrings;
using Segment4 = ByteScout::Segment4;
using ShapeBase2 = ByteScout::Bytescout.PDF.ShapeBase2;
using UnitKind = ByteScout::UnitKind;

// The PDF document model of 001: pages, outlines and the file writer.
public class PdfDocumentTests
{
    [Fact]
    public void OutlineIsHiddenWhenItsCountIsNegative()
    {
        var outline = new Outline2("Chapter");
        outline.GetStore().Set(ResourceStrings.DecodeString("", 63551), new PdfNumber(-2.0));
        Assert.True(outline.IsHidden);
        outline.GetStore().Set(ResourceStrings.DecodeString("", 63551), new PdfNumber(2.0));
        Assert.False(outline.IsHidden);
    }

    [Fact]
    public void WriterEndsEachObjectWithEndobjAndTheFileWithStartxref()
    {
        var builder = new ResourceBuilder();
        builder.Segments.Add(new Segment4(0, 65535));
        var info = new PdfDictionary2();
        var catalog = new PdfDictionary2();
        info.Visit(builder);
        catalog.Visit(builder);
        builder.SetPrimaryItem(info);
        builder.SetSecondaryItem(catalog);
        var output = new MemoryStream();
        new CacheFileWriter(builder, OutputMode.Plain).WriteTo(output);
        var text = Encoding.ASCII.GetString(output.ToArray());
        Assert.Equal(2, text.Split(new[] { "\nendobj\n" }, System.StringSplitOptions.None).Length - 1);
        Assert.DoesNotContain("xref\n0 ", text);
        Assert.Contains("\nstartxref\n", text);
        Assert.Contains("\n%%EOF\n", text);
    }

    [Theory]
    [InlineData((int)UnitKind.Pica, 12f, 6f)]
    [InlineData((int)UnitKind.DeviceIndependentPixel, 192f, 96f)]
    [InlineData((int)UnitKind.Twip, 2880f, 1440f)]
    public void PageSizeInUnitsComesOutInPoints(int unit, float width, float height)
    {
        var page = new Annotation(width, height, (UnitKind)unit);
        var box = page.GetProperties()[ResourceStrings.DecodeString("", 62621)] as PdfArray;
        Assert.Equal(144.0, ((PdfNumber)box[2]).GetValue(), 3);
        Assert.Equal(72.0, ((PdfNumber)box[3]).GetValue(), 3);
    }

    [Theory]
    [InlineData((int)PageSize.B4Jis, 728.5, 1031.81)]
    [InlineData((int)PageSize.B5Jis, 515.91, 728.5)]
    public void JisPageSizesAreNotTheIsoOnes(int size, double width, double height)
    {
        var box = new Annotation((PageSize)size).GetProperties()[ResourceStrings.DecodeString("", 60585)] as PdfArray;
        Assert.Equal(width, ((PdfNumber)box[2]).GetValue(), 2);
        Assert.Equal(height, ((PdfNumber)box[3]).GetValue(), 2);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PatternPenThinnerThanTheLastWritesItsLineWidth(bool ellipse)
    {
        var canvas = new PdfCanvas(100f, 100f);
        foreach (var width in new[] { 2f, 1f })
        {
            ShapeBase2 pen = ellipse ? (ShapeBase2)new EllipseShape(10f, 10f) : new RectangleShape2(10f, 10f);
            pen.LineWidth = width;
            canvas.StrokeRect(pen, 0f, 0f, 50f, 50f);
        }
        var text = Encoding.ASCII.GetString(canvas.ContentStream.ToArray());
        Assert.Contains("\r1 w\r", text.Substring(text.IndexOf("\r2 w\r")));
    }

    [Fact]
    public void DrawingOnACopiedPatternLeavesTheOriginal()
    {
        var pattern = new RectangleShape2(10f, 10f);
        pattern.Position.StrokeRect(new RectangleShape2(1f, 1f), 0f, 0f, 5f, 5f);
        var copy = (RectangleShape2)pattern.Duplicate();
        long length = pattern.Position.ContentStream.Length;
        copy.Position.StrokeRect(new RectangleShape2(1f, 1f), 0f, 0f, 5f, 5f);
        copy.AffineMatrix[4] = 3f;
        Assert.Equal(length, pattern.Position.ContentStream.Length);
        Assert.True(copy.Position.ContentStream.Length > length);
        Assert.Equal(0f, pattern.AffineMatrix[4]);
    }

    [Fact]
    public void FillAndStrokeOperatorIsRead()
    {
        var parser = new ContentParser(new MemoryStream(Encoding.ASCII.GetBytes("B\n")));
        Assert.Equal(OperatorKind.FillStroke, parser.ReadOperation().Kind);
    }

    [Theory]
    [InlineData("RGB ", 3)]
    [InlineData("CMYK", 4)]
    [InlineData("GRAY", 1)]
    public void ColourProfileLoadsWithItsDataColourSpace(string space, int components)
    {
        var header = new byte[128];
        Encoding.ASCII.GetBytes("mntr" + space + "XYZ ").CopyTo(header, 12);
        Assert.Equal(components, new CurveFile(new MemoryStream(header)).Count);
    }

    [Fact]
    public void ExternalSheetAddedToAKnownBookGetsItsOwnIndex()
    {
        var list = new DescriptorList();
        list.MatchOrAdd("\u0003book]One".ToCharArray(), null, null);
        var added = list.MatchOrAdd("\u0003book]Two".ToCharArray(), null, null);
        Assert.Equal(1, added.Width);
        Assert.Equal(1, list.MatchOrAdd("\u0003book]Two".ToCharArray(), null, null).Width);
    }
}
