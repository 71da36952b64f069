extern alias ByteScout;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;
using AlignmentSettings = ByteScout::AlignmentSettings;
using ChartType = ByteScout::Bytescout.Spreadsheet.Charts.ChartType;
using CacheEvents = ByteScout::CacheEvents;
using ChartImage = ByteScout::ChartImage;
using FileFormat = ByteScout::FileFormat;
using VerticalAlignment = ByteScout::VerticalAlignment;
using WidthRecord = ByteScout::WidthRecord;

// Records and settings that a workbook file stores for pictures and cell styles.
public class WorkbookFileTests
{
    // A workbook loaded from the CSV text.
    internal static CacheEvents Workbook(string csv)
    {
        var workbook = new CacheEvents();
        workbook.LoadStream(new MemoryStream(Encoding.UTF8.GetBytes(csv)), FileFormat.Csv, ",", Encoding.UTF8);
        return workbook;
    }

    [Fact]
    public void PictureWidthRatioOfOneIsStoredAsTheMaximum()
    {
        Assert.Equal(int.MaxValue, new WidthRecord(1.0).Length);
        Assert.Equal(65536, new WidthRecord(0.5).Length);
    }

    [Fact]
    public void MovingAPictureWithinItsCellKeepsItsSize()
    {
        var workbook = Workbook("x\r\n");
        var picture = new ChartImage(new System.Drawing.Bitmap(4, 4), workbook.GetSheet(0));
        picture.RightPixel = 30;
        picture.BottomPixel = 40;
        picture.LeftPixel = 5;
        picture.TopPixel = 7;
        Assert.Equal(new[] { 5, 30, 7, 40 }, new[] { picture.LeftPixel, picture.RightPixel, picture.TopPixel, picture.BottomPixel });
    }

    [Fact]
    public void AlignmentSettingsReadBackWhatTheyWrite()
    {
        var settings = new AlignmentSettings(default(ByteScout::Flavor), VerticalAlignment.Top, 2, default(ByteScout::AlignmentFlags), 45, true, false);
        var text = new StringBuilder();
        using (var writer = XmlWriter.Create(text))
            settings.WriteXml(writer);
        var reader = XmlReader.Create(new StringReader(text.ToString()));
        reader.MoveToContent();
        var read = new AlignmentSettings(reader);
        Assert.Equal(new object[] { VerticalAlignment.Top, (byte)2, (byte)45, true, false }, new object[] { read.Alignment, read.Level, read.Weight, read.Enabled, read.Visible });
    }

    [Fact]
    public void ShrinkToFitIsStoredInItsOwnFormatBit()
    {
        var workbook = Workbook("x\r\n");
        var cell = workbook.GetSheet(0).GetCell(0, 0);
        cell.ShrinkToFit = true;
        // Byte 8 of the XF record (after its 4-byte header): bit 4 is shrink-to-fit, bit 5 the merge-cells bit.
        Assert.Equal(new object[] { 0x10, true }, new object[] { cell.Borders.HeaderData[12] & 0x30, cell.ShrinkToFit });
    }

    [Fact]
    public void SavingWithTheActiveTabPastTheSheetsMakesTheFirstVisibleSheetActive()
    {
        var workbook = Workbook("x\r\n");
        workbook.Worksheets.View.FirstVisibleTab = 7; // as read from a file whose active sheet was then removed
        workbook.Save2(new MemoryStream());
        Assert.Equal(0, workbook.Worksheets.ActiveTabIndex);
    }

    [Fact]
    public void PrintAreaIsReadFromItsFourEdges()
    {
        // Element and attribute names as the hidden-string stand-in gives them: print area; left, top, right, bottom.
        var reader = XmlReader.Create(new StringReader("<p><_62868 _63641=\"1\" _63312=\"2\" _60971=\"11\" _58169=\"22\" /></p>"));
        reader.MoveToContent();
        var settings = new ByteScout::Bytescout.Spreadsheet.PageSettings(reader, null);
        Assert.Equal(new System.Drawing.RectangleF(1, 2, 10, 20), settings.PrintArea);
    }

    [Fact]
    public void Utf32TextWithAByteOrderMarkLoadsAsCsv()
    {
        var workbook = new CacheEvents();
        var utf32 = new UTF32Encoding(false, true);
        workbook.LoadStream(new MemoryStream(utf32.GetPreamble().Concat(utf32.GetBytes("a,b\r\n1,2\r\n")).ToArray()));
        Assert.Equal("2", workbook.GetSheet(0).GetCell(1, 1).ValueAsString);
    }

    [Theory]
    [InlineData(ChartType.XYScatter)]
    [InlineData(ChartType.XYScatterLines)]
    public void AScatterChartHasTwoValueAxes(ChartType type)
    {
        var chart = new ByteScout::ChartModel(new CacheEvents(), type);
        Assert.IsType<ByteScout::PanelOptions>(chart.Components.XAxis);
        Assert.IsType<ByteScout::PanelOptions>(chart.Components.YAxis);
    }

    private class CacheWriter : ByteScout::ChartXmlWriter
    {
        public CacheWriter(XmlWriter writer) : base(writer) { }
        public void Write(ByteScout::CellRange range) { WriteRangeReference(range); }
    }

    [Fact]
    public void ChartCachePointsCountFromZeroWhereverTheRangeStarts()
    {
        var sheet = Workbook("1\r\n2\r\n3\r\n").GetSheet(0);
        var text = new StringBuilder();
        using (var writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
            new CacheWriter(writer).Write(new ByteScout::CellRange(1, 2, 0, 0, sheet));
        var document = new XmlDocument();
        document.LoadXml("<r>" + text + "</r>");
        // Names as the hidden-string stand-in gives them: a cached point and its index.
        Assert.Equal(new[] { "0", "1" }, document.GetElementsByTagName("_61613").Cast<XmlElement>().Select(point => point.GetAttribute("_63462")));
    }

    [Fact]
    public void EachDataValidationEntryIsReadWithItsOwnSettings()
    {
        var sheet = Workbook("x\r\n").GetSheet(0);
        var reader = XmlReader.Create(new StringReader("<dataValidations count=\"2\"><dataValidation type=\"whole\" sqref=\"A1\"/><dataValidation type=\"list\" sqref=\"B1\"/></dataValidations>"));
        reader.MoveToContent();
        ByteScout::DataValidationXml.ReadDataValidation(reader, sheet);
        Assert.Equal(2, sheet.Groups.Count);
        Assert.Equal(new[] { ByteScout::EncodingKind.WholeNumber, ByteScout::EncodingKind.List }, new[] { sheet.Groups[0].Kind, sheet.Groups[1].Kind });
    }

    [Fact]
    public void AOneCellAnchorIsReadAsOneCell()
    {
        // The one-cell anchor element as the hidden-string stand-in names it.
        var reader = XmlReader.Create(new StringReader("<_60020 />"));
        reader.MoveToContent();
        var anchor = new ByteScout::DrawingAnchor(new ByteScout::OpenXmlPackage(), reader);
        Assert.Equal(ByteScout::Edge2.OneCell, anchor.AnchorMode2);
    }

    [Fact]
    public void AChartIsLinkedFromItsDrawingAsAChart()
    {
        var workbook = Workbook("x\r\n");
        var chart = workbook.GetSheet(0).DataValidation.CreateChart(ChartType.XYScatter);
        var drawing = new ByteScout::DrawingPart(new ByteScout::OpenXmlPackage(workbook), chart);
        Assert.NotNull(drawing.Relationships.FindByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart"));
    }

    [Fact]
    public void ASelectedBrushLeavesTheTextBrushAloneAndATextBrushIsKept()
    {
        var field = new ByteScout::TextElement4(new ByteScout::PdfDictionary2(), null);
        field.SelectedBrush = new ByteScout::ToggleNode(true);
        Assert.Null(field.TextBrush);
        field.TextBrush = new ByteScout::ToggleNode(true);
        Assert.NotNull(field.TextBrush);
    }

    [Fact]
    public void ANewDefaultFontLeavesTheOldOneFindable()
    {
        var fonts = new ByteScout::FontCollection(null);
        var old = new ByteScout::Font2("A", 10f);
        var replacement = new ByteScout::Font2("B", 10f);
        fonts.Add(old);
        fonts.DefaultFont = replacement;
        Assert.Same(old, fonts.Add(old));
        Assert.Same(replacement, fonts.Add(new ByteScout::Font2("B", 10f)));
        Assert.Equal(2, fonts.Count);
    }

    [Fact]
    public void AnAgileEncryptedPackageOpensWithItsPassword()
    {
        // Made as the agile encryption format says, with its block keys for the verifier input, verifier hash and key value.
        byte[][] blockKeys = { new byte[] { 0xFE, 0xA7, 0xD2, 0x76, 0x3B, 0x4B, 0x9E, 0x79 }, new byte[] { 0xD7, 0xAA, 0x0F, 0x6D, 0x30, 0x61, 0x34, 0x4E }, new byte[] { 0x14, 0x6E, 0x0B, 0xE7, 0xAB, 0xAC, 0xD0, 0xD6 } };
        Func<int, byte[]> bytes = first => Enumerable.Range(first, 16).Select(n => (byte)n).ToArray();
        Func<byte[], byte[]> sha1 = data => SHA1.Create().ComputeHash(data);
        Func<byte[], byte[], byte[], byte[]> encrypt = (key, iv, data) => new RijndaelManaged { Padding = PaddingMode.None }.CreateEncryptor(key.Take(16).ToArray(), iv.Take(16).ToArray()).TransformFinalBlock(data, 0, data.Length);
        byte[] salt = bytes(1), keySalt = bytes(21), verifier = bytes(41), keyValue = bytes(61), text = bytes(81);
        var hash = ByteScout::PasswordCrypto.DeriveHashBytes("secret", salt, 10, ByteScout::Flag2Set.Sha1);
        var record = new ByteScout::RecordBlock(ByteScout::Level3.RsaAes) { Salt = salt, MaxEntries = 10 };
        record.Nonce = encrypt(sha1(hash.Concat(blockKeys[0]).ToArray()), salt, verifier);
        record.Payload = encrypt(sha1(hash.Concat(blockKeys[1]).ToArray()), salt, sha1(verifier).Concat(new byte[12]).ToArray());
        record.Scratch = encrypt(sha1(hash.Concat(blockKeys[2]).ToArray()), salt, keyValue);
        var info = new ByteScout::ArchiveEntry(new byte[40], 0) { Kind = ByteScout::Tag2.Aes128, State = ByteScout::Flag2Set.Sha1, Length = 128, Slot = 16 };
        info.Scratch = keySalt;
        var container = new ByteScout::EncryptedContainer(new ByteScout::WordPair(4, 4), new ByteScout::ResourceFlags(0), info, record);
        var package = new ByteScout::SignatureBlock(BitConverter.GetBytes(12L).Concat(encrypt(keyValue, sha1(keySalt.Concat(new byte[4]).ToArray()), text)).ToArray());
        Assert.Equal(text.Take(12), ByteScout::PasswordCrypto.DecryptWithPassword("secret", container, package));
    }
}
