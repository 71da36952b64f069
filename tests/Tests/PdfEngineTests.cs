extern alias ByteScout;
extern alias Touchless;
using System.IO;
using System.Text;
using Xunit;
using AxialShadingBrush = Touchless::AxialShadingBrush;
using CipherType = Touchless::CipherType;
using Crc32 = Touchless::Crc32;
using Gs1DataDecoder = Touchless::Gs1DataDecoder;
using NumberOperand = Touchless::NumberOperand;
using OperandStack = Touchless::OperandStack;
using PdfEncryptionOptions = Touchless::PdfEncryptionOptions;
using PlotDrawingBrush = Touchless::PlotDrawingBrush;
using Rc4Cipher = Touchless::Rc4Cipher;
using TextHelpers = Touchless::TextHelpers;

public class PdfEngineTests
{
    [Fact]
    public void Rc4CipherEncryptsTheStandardVector()
    {
        var key = Encoding.ASCII.GetBytes("Key");
        var cipher = new Rc4Cipher(key, key.Length);
        var data = Encoding.ASCII.GetBytes("Plaintext");
        Assert.Equal(new byte[] { 0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3 }, cipher.Transform(data, 0, data.Length));
    }

    [Fact]
    public void Crc32MatchesTheCheckValueAndCombinesBlocks()
    {
        Assert.Equal(unchecked((int)0xCBF43926), new Crc32().ComputeChecksum(new MemoryStream(Encoding.ASCII.GetBytes("123456789"))));
        var joined = new Crc32();
        joined.ComputeChecksum(new MemoryStream(Encoding.ASCII.GetBytes("1234")));
        int tail = new Crc32().ComputeChecksum(new MemoryStream(Encoding.ASCII.GetBytes("56789")));
        joined.Combine(tail, 5);
        Assert.Equal(unchecked((int)0xCBF43926), joined.Checksum);
    }

    [Fact]
    public void Gs1CheckDigitWeighsEvenPositionsByThree()
    {
        Assert.Equal(2, Gs1DataDecoder.ComputeCheckDigit("1001234567890"));
        Assert.Equal(0, Gs1DataDecoder.ComputeCheckDigit("0000000000000"));
    }

    [Fact]
    public void PermissionFlagsKeepRestrictionsFrom128BitOnAndForceReservedBitsFor40Bit()
    {
        foreach (var revision in new[] { CipherType.RC4Bits128, CipherType.Aes128 })
        {
            var options = new PdfEncryptionOptions { Revision = revision, CanAnnotate = false, CanAssemble = false };
            Assert.Equal(0, options.GetPermissionFlags() & 0x300);
        }
        var rc40 = new PdfEncryptionOptions { Revision = CipherType.RC4Bits40, CanAnnotate = false };
        Assert.Equal(0xF00, rc40.GetPermissionFlags() & 0xF00);
    }

    [Fact]
    public void DocumentDateWithOffsetParses()
    {
        var date = TextHelpers.TryParseDate("D:20230115120000+05'30");
        Assert.Equal(new System.DateTime(2023, 1, 15, 6, 30, 0), date.ToUniversalTime());
    }

    [Fact]
    public void CalculatorStackRunsRepeatPickAndRoll()
    {
        var stack = new OperandStack();
        stack.Push(new NumberOperand(1, true));
        stack.Push(new NumberOperand(2, true));
        stack.Push(new NumberOperand(2, true));
        stack.DuplicateTop();
        stack.Push(new NumberOperand(3, true));
        stack.Pick();
        stack.Push(new NumberOperand(2, true));
        stack.Push(new NumberOperand(1, true));
        stack.Roll();
        Assert.Equal(5, stack.Length);
        Assert.Equal(2d, ((NumberOperand)stack.Pop()).Number);
        Assert.Equal(1d, ((NumberOperand)stack.Pop()).Number);
    }

    [Fact]
    public void ClonedPatternBrushesDrawIntoTheirOwnContent()
    {
        var axial = new AxialShadingBrush(100, 50);
        axial.Bounds.Content.Write(new byte[] { 1, 2 }, 0, 2);
        ((AxialShadingBrush)axial.Clone()).Bounds.Content.Write(new byte[] { 3 }, 0, 1);
        Assert.Equal(2, axial.Bounds.Content.Length);
        var tiling = new PlotDrawingBrush(100, 50);
        tiling.Extent.Content.Write(new byte[] { 1, 2 }, 0, 2);
        ((PlotDrawingBrush)tiling.Clone()).Extent.Content.Write(new byte[] { 3 }, 0, 1);
        Assert.Equal(2, tiling.Extent.Content.Length);
    }

    [Fact]
    public void LinkWithScriptSchemeGetsNoClickTargetInHtml()
    {
        Assert.DoesNotContain("document.location", LinkHtml("javascript:alert(1)"));
        Assert.Contains("document.location", LinkHtml("https://example.com/"));
    }

    // The HTML of a one-page PDF whose only annotation is a link to the given URI.
    static string LinkHtml(string uri)
    {
        byte[] pdf = TextExtractionTests.Pdf("", " /Annots [6 0 R]", "<< /Type /Annot /Subtype /Link /Rect [72 700 200 720] /A << /S /URI /URI (" + uri + ") >> >>");
        var document = new ByteScout::PdfDocument(new MemoryStream(pdf));
        return ByteScout::HtmlPageRenderer.CreateForPage(document.Pages[0].ObjectNumber, document, ByteScout::PdfUtil.ImageType.png).RenderPageHtml(0);
    }

    [Fact]
    public void EncryptionHeaderKeepsUserAndOwnerPasswordsApart()
    {
        var builder = new ByteScout::ResourceBuilder();
        builder.BuildHeader(new ByteScout::EncryptionOptions { EncryptionType = ByteScout::EncryptionLevel.Aes_256Bit, UserPassword = "user", OwnerPassword = "owner" });
        Assert.True(builder.Header.TryAuthenticate("user"));
        Assert.Equal("", builder.Header.OwnerPassword);
        Assert.True(builder.Header.TryAuthenticate("owner"));
        Assert.Equal("owner", builder.Header.OwnerPassword);
    }

    [Fact]
    public void PasswordFieldLongerThanMaxLengthIsDrawnMasked()
    {
        var field = new ByteScout::TextField(0, 0, 100, 20, "pin") { MaxLength = 3 };
        // The password flag (bit 14) as a loaded field dictionary holds it.
        field.Properties.Set(ByteScout::ResourceStrings.DecodeString("80;9", 57634), new ByteScout::PdfNumber(1 << 13));
        Assert.True(field.Password);
        field.Text = "abcdef";
        var appearance = (ByteScout::PdfDictionary2)field.Properties["AP"];
        var stream = (ByteScout::PdfStream)appearance["N"];
        string content = Encoding.ASCII.GetString(stream.GetContentStream().ToArray());
        Assert.DoesNotContain("abc", content);
        Assert.Contains("***", content);
    }
}
