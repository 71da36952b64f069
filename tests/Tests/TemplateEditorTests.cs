extern alias ByteScout;
extern alias TemplateEditor;
using System.IO;
using System.Reflection;
using Xunit;
using P = ByteScout::ByteScout.DocumentParser;

// The template editor's job: open a template file, keep it as the model it edits, and save it again.
public class TemplateEditorTests
{
    [Fact]
    public void EditorOpensATemplateFileAndSavesTheSameTemplate()
    {
        var template = new P.Template { TemplateName = "Invoice ACME" };
        template.DetectionRules.Keywords.Add("ACME");
        template.Objects.Add(new P.TemplateObject { Name = "total", ObjectType = P.TemplateObjectType.field, FieldProperties = new P.TemplateFieldProperties { Expression = "TOTAL {{Number}}" } });
        string file = Path.Combine(Path.GetTempPath(), "editor-test-template.json");
        File.WriteAllText(file, P.Template.SaveToString(template, P.OutputFormat.JSON));

        TemplateEditor::Program.DefaultConfig = new TemplateEditor::TemplateEditor.Config();
        using (var form = new TemplateEditor::MainForm(file, null))
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(TemplateEditor::MainForm).GetMethod("OpenStartupDocument", flags).Invoke(form, null);
            string saved = (string)typeof(TemplateEditor::MainForm).GetMethod("SerializeTemplate", flags).Invoke(form, new object[] { P.OutputFormat.YAML });
            P.Template reloaded = P.Template.LoadFromString(saved)[0];
            Assert.Equal("Invoice ACME", reloaded.TemplateName);
            Assert.Equal("TOTAL {{Number}}", reloaded.Objects[0].FieldProperties.Expression);
        }
    }
}
