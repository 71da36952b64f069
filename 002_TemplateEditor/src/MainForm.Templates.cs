/*
 * Loads input documents and template files into the editor, saves the template, and fills the
 * detail panel for the selected template object. Opening a document or template clears the viewer
 * selection, records the file's folder in Program.DefaultConfig, and puts the path at the front of
 * a recent list capped at 16 entries before refreshing the title and selections. ShowObjectDetails
 * stores the shown TemplateObject in each detail control's Tag and detaches the change handlers
 * while it fills the controls; the handlers later read the object back from Tag, write the edit
 * into it and set IsDirty. Static helpers convert between RectangleF, the four-float [left, top,
 * width, height] arrays of fields, and the Start/End/Left/Right bounds of tables.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ByteScout.DocumentParser;

internal partial class MainForm : System.Windows.Forms.Form
{
    /// <summary>
    /// With silent set, a missing file returns with no message, and nothing is reset, so the
    /// document already in the viewer stays loaded.
    /// </summary>
    private void OpenDocument(string path, bool silent = false)
    {
        if (!File.Exists(path))
        {
            if (silent == false)
                MessageBox.Show($@"File ""{path}"" not found.", Application.ProductName);
            return;
        }

        // Normalizing first means DocumentPath, the viewer and the recent list get an absolute
        // path even when a relative one was passed.
        path = Path.GetFullPath(path);
        // PageData caches page structures by page index for the current document (see
        // SelectPageStructure), so it has to be emptied before a different file replaces it.
        PageData.Clear();
        pdfViewer.ClearSelection();
        pdfViewer.InputFile = path;
        DocumentPath = path;
        Program.DefaultConfig.RecentDocumentOpenFolder = Path.GetDirectoryName(path);

        // Matching entries are removed, the new path goes to index 0, and the list is cut back to
        // 16; for example, 16 entries with no match become 17 after the insert, and
        // RemoveRange(16, 1) drops the oldest.
        PendingFilePaths.RemoveAll(IsSavedTemplateName);
        PendingFilePaths.Insert(0, DocumentPath);
        if (PendingFilePaths.Count > 16)
            PendingFilePaths.RemoveRange(16, PendingFilePaths.Count - 16);
        UpdateTitle();
        RefreshSelections();
    }

    /// <summary>
    /// Clearing TemplatePath means a later SaveTemplate call with a null path opens the Save As
    /// dialog; the document loaded in the viewer is left as it is.
    /// </summary>
    private void NewTemplate()
    {
        pdfViewer.ClearSelection();
        objectListBox.Items.Clear();
        template = new Template() { TemplateName = "Template 1" };
        IsDirty = false;
        HasChanges = false;
        TemplatePath = null;
        UpdateTitle();
        RefreshTemplateName();
        RefreshObjectList();
        ShowObjectDetails(null);
    }

    private void OpenTemplate(string path, bool silent = false)
    {
        if (File.Exists(path) == false)
        {
            if (silent == false)
                MessageBox.Show($@"File ""{path}"" not found.", Application.ProductName);
            return;
        }
        // TemplatePath and the recent folder are set before the file is read, so if reading or
        // parsing throws, TemplatePath already names the new file while the previous template
        // object stays loaded.
        path = Path.GetFullPath(path);
        TemplatePath = path;
        Program.DefaultConfig.RecentTemplateOpenFolder = Path.GetDirectoryName(path);

        // Same recent-list rule as for documents: matches removed, newest first, at most 16
        // entries.
        ExcludedFilePaths.RemoveAll(IsSavedFilePath);
        ExcludedFilePaths.Insert(0, TemplatePath);
        if (ExcludedFilePaths.Count > 16)
            ExcludedFilePaths.RemoveRange(16, ExcludedFilePaths.Count - 16);

        pdfViewer.ClearSelection();

        try
        {
            // Any exception from reading or parsing is caught below and shown, or dropped without
            // a message when silent is set.
            var file = System.IO.File.ReadAllText(path);
            template = ParseTemplate(file, Path.GetFileName(path));
            TemplatePath = path;
            IsDirty = false;
            HasChanges = false;
            UpdateTitle();
            RefreshSelections();
            RefreshTemplateName();
            RefreshObjectList();
            ShowObjectDetails(null);
        }
        catch (Exception ex)
        {
            if (silent == false)
                MessageBox.Show($@"Error :{ex.Message}", Application.ProductName);
        }
    }

    private Template ParseTemplate(string template, string displayName)
    {
        // Only the first template in what Template.LoadFromString returns is used.
        var response = Template.LoadFromString(template);
        return response[0];
    }

    private DialogResult ConfirmDiscardChanges()
    {
        // When HasChanges is already set the method answers Yes without asking; otherwise it
        // prompts, naming the file without its extension or "New template", and a Yes answer sets
        // HasChanges before Yes, No or Cancel is returned.
        if (HasChanges)
            return DialogResult.Yes;
        var name = TemplatePath != null ? Path.GetFileNameWithoutExtension(TemplatePath) : "New template";
        var result = MessageBox.Show($@"Save changes to ""{name}""?", this.ProductName, MessageBoxButtons.YesNoCancel);
        if (result == DialogResult.Yes)
            HasChanges = true;

        return result;
    }

    private void SaveTemplate(string path, bool saveAs = false)
    {
        // A null path or saveAs opens the dialog; cancelling it returns with nothing written and
        // TemplatePath unchanged.
        if (path == null || saveAs)
        {
            var d = new SaveFileDialog
            {
                Title = "Save a SCU template to an XML or YAML file.",
                Filter = "XML template files (*.xml)|*.xml|YAML template files (*.yaml)|*.yaml",
                DefaultExt = ".xml",
                FileName = path != null ? Path.GetFileName(path) : "",
                OverwritePrompt = true,
                InitialDirectory = Program.DefaultConfig.RecentTemplateSaveFolder
            };

            if (d.ShowDialog() == DialogResult.OK)
            {
                path = d.FileName;
                Program.DefaultConfig.RecentTemplateSaveFolder = Path.GetDirectoryName(path);
            }
            else
                return;
        }
        // Only a ".yaml" extension, compared after ToLower, selects YAML; any other extension gets
        // OutputFormat.JSON.
        var format = Path.GetExtension(path)?.ToLower() == ".yaml" ? OutputFormat.YAML : OutputFormat.JSON;
        var s = SerializeTemplate(format);
        // File.Create truncates an existing file; the writer is flushed before the stream is
        // disposed so the text reaches disk, and WriteLine adds a trailing line break.
        using (var filestream = File.Create(path))
        {
            var sw = new StreamWriter(filestream, Encoding.UTF8);
            sw.WriteLine(s);
            sw.Flush();
        }
        // These are reached only after the write succeeds, so an exception from File.Create leaves
        // IsDirty and TemplatePath as they were.
        TemplatePath = path;
        IsDirty = false;
        UpdateTitle();
    }

    private string SerializeTemplate(OutputFormat format = OutputFormat.YAML)
    {
        // SaveTemplate always passes a format, so the YAML default applies only to callers that
        // omit it.
        return Template.SaveToString(template, format);
    }

    static RectangleF ToRectangle(float[] array)
    {
        // A null array gives RectangleF.Empty; an array with fewer than four elements throws on
        // indexing.
        if (array == null)
            return RectangleF.Empty;
        return new RectangleF(array[0], array[1], array[2], array[3]);
    }

    static float[] ToArray(RectangleF rectangle)
    {
        // For RectangleF, Left and Top equal X and Y, so ToRectangle(ToArray(r)) returns r.
        return new float[] { rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height };
    }

    /// <summary>
    /// Overwrites the four slots of the existing array, so every holder of that array sees the new
    /// bounds; the array needs at least four elements.
    /// </summary>
    static void WriteRectangle(float[] array, RectangleF rectangle)
    {
        (array[0], array[1], array[2], array[3]) = (rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    static bool HasTableBounds(TemplateObject t)
    {
        var tr = t.TableProperties;
        // True only when both bounds exist, neither Y nor Left/Right is NaN, neither page index is
        // -1, and both bounds are on the same page; ShowObjectDetails uses this to choose between
        // "Table row" and "Dynamic table".
        return tr != null && tr.Start != null && tr.End != null && float.IsNaN(tr.Start.Y) == false && tr.Start.PageIndex != -1 && float.IsNaN(tr.End.Y) == false &&
               tr.End.PageIndex != -1 && tr.Start.PageIndex == tr.End.PageIndex && float.IsNaN(tr.Left) == false && float.IsNaN(tr.Right) == false;
    }

    /// <summary>
    /// Geometry of the selected <see cref="TemplateObject"/>.
    /// </summary>
    static RectangleF GetObjectBounds(TemplateObject t)
    {
        // For a table, Left 10, Right 110, Start.Y 20 and End.Y 70 give (10, 20, 100, 50); a
        // non-field object whose TableProperties, Start or End is null throws here.
        return t.ObjectType == TemplateObjectType.field
            ? ToRectangle(t.FieldProperties.Rectangle)
            : new RectangleF(t.TableProperties.Left, t.TableProperties.Start.Y, t.TableProperties.Right - t.TableProperties.Left, t.TableProperties.End.Y - t.TableProperties.Start.Y);
    }

    static void SetObjectBounds(TemplateObject t, RectangleF rectangle, int page)
    {
        // Fields get a new array; tables have missing bounds created, then top goes to Start.Y and
        // bottom to End.Y on the same page, so (10, 20, 100, 50) on page 2 becomes Start.Y 20,
        // End.Y 70, Left 10, Right 110, both PageIndex 2, which GetObjectBounds turns back into
        // the same rectangle.
        if (t.ObjectType == TemplateObjectType.field)
        {
            t.FieldProperties.Rectangle = ToArray(rectangle);
            return;
        }

        var tableRow = t.TableProperties;
        if (tableRow.Start == null)
            tableRow.Start = new TemplateTableBoundProperty();
        (tableRow.Start.Y, tableRow.Start.PageIndex) = (rectangle.Top, page);
        if (tableRow.End == null)
            tableRow.End = new TemplateTableBoundProperty();
        (tableRow.End.Y, tableRow.End.PageIndex) = (rectangle.Bottom, page);
        (tableRow.Left, tableRow.Right) = (rectangle.Left, rectangle.Right);
    }

    static string FormatRectangle(RectangleF? rectangle)
    {
        // A null rectangle formats as the default rectangle; "0.0###" with the invariant culture
        // always prints a period and one to four decimals, e.g. 3 gives "3.0" and 1.234567 gives
        // "1.2346".
        var r = rectangle.GetValueOrDefault();
        return $@"{r.Left.ToString("0.0###", CultureInfo.InvariantCulture)},{r.Top.ToString("0.0###", CultureInfo.InvariantCulture)},{r.Width.ToString("0.0###", CultureInfo.InvariantCulture)},{r.Height.ToString("0.0###", CultureInfo.InvariantCulture)}";
    }

    private void RefreshTemplateName()
    {
        // The handler is detached while Text is set so that loading a name does not mark the
        // template dirty.
        TitleBox.TextChanged -= TemplateNameChanged;
        TitleBox.Text = template.TemplateName;
        TitleBox.TextChanged += TemplateNameChanged;
    }

    private void TemplateNameChanged(object sender, EventArgs e)
    {
        // Each change to TitleBox is copied straight into the template and marks it dirty.
        template.TemplateName = TitleBox.Text;
        IsDirty = true;
    }

    private void InsertSelectedText(object sender, EventArgs e)
    {
        using (var form = new MacroPickerForm())
        {
            if (form.ShowDialog() == DialogResult.OK)
                InputBox.SelectedText = $"[[{form.SelectedMacro}]]";
        }
        InputBox.Focus();
    }

    private void OnPreviewClick(object sender, EventArgs e)
    {
        CycleFieldExpression();
    }

    private void SelectPageStructure(object sender, EventArgs e)
    {
        if (DocumentPath == null)
        {
            MessageBox.Show($@"Input file is not loaded. Load input file using ""File"" -> ""Open"" menu command or ""Input file"" toolbar button.", this.ProductName);
            return;
        }

        // The structure for the current page comes from the PageData cache, or else from
        // Helpers.GetPageStructure, whose result is then cached; the OCR language is "eng" unless
        // the template options give a non-empty one.
        var pageIndex = pdfViewer.CurrentPageIndex;
        string[][] pageStructure = null;
        if (PageData.ContainsKey(pageIndex))
        {
            pageStructure = PageData[pageIndex];
        }
        else
        {
            this.Cursor = Cursors.WaitCursor;
            this.UseWaitCursor = true;
            var ocrLanguage = "eng";
            if (this.template.Options != null && !string.IsNullOrEmpty(this.template.Options.OcrLanguage))
                ocrLanguage = this.template.Options.OcrLanguage;
            try
            {
                // If this throws, the message is shown, nothing is cached and pageStructure stays
                // null, so the method returns below and the next call tries again.
                pageStructure = Helpers.GetPageStructure(DocumentPath, pageIndex, null, ocrLanguage, StatusMessage);
                PageData[pageIndex] = pageStructure;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName);
            }
            finally
            {
                // Runs on success and on failure, so the wait cursor never stays on.
                this.Cursor = Cursors.Default;
                this.UseWaitCursor = false;
            }
        }

        if (pageStructure == null)
            return;

        // PathBox.Tag holds the object that ShowObjectDetails last displayed; PathBox is only
        // visible for structure fields.
        var o = (TemplateObject)PathBox.Tag;
        using (var form = new StructureSelectorForm(pageStructure, o.FieldProperties.StructureCoordinates))
        {
            if (form.ShowDialog() == DialogResult.OK)
            {
                o.FieldProperties.StructureCoordinates = form.SelectedCoordinates;
                // Coordinates are shown one-based: X 0, Y 2 appears as "R1C3".
                PathBox.Text = $@"R{form.SelectedCoordinates.X + 1}C{form.SelectedCoordinates.Y + 1}";
            }
        }
    }

    private void RefreshObjectList()
    {
        // The old selected index is kept only while it is still in range; index 5 with three
        // rebuilt items leaves nothing selected after Clear.
        var index = objectListBox.SelectedIndex;
        objectListBox.BeginUpdate();
        try
        {
            objectListBox.Items.Clear();
            if (template?.Objects != null)
                foreach (var o in template.Objects)
                    objectListBox.Items.Add(o);

            if (index != -1 && index < objectListBox.Items.Count)
                objectListBox.SelectedIndex = index;
        }
        finally
        {
            // EndUpdate in finally keeps the list from staying frozen if adding items throws.
            objectListBox.EndUpdate();
        }
    }

    private void ShowObjectDetails(TemplateObject o)
    {
        // Every handler is detached before the controls are filled, so setting Text, Checked or
        // SelectedIndex below does not write back into the object or mark it dirty.
        FilterBox.TextChanged -= ObjectNameChanged;
        FilterBox.Validating -= ValidateObjectName;
        DescriptionBox.Validating -= ValidatePageIndex;
        DescriptionBox.Validated -= ApplyPageIndex;
        InputBox.TextChanged -= ExpressionChanged;
        PrimaryComboBox.SelectedIndexChanged -= DataTypeChanged;
        dateFormatComboBox.SelectedIndexChanged -= DateFormatChanged;
        dateFormatComboBox.TextChanged -= DateFormatTextChanged;
        TertiaryComboBox.SelectedIndexChanged -= RowMergingChanged;
        regexCheckBox.CheckedChanged -= RegexChanged;
        tableJsonBox.Validating -= ValidateTableJson;

        (FilterBox.Tag, DescriptionBox.Tag, InputBox.Tag, regexCheckBox.Tag, PrimaryComboBox.Tag, dateFormatComboBox.Tag, TertiaryComboBox.Tag, PathBox.Tag, tableJsonBox.Tag) = (o, o, o, o, o, o, o, o, o);

        MainLayout.SuspendLayout();

        // The thumbnail panel is hidden on every call, whatever kind of object is shown.
        ThumbnailPanel.Visible = false;
        if (o != null)
        {
            MainLayout.Visible = true;
            FilterBox.Text = o.Name;
            if (o.ObjectType == TemplateObjectType.field)
            {
                // Fields branch on FieldType into rectangle, macros and structure, with every
                // other type sharing the last branch; each branch sets which labels, boxes and
                // buttons are visible.
                var field = new TemplateFieldFilter { FieldProperties = o.FieldProperties };
                FieldLabelTwelve.Visible = false;
                TertiaryComboBox.Visible = false;
                EditorPanel.Visible = false;
                if (field.FieldProperties.FieldType == TemplateFieldType.rectangle)
                {
                    // A null rectangle is shown as zeros; the fallback array is only for display
                    // and is not stored on the field.
                    var r = field.FieldProperties.Rectangle ?? new float[4];
                    ValueBox.Text = $@"Coordinates: {FormatRectangle(ToRectangle(r))}";
                    FieldLabelNine.Visible = true;
                    DescriptionBox.Visible = true;
                    // The page index is stored zero-based and shown one-based, so 0 appears as
                    // "1".
                    DescriptionBox.Text = (field.FieldProperties.PageIndex + 1).ToString(CultureInfo.InvariantCulture);
                    expressionLabel.Visible = true;
                    PreviewPanel.Visible = true;
                    expressionLabel.Text = "Regular expression:";
                    InputBox.Text = field.FieldProperties.Expression;
                    ActionButtonOne.Enabled = true;
                    ActionButtonTwo.Enabled = true;
                    regexCheckBox.Enabled = true;
                    regexCheckBox.Checked = field.FieldProperties.Regex;
                    FieldLabelTen.Visible = false;
                    PathBox.Visible = false;
                    FieldLabelFive.Visible = true;
                    PrimaryComboBox.Visible = true;
                    // When no item matches, FindIndex returns -1, and setting SelectedIndex to -1
                    // leaves the combo box with no selection.
                    PrimaryComboBox.SelectedIndex = FirstComboItems.FindIndex(field.MatchesDataTypeOrFallback);
                    if (field.FieldProperties.DataType == "DateTime")
                    {
                        dateFormatLabel.Visible = true;
                        dateFormatComboBox.Visible = true;
                        var index = SecondComboItems.FindIndex(field.MatchesDateFormat);
                        // A recognized date format shows the first element of its list entry;
                        // otherwise the raw DateFormat string is shown as typed text.
                        dateFormatComboBox.Text = index != -1 ? SecondComboItems[index][0] : field.FieldProperties.DateFormat;
                    }
                    else
                    {
                        dateFormatLabel.Visible = false;
                        dateFormatComboBox.Visible = false;
                    }
                }
                else if (field.FieldProperties.FieldType == TemplateFieldType.macros)
                {
                    ValueBox.Text = "Dynamic area";
                    FieldLabelNine.Visible = false;
                    DescriptionBox.Visible = false;
                    expressionLabel.Visible = true;
                    PreviewPanel.Visible = true;
                    expressionLabel.Text = "Column header:";
                    InputBox.Text = field.FieldProperties.Expression;
                    ActionButtonOne.Enabled = false;
                    ActionButtonTwo.Enabled = false;
                    regexCheckBox.Enabled = false;
                    // Clearing the check box only changes the display, since RegexChanged is
                    // detached here and the field's Regex value is left alone.
                    regexCheckBox.Checked = false;
                    FieldLabelTen.Visible = false;
                    PathBox.Visible = false;
                    FieldLabelFive.Visible = false;
                    PrimaryComboBox.Visible = false;
                    dateFormatLabel.Visible = false;
                    dateFormatComboBox.Visible = false;
                }
                else if (field.FieldProperties.FieldType == TemplateFieldType.structure)
                {
                    ValueBox.Text = "Row for each page";
                    FieldLabelNine.Visible = true;
                    DescriptionBox.Visible = true;
                    DescriptionBox.Text = (field.FieldProperties.PageIndex + 1).ToString(CultureInfo.InvariantCulture);
                    expressionLabel.Visible = false;
                    PreviewPanel.Visible = false;
                    FieldLabelTen.Visible = true;
                    PathBox.Visible = true;
                    // PathBox text is set only when coordinates exist; with null coordinates the
                    // box keeps whatever text it held before.
                    if (field.FieldProperties.StructureCoordinates != null)
                        PathBox.Text = $@"R{field.FieldProperties.StructureCoordinates.X + 1}C{field.FieldProperties.StructureCoordinates.Y + 1}";
                    FieldLabelFive.Visible = true;
                    PrimaryComboBox.Visible = true;
                    PrimaryComboBox.SelectedIndex = FirstComboItems.FindIndex(field.MatchesDataTypeOrDefault);
                    dateFormatLabel.Visible = false;
                    dateFormatComboBox.Visible = false;
                }
                else
                {
                    ValueBox.Text = "Row for each page";
                    FieldLabelNine.Visible = false;
                    DescriptionBox.Visible = false;
                    expressionLabel.Visible = true;
                    PreviewPanel.Visible = true;
                    expressionLabel.Text = "Regular expression:";
                    InputBox.Text = field.FieldProperties.Expression;
                    ActionButtonOne.Enabled = true;
                    ActionButtonTwo.Enabled = true;
                    regexCheckBox.Enabled = true;
                    regexCheckBox.Checked = field.FieldProperties.Regex;
                    FieldLabelTen.Visible = false;
                    PathBox.Visible = false;
                    FieldLabelFive.Visible = true;
                    PrimaryComboBox.Visible = true;
                    PrimaryComboBox.SelectedIndex = FirstComboItems.FindIndex(field.MatchesDataTypeOrAlternate);
                    if (field.FieldProperties.DataType == "DateTime")
                    {
                        dateFormatLabel.Visible = true;
                        dateFormatComboBox.Visible = true;
                        var index = SecondComboItems.FindIndex(field.MatchesDateFormatValue);
                        dateFormatComboBox.Text = index != -1 ? SecondComboItems[index][0] : field.FieldProperties.DateFormat;
                    }
                    else
                    {
                        dateFormatLabel.Visible = false;
                        dateFormatComboBox.Visible = false;
                    }
                }
            }
            else
            {
                // Tables with complete bounds show the row-merging combo box, and tables without
                // them show a JSON editor instead of page and merge controls.
                var table = new TemplateTableFilter { TableProperties = o.TableProperties };
                expressionLabel.Visible = false;
                PreviewPanel.Visible = false;
                FieldLabelFive.Visible = false;
                PrimaryComboBox.Visible = false;
                dateFormatLabel.Visible = false;
                dateFormatComboBox.Visible = false;
                FieldLabelTen.Visible = false;
                PathBox.Visible = false;
                if (HasTableBounds(o))
                {
                    ValueBox.Text = "Table row";
                    FieldLabelNine.Visible = true;
                    DescriptionBox.Visible = true;
                    DescriptionBox.Text = (table.TableProperties.Start.PageIndex + 1).ToString(CultureInfo.InvariantCulture);
                    FieldLabelTwelve.Visible = true;
                    TertiaryComboBox.Visible = true;
                    TertiaryComboBox.SelectedIndex = ThirdComboItems.FindIndex(table.MatchesRowMergingRule);
                    EditorPanel.Visible = false;
                }
                else
                {
                    ValueBox.Text = "Dynamic table";
                    FieldLabelNine.Visible = false;
                    DescriptionBox.Visible = false;
                    FieldLabelTwelve.Visible = false;
                    TertiaryComboBox.Visible = false;
                    EditorPanel.Visible = true;
                    // The JSON text is the serialized TableProperties; ValidateTableJson is
                    // attached only after this, so filling the box does not trigger it.
                    tableJsonBox.Text = Helpers.SerializeToJSON(table.TableProperties);
                }
            }
        }
        else
        {
            MainLayout.Visible = false;
        }

        // Layout resumes once all visibility changes are made, so the panel is laid out only once.
        MainLayout.ResumeLayout();

        // Because each handler was removed first, attaching it here does not add a second copy
        // when ShowObjectDetails runs again.
        FilterBox.TextChanged += ObjectNameChanged;
        FilterBox.Validating += ValidateObjectName;
        DescriptionBox.Validating += ValidatePageIndex;
        DescriptionBox.Validated += ApplyPageIndex;
        InputBox.TextChanged += ExpressionChanged;
        PrimaryComboBox.SelectedIndexChanged += DataTypeChanged;
        dateFormatComboBox.SelectedIndexChanged += DateFormatChanged;
        dateFormatComboBox.TextChanged += DateFormatTextChanged;
        TertiaryComboBox.SelectedIndexChanged += RowMergingChanged;
        regexCheckBox.CheckedChanged += RegexChanged;
        tableJsonBox.Validating += ValidateTableJson;
    }

    private void ObjectNameChanged(object sender, EventArgs e)
    {
        ((TemplateObject)FilterBox.Tag).Name = FilterBox.Text;
        // Each keystroke in FilterBox renames the object held in its Tag and marks the template
        // dirty.
        IsDirty = true;
    }

    private void ValidateObjectName(object sender, CancelEventArgs e)
    {
        var o = (TemplateObject)FilterBox.Tag;
        // Checks run only when the user has edited the text; an empty or whitespace name, or one
        // that IsNameUnique rejects, sets Cancel, which keeps focus on FilterBox until the name is
        // changed.
        if (FilterBox.Modified)
        {
            if (string.IsNullOrWhiteSpace(FilterBox.Text))
            {
                e.Cancel = true;
                MessageBox.Show("Object name is empty.", "Error");
                return;
            }

            if (IsNameUnique(o, FilterBox.Text) == false)
            {
                e.Cancel = true;
                MessageBox.Show("Object name mismatch.", "Error");
            }
        }
    }
}
