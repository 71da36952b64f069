extern alias ByteScout;
extern alias TemplateEditor;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.PDFViewer;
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

        // DefaultConfig is static, so each test sets a fresh one before building a form, keeping
        // settings from carrying over between tests.
        TemplateEditor::Program.DefaultConfig = new TemplateEditor::TemplateEditor.Config();
        using (var form = new TemplateEditor::MainForm(file, null))
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // These private methods are called by name, so renaming them breaks this test only at
            // run time. The file must be opened before anything is serialized.
            typeof(TemplateEditor::MainForm).GetMethod("OpenStartupDocument", flags).Invoke(form, null);
            // The template is saved as YAML from a JSON file, so the check covers the editor's
            // model rather than a copy of the file text.
            string saved = (string)typeof(TemplateEditor::MainForm).GetMethod("SerializeTemplate", flags).Invoke(form, new object[] { P.OutputFormat.YAML });
            P.Template reloaded = P.Template.LoadFromString(saved)[0];
            Assert.Equal("Invoice ACME", reloaded.TemplateName);
            Assert.Equal("TOTAL {{Number}}", reloaded.Objects[0].FieldProperties.Expression);
        }
    }

    // The editor shows its embedded sample document in the viewer as one Letter page.
    [Fact]
    public void EditorViewerOpensTheSampleDocument()
    {
        TemplateEditor::Program.DefaultConfig = new TemplateEditor::TemplateEditor.Config();
        using (var form = new TemplateEditor::MainForm(null, null))
        {
            // Show and DoEvents run the form's pending window messages before the viewer is read.
            form.Show();
            Application.DoEvents();
            var viewer = (PDFViewerControl)Field(form, "pdfViewer");
            Assert.Equal(1, viewer.PageCount);
            Assert.Equal(new SizeF(612, 792), viewer.GetPageRectangle());
        }
    }

    // A click on a field's rectangle in the viewer selects that field in the editor's object list.
    [Fact]
    public void ClickOnARectangleSelectsItsObject()
    {
        var template = new P.Template { TemplateName = "Clicks" };
        template.Objects.Add(new P.TemplateObject { Name = "small", ObjectType = P.TemplateObjectType.field, FieldProperties = new P.TemplateFieldProperties { PageIndex = 0, Rectangle = new float[] { 500, 700, 20, 20 } } });
        template.Objects.Add(new P.TemplateObject { Name = "page", ObjectType = P.TemplateObjectType.field, FieldProperties = new P.TemplateFieldProperties { PageIndex = 0, Rectangle = new float[] { 0, 0, 612, 792 } } });
        string file = Path.Combine(Path.GetTempPath(), "editor-test-clicks.json");
        File.WriteAllText(file, P.Template.SaveToString(template, P.OutputFormat.JSON));

        TemplateEditor::Program.DefaultConfig = new TemplateEditor::TemplateEditor.Config();
        using (var form = new TemplateEditor::MainForm(file, null))
        {
            form.Show();
            Application.DoEvents();
            var list = (ListBox)Field(form, "objectListBox");
            var viewer = (PDFViewerControl)Field(form, "pdfViewer");
            // Index 0 is "small", so the assert can only pass if the click moved the selection to
            // "page".
            list.SelectedIndex = 0;
            var click = new MouseEventArgs(MouseButtons.Left, 1, viewer.ClientSize.Width / 2, 100, 0);
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // OnMouseDown and OnMouseUp are protected on Control, so they are called by
            // reflection. Both are sent, making a full click.
            typeof(Control).GetMethod("OnMouseDown", flags).Invoke(viewer, new object[] { click });
            typeof(Control).GetMethod("OnMouseUp", flags).Invoke(viewer, new object[] { click });
            Assert.Equal("page", ((P.TemplateObject)list.SelectedItem).Name);
        }
    }

    private static object Field(object form, string name)
    {
        // This reads a private field by name, so a rename fails only when the test runs.
        return typeof(TemplateEditor::MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }
}
