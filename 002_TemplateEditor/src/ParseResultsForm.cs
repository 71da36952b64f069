using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ByteScout.DocumentParser;

/// <summary>
/// Test of one table object: parses the document with a template that holds only that table and shows the rows found,
/// with the parser's warnings or error below them. The main window docks it under the document view.
/// </summary>
internal class ParseResultsForm : Form
{
    private readonly MainForm mainForm;
    private readonly string tableName;
    private readonly string templateText;
    private readonly string documentPath;
    /// <summary>
    /// Started from the UI thread, its RunWorkerCompleted event is raised back on that thread, so
    /// the grid can be filled there.
    /// </summary>
    private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();

    private readonly Panel headerPanel;
    private readonly Label titleLabel;
    private readonly Button closeButton;
    private readonly DataGridView grid;
    private readonly TextBox logBox;

    internal ParseResultsForm(MainForm mainForm, string tableName, string templateText, string documentPath)
    {
        this.mainForm = mainForm;
        this.tableName = tableName;
        this.templateText = templateText;
        this.documentPath = documentPath;
        backgroundWorker.DoWork += OnBackgroundWorkerDoWork;
        backgroundWorker.RunWorkerCompleted += OnBackgroundWorkerRunWorkerCompleted;

        titleLabel = new Label { Dock = DockStyle.Fill, Text = tableName, TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.LightSlateGray, ForeColor = Color.White };
        closeButton = new Button { Dock = DockStyle.Right, Text = "Close", Width = 90, UseVisualStyleBackColor = true };
        closeButton.Click += (s, e) => Close();
        headerPanel = new Panel { Dock = DockStyle.Top, Height = 28 };
        headerPanel.Controls.Add(titleLabel);
        headerPanel.Controls.Add(closeButton);
        grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            BorderStyle = BorderStyle.None,
            RowHeadersVisible = false,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToOrderColumns = false,
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
        };
        logBox = new TextBox { Dock = DockStyle.Bottom, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Height = 60, Visible = false, ForeColor = Color.DarkRed };
        if (mainForm.AppFont != null)
            logBox.Font = mainForm.AppFont;

        FormBorderStyle = FormBorderStyle.None;
        Controls.Add(grid);
        Controls.Add(logBox);
        Controls.Add(headerPanel);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            backgroundWorker.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Parsing starts as soon as the form loads; the wait cursor stays until it completes.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        UseWaitCursor = true;
        backgroundWorker.RunWorkerAsync();
        base.OnLoad(e);
    }

    private void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
    {
        // Every outcome sets e.Result as [results, log]. An exception left to escape would make
        // reading e.Result in the completed handler throw.
        try
        {
            ParsingResult[] results = Helpers.TestTemplate(templateText, documentPath, mainForm.StatusMessage, null, out _, out string parsingLog);
            e.Result = new object[] { results, parsingLog };
        }
        catch (Exception ex)
        {
            // A regex timeout shows the timeout message; other errors show their own text. Results
            // are null in both cases.
            e.Result = new object[] { null, ex.InnerException is RegexMatchTimeoutException ? Messages.ExpressionTimedOut : ex.Message };
        }
    }

    private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // The form may be closed before parsing ends; a disposed form is left alone.
        if (IsDisposed)
            return;
        UseWaitCursor = false;
        var results = ((object[])e.Result)[0] as ParsingResult[];
        var log = ((object[])e.Result)[1] as string;

        grid.Rows.Clear();
        grid.Columns.Clear();
        // Collects the rows of every table named tableName across all results, in order.
        List<OrderedDictionary> rows = new List<OrderedDictionary>();
        if (results != null)
        {
            foreach (ParsingResult result in results)
            {
                if (result.Tables == null)
                    continue;
                foreach (ResultTable table in result.Tables)
                {
                    if (table.Name == tableName && table.Rows != null)
                        rows.AddRange(table.Rows);
                }
            }
        }
        if (rows.Count > 0)
        {
            // Columns follow the first row's keys. Each row's cells are placed by position, so
            // every row needs the same cells in the same order.
            grid.Columns.Add(Strings.RowHeader, "");
            grid.Columns[0].DefaultCellStyle.BackColor = SystemColors.ControlDark;
            foreach (string key in rows[0].Keys)
                grid.Columns.Add(key, key);
            List<object> values = new List<object>();
            for (int i = 0; i < rows.Count; i++)
            {
                values.Clear();
                // The first column holds a one-based row number.
                values.Add(i + 1);
                foreach (ResultTableCell cell in rows[i].Values)
                    values.Add(Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
                grid.Rows.Add(values.ToArray());
            }
        }

        logBox.Text = log ?? "";
        // The log box appears only when there is a warning or error text.
        logBox.Visible = !string.IsNullOrEmpty(log);
    }
}
