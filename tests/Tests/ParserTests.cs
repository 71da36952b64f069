extern alias ByteScout;
using System.Collections.Generic;
using System.IO;
using Xunit;
using P = ByteScout::ByteScout.DocumentParser;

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
}
