/*
 * A dialog that shows a string table in a read-only grid so the user can pick one cell, and
 * returns that cell's position as zero-based StructureCoordinates. The grid gets an extra first
 * row and an extra first column that hold 1-based column and row numbers, so each grid index is
 * one more than the matching table index. The cell named by the coordinates passed in starts out
 * selected. The pick is taken either by the OK click or by a double-click, which also closes the
 * dialog. Window size and maximized state are read from Program.DefaultConfig when the dialog
 * opens and written back when it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ByteScout.DocumentParser;


class StructureSelectorForm : Form
{

    /// <summary>
    /// Stays null until OK is clicked or a cell is double-clicked, so callers should read it only
    /// after an OK result.
    /// </summary>
    private StructureCoordinates selectedCoordinates;
    private System.ComponentModel.IContainer components = null;
    private DataGridView grid;
    private Label hintLabel;
    private Button cancelButton;
    private Button okButton;


    public StructureSelectorForm(string[][] table, StructureCoordinates coordinates)
    {
        InitializeComponent();
        grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        // Paints the cells fully but paints the header without its content parts, then marks the
        // event handled so the grid skips its own row painting.
        grid.RowPrePaint += delegate (object sender, DataGridViewRowPrePaintEventArgs args)
        {
            Rectangle clipBounds = args.ClipBounds;
            args.PaintCells(clipBounds, DataGridViewPaintParts.All);
            args.PaintHeader(DataGridViewPaintParts.Background |
                             DataGridViewPaintParts.Border |
                             DataGridViewPaintParts.Focus |
                             DataGridViewPaintParts.SelectionBackground);
            args.Handled = true;
        };
        // An empty table adds no columns or rows, so nothing can be selected and OK stays
        // disabled.
        if (table.Length > 0)
        {
            grid.Columns.Add(StringDecoder.Decode("", 59419), "");
            grid.Columns[0].DefaultCellStyle.BackColor = SystemColors.ControlDark;
            grid.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            System.Collections.Generic.List<object> rowValues = new System.Collections.Generic.List<object>();
            rowValues.Add("");
            // The number of columns comes from the first table row only.
            for (int column = 0; column < table[0].Length; column++)
            {
                // For a table with three columns, the grid gets a blank corner column plus columns
                // "1", "2" and "3", and a header row holding "", 1, 2 and 3.
                String columnName = (column + 1).ToString();
                grid.Columns.Add(columnName, "");
                grid.Columns[column + 1].SortMode = DataGridViewColumnSortMode.NotSortable;
                rowValues.Add(column + 1);
            }
            grid.Rows.Add(rowValues.ToArray());
            grid.Rows[0].DefaultCellStyle.BackColor = SystemColors.ControlDark;
            grid.Rows[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            for (int row = 0; row < table.Length; row++)
            {
                rowValues.Clear();
                // The 1-based row number goes into the header column, ahead of that row's values.
                rowValues.Add(row + 1);
                rowValues.AddRange(table[row]);
                grid.Rows.Add(rowValues.ToArray());
            }
        }
        // The check runs against the table, and the grid index adds 1 for the header offset. For
        // example, X=1 and Y=0 selects grid cell [2,1], the second value of the first data row.
        if (coordinates != null && coordinates.Y < table.Length && coordinates.X < table[coordinates.Y].Length)
        {
            grid[coordinates.X + 1, coordinates.Y + 1].Selected = true;
        }
        grid.SelectionChanged += Grid_SelectionChanged;
        // OK is enabled only while a cell is selected, and Grid_SelectionChanged keeps this up to
        // date.
        okButton.Enabled = grid.SelectedCells.Count > 0;
        int width = Program.DefaultConfig.StructureSelectorWidth;
        int height = Program.DefaultConfig.StructureSelectorHeight;
        // The saved size is used only when both dimensions are positive. In that case the dialog
        // is centered on the screen instead of on its parent.
        if (width > 0 && height > 0)
        {
            this.Width = width;
            this.Height = height;
            StartPosition = FormStartPosition.CenterScreen;
        }
        if (Program.DefaultConfig.StructureSelectorMaximized)
        {
            WindowState = FormWindowState.Maximized;
        }
    }


    public StructureCoordinates SelectedCoordinates
    {
        get
        {
            return selectedCoordinates;
        }
        private set
        {
            selectedCoordinates = value;
        }
    }


    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        TemplateEditor.Config config = Program.DefaultConfig;
        bool maximized = WindowState == FormWindowState.Maximized;
        config.StructureSelectorMaximized = maximized;
        // The size is saved only when the window is not maximized, so the maximized bounds never
        // replace the saved normal size.
        if (WindowState != FormWindowState.Maximized)
        {
            Program.DefaultConfig.StructureSelectorWidth = this.Width;
            Program.DefaultConfig.StructureSelectorHeight = this.Height;
        }
        base.OnClosing(e);
    }


    protected override bool ProcessKeyPreview(ref Message m)
    {
        // 256 is the Win32 WM_KEYDOWN message. Escape closes the dialog and the key is consumed,
        // so the grid never receives it.
        if (m.Msg == 256)
        {
            IntPtr keyCode = m.WParam;
            if ((keyCode).ToInt32() == (Int32)Keys.Escape)
            {
                Close();
                return true;
            }
        }
        return base.ProcessKeyPreview(ref m);
    }


    private void OkButton_Click(object sender, EventArgs e)
    {
        // MultiSelect is off, so there is at most one selected cell, and OK is enabled only while
        // one exists. Subtracting 1 removes the header offset, so a header cell gives -1 for X or
        // Y.
        DataGridViewCell cell = grid.SelectedCells[0];
        SelectedCoordinates = new StructureCoordinates { X = cell.ColumnIndex - 1, Y = cell.RowIndex - 1 };
    }


    private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        StructureCoordinates coordinates = new StructureCoordinates();
        coordinates.X = e.ColumnIndex - 1;
        coordinates.Y = e.RowIndex - 1;
        SelectedCoordinates = coordinates;
        // Setting OK here makes a double-click act like clicking the OK button.
        DialogResult = DialogResult.OK;
        Close();
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }


    private void InitializeComponent()
    {
        grid = new DataGridView();
        hintLabel = new Label();
        cancelButton = new Button();
        okButton = new Button();
        ((System.ComponentModel.ISupportInitialize)(grid)).BeginInit();
        SuspendLayout();
        grid.AllowUserToAddRows = false;
        grid.AllowUserToDeleteRows = false;
        grid.AllowUserToOrderColumns = true;
        grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        grid.ColumnHeadersVisible = false;
        grid.Location = new System.Drawing.Point(18, 69);
        grid.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        grid.MultiSelect = false;
        grid.Name = StringDecoder.Decode("", 61306);
        grid.ReadOnly = true;
        grid.RowHeadersVisible = false;
        grid.RowHeadersWidth = 62;
        grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
        grid.Size = new System.Drawing.Size(1164, 560);
        grid.TabIndex = 0;
        grid.CellDoubleClick += Grid_CellDoubleClick;
        hintLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        hintLabel.BackColor = SystemColors.Info;
        hintLabel.BorderStyle = BorderStyle.FixedSingle;
        hintLabel.Location = new System.Drawing.Point(18, 14);
        hintLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        hintLabel.Name = StringDecoder.Decode("", 57968);
        hintLabel.Size = new System.Drawing.Size(1163, 50);
        hintLabel.TabIndex = 1;
        hintLabel.Text = StringDecoder.Decode("", 62868);
        hintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new System.Drawing.Point(1070, 638);
        cancelButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        cancelButton.Name = StringDecoder.Decode("", 60659);
        cancelButton.Size = new System.Drawing.Size(112, 35);
        cancelButton.TabIndex = 2;
        cancelButton.Text = StringDecoder.Decode("", 59145);
        cancelButton.UseVisualStyleBackColor = true;
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new System.Drawing.Point(900, 638);
        okButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        okButton.Name = StringDecoder.Decode("", 60297);
        okButton.Size = new System.Drawing.Size(160, 35);
        okButton.TabIndex = 1;
        okButton.Text = StringDecoder.Decode("", 60871);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OkButton_Click;
        AcceptButton = okButton;
        AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        CancelButton = cancelButton;
        ClientSize = new System.Drawing.Size(1200, 692);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        Controls.Add(hintLabel);
        Controls.Add(grid);
        Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        MinimizeBox = false;
        Name = StringDecoder.Decode("", 61983);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = StringDecoder.Decode("", 61078);
        ((System.ComponentModel.ISupportInitialize)(grid)).EndInit();
        ResumeLayout(false);
    }


    private void Grid_SelectionChanged(object sender, EventArgs e)
    {
        okButton.Enabled = grid.SelectedCells.Count > 0;
    }
}
