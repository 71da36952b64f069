extern alias ByteScout;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using P = ByteScout::ByteScout.DocumentParser;

// Text of ordinary PDFs: the content interpreter reads shown strings, the extractor's search finds them, and the parser's templates read from them.
public class TextExtractionTests
{
    // A one-page PDF with Helvetica and the given content stream.
    // More objects (6 0 R on) may follow, with entries for the page dictionary that name them.
    internal static byte[] Pdf(string content, string pageEntries = "", params string[] more)
    {
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R" + pageEntries + " >>",
            "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
        };
        objects.AddRange(more);
        var pdf = new StringBuilder("%PDF-1.4\n");
        var xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
        for (int i = 0; i < objects.Count; i++)
        {
            xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
            pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
        }
        int start = pdf.Length;
        pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + start + "\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    [Fact]
    public void StringsShownWithTjAreExtracted()
    {
        using (var parser = new P.DocumentParser("demo", "demo"))
        {
            parser.OCRMode = P.OCRMode.Disabled;
            byte[] pdf = Pdf("BT /F1 12 Tf 72 700 Td (Invoice 42) Tj ET");
            Assert.Throws<P.ParserException>(() => parser.GetDocumentText(new MemoryStream(pdf)));
            Assert.Contains("Invoice 42", parser.GetDocumentText(new MemoryStream(pdf)));
        }
    }

    [Fact]
    public void FoundTextReadsAsOnThePage()
    {
        using (var extractor = new ByteScout::PdfTextExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off })
        {
            extractor.Load(new MemoryStream(Pdf("BT /F1 12 Tf 72 700 Td [(Date 2024-10-15)] TJ ET")));
            Assert.True(extractor.FindLocation(0, @"\d{4}-\d{2}-\d{2}", RegexOptions.IgnoreCase | RegexOptions.Multiline));
            Assert.Equal("2024-10-15", extractor.CurrentPage.Text);
        }
    }

    [Fact]
    public void SearchWithPatternThatCanMatchEmptyFindsTheTextAndEnds()
    {
        using (var extractor = new ByteScout::PdfTextExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off })
        {
            extractor.Load(new MemoryStream(Pdf("BT /F1 12 Tf 72 700 Td (Invoice 42) Tj ET")));
            var hits = new List<string>();
            var search = Task.Run(() =>
            {
                for (bool found = extractor.FindLocation(0, @"\d*", RegexOptions.None); found; found = extractor.FindNextLocation())
                    hits.Add(extractor.CurrentPage.Text);
            });
            Assert.True(search.Wait(5000), "search did not end");
            Assert.Equal(new[] { "42" }, hits);
        }
    }

    static string Text(string content, System.Action<ByteScout::PdfTextExtractor> setup)
    {
        using (var extractor = new ByteScout::PdfTextExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off })
        {
            setup(extractor);
            extractor.Load(new MemoryStream(Pdf(content)));
            return extractor.GetText();
        }
    }

    [Fact]
    public void FontNameFilterExcludesAndIncludesItsText()
    {
        string content = "BT /F1 12 Tf 72 700 Td (Keep me) Tj ET";
        Assert.DoesNotContain("Keep me", Text(content, e => e.AddColorFilter("Helvetica", -1, false)));
        Assert.Contains("Keep me", Text(content, e => e.AddColorFilter("Helvetica", -1, true)));
    }

    [Fact]
    public void TextAfterHiddenTextIsKeptWhenInvisibleTextIsSkipped()
    {
        string content = "BT /F1 12 Tf 3 Tr 72 700 Td (Hidden) Tj ET BT /F1 12 Tf 0 Tr 300 700 Td (Visible) Tj ET";
        string text = Text(content, e => e.ExtractInvisibleText = false);
        Assert.Contains("Visible", text);
        Assert.DoesNotContain("Hidden", text);
    }

    [Fact]
    public void ElementsFetchedAgainHoldEachFieldOnce()
    {
        byte[] pdf = Pdf("BT /F1 12 Tf 72 700 Td (Name:) Tj ET", " /Annots [6 0 R]",
            "<< /Type /Annot /Subtype /Widget /FT /Tx /T (name) /V (Ann) /DA (/F1 12 Tf 0 g) /Rect [120 690 300 710] >>");
        using (var extractor = new ByteScout::PdfTextExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off })
        {
            extractor.Load(new MemoryStream(pdf));
            var page = extractor.Pages2[0];
            int first = page.ExtractElements(true, true, false, null).Count;
            Assert.Equal(first, page.ExtractElements(true, true, false, null).Count);
        }
    }

    [Fact]
    public void TextOfRunsBuiltWithMarkupLeavesTheMarkupOut()
    {
        using (var extractor = new ByteScout::PdfTextExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off })
        {
            extractor.Load(new MemoryStream(Pdf("BT /F1 12 Tf 72 700 Td (Total 17) Tj ET")));
            extractor.Pages2[0].EmitMarkup = true;
            Assert.Equal("Total 17", extractor.GetText().Trim());
        }
    }

    [Fact]
    public void AdjacentRulePiecesOfOneColourAreJoined()
    {
        using (var extractor = new ByteScout::PdfTextExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off, ColumnDetectionMode = ByteScout::Bytescout.PDFExtractor.ColumnDetectionMode.Heuristic })
        {
            extractor.Load(new MemoryStream(Pdf("BT /F1 12 Tf 72 700 Td (Total) Tj ET 0 0 1 rg 100 400 1 20 re f 100 420 1 20 re f 200 300 30 1 re f 230 300 30 1 re f")));
            var page = extractor.Pages2[0];
            page.IsMerging = true;
            extractor.GetText();
            Assert.Single(page.Gaps);
            Assert.Single(page.Annotations2);
        }
    }

    // Parses a one-page PDF of the given lines with the template, past the licence check that refuses the first call; later calls
    // run in demo mode, which swaps about one value in five for its notice.
    static System.Func<P.ParsingResult[]> Parser(P.Template template, params string[] lines)
    {
        byte[] pdf = Pdf("BT /F1 12 Tf 14 TL 72 700 Td" + string.Concat(lines.Select(line => " (" + line + ") '")) + " ET");
        var parser = new P.DocumentParser("demo", "demo");
        parser.OCRMode = P.OCRMode.Disabled;
        parser.AddTemplate(template);
        Assert.Throws<P.ParserException>(() => parser.ParseDocument(new MemoryStream(pdf)));
        return () => parser.ParseDocument(new MemoryStream(pdf));
    }

    // A template for pages with the keyword ORDER, which reads the one object.
    static P.Template Orders(P.TemplateObject item)
    {
        var template = new P.Template { TemplateName = "Orders" };
        template.DetectionRules.Keywords.Add("ORDER");
        template.Objects.Add(item);
        return template;
    }

    [Fact]
    public void RowsOfATableEachJoinTheIntroductionValueOnce()
    {
        var template = Orders(new P.TemplateObject
        {
            Name = "items",
            ObjectType = P.TemplateObjectType.table,
            TableProperties = new P.TemplateTableProperties
            {
                Start = new P.TemplateTableBoundProperty { Expression = "ITEMS", Regex = true },
                End = new P.TemplateTableBoundProperty { Expression = "END", Regex = true },
                Introduction = new P.TemplateTableProperty { Expression = @"Store (?<ref>\w+)", Regex = true },
                Row = new P.TemplateTableRowProperty { Expression = @"Item (?<name>\w+) (?<ref>\w+)", Regex = true },
            },
        });
        var parse = Parser(template, "ORDER 7", "ITEMS", "Store North", "Item pen P1", "Item cup C2", "END");
        Assert.Contains("North\r\nP1|North\r\nC2", Enumerable.Range(0, 20).Select(attempt => parse()).Select(results =>
            string.Join("|", ((P.ResultTable)results[0].Objects.Single()).Rows.Select(row => ((P.ResultTableCell)row["ref"]).Value))));
    }

    [Fact]
    public void AllPagesPrefixAloneGoesOnToTheBarcodeRead()
    {
        var template = Orders(new P.TemplateObject
        {
            Name = "code",
            ObjectType = P.TemplateObjectType.field,
            FieldProperties = new P.TemplateFieldProperties { FieldType = P.TemplateFieldType.rectangle, Expression = "allpages:", PageIndex = 0, Rectangle = new[] { 0f, 0f, 300f, 300f } },
        });
        // the page renderer refuses the page without a licence
        var error = Assert.Throws<P.ParserException>(Parser(template, "ORDER 7"));
        Assert.Contains("ReadBarcode", error.InnerException.StackTrace);
    }

    [Fact]
    public void KeyPhraseWithTildeAndNoOptionsMatchesAsPattern()
    {
        var rule = new ByteScout::ByteScout.DocumentParser.KeywordRule(P.ClassifierRuleLogic.OR, new[] { @"~Invoice\s+\d+" }, true);
        Assert.True(rule.Match("ACME Inc.\nInvoice 42", out int offset));
        Assert.Equal(10, offset);
    }
}
