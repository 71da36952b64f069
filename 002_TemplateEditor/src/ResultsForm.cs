/*
 * Shows the results of running a template against document text. On load it disables the output
 * boxes and OK, then runs Helpers.TestTemplate on a background worker. When the worker finishes,
 * the handler fills a panel with generated grids, fills the JSON, YAML, CSV and XML exports, and
 * shows the debug and warning text. The find box highlights matches in the debug text box. The
 * split buttons copy the document text or title in plain, escaped, Base64 or quoted form, and the
 * save button writes one export box to a file.
 */
using ByteScout.DocumentParser;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

internal partial class ResultsForm : Form
{
    /// <summary>
    /// Read inside the background work for StatusMessage and in the constructor for AppFont.
    /// </summary>
    private MainForm mainForm;
    private readonly string documentText;
    private readonly string title;
    private readonly string templateText;


    internal string DocumentText => documentText;

    internal string Title => title;

    internal string TemplateText => templateText;

    /// <summary>
    /// The background worker is created before InitializeComponent, so the designer code never
    /// builds it. Dispose therefore has to release it separately from the components container.
    /// </summary>
    internal ResultsForm(MainForm mainForm, string documentText, string title, string templateText)
    {
        this.mainForm = mainForm;
        this.documentText = documentText;
        this.title = title;
        this.templateText = templateText;
        backgroundWorker = new BackgroundWorker();
        backgroundWorker.DoWork += OnBackgroundWorkerDoWork;
        backgroundWorker.RunWorkerCompleted += OnBackgroundWorkerRunWorkerCompleted;

        InitializeComponent();
        // A null AppFont keeps the designer's Consolas 9pt on all eight text boxes; otherwise
        // every one of them switches to the shared font.
        if (mainForm.AppFont != null)
        {
            txtBoxFields.Font = mainForm.AppFont;
            txtBoxResults.Font = mainForm.AppFont;
            tbJSON.Font = mainForm.AppFont;
            tbCSV.Font = mainForm.AppFont;
            tbYml.Font = mainForm.AppFont;
            tbXML.Font = mainForm.AppFont;
            tbFields.Font = mainForm.AppFont;
            tbTables.Font = mainForm.AppFont;
        }

        // Only the tables tool strip gets this renderer; tsFields keeps its designer renderer.
        tsTables.Renderer = new FilledToolStripRenderer();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            backgroundWorker.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The outputs and OK stay disabled until OnBackgroundWorkerRunWorkerCompleted turns them back
    /// on. DoEvents lets the wait cursor and the disabled state paint before the worker starts.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        UseWaitCursor = true;
        tbJSON.Enabled = false;
        tbYml.Enabled = false;
        tbXML.Enabled = false;
        tbCSV.Enabled = false;
        btnOk.Enabled = false;
        Application.DoEvents();

        backgroundWorker.RunWorkerAsync(new Tuple<string, string>(DocumentText, TemplateText));
        base.OnLoad(e);
    }

    /// <summary>
    /// Runs off the UI thread. It reads DocumentText, TemplateText and mainForm directly, not the
    /// tuple passed to RunWorkerAsync. It always sets e.Result to a three-element array: the
    /// results (null on failure), the debug text, and either the warnings or an error message.
    /// </summary>
    private void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
    {
        StringBuilder sb = new StringBuilder();
        string debugText = null;
        try
        {
            ParsingResult[] res = 
                Helpers.TestTemplate(DocumentText, TemplateText, mainForm.StatusMessage, null, out debugText, out string warnings);
            // Empty or null warnings leave sb empty, so slot 2 becomes an empty string. An empty
            // slot 2 later means the Warnings tab title gets no suffix.
            if (!string.IsNullOrEmpty(warnings))
                sb.AppendLine(warnings);
            e.Result = new object[] { res, debugText, sb.ToString() };
        }
        catch (Exception ex)
        {
            // A regex timeout wrapped as the inner exception is reported as
            // Strings.RegexMatchTimeout followed by the offending pattern. Any other exception
            // reports only its own Message. debugText keeps whatever value it held when the
            // exception arrived here.
            if (ex.InnerException is System.Text.RegularExpressions.RegexMatchTimeoutException)
                e.Result = new object[] { null, debugText, Strings.RegexMatchTimeout + ((System.Text.RegularExpressions.RegexMatchTimeoutException)ex.InnerException).Pattern };
            else
                e.Result = new object[] { null, debugText, ex.Message };
        }
    }

    /// <summary>
    /// Unpacks the array from OnBackgroundWorkerDoWork by position: 0 holds the results, 1 the
    /// debug text, 2 the warnings or error. Changing the array order in one handler breaks the
    /// other.
    /// </summary>
    private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        ParsingResult[] r = ((object[])e.Result)[0] as ParsingResult[];
        if (r != null)
        {
            showInfoInTab(r);
            tbJSON.Text = DocumentParser.ExportResultsToJSON(r);
            tbYml.Text = DocumentParser.ExportResultsToYAML(r);
            tbCSV.Text = DocumentParser.ExportResultsToCSV(r, null);
            tbXML.Text = DocumentParser.ExportResultsToXML(r);
        }
        else
        {
            // On failure all four export boxes are blanked, and the grid panel gets only the red
            // error header.
            string err = "";
            showInfoInTab(null);
            tbJSON.Text = err;
            tbYml.Text = err;
            tbXML.Text = err;
            tbCSV.Text = err;
        }
        // These two boxes are filled whether or not parsing succeeded, so the copy buttons always
        // have source text.
        tbTables.Text = documentText;
        tbFields.Text = title;
        txtBoxFields.Text = ((object[])e.Result)[1] as string;
        txtBoxResults.Text = ((object[])e.Result)[2] as string;
        // For example, a warning string "Field X missing" makes the Warnings tab read its title
        // plus Strings.WithWarnings.
        if (txtBoxResults.Text?.Length > 0)
            tabPage9.Text += Strings.WithWarnings;
        tbJSON.Enabled = true;
        tbYml.Enabled = true;
        tbXML.Enabled = true;
        tbCSV.Enabled = true;
        btnOk.Enabled = true;
        UseWaitCursor = false;
        Application.DoEvents();
    }

    /// <summary>
    /// Lays out controls top to bottom in pnlResults. cy is the next free y coordinate; each header
    /// and grid is placed at cy, and cy then moves past it.
    /// </summary>
    private void showInfoInTab(ParsingResult[] parsingResults)
    {
        int cy = 0;
        // Places a label at y sized to its preferred size plus 4 px wide and 6 px high, and
        // returns its height. For example, a preferred 80x17 gives 84x23 bounds and returns 23;
        // callers add their own gap, 4 or 8.
        int addHdr(string text, int y, Color? color = null, Color? fore = null)
        {
            var lasPanelControl = new Label
            {
                Text = text,
                BackColor = color ?? Color.LightSlateGray,
                ForeColor = fore ?? Color.White,
                TextAlign = ContentAlignment.MiddleCenter,
            };
            void addCtrl(Control ctrl)
            {
                var s1 = ctrl.GetPreferredSize(new Size(0, 0));
                ctrl.Bounds = new Rectangle(0, y, s1.Width + 4, s1.Height + 6);
                pnlResults.Controls.Add(ctrl);
            }
            addCtrl(lasPanelControl);
            return lasPanelControl.Height;
        }
        void fill(ParsingResult r)
        {
            //fill fields
            var fields = r?.Fields;
            var tables = r?.Tables;
            // A result with no fields, or a null result, adds no Fields header and no grid.
            if (fields != null && fields.Length > 0)
            {
                cy += addHdr(Strings.Fields, cy) + 4;
                var dg = new DataGridView
                {
                    AutoSize = true,
                    BorderStyle = BorderStyle.None,
                    RowHeadersVisible = false,
                    ReadOnly = true,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    AllowUserToOrderColumns = false,
                    RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
                    ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                    AllowUserToResizeColumns = true,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                    ScrollBars = ScrollBars.None,
                };
                dg.Columns.Add(Strings.FieldName, Strings.FieldName);
                dg.Columns.Add(Strings.FieldValue, Strings.FieldValue);
                foreach (var f in fields)
                {
                    var value = Convert.ToString(f.Value, CultureInfo.InvariantCulture);
                    int j = dg.Rows.Add(f.Name, value);
                    // Null values become empty strings through Convert.ToString, so both null and
                    // empty values get a pink cell in the value column.
                    if (string.IsNullOrEmpty(value))
                    {
                        dg[1, j].Style.BackColor = System.Drawing.Color.Pink;
                    }
                }
                var s = dg.GetPreferredSize(new Size(0, 0));
                dg.Bounds = new Rectangle(0, cy, s.Width, s.Height);
                pnlResults.Controls.Add(dg);
                // Leaves an 8 px gap below each grid before the next header.
                cy = dg.Bounds.Bottom + 8;
            }
            //tables
            if (tables != null && tables.Length > 0)
            {
                foreach (var rt in tables)
                {
                    cy += addHdr(rt.Name, cy) + 4;
                    var dg = new DataGridView
                    {
                        AutoSize = true,
                        BorderStyle = BorderStyle.None,
                        RowHeadersVisible = false,
                        ReadOnly = true,
                        AllowUserToAddRows = false,
                        AllowUserToDeleteRows = false,
                        AllowUserToOrderColumns = false,
                        RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
                        ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                        AllowUserToResizeColumns = true,
                        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                        ScrollBars = ScrollBars.None,
                    };
                    // A table with no rows still gets its name header and an empty, column-less
                    // grid.
                    if (rt.Rows.Count > 0)
                    {
                        // Column 0 is a grey row-number column showing 1-based numbers, so row i
                        // is labelled i + 1.
                        dg.Columns.Add(Strings.RowHeader, "");
                        dg.Columns[0].DefaultCellStyle.BackColor = System.Drawing.SystemColors.ControlDark;

                        List<object> oneRow = new List<object>();
                        for (int i = 0; i < rt.Rows.Count; i++)
                        {
                            OrderedDictionary item = rt.Rows[i];
                            oneRow.Clear();

                            // Columns come only from the first row's keys, so the values of later
                            // rows are matched to columns by position, not by key.
                            if (i == 0)
                            {
                                foreach (string key in item.Keys)
                                {
                                    dg.Columns.Add(key, key);
                                }
                            }

                            oneRow.Add(i + 1);
                            // Each value in the row dictionary is cast to ResultTableCell; a value
                            // of another type throws an InvalidCastException here.
                            foreach (ResultTableCell cell in item.Values)
                                oneRow.Add(Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
                            dg.Rows.Add(oneRow.ToArray());
                        }
                    }
                    var s = dg.GetPreferredSize(new Size(0, 0));
                    dg.Bounds = new Rectangle(0, cy, s.Width, s.Height);
                    pnlResults.Controls.Add(dg);
                    cy = dg.Bounds.Bottom + 8;
                }
            }
        }
        pnlResults.SuspendLayout();
        try
        {
            // A null result array gets a single red error header. The finally block still resumes
            // panel layout.
            if (parsingResults == null)
            {
                addHdr(Strings.Error, cy, Color.IndianRed);
                return;
            }
            // The green header shows the largest Elapsed among all results. The extra 8 px
            // separates it from the first section.
            cy += addHdr(string.Format(Strings.Elapsed, parsingResults.Max(z => z.Elapsed)), cy, Color.ForestGreen) + 8;
            foreach (var r in parsingResults)
            {
                fill(r);
            }
        }
        finally
        {
            pnlResults.ResumeLayout();
        }
    }

    /// <summary>
    /// Keeps the find button disabled while the search box is empty.
    /// </summary>
    private void OnTxtFieldsTextChanged(object sender, EventArgs e)
    {
        btnClean.Enabled = txtFields.Text.Length > 0;
    }

    private void OnBtnCleanClick(object sender, EventArgs e)
    {
        int len = txtFields.Text.Length;
        if (len > 0)
        {
            txtBoxFields.Focus();
            // Passes the search text and the case and whole-word options to the highlight box,
            // which holds the debug text.
            txtBoxFields.SetSearchTextAndOptions(txtFields.Text, llcSensitive.Checked, llcWholeWords.Checked);
        }
    }

    /// <summary>
    /// Enter in the find box and F3 both trigger the find button. Returning true stops Enter from
    /// reaching AcceptButton, which is btnOk and would close the form. Ctrl+F moves focus to the
    /// find box and selects its text.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
        if ((keyData == Keys.Return && txtFields.Focused) || keyData == Keys.F3)
        {
            btnClean.PerformClick();
            return true;
        }
        if (keyData == (Keys.F | Keys.Control))
        {
            txtFields.Focus();
            txtFields.SelectAll();
            return true;
        }
        return base.ProcessDialogKey(keyData);
    }

    private void OnTxbnCopyClick(object sender, EventArgs e)
    {
        // The tables strip copies the document text; the other strip's button copies the title.
        System.Windows.Forms.Clipboard.SetText(sender == tsbtnnPasteEscapedInitialTbl ? documentText : title);
    }

    private void OnTxbnCopyEscapedClick(object sender, EventArgs e)
    {
        // Menu item 4 escapes the document text; item 1 escapes the title.
        System.Windows.Forms.Clipboard.SetText(Helpers.EscapeString(sender == toolStripMenuItem4 ? documentText : title));
    }

    /// <summary>
    /// Encodes the chosen text as UTF-8 and then Base64. Menu item 5 uses the document text; item 2
    /// uses the title.
    /// </summary>
    private void OnMnuCopyB64(object sender, EventArgs e)
    {
        string s; if (sender == toolStripMenuItem5) { s = documentText; } else { s = title; }
        s = Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        System.Windows.Forms.Clipboard.SetText(s);

    }

    private void OnMenuCopyToEscapedClick(object sender, EventArgs e)
    {
        string s; if (sender == toolStripMenuItem6) { s = documentText; } else { s = title; }
        // Wraps the escaped text in double quotes after a "(1) " prefix. For example, the text abc
        // becomes (1) "abc" once escaped.
        s = "(1) \"" + Helpers.EscapeString(s) + "\"";
        System.Windows.Forms.Clipboard.SetText(s);
    }

    /// <summary>
    /// Preselects the filter from the selected result sub-tab: CSV, JSON, YML and XML map to
    /// filters 1 to 4, and the DataGrid tab falls back to 1. The file written depends on the filter
    /// finally chosen, not on the tab. For example, on the JSON tab with the filter changed to 4,
    /// the XML text is saved.
    /// </summary>
    private void OnSaveTabAsClick(object sender, EventArgs e)
    {
        SaveFileDialog sfd = new SaveFileDialog();
        sfd.Title = Strings.SaveResultsTo;
        sfd.Filter = Strings.OutputFunctionFile;
        sfd.FileName = Strings.Export;
        sfd.OverwritePrompt = true;
        switch (tabControl2.SelectedIndex)
        {
            case 1:
                sfd.FilterIndex = 1;
                break;
            case 2:
                sfd.FilterIndex = 2;
                break;
            case 3:
                sfd.FilterIndex = 3;
                break;
            case 4:
                sfd.FilterIndex = 4;
                break;
            default:
                sfd.FilterIndex = 1;
                break;
        }
        sfd.DefaultExt = "csv";
        if (sfd.ShowDialog() != DialogResult.OK)
            return;

        switch (sfd.FilterIndex)
        {
            case 2:
                System.IO.File.WriteAllText(sfd.FileName, tbJSON.Text);
                break;
            case 3:
                System.IO.File.WriteAllText(sfd.FileName, tbYml.Text);
                break;
            case 4:
                System.IO.File.WriteAllText(sfd.FileName, tbXML.Text);
                break;
            default:
                System.IO.File.WriteAllText(sfd.FileName, tbCSV.Text);
                break;
        }
    }

    /// <summary>
    /// btnOk also carries DialogResult.Cancel and is both AcceptButton and CancelButton, so closing
    /// here ends the dialog with Cancel.
    /// </summary>
    private void OnBtnOkClick(object sender, EventArgs e)
    {
        this.Close();
    }
}
