/*
 * Shows the outcome of a barcode search inside a user control. A virtual-mode grid pulls each cell
 * on demand from the result array, a label shows the timing values, and a text box mirrors the
 * main form's info label. The constructor stores the form, scan options, results and timings,
 * builds the controls, and then fills the grid, timing and properties views in that order. Setting
 * Glyphs or Timing afterwards rebuilds only the matching view. The export button hands the chosen
 * path to the scan options object according to the file extension, and the link handlers either
 * reset options on the main form or call Accept on the parent.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Custom UserControl for displaying analysis results of performed barcode search
/// </summary>
internal sealed class GlyphInspectorPanel : UserControl
{
    /// <summary>
    /// Main form used for CurrentFile, InfoLabel, HasCustomOptions, ResetOptions and as the
    /// argument to the barcode types dialog.
    /// </summary>
    private BarcodeImageForm m_mainForm;
    /// <summary>
    /// Performs every export and supplies TotalOcrAttempts for the OCR warning.
    /// </summary>
    private readonly ScanOptions m_barafinder;
    /// <summary>
    /// Backs the virtual grid: row i reads element i, so the grid's RowCount must equal this
    /// array's length.
    /// </summary>
    private BarcodeResult[] m_glyphs;
    private DecoderOptions m_timing;

    #region Properties

    /// <summary>
    /// The found barcodes shown in the grid
    /// </summary>
    public BarcodeResult[] Glyphs
    {
        get { return m_glyphs; }
        set
        {
            m_glyphs = value;
            // Resets the row count to the new array's length; a null value throws when Length is
            // read there.
            InitializeFoundBarcodesView();
        }
    }

    /// <summary>
    /// The time values of the performed search
    /// </summary>
    public DecoderOptions Timing
    {
        get { return m_timing; }
        set
        {
            m_timing = value;
            // Rebuilds the timing text from the new value.
            InitializeAnalysisDetails();
        }
    }

    #endregion

    #region Constructor, Destructor

    /// <summary>
    /// Create a new <see cref="GlyphInspectorPanel"/>
    /// </summary>
    public GlyphInspectorPanel(BarcodeImageForm mainForm, ScanOptions barafinder, BarcodeResult[] foundBarcodes, DecoderOptions searchProperties)
    {
        m_mainForm = mainForm;
        m_barafinder = barafinder;
        m_glyphs = foundBarcodes;
        m_timing = searchProperties;

        // Initialize the UI
        InitializeComponent();

        // Initialize status information label
        _LBL_PagesFoundWith.Text = string.Format(_LBL_PagesFoundWith.Text, foundBarcodes.Length);

        // Initialize control's content
        _DGV_Barcodes.CellValueNeeded += new DataGridViewCellValueEventHandler(this.OnDgvCellValueNeeded);

        // InitializeComponent must already have run because these methods touch its controls, and
        // the CellValueNeeded handler is attached before RowCount is set so that new rows can pull
        // their values.
        InitializeFoundBarcodesView();
        InitializeAnalysisDetails();
        InitializeSearchPropertiesView();

        // The link is enabled only while the main form reports custom options.
        _LNK_InvertFoundBarcodes.Enabled = m_mainForm.HasCustomOptions();
        // The OCR warning, hidden by default in the designer, appears when at least one OCR
        // attempt was made.
        _LBL_OcrWarning.Visible = barafinder.TotalOcrAttempts > 0;
    }

    /// <summary>
    /// Initialize the whole content of the DataGridView with the barcode-data to show
    /// and force a re-rendering of it
    /// </summary>
    private void InitializeFoundBarcodesView()
    {
        // Define the Font used by the DataGridView,
        // but only if it is available on this system, else use the default-font of the DataGridView
        try
        {
            // Keeps the current point size; any exception from creating the font is swallowed and
            // the grid keeps its existing font.
            _DGV_Barcodes.Font = new Font(@"Microsoft Sans Serif", _DGV_Barcodes.Font.SizeInPoints);
        }
        catch { }
        // finally apply the correct number of rows to the virtual datagridview
        _DGV_Barcodes.RowCount = Glyphs.Length;
        // Repaints the grid so visible cells query OnDgvCellValueNeeded again.
        _DGV_Barcodes.Refresh();
    }

    /// <summary>
    /// Provide the cell values of the virtual DataGridView from the found barcodes
    /// </summary>
    private void OnDgvCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {
        // The row index maps straight into m_glyphs; it stays in range because RowCount equals the
        // array length.
        BarcodeResult barcode = m_glyphs[e.RowIndex];
        switch (e.ColumnIndex)
        {
            case 0:
                e.Value = Convert.ToString(barcode.Symbology);
                break;
            case 1:
                // Null characters become a visible marker, CRLF pairs become a space, and the ends
                // are trimmed, e.g. "AB\0C\r\nD " gives "AB◪C D".
                e.Value = Convert.ToString(barcode.Value.Replace('\0', '◪').Replace("\r\n", " ").Trim());
                break;
            case 2:
                // One decimal place in the current culture, e.g. 87.26 shows as "87.3".
                e.Value = barcode.Confidence.ToString("F1");
                break;
            case 3:
                // Page is zero-based in the result and shown one-based, so page 0 displays as "1".
                e.Value = Convert.ToString(barcode.Page + 1);
                break;
            case 4:
                // Order is left, top, width, height, e.g. "10, 20, 100, 40".
                e.Value = string.Format("{0}, {1}, {2}, {3}", barcode.Bounds.Left, barcode.Bounds.Top, barcode.Bounds.Width, barcode.Bounds.Height);
                break;
        }
    }

    /// <summary>
    /// Initialize analysis details dialog with the time values
    /// </summary>
    private void InitializeAnalysisDetails()
    {
        // Create a textual output containing the time required for the analysis and its convert-phase
        var txtOutput = new System.Text.StringBuilder();
        // Reading time in seconds with two decimals, e.g. 1500 ms gives "1.50".
        txtOutput.AppendLine("" + "Time required: " + m_timing.ReadingDuration.TotalSeconds.ToString("F2") + " sec<b10>");
        // The conversion line is added only when rendering took a positive time; zero leaves a
        // single line.
        if (m_timing.RenderingDuration.TotalMilliseconds > 0)
            txtOutput.AppendLine("" + "Conversion: " + m_timing.RenderingDuration.TotalSeconds.ToString("F2") + " sec<b14>");
        // Now write the time values to the output-label
        _LBL_AnalysisTime.Text = txtOutput.ToString();
    }
    /// <summary>
    /// Initialize the search-properties dialog
    /// </summary>
    private void InitializeSearchPropertiesView()
    {
        // Copies the main form's info label text and turns it red while custom options are active.
        _RTB_SearchProperties.Text = m_mainForm.InfoLabel.Text;
        _RTB_SearchProperties.ForeColor = m_mainForm.HasCustomOptions() ? Color.Red : SystemColors.ControlText;
    }

    /// <summary>
    /// Reset the custom options, or hand over to the parent form
    /// </summary>
    private void OnLinkInvertFoundBarcodes(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // The link text serves as the state. It starts as "Display inverted"; the first click
        // resets the options and changes the text to "Display normally", and any later click takes
        // the else branch and calls Accept on the parent.
        var isCurrentlyDisplayInverted = _LNK_InvertFoundBarcodes.Text == "" + "Display inverted";
        if (isCurrentlyDisplayInverted)
        {
            m_mainForm.ResetOptions();
            _LNK_InvertFoundBarcodes.Text = "" + "Display normally";
            // Finally update the color of the properties dialog
            InitializeSearchPropertiesView();
        }
        else
            ((MainForm)(object)this.Parent).Accept();
    }

    /// <summary>
    /// Called when the user want to export the current analysis results as an external file
    /// </summary>
    private void OnExportAnalysisResults(object sender, EventArgs e)
    {
        // Base name of the current file plus a suffix, e.g. "scan.pdf" gives
        // "scan_barcode-analysis".
        string defaultFileName = Path.GetFileNameWithoutExtension(this.m_mainForm.CurrentFile) + "_barcode-analysis";

        // Create a new SaveFileDialog-Object
        var dialog = new SaveFileDialog();
        dialog.Title = "" + "Save barcode list to";
        dialog.Filter = "" + "Spreadsheet file (*.xlsx)|*.xlsx|CSV File (*.csv)|*.csv|XML File (*.xml)|*.xml|JSON File (*.json)|*.json";
        // FilterIndex is one-based, so 1 preselects the xlsx entry.
        dialog.FilterIndex = 1;
        dialog.FileName = defaultFileName;

        // Now let the user type in a file-name and path where the output should be stored
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // The user clicked the OK-Button, so get the path and the file extension
            string directory = dialog.FileName;
            string fileExt = Path.GetExtension(directory);

            // Depending on the file extension, we have to distinguish between the export formats
            if (!string.IsNullOrEmpty(fileExt))
            {
                // Lower-casing lets ".CSV" or ".Json" match the cases; each matching case returns
                // right after its save call.
                switch (fileExt.ToLower())
                {
                    case ".xlsx":
                        this.m_barafinder.ExportBarcodeSearchResultsAsExcel(dialog.FileName, true, null);
                        return;
                    case ".csv":
                        // The separator is the current culture's list separator, e.g. "," under
                        // en-US and ";" under many European cultures.
                        this.m_barafinder.SaveCsv(dialog.FileName, System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator, StringLookup.Get("", 58252));
                        return;
                    case ".xml":
                        this.m_barafinder.SaveXml(dialog.FileName);
                        return;
                    case ".json":
                        this.m_barafinder.SaveJson(dialog.FileName);
                        return;
                }
            }
            // Reached when the extension is empty or not listed, e.g. ".txt"; the dialog is then
            // disposed below.
            MessageBox.Show("" + "Unknown file-extension; Please specify a known file-extension");
        }

        // The user aborted the dialog or typed in an unknown file-extension
        dialog.Dispose();
    }

    /// <summary>
    /// Called when the user clicks on the 'Show barcode types used as search parameters'
    /// </summary>
    private void OnLinkShowUsedBarcodeTypes(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Opens the dialog modally, owned by this control, and the using block disposes it once it
        // closes.
        using (var showTypesDialog = new BarcodeResultForm(m_mainForm))
            showTypesDialog.ShowDialog(this);
    }

    /// <summary>
    /// Dispose all components used by this view
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Disposes the designer container only on explicit disposal, then lets the base class
        // release the child controls.
        if (disposing)
            if (components != null)
                components.Dispose();
        base.Dispose(disposing);
    }

    #endregion
    #region Windws Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        _PAN_PreviewHeadline = new System.Windows.Forms.Panel();
        _LBL_PreviewHeadline = new System.Windows.Forms.Label();
        _DGV_Barcodes = new System.Windows.Forms.DataGridView();
        _COL_Count = new System.Windows.Forms.DataGridViewTextBoxColumn();
        _COL_Message = new System.Windows.Forms.DataGridViewTextBoxColumn();
        _COL_Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
        _COL_Page = new System.Windows.Forms.DataGridViewTextBoxColumn();
        _COL_Position = new System.Windows.Forms.DataGridViewTextBoxColumn();
        _LBL_BarCodesHeader = new System.Windows.Forms.Label();
        _LBL_TimeHeader = new System.Windows.Forms.Label();
        _PAN_AnalysisDetails = new System.Windows.Forms.Panel();
        _LBL_AnalysisTime = new System.Windows.Forms.Label();
        _LBL_PagesFoundWith = new System.Windows.Forms.Label();
        _PAN_FoundInfo = new System.Windows.Forms.Panel();
        _LBL_OcrWarning = new System.Windows.Forms.Label();
        _LBL_SearchPropertiesHeader = new System.Windows.Forms.Label();
        _PAN_SearchPropertiesView = new System.Windows.Forms.Panel();
        _LNK_ShowUsedBarcodeTypes = new System.Windows.Forms.LinkLabel();
        _RTB_SearchProperties = new System.Windows.Forms.RichTextBox();
        _LNK_InvertFoundBarcodes = new System.Windows.Forms.LinkLabel();
        _BTN_ExportToFile = new System.Windows.Forms.Button();

        _PAN_PreviewHeadline.SuspendLayout();
        _PAN_SearchPropertiesView.SuspendLayout();
        _PAN_AnalysisDetails.SuspendLayout();
        _PAN_FoundInfo.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)_DGV_Barcodes).BeginInit();
        this.SuspendLayout();
        // 
        // pnlPreviewHeadline
        // 
        _PAN_PreviewHeadline.BackColor = System.Drawing.Color.White;
        _PAN_PreviewHeadline.Controls.Add(_LBL_PreviewHeadline);
        _PAN_PreviewHeadline.Dock = System.Windows.Forms.DockStyle.Top;
        _PAN_PreviewHeadline.Location = new System.Drawing.Point(0, 0);
        _PAN_PreviewHeadline.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _PAN_PreviewHeadline.Name = "" + "pnlPreviewHeadline";
        _PAN_PreviewHeadline.Size = new System.Drawing.Size(945, 45);
        _PAN_PreviewHeadline.TabIndex = 0;
        // 
        // lblPageHeadline
        // 
        _LBL_PreviewHeadline.Dock = System.Windows.Forms.DockStyle.Fill;
        _LBL_PreviewHeadline.Font = new System.Drawing.Font("" + "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
        _LBL_PreviewHeadline.Location = new System.Drawing.Point(0, 0);
        _LBL_PreviewHeadline.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        _LBL_PreviewHeadline.Name = "" + "lblPageHeadline";
        _LBL_PreviewHeadline.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
        _LBL_PreviewHeadline.Size = new System.Drawing.Size(945, 45);
        _LBL_PreviewHeadline.TabIndex = 1;
        _LBL_PreviewHeadline.Text = "" + "Analysis results";
        _LBL_PreviewHeadline.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // dgvFoundBarcodes
        // 
        _DGV_Barcodes.AllowUserToAddRows = false;
        _DGV_Barcodes.AllowUserToDeleteRows = false;
        _DGV_Barcodes.AllowUserToResizeRows = false;
        _DGV_Barcodes.Anchor = (((System.Windows.Forms.AnchorStyles.Top
        | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
        _DGV_Barcodes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        _DGV_Barcodes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        _DGV_Barcodes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this._COL_Count,
        this._COL_Message,
        this._COL_Type,
        this._COL_Page,
        this._COL_Position});
        _DGV_Barcodes.Location = new System.Drawing.Point(4, 91);
        _DGV_Barcodes.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _DGV_Barcodes.Name = "" + "dgvFoundBarcodes";
        _DGV_Barcodes.ReadOnly = true;
        _DGV_Barcodes.RowHeadersVisible = false;
        _DGV_Barcodes.RowHeadersWidth = 30;
        _DGV_Barcodes.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        _DGV_Barcodes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
        _DGV_Barcodes.ShowEditingIcon = false;
        _DGV_Barcodes.Size = new System.Drawing.Size(688, 412);
        _DGV_Barcodes.StandardTab = true;
        _DGV_Barcodes.TabIndex = 1;
        _DGV_Barcodes.VirtualMode = true;
        // 
        // _COL_Count
        // 
        _COL_Count.FillWeight = 14F;
        _COL_Count.HeaderText = "" + "Count";
        _COL_Count.MinimumWidth = 8;
        _COL_Count.Name = "" + "_COL_Count";
        _COL_Count.ReadOnly = true;
        _COL_Count.ToolTipText = "" + "The number, how often this code was found";
        // 
        // _COL_Message
        // 
        _COL_Message.FillWeight = 52F;
        _COL_Message.HeaderText = "" + "Message";
        _COL_Message.MinimumWidth = 8;
        _COL_Message.Name = "" + "_COL_Message";
        _COL_Message.ReadOnly = true;
        _COL_Message.ToolTipText = "" + "The textual message attached to the barcode";
        // 
        // _COL_Type
        // 
        _COL_Type.FillWeight = 8F;
        _COL_Type.HeaderText = "" + "Type";
        _COL_Type.MinimumWidth = 8;
        _COL_Type.Name = "" + "_COL_Type";
        _COL_Type.ReadOnly = true;
        _COL_Type.ToolTipText = "" + "The type of code";
        // 
        // _COL_Page
        // 
        _COL_Page.FillWeight = 8F;
        _COL_Page.HeaderText = "" + "Page";
        _COL_Page.MinimumWidth = 8;
        _COL_Page.Name = "" + "_COL_Page";
        _COL_Page.ReadOnly = true;
        _COL_Page.ToolTipText = "" + "The number of the page";
        // 
        // _COL_Position
        // 
        _COL_Position.FillWeight = 18F;
        _COL_Position.HeaderText = "" + "Position";
        _COL_Position.MinimumWidth = 8;
        _COL_Position.Name = "" + "_COL_Position";
        _COL_Position.ReadOnly = true;
        _COL_Position.ToolTipText = "" + "The position of the barcode";
        // 
        // _LBL_BarCodesHeader
        // 
        _LBL_BarCodesHeader.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
        _LBL_BarCodesHeader.BackColor = System.Drawing.SystemColors.ControlDark;
        _LBL_BarCodesHeader.ForeColor = System.Drawing.Color.White;
        _LBL_BarCodesHeader.Location = new System.Drawing.Point(4, 49);
        _LBL_BarCodesHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 5);
        _LBL_BarCodesHeader.Name = "" + "lblBarCodesHeader";
        _LBL_BarCodesHeader.Size = new System.Drawing.Size(688, 32);
        _LBL_BarCodesHeader.TabIndex = 13;
        _LBL_BarCodesHeader.Text = "" + "Found barcodes";
        _LBL_BarCodesHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // _LBL_TimeHeader
        // 
        _LBL_TimeHeader.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        _LBL_TimeHeader.BackColor = System.Drawing.SystemColors.ControlDark;
        _LBL_TimeHeader.ForeColor = System.Drawing.Color.White;
        _LBL_TimeHeader.Location = new System.Drawing.Point(702, 49);
        _LBL_TimeHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 5);
        _LBL_TimeHeader.Name = "" + "_LBL_TimeHeader";
        _LBL_TimeHeader.Size = new System.Drawing.Size(238, 32);
        _LBL_TimeHeader.TabIndex = 14;
        _LBL_TimeHeader.Text = "" + "Details";
        _LBL_TimeHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // pnlAnalysisDetail
        // 
        _PAN_AnalysisDetails.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        _PAN_AnalysisDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        _PAN_AnalysisDetails.Controls.Add(_LBL_AnalysisTime);
        _PAN_AnalysisDetails.Location = new System.Drawing.Point(702, 91);
        _PAN_AnalysisDetails.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _PAN_AnalysisDetails.Name = "" + "pnlAnalysisDetail";
        _PAN_AnalysisDetails.Size = new System.Drawing.Size(238, 125);
        _PAN_AnalysisDetails.TabIndex = 15;
        // 
        // lblAnalysisTimes
        // 
        _LBL_AnalysisTime.Dock = System.Windows.Forms.DockStyle.Fill;
        _LBL_AnalysisTime.Location = new System.Drawing.Point(0, 0);
        _LBL_AnalysisTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        _LBL_AnalysisTime.Name = "" + "_LBL_AnalysisTime";
        _LBL_AnalysisTime.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _LBL_AnalysisTime.Size = new System.Drawing.Size(236, 123);
        _LBL_AnalysisTime.TabIndex = 0;
        // 
        // lblPagesFoundWith
        // 
        _LBL_PagesFoundWith.Dock = System.Windows.Forms.DockStyle.Fill;
        _LBL_PagesFoundWith.Location = new System.Drawing.Point(0, 26);
        _LBL_PagesFoundWith.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        _LBL_PagesFoundWith.Name = "" + "_LBL_PagesFoundWith";
        _LBL_PagesFoundWith.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
        _LBL_PagesFoundWith.Size = new System.Drawing.Size(936, 85);
        _LBL_PagesFoundWith.TabIndex = 16;
        _LBL_PagesFoundWith.Text = "" + "{0} pages with barcodes were found";
        //
        // pnlFoundInfo
        //
        _PAN_FoundInfo.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
        _PAN_FoundInfo.Controls.Add(_LBL_PagesFoundWith);
        _PAN_FoundInfo.Controls.Add(_LBL_OcrWarning);
        _PAN_FoundInfo.Location = new System.Drawing.Point(4, 557);
        _PAN_FoundInfo.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _PAN_FoundInfo.Name = "" + "pnlFoundInfo";
        _PAN_FoundInfo.Size = new System.Drawing.Size(936, 111);
        _PAN_FoundInfo.TabIndex = 17;
        //
        // lblOcrWarning
        //
        _LBL_OcrWarning.Dock = System.Windows.Forms.DockStyle.Top;
        _LBL_OcrWarning.ForeColor = System.Drawing.Color.Red;
        _LBL_OcrWarning.Location = new System.Drawing.Point(0, 0);
        _LBL_OcrWarning.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        _LBL_OcrWarning.Name = "" + "lblOcrWarning";
        _LBL_OcrWarning.Padding = new System.Windows.Forms.Padding(0, 0, 15, 0);
        _LBL_OcrWarning.Size = new System.Drawing.Size(936, 26);
        _LBL_OcrWarning.TabIndex = 17;
        _LBL_OcrWarning.Text = "" + "Warning: unfortunately not all pages contain textual information. However, for those pages where no" +
" text was extracted, BarCodeReader is utilizing Optical Character Recognition (OCR) and attempt" +
"ing to read text from images of scanned pages.";
        _LBL_OcrWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        _LBL_OcrWarning.Visible = false;
        //
        // lblSearchPropertiesHeader
        // 
        _LBL_SearchPropertiesHeader.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        _LBL_SearchPropertiesHeader.BackColor = System.Drawing.SystemColors.ControlDark;
        _LBL_SearchPropertiesHeader.ForeColor = System.Drawing.Color.White;
        _LBL_SearchPropertiesHeader.Location = new System.Drawing.Point(702, 226);
        _LBL_SearchPropertiesHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 5);
        _LBL_SearchPropertiesHeader.Name = "" + "lblSearchPropertiesHeader";
        _LBL_SearchPropertiesHeader.Size = new System.Drawing.Size(238, 32);
        _LBL_SearchPropertiesHeader.TabIndex = 18;
        _LBL_SearchPropertiesHeader.Text = "" + "Search parameters";
        _LBL_SearchPropertiesHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // pnlSearchPropertiesView
        // 
        _PAN_SearchPropertiesView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Right);
        _PAN_SearchPropertiesView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        _PAN_SearchPropertiesView.Controls.Add(_LNK_ShowUsedBarcodeTypes);
        _PAN_SearchPropertiesView.Controls.Add(_RTB_SearchProperties);
        _PAN_SearchPropertiesView.Controls.Add(_LNK_InvertFoundBarcodes);
        _PAN_SearchPropertiesView.Location = new System.Drawing.Point(702, 268);
        _PAN_SearchPropertiesView.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _PAN_SearchPropertiesView.Name = "" + "pnlSearchPropertiesView";
        _PAN_SearchPropertiesView.Size = new System.Drawing.Size(238, 279);
        _PAN_SearchPropertiesView.TabIndex = 19;
        // 
        // lnkShowUsedBarcodeTypes
        // 
        _LNK_ShowUsedBarcodeTypes.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
        _LNK_ShowUsedBarcodeTypes.AutoSize = true;
        _LNK_ShowUsedBarcodeTypes.Location = new System.Drawing.Point(4, 224);
        _LNK_ShowUsedBarcodeTypes.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        _LNK_ShowUsedBarcodeTypes.Name = "" + "lnkShowUsedBarcodeTypes";
        _LNK_ShowUsedBarcodeTypes.Size = new System.Drawing.Size(93, 20);
        _LNK_ShowUsedBarcodeTypes.TabIndex = 26;
        _LNK_ShowUsedBarcodeTypes.TabStop = true;
        _LNK_ShowUsedBarcodeTypes.Text = "" + "Show barcode types";
        this._LNK_ShowUsedBarcodeTypes.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkShowUsedBarcodeTypes);
        // 
        // rtbSearchProperties
        // 
        _RTB_SearchProperties.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
        _RTB_SearchProperties.BackColor = System.Drawing.SystemColors.Control;
        _RTB_SearchProperties.BorderStyle = System.Windows.Forms.BorderStyle.None;
        _RTB_SearchProperties.Location = new System.Drawing.Point(4, 5);
        _RTB_SearchProperties.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _RTB_SearchProperties.Name = "" + "rtbSearchProperties";
        _RTB_SearchProperties.Size = new System.Drawing.Size(226, 214);
        _RTB_SearchProperties.TabIndex = 25;
        _RTB_SearchProperties.Text = "";
        _RTB_SearchProperties.WordWrap = false;
        // 
        // linkInvertFoundBarcodes
        // 
        _LNK_InvertFoundBarcodes.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
        _LNK_InvertFoundBarcodes.AutoSize = true;
        _LNK_InvertFoundBarcodes.Location = new System.Drawing.Point(4, 249);
        _LNK_InvertFoundBarcodes.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        _LNK_InvertFoundBarcodes.Name = "" + "_LNK_InvertFoundBarcodes";
        _LNK_InvertFoundBarcodes.Size = new System.Drawing.Size(98, 20);
        _LNK_InvertFoundBarcodes.TabIndex = 24;
        _LNK_InvertFoundBarcodes.TabStop = true;
        _LNK_InvertFoundBarcodes.Text = "" + "Display inverted";
        this._LNK_InvertFoundBarcodes.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkInvertFoundBarcodes);
        // 
        // _BTN_ExportFileName
        // 
        _BTN_ExportToFile.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
        _BTN_ExportToFile.Location = new System.Drawing.Point(4, 512);
        _BTN_ExportToFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        _BTN_ExportToFile.Name = "" + "_BTN_ExportFileName";
        _BTN_ExportToFile.Size = new System.Drawing.Size(396, 35);
        _BTN_ExportToFile.TabIndex = 20;
        _BTN_ExportToFile.Text = "" + "Export barcode list";
        _BTN_ExportToFile.UseVisualStyleBackColor = true;
        _BTN_ExportToFile.Click += new System.EventHandler(this.OnExportAnalysisResults);
        // 
        // AnalysisPage
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(_BTN_ExportToFile);
        this.Controls.Add(_PAN_SearchPropertiesView);
        this.Controls.Add(_LBL_SearchPropertiesHeader);
        this.Controls.Add(_PAN_FoundInfo);
        this.Controls.Add(_PAN_AnalysisDetails);
        this.Controls.Add(_LBL_TimeHeader);
        this.Controls.Add(_LBL_BarCodesHeader);
        this.Controls.Add(_DGV_Barcodes);
        this.Controls.Add(_PAN_PreviewHeadline);
        this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.Name = "" + "AnalysisPage";
        this.Size = new System.Drawing.Size(945, 672);
        _PAN_PreviewHeadline.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)_DGV_Barcodes).EndInit();
        _PAN_AnalysisDetails.ResumeLayout(false);
        _PAN_FoundInfo.ResumeLayout(false);
        _PAN_SearchPropertiesView.ResumeLayout(false);
        _PAN_SearchPropertiesView.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Remains null because InitializeComponent never assigns it, so Dispose skips it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel _PAN_PreviewHeadline;
    private System.Windows.Forms.Label _LBL_PreviewHeadline;
    private System.Windows.Forms.Label _LBL_OcrWarning;
    private System.Windows.Forms.Panel _PAN_AnalysisDetails;
    private System.Windows.Forms.Label _LBL_AnalysisTime;
    private System.Windows.Forms.Panel _PAN_SearchPropertiesView;
    private System.Windows.Forms.Label _LBL_SearchPropertiesHeader;
    private System.Windows.Forms.Label _LBL_BarCodesHeader;
    private System.Windows.Forms.Panel _PAN_FoundInfo;
    private System.Windows.Forms.Label _LBL_TimeHeader;
    private System.Windows.Forms.Label _LBL_PagesFoundWith;
    private System.Windows.Forms.DataGridView _DGV_Barcodes;
    private System.Windows.Forms.DataGridViewTextBoxColumn _COL_Count;
    private System.Windows.Forms.DataGridViewTextBoxColumn _COL_Message;
    private System.Windows.Forms.DataGridViewTextBoxColumn _COL_Type;
    private System.Windows.Forms.DataGridViewTextBoxColumn _COL_Page;
    private System.Windows.Forms.DataGridViewTextBoxColumn _COL_Position;
    private System.Windows.Forms.LinkLabel _LNK_ShowUsedBarcodeTypes;
    private System.Windows.Forms.RichTextBox _RTB_SearchProperties;
    private System.Windows.Forms.LinkLabel _LNK_InvertFoundBarcodes;
    private System.Windows.Forms.Button _BTN_ExportToFile;
}
