using ByteScout.DocumentParser;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
internal partial class ResultsForm
{
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultsForm));
        tabControl1 = new TabControl();
        tabPage1 = new TabPage();
        tabControl2 = new TabControl();
        tabPage6 = new TabPage();
        pnlResults = new Panel();
        tabPage8 = new TabPage();
        tbCSV = new RichTextBox();
        tabPage2 = new TabPage();
        tbJSON = new RichTextBox();
        tabPage4 = new TabPage();
        tbYml = new RichTextBox();
        tabPage5 = new TabPage();
        tbXML = new RichTextBox();
        tabPage3 = new TabPage();
        label1 = new Label();
        btnClean = new Button();
        llcSensitive = new CheckBox();
        llcWholeWords = new CheckBox();
        txtFields = new TextBox();
        txtBoxFields = new HighlightTextBox();
        tabPage7 = new TabPage();
        tabControl3 = new TabControl();
        tabPage10 = new TabPage();
        tsTables = new ToolStrip();
        tsbtnnPasteEscapedInitialTbl = new ToolStripSplitButton();
        toolStripMenuItem4 = new ToolStripMenuItem();
        toolStripMenuItem5 = new ToolStripMenuItem();
        toolStripMenuItem6 = new ToolStripMenuItem();
        tbTables = new RichTextBox();
        tabPage11 = new TabPage();
        tsFields = new ToolStrip();
        toolStripSplitButton1 = new ToolStripSplitButton();
        toolStripMenuItem1 = new ToolStripMenuItem();
        toolStripMenuItem2 = new ToolStripMenuItem();
        toolStripMenuItem3 = new ToolStripMenuItem();
        tbFields = new RichTextBox();
        tabPage9 = new TabPage();
        txtBoxResults = new RichTextBox();
        btnOk = new Button();
        toolTip1 = new ToolTip(components);
        btnSave = new Button();
        tabControl1.SuspendLayout();
        tabPage1.SuspendLayout();
        tabControl2.SuspendLayout();
        tabPage6.SuspendLayout();
        tabPage8.SuspendLayout();
        tabPage2.SuspendLayout();
        tabPage4.SuspendLayout();
        tabPage5.SuspendLayout();
        tabPage3.SuspendLayout();
        tabPage7.SuspendLayout();
        tabControl3.SuspendLayout();
        tabPage10.SuspendLayout();
        tsTables.SuspendLayout();
        tabPage11.SuspendLayout();
        tsFields.SuspendLayout();
        tabPage9.SuspendLayout();
        SuspendLayout();
        // 
        // tabControl1
        // 
        tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tabControl1.Controls.Add(tabPage1);
        tabControl1.Controls.Add(tabPage3);
        tabControl1.Controls.Add(tabPage7);
        tabControl1.Controls.Add(tabPage9);
        tabControl1.Location = new Point(18, 18);
        tabControl1.Margin = new Padding(4, 5, 4, 5);
        tabControl1.Name = "tabControl1";
        tabControl1.SelectedIndex = 0;
        tabControl1.Size = new Size(1336, 872);
        tabControl1.TabIndex = 0;
        // 
        // tabPage1
        // 
        tabPage1.Controls.Add(tabControl2);
        tabPage1.Location = new Point(4, 29);
        tabPage1.Margin = new Padding(4, 5, 4, 5);
        tabPage1.Name = "tabPage1";
        tabPage1.Padding = new Padding(4, 5, 4, 5);
        tabPage1.Size = new Size(1328, 839);
        tabPage1.TabIndex = 0;
        tabPage1.Text = "Results";
        tabPage1.UseVisualStyleBackColor = true;
        // 
        // tabControl2
        // 
        tabControl2.Appearance = TabAppearance.FlatButtons;
        tabControl2.Controls.Add(tabPage6);
        tabControl2.Controls.Add(tabPage8);
        tabControl2.Controls.Add(tabPage2);
        tabControl2.Controls.Add(tabPage4);
        tabControl2.Controls.Add(tabPage5);
        tabControl2.Dock = DockStyle.Fill;
        tabControl2.Location = new Point(4, 5);
        tabControl2.Margin = new Padding(4, 5, 4, 5);
        tabControl2.Name = "tabControl2";
        tabControl2.SelectedIndex = 0;
        tabControl2.Size = new Size(1320, 829);
        tabControl2.TabIndex = 1;
        // 
        // tabPage6
        // 
        tabPage6.AutoScroll = true;
        tabPage6.Controls.Add(pnlResults);
        tabPage6.Location = new Point(4, 32);
        tabPage6.Margin = new Padding(4, 5, 4, 5);
        tabPage6.Name = "tabPage6";
        tabPage6.Padding = new Padding(4, 5, 4, 5);
        tabPage6.Size = new Size(1312, 793);
        tabPage6.TabIndex = 0;
        tabPage6.Text = "DataGrid";
        tabPage6.UseVisualStyleBackColor = true;
        // 
        // panel1
        // 
        pnlResults.AutoSize = true;
        pnlResults.Location = new Point(9, 9);
        pnlResults.Margin = new Padding(4, 5, 4, 5);
        pnlResults.Name = "panel1";
        pnlResults.Size = new Size(750, 265);
        pnlResults.TabIndex = 0;
        // 
        // tabPage8
        // 
        tabPage8.Controls.Add(tbCSV);
        tabPage8.Location = new Point(4, 32);
        tabPage8.Margin = new Padding(4, 5, 4, 5);
        tabPage8.Name = "tabPage8";
        tabPage8.Padding = new Padding(4, 5, 4, 5);
        tabPage8.Size = new Size(1308, 787);
        tabPage8.TabIndex = 4;
        tabPage8.Text = "CSV";
        tabPage8.UseVisualStyleBackColor = true;
        // 
        // tbCSV
        // 
        tbCSV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbCSV.DetectUrls = false;
        tbCSV.Font = new Font("Consolas", 9F);
        tbCSV.Location = new Point(0, 0);
        tbCSV.Margin = new Padding(4, 5, 4, 5);
        tbCSV.Name = "tbCSV";
        tbCSV.ReadOnly = true;
        tbCSV.Size = new Size(1309, 786);
        tbCSV.TabIndex = 3;
        tbCSV.Text = "";
        tbCSV.WordWrap = false;
        // 
        // tabPage2
        // 
        tabPage2.Controls.Add(tbJSON);
        tabPage2.Location = new Point(4, 32);
        tabPage2.Margin = new Padding(4, 5, 4, 5);
        tabPage2.Name = "tabPage2";
        tabPage2.Padding = new Padding(4, 5, 4, 5);
        tabPage2.Size = new Size(1308, 787);
        tabPage2.TabIndex = 1;
        tabPage2.Text = "JSON";
        tabPage2.UseVisualStyleBackColor = true;
        // 
        // tbJSON
        // 
        tbJSON.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbJSON.DetectUrls = false;
        tbJSON.Font = new Font("Consolas", 9F);
        tbJSON.Location = new Point(0, 0);
        tbJSON.Margin = new Padding(4, 5, 4, 5);
        tbJSON.Name = "tbJSON";
        tbJSON.ReadOnly = true;
        tbJSON.Size = new Size(1309, 786);
        tbJSON.TabIndex = 0;
        tbJSON.Text = "";
        tbJSON.WordWrap = false;
        // 
        // tabPage4
        // 
        tabPage4.Controls.Add(tbYml);
        tabPage4.Location = new Point(4, 32);
        tabPage4.Margin = new Padding(4, 5, 4, 5);
        tabPage4.Name = "tabPage4";
        tabPage4.Padding = new Padding(4, 5, 4, 5);
        tabPage4.Size = new Size(1308, 787);
        tabPage4.TabIndex = 2;
        tabPage4.Text = "YML";
        tabPage4.UseVisualStyleBackColor = true;
        // 
        // tbYml
        // 
        tbYml.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbYml.DetectUrls = false;
        tbYml.Font = new Font("Consolas", 9F);
        tbYml.Location = new Point(0, 0);
        tbYml.Margin = new Padding(4, 5, 4, 5);
        tbYml.Name = "tbYml";
        tbYml.ReadOnly = true;
        tbYml.Size = new Size(1309, 786);
        tbYml.TabIndex = 1;
        tbYml.Text = "";
        tbYml.WordWrap = false;
        // 
        // tabPage5
        // 
        tabPage5.Controls.Add(tbXML);
        tabPage5.Location = new Point(4, 32);
        tabPage5.Margin = new Padding(4, 5, 4, 5);
        tabPage5.Name = "tabPage5";
        tabPage5.Padding = new Padding(4, 5, 4, 5);
        tabPage5.Size = new Size(1308, 787);
        tabPage5.TabIndex = 3;
        tabPage5.Text = "XML";
        tabPage5.UseVisualStyleBackColor = true;
        // 
        // tbXML
        // 
        tbXML.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbXML.DetectUrls = false;
        tbXML.Font = new Font("Consolas", 9F);
        tbXML.Location = new Point(0, 0);
        tbXML.Margin = new Padding(4, 5, 4, 5);
        tbXML.Name = "tbXML";
        tbXML.ReadOnly = true;
        tbXML.Size = new Size(1309, 786);
        tbXML.TabIndex = 2;
        tbXML.Text = "";
        tbXML.WordWrap = false;
        // 
        // tabPage3
        // 
        tabPage3.Controls.Add(label1);
        tabPage3.Controls.Add(btnClean);
        tabPage3.Controls.Add(llcWholeWords);
        tabPage3.Controls.Add(llcSensitive);
        tabPage3.Controls.Add(txtFields);
        tabPage3.Controls.Add(txtBoxFields);
        tabPage3.Location = new Point(4, 29);
        tabPage3.Margin = new Padding(4, 5, 4, 5);
        tabPage3.Name = "tabPage3";
        tabPage3.Padding = new Padding(4, 5, 4, 5);
        tabPage3.Size = new Size(1328, 839);
        tabPage3.TabIndex = 2;
        tabPage3.Text = "Initial Template";
        tabPage3.UseVisualStyleBackColor = true;
        // 
        // label1
        // 
        label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        label1.AutoSize = true;
        label1.Location = new Point(645, 15);
        label1.Margin = new Padding(4, 0, 4, 0);
        label1.Name = "label1";
        label1.Size = new Size(40, 20);
        label1.TabIndex = 6;
        label1.Text = "Find:";
        // 
        // btnCopyActualTemplate
        // 
        btnClean.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnClean.Location = new Point(1186, 8);
        btnClean.Margin = new Padding(4, 5, 4, 5);
        btnClean.Name = "btnCopyActualTemplate";
        btnClean.Size = new Size(129, 35);
        btnClean.TabIndex = 3;
        btnClean.Text = "Clean";
        toolTip1.SetToolTip(btnClean, "Find the next occurence of a string");
        btnClean.UseVisualStyleBackColor = true;
        btnClean.Click += OnBtnCleanClick;
        // 
        // llcWholeWords
        // 
        llcWholeWords.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        llcWholeWords.AutoSize = true;
        llcWholeWords.Location = new Point(1059, 14);
        llcWholeWords.Margin = new Padding(4, 5, 4, 5);
        llcWholeWords.Name = "llcWholeWords";
        llcWholeWords.Size = new Size(118, 24);
        llcWholeWords.TabIndex = 2;
        llcWholeWords.Text = "Whole words";
        llcWholeWords.UseVisualStyleBackColor = true;
        // 
        // llcSensitive
        // 
        llcSensitive.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        llcSensitive.AutoSize = true;
        llcSensitive.Location = new Point(907, 14);
        llcSensitive.Margin = new Padding(4, 5, 4, 5);
        llcSensitive.Name = "llcSensitive";
        llcSensitive.Size = new Size(137, 24);
        llcSensitive.TabIndex = 1;
        llcSensitive.Text = "Case sensitive";
        llcSensitive.UseVisualStyleBackColor = true;
        // 
        // txtFields
        // 
        txtFields.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        txtFields.Location = new Point(694, 11);
        txtFields.Margin = new Padding(4, 5, 4, 5);
        txtFields.Name = "txtFields";
        txtFields.Size = new Size(198, 26);
        txtFields.TabIndex = 0;
        txtFields.TextChanged += OnTxtFieldsTextChanged;
        // 
        // txtBoxFields
        // 
        txtBoxFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        txtBoxFields.DetectUrls = false;
        txtBoxFields.Font = new Font("Consolas", 9F);
        txtBoxFields.Location = new Point(9, 51);
        txtBoxFields.Margin = new Padding(4, 5, 4, 5);
        txtBoxFields.Name = "txtBoxFields";
        txtBoxFields.ReadOnly = true;
        txtBoxFields.Size = new Size(1304, 770);
        txtBoxFields.TabIndex = 4;
        txtBoxFields.Text = "";
        txtBoxFields.WordWrap = false;
        // 
        // tabPage7
        // 
        tabPage7.Controls.Add(tabControl3);
        tabPage7.Location = new Point(4, 29);
        tabPage7.Margin = new Padding(4, 5, 4, 5);
        tabPage7.Name = "tabPage7";
        tabPage7.Padding = new Padding(4, 5, 4, 5);
        tabPage7.Size = new Size(1328, 839);
        tabPage7.TabIndex = 1;
        tabPage7.Text = "Other";
        tabPage7.UseVisualStyleBackColor = true;
        // 
        // tabControl3
        // 
        tabControl3.Appearance = TabAppearance.FlatButtons;
        tabControl3.Controls.Add(tabPage11);
        tabControl3.Controls.Add(tabPage10);
        tabControl3.Dock = DockStyle.Fill;
        tabControl3.Location = new Point(4, 5);
        tabControl3.Margin = new Padding(4, 5, 4, 5);
        tabControl3.Name = "tabControl3";
        tabControl3.SelectedIndex = 0;
        tabControl3.Size = new Size(1320, 829);
        tabControl3.TabIndex = 2;
        // 
        // tabPage10
        // 
        tabPage10.Controls.Add(tsTables);
        tabPage10.Controls.Add(tbTables);
        tabPage10.Location = new Point(4, 32);
        tabPage10.Margin = new Padding(4, 5, 4, 5);
        tabPage10.Name = "tabPage10";
        tabPage10.Padding = new Padding(4, 5, 4, 5);
        tabPage10.Size = new Size(1312, 793);
        tabPage10.TabIndex = 0;
        tabPage10.Text = "Results";
        tabPage10.UseVisualStyleBackColor = true;
        // 
        // tsTables
        // 
        tsTables.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        tsTables.AutoSize = false;
        tsTables.CanOverflow = false;
        tsTables.Dock = DockStyle.None;
        tsTables.GripStyle = ToolStripGripStyle.Hidden;
        tsTables.ImageScalingSize = new Size(24, 24);
        tsTables.Items.AddRange(new ToolStripItem[] { tsbtnnPasteEscapedInitialTbl });
        tsTables.Location = new Point(1027, 5);
        tsTables.Name = "tsTables";
        tsTables.Padding = new Padding(0, 0, 3, 0);
        tsTables.RenderMode = ToolStripRenderMode.Professional;
        tsTables.Size = new Size(248, 38);
        tsTables.TabIndex = 2;
        tsTables.Text = "toolStrip1";
        // 
        // tsbtnnPasteEscapedInitialTbl
        // 
        tsbtnnPasteEscapedInitialTbl.Alignment = ToolStripItemAlignment.Right;
        tsbtnnPasteEscapedInitialTbl.DisplayStyle = ToolStripItemDisplayStyle.Text;
        tsbtnnPasteEscapedInitialTbl.DropDownItems.AddRange(new ToolStripItem[] { toolStripMenuItem4, toolStripMenuItem5, toolStripMenuItem6 });
        tsbtnnPasteEscapedInitialTbl.Image = (System.Drawing.Image)resources.GetObject("tsbtnnPasteEscapedInitialTbl.Image");
        tsbtnnPasteEscapedInitialTbl.ImageTransparentColor = System.Drawing.Color.Magenta;
        tsbtnnPasteEscapedInitialTbl.Name = "tsbtnnPasteEscapedInitialTbl";
        tsbtnnPasteEscapedInitialTbl.Size = new Size(180, 33);
        tsbtnnPasteEscapedInitialTbl.Text = "Copy";
        tsbtnnPasteEscapedInitialTbl.ToolTipText = "Copy to clipboard...";
        tsbtnnPasteEscapedInitialTbl.ButtonClick += OnTxbnCopyClick;
        // 
        // toolStripMenuItem4
        // 
        toolStripMenuItem4.Name = "toolStripMenuItem4";
        toolStripMenuItem4.Size = new Size(343, 34);
        toolStripMenuItem4.Text = "Pdf Path";
        toolStripMenuItem4.Click += OnTxbnCopyEscapedClick;
        // 
        // toolStripMenuItem5
        // 
        toolStripMenuItem5.Name = "toolStripMenuItem5";
        toolStripMenuItem5.Size = new Size(343, 34);
        toolStripMenuItem5.Text = "Pdf Path, Escaped";
        toolStripMenuItem5.Click += OnMnuCopyB64;
        // 
        // toolStripMenuItem6
        // 
        toolStripMenuItem6.Name = "toolStripMenuItem6";
        toolStripMenuItem6.Size = new Size(343, 34);
        toolStripMenuItem6.Text = "Escaped as Base64";
        toolStripMenuItem6.Click += OnMenuCopyToEscapedClick;
        // 
        // tbTables
        // 
        tbTables.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbTables.DetectUrls = false;
        tbTables.Font = new Font("Consolas", 9F);
        tbTables.Location = new Point(0, 0);
        tbTables.Margin = new Padding(4, 5, 4, 5);
        tbTables.Name = "tbTables";
        tbTables.ReadOnly = true;
        tbTables.Size = new Size(1302, 768);
        tbTables.TabIndex = 1;
        tbTables.Text = "";
        tbTables.WordWrap = false;
        // 
        // tabPage11
        // 
        tabPage11.Controls.Add(tsFields);
        tabPage11.Controls.Add(tbFields);
        tabPage11.Location = new Point(4, 32);
        tabPage11.Margin = new Padding(4, 5, 4, 5);
        tabPage11.Name = "tabPage11";
        tabPage11.Padding = new Padding(4, 5, 4, 5);
        tabPage11.Size = new Size(1308, 787);
        tabPage11.TabIndex = 1;
        tabPage11.Text = "Initial Template";
        tabPage11.UseVisualStyleBackColor = true;
        // 
        // tsFields
        // 
        tsFields.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        tsFields.AutoSize = false;
        tsFields.CanOverflow = false;
        tsFields.Dock = DockStyle.None;
        tsFields.GripStyle = ToolStripGripStyle.Hidden;
        tsFields.ImageScalingSize = new Size(24, 24);
        tsFields.Items.AddRange(new ToolStripItem[] { toolStripSplitButton1 });
        tsFields.Location = new Point(1059, 5);
        tsFields.Name = "tsFields";
        tsFields.Padding = new Padding(0, 0, 3, 0);
        tsFields.RenderMode = ToolStripRenderMode.Professional;
        tsFields.Size = new Size(248, 38);
        tsFields.TabIndex = 3;
        tsFields.Text = "toolStrip1";
        // 
        // toolStripSplitButton1
        // 
        toolStripSplitButton1.Alignment = ToolStripItemAlignment.Right;
        toolStripSplitButton1.DisplayStyle = ToolStripItemDisplayStyle.Text;
        toolStripSplitButton1.DropDownItems.AddRange(new ToolStripItem[] { toolStripMenuItem1, toolStripMenuItem2, toolStripMenuItem3 });
        toolStripSplitButton1.Image = (System.Drawing.Image)resources.GetObject("toolStripSplitButton1.Image");
        toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
        toolStripSplitButton1.Name = "toolStripSplitButton1";
        toolStripSplitButton1.Size = new Size(180, 33);
        toolStripSplitButton1.Text = "Copy";
        toolStripSplitButton1.ToolTipText = "Copy to clipboard...";
        toolStripSplitButton1.ButtonClick += OnTxbnCopyClick;
        // 
        // toolStripMenuItem1
        // 
        toolStripMenuItem1.Name = "toolStripMenuItem1";
        toolStripMenuItem1.Size = new Size(343, 34);
        toolStripMenuItem1.Text = "Pdf Path";
        toolStripMenuItem1.Click += OnTxbnCopyEscapedClick;
        // 
        // toolStripMenuItem2
        // 
        toolStripMenuItem2.Name = "toolStripMenuItem2";
        toolStripMenuItem2.Size = new Size(343, 34);
        toolStripMenuItem2.Text = "Pdf Path, Escaped";
        toolStripMenuItem2.Click += OnMnuCopyB64;
        // 
        // toolStripMenuItem3
        // 
        toolStripMenuItem3.Name = "toolStripMenuItem3";
        toolStripMenuItem3.Size = new Size(343, 34);
        toolStripMenuItem3.Text = "Escaped as Base64";
        toolStripMenuItem3.Click += OnMenuCopyToEscapedClick;
        // 
        // tbFields
        // 
        tbFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tbFields.DetectUrls = false;
        tbFields.Font = new Font("Consolas", 9F);
        tbFields.Location = new Point(0, 0);
        tbFields.Margin = new Padding(4, 5, 4, 5);
        tbFields.Name = "tbFields";
        tbFields.ReadOnly = true;
        tbFields.Size = new Size(1309, 782);
        tbFields.TabIndex = 2;
        tbFields.Text = "";
        tbFields.WordWrap = false;
        // 
        // tabPage9
        // 
        tabPage9.Controls.Add(txtBoxResults);
        tabPage9.Location = new Point(4, 29);
        tabPage9.Margin = new Padding(4, 5, 4, 5);
        tabPage9.Name = "tabPage9";
        tabPage9.Padding = new Padding(4, 5, 4, 5);
        tabPage9.Size = new Size(1328, 839);
        tabPage9.TabIndex = 3;
        tabPage9.Text = "Warnings";
        tabPage9.UseVisualStyleBackColor = true;
        // 
        // txtBoxResults
        // 
        txtBoxResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        txtBoxResults.DetectUrls = false;
        txtBoxResults.Font = new Font("Consolas", 9F);
        txtBoxResults.Location = new Point(9, 9);
        txtBoxResults.Margin = new Padding(4, 5, 4, 5);
        txtBoxResults.Name = "txtBoxResults";
        txtBoxResults.ReadOnly = true;
        txtBoxResults.Size = new Size(1304, 812);
        txtBoxResults.TabIndex = 2;
        txtBoxResults.Text = "";
        txtBoxResults.WordWrap = false;
        // 
        // btnOk
        // 
        btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnOk.DialogResult = DialogResult.Cancel;
        btnOk.Location = new Point(1242, 900);
        btnOk.Margin = new Padding(4, 5, 4, 5);
        btnOk.Name = "btnOk";
        btnOk.Size = new Size(112, 35);
        btnOk.TabIndex = 1;
        btnOk.Text = "OK";
        btnOk.UseVisualStyleBackColor = true;
        btnOk.Click += OnBtnOkClick;
        // 
        // btnSave
        // 
        btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnSave.Location = new Point(1066, 902);
        btnSave.Margin = new Padding(4, 5, 4, 5);
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(168, 35);
        btnSave.TabIndex = 2;
        btnSave.Text = "Save Tab As...";
        toolTip1.SetToolTip(btnSave, "Save content of the shosen tab as a file");
        btnSave.UseVisualStyleBackColor = true;
        btnSave.Click += OnSaveTabAsClick;
        // 
        // TestTemplate
        // 
        AcceptButton = btnOk;
        AutoScaleDimensions = new SizeF(144F, 144F);
        AutoScaleMode = AutoScaleMode.Dpi;
        CancelButton = btnOk;
        ClientSize = new Size(1372, 954);
        Controls.Add(btnSave);
        Controls.Add(btnOk);
        Controls.Add(tabControl1);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Margin = new Padding(4, 5, 4, 5);
        Name = "TestTemplate";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Testing template";
        tabControl1.ResumeLayout(false);
        tabPage1.ResumeLayout(false);
        tabControl2.ResumeLayout(false);
        tabPage6.ResumeLayout(false);
        tabPage6.PerformLayout();
        tabPage8.ResumeLayout(false);
        tabPage2.ResumeLayout(false);
        tabPage4.ResumeLayout(false);
        tabPage5.ResumeLayout(false);
        tabPage3.ResumeLayout(false);
        tabPage3.PerformLayout();
        tabPage7.ResumeLayout(false);
        tabControl3.ResumeLayout(false);
        tabPage10.ResumeLayout(false);
        tsTables.ResumeLayout(false);
        tsTables.PerformLayout();
        tabPage11.ResumeLayout(false);
        tsFields.ResumeLayout(false);
        tsFields.PerformLayout();
        tabPage9.ResumeLayout(false);
        ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnClean;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.CheckBox llcSensitive;
    private System.Windows.Forms.CheckBox llcWholeWords;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Panel pnlResults;
    private HighlightTextBox txtBoxFields;
    private System.ComponentModel.BackgroundWorker backgroundWorker;
    private System.Windows.Forms.RichTextBox txtBoxResults;
    private System.Windows.Forms.RichTextBox tbCSV;
    private System.Windows.Forms.RichTextBox tbYml;
    private System.Windows.Forms.RichTextBox tbXML;
    private System.Windows.Forms.RichTextBox tbTables;
    private System.Windows.Forms.RichTextBox tbFields;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabControl tabControl2;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage6;
    private System.Windows.Forms.TabPage tabPage8;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.RichTextBox tbJSON;
    private System.Windows.Forms.TabPage tabPage4;
    private System.Windows.Forms.TabPage tabPage5;
    private System.Windows.Forms.TabPage tabPage3;
    private System.Windows.Forms.TabPage tabPage7;
    private System.Windows.Forms.TabPage tabPage9;
    private System.Windows.Forms.TabControl tabControl3;
    private System.Windows.Forms.TabPage tabPage10;
    private System.Windows.Forms.TabPage tabPage11;
    private System.Windows.Forms.TextBox txtFields;
    private System.Windows.Forms.ToolStrip tsTables;
    private System.Windows.Forms.ToolStrip tsFields;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
    private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
    private System.Windows.Forms.ToolStripSplitButton tsbtnnPasteEscapedInitialTbl;

}
