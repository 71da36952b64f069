extern alias ByteScout;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using P = ByteScout::ByteScout.DocumentParser;

// Test classes run one after another: libgdiplus and the WinForms of Mono are not safe to use from parallel test threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The parser's jobs: templates as the template editor saves and loads them, and document classification.
public class ParserTests
{
    private static P.Template InvoiceTemplate()
    {
        var template = new P.Template { TemplateName = "Invoice ACME", TemplatePriority = 2 };
        template.DetectionRules.Keywords.Add("ACME Inc\\.");
        template.Objects.Add(new P.TemplateObject
        {
            Name = "total",
            ObjectType = P.TemplateObjectType.field,
            FieldProperties = new P.TemplateFieldProperties { Expression = "TOTAL {{Number}}", Regex = true, PageIndex = 0, Rectangle = new[] { 10f, 20f, 200f, 30f } },
        });
        return template;
    }

    [Theory]
    [InlineData(P.OutputFormat.JSON)]
    [InlineData(P.OutputFormat.YAML)]
    [InlineData(P.OutputFormat.XML)]
    public void TemplateSavedByTheEditorLoadsBack(P.OutputFormat format)
    {
        string text = P.Template.SaveToString(InvoiceTemplate(), format);
        P.Template[] loaded = P.Template.LoadFromString(text);
        Assert.Single(loaded);
        Assert.Equal("Invoice ACME", loaded[0].TemplateName);
        Assert.Equal(2, loaded[0].TemplatePriority);
        Assert.Equal(new[] { "ACME Inc\\." }, loaded[0].DetectionRules.Keywords);
        Assert.Equal("total", loaded[0].Objects[0].Name);
        Assert.Equal("TOTAL {{Number}}", loaded[0].Objects[0].FieldProperties.Expression);
        Assert.Equal(new[] { 10f, 20f, 200f, 30f }, loaded[0].Objects[0].FieldProperties.Rectangle);
    }

    [Fact]
    public void TemplateOfAnotherVersionIsRefused()
    {
        string text = P.Template.SaveToString(InvoiceTemplate(), P.OutputFormat.JSON).Replace("\"TemplateVersion\": \"4\"", "\"TemplateVersion\": \"2\"");
        Assert.ThrowsAny<System.Exception>(() => P.Template.LoadFromString(text));
    }

    [Fact]
    public void ClassifierRefusesWithoutALicence()
    {
        string pdf = Path.GetFullPath("../../../../../002_TemplateEditor/src/TemplateEditorSample.pdf");
        Assert.True(File.Exists(pdf));
        using (var classifier = new P.Classifier())
        {
            classifier.OCRMode = P.OCRMode.Disabled;
            classifier.AddRule("Invoice", P.ClassifierRuleLogic.OR, new[] { "Invoice" });
            Assert.Throws<P.ParserException>(() => classifier.ClassifyDocument(pdf));
        }
    }

    [Fact]
    public void ResultsExportAsCsvQuotingSeparatorsAndQuotes()
    {
        var result = new P.ParsingResult { TemplateName = "Invoice ACME" };
        result.Objects = new List<P.ResultObject> { new P.ResultField("total", "1,250.00"), new P.ResultField("note", "say \"hi\"") };
        string csv = P.DocumentParser.ExportResultsToCSV(new[] { result });
        Assert.Equal(new[] { "total,note", "\"1,250.00\",\"say \"\"hi\"\"\"" }, csv.Trim().Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None));
        var json = Newtonsoft.Json.Linq.JObject.Parse(P.DocumentParser.ExportResultsToJSON(new[] { result }));
        Assert.Equal("1,250.00", (string)json["Objects"][0]["Value"]);
    }

    private static P.TemplateObject Field(string name, P.TemplateFieldType type, string expression) =>
        new P.TemplateObject { Name = name, ObjectType = P.TemplateObjectType.field, FieldProperties = new P.TemplateFieldProperties { FieldType = type, Expression = expression, Regex = true, PageIndex = 0 } };

    private static P.Template Invoices(params P.TemplateObject[] fields)
    {
        var template = new P.Template { TemplateName = "Invoice ACME" };
        template.DetectionRules.Keywords.Add("INVOICE");
        template.Objects.AddRange(fields);
        return template;
    }

    // Parses a one-page PDF of the given lines: the licence check refuses the first call, and later calls run in demo mode,
    // which swaps about one value in five for its notice, so the parse is made 20 times.
    private static List<T> Parse<T>(P.Template template, string[] lines, System.Func<P.DocumentParser, Stream, T> parse)
    {
        byte[] pdf = TextExtractionTests.Pdf("BT /F1 12 Tf 14 TL 72 700 Td" + string.Concat(lines.Select(line => " (" + line + ") '")) + " ET");
        using (var parser = new P.DocumentParser("demo", "demo"))
        {
            parser.OCRMode = P.OCRMode.Disabled;
            parser.AddTemplate(template);
            Assert.Throws<P.ParserException>(() => parse(parser, new MemoryStream(pdf)));
            return Enumerable.Range(0, 20).Select(attempt => parse(parser, new MemoryStream(pdf))).ToList();
        }
    }

    [Fact]
    public void FieldOnTheLastLineKeepsItsLastCharacter()
    {
        var attempts = Parse(Invoices(Field("total", P.TemplateFieldType.regex, "TOTAL ([0-9.]+)")), new[] { "INVOICE No. 1001", "TOTAL 45.50" }, (parser, pdf) => parser.ParseDocument(pdf));
        Assert.Contains("45.50", attempts.Select(results => ((P.ResultField)results[0].Objects.Single()).Value));
    }

    [Fact]
    public void DirectionKeyWithACharacterClassParses()
    {
        P.Template template = Invoices(Field("customer", P.TemplateFieldType.direction, "INVOICE No. [0-9]+"), Field("total", P.TemplateFieldType.regex, "TOTAL ([0-9.]+)"));
        var attempts = Parse(template, new[] { "INVOICE No. 1001", "ACME Inc.", "TOTAL 45.50", "Thank you" }, (parser, pdf) => parser.ParseDocument(pdf));
        Assert.Contains("ACME Inc.|45.50", attempts.Select(results => string.Join("|", results[0].Objects.Select(field => ((P.ResultField)field).Value))));
    }

    [Fact]
    public void SeveralDocumentsExportAsXmlUnderRoot()
    {
        P.Template template = Invoices(Field("customer", P.TemplateFieldType.direction, "INVOICE No. [0-9]+"));
        template.DocumentStart = "INVOICE No\\.";
        string[] lines = { "INVOICE No. 1", "Customer A", "INVOICE No. 2", "Customer B", "INVOICE No. 3", "Customer C", "End" };
        var xml = new XmlDocument();
        xml.LoadXml(Parse(template, lines, (parser, pdf) => parser.ParseDocument(pdf, P.OutputFormat.XML))[0]);
        Assert.Equal(3, xml.SelectNodes("/root/template[Objects/Name='customer']").Count);
    }

    [Fact]
    public void CsvExtractionEndsRowsAsTheSameColumnCountModeDoes()
    {
        using (var extractor = new ByteScout::CsvExtractor { OcrMode = ByteScout::Bytescout.PDFExtractor.OCRMode.Off, CsvSeparator = "," })
        {
            extractor.Load(new MemoryStream(TextExtractionTests.Pdf("BT /F1 12 Tf 14 TL 72 700 Td (Item Price) ' (Pen 2.50) ' ET")));
            string csv = extractor.ExtractText();
            extractor.SameColumnCount = true;
            Assert.Equal(extractor.ExtractText(), csv);
        }
    }
}
