/*
 * A dialog that shows the text built by the owning BarcodeImageForm's FormatSummary in a JSON-mode
 * CodeHighlightBox and lets the user reshape, copy or export it. The three checkable menu items
 * each flip a flag in AppConfig.Settings and then call RefreshResult, which rebuilds the text from
 * those settings, so the settings rather than the menu checks drive the output. The copy buttons
 * place the shown text on the clipboard unchanged, after RestoreText, or after RestoreText wrapped
 * between two fixed strings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

internal class BarcodeResultForm : Form
{
    /// <summary>
    /// Set once by the constructor and dereferenced by RefreshResult and openInBrowser_Click, so it
    /// must not be null.
    /// </summary>
    private readonly BarcodeImageForm mainForm;

    private IContainer components;
    private Button btnClose;
    private Panel pnlInfo;
    private Button btnDocs;
    private Label label2;
    private Label label1;
    private LinkLabel linkLabel2;
    private LinkLabel linkLabel1;
    private Label lblHeader;
    private Panel pnlResult;
    private ToolStrip tsBrowsers;
    private ToolStripDropDownButton tsddbOptions;
    private ToolStripMenuItem tsbSimplified;
    private ToolStripMenuItem tsbIndented;
    private ToolStripMenuItem tsbSingleQuotes;
    private ToolStrip tsCopy;
    private ToolStripButton tsbCopyAll;
    private ToolStripButton tsbCopySimple;
    private ToolStripButton tsbCopyComplex;
    private CodeHighlightBox txtResult;
    private ToolTip toolTip1;
    private Button btnOpenInBrowser;

    public BarcodeResultForm(BarcodeImageForm form)
    {
        mainForm = form;
        // Must run before the lines below, which set properties on controls that
        // InitializeComponent creates.
        InitializeComponent();
        tsBrowsers.Renderer = new EditorToolStripRenderer();
        tsbSimplified.Checked = AppConfig.Settings.ProfileSimplified;
        tsbIndented.Checked = AppConfig.Settings.ProfileIndented;
        tsbSingleQuotes.Checked = AppConfig.Settings.ProfileSingleQuotes;
        // Word wrap is kept as the inverse of the indented option, both here and in
        // tsbIndented_Click.
        txtResult.WordWrap = !AppConfig.Settings.ProfileIndented;
    }

    protected override void OnLoad(EventArgs e)
    {
        // Runs before base.OnLoad raises the Load event, so the text is already filled when Load
        // handlers run.
        RefreshResult();
        base.OnLoad(e);
    }

    private void RefreshResult()
    {
        // The Tag is the value btnDocs_Click later reads as a URL, and it is assigned again on
        // each refresh.
        btnDocs.Tag = StringLookup.Get("", 57497);
        toolTip1.SetToolTip(btnDocs, StringLookup.Get("", 62835));

        // The options come from AppConfig.Settings, so each toggle handler must store its flag
        // before it calls this method.
        string json = mainForm.FormatSummary(AppConfig.Settings.ProfileIndented, AppConfig.Settings.ProfileSingleQuotes, AppConfig.Settings.ProfileSimplified);
        txtResult.Text = json;
        // Clears the edit flag that setting Text programmatically would otherwise leave raised.
        txtResult.Modified = false;
    }

    private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Both link labels share this handler, and it copies the clicked label's own text instead
        // of opening it.
        LinkLabel link = (LinkLabel)sender;
        Clipboard.SetText(link.Text);
    }

    private void tsbSimplified_Click(object sender, EventArgs e)
    {
        tsbSimplified.Checked = tsbSimplified.Checked ? false : true;
        AppConfig.Settings.ProfileSimplified = tsbSimplified.Checked;
        RefreshResult();
    }

    private void tsbIndented_Click(object sender, EventArgs e)
    {
        tsbIndented.Checked = tsbIndented.Checked ? false : true;
        AppConfig.Settings.ProfileIndented = tsbIndented.Checked;
        // Wrapping is changed before the refresh so the new text is laid out under the new mode.
        txtResult.WordWrap = !AppConfig.Settings.ProfileIndented;
        RefreshResult();
    }

    private void tsbSingleQuotes_Click(object sender, EventArgs e)
    {
        tsbSingleQuotes.Checked = tsbSingleQuotes.Checked ? false : true;
        AppConfig.Settings.ProfileSingleQuotes = tsbSingleQuotes.Checked;
        RefreshResult();
    }

    private void tsbCopyAll_Click(object sender, EventArgs e)
    {
        // Adds fixed text before and after the RestoreText output.
        Clipboard.SetText(StringLookup.Get("", 62760) + BarcodeResultForm.RestoreText(txtResult.Text) + StringLookup.Get("", 60477));
    }

    private void tsbCopySimple_Click(object sender, EventArgs e)
    {
        Clipboard.SetText(BarcodeResultForm.RestoreText(txtResult.Text));
    }

    private void tsbCopyComplex_Click(object sender, EventArgs e)
    {
        Clipboard.SetText(txtResult.Text);
    }

    /// <summary>
    /// Runs eight replacements in a row over the whole text, each on the result of the one before,
    /// so changing their order can change the output when one replacement produces text that a
    /// later pattern matches.
    /// </summary>
    internal static string RestoreText(string text)
    {
        StringBuilder final = new StringBuilder(text);
        final.Replace(StringLookup.Get("", 63374), StringLookup.Get("", 61880));
        final.Replace(StringLookup.Get("", 61730), StringLookup.Get("", 58373));
        final.Replace(StringLookup.Get("", 63346), StringLookup.Get("", 58276));
        final.Replace(StringLookup.Get("", 59683), StringLookup.Get("", 61114));
        final.Replace(StringLookup.Get("", 63408), StringLookup.Get("", 61210));
        final.Replace(StringLookup.Get("", 62201), StringLookup.Get("", 58023));
        final.Replace(StringLookup.Get("", 57504), StringLookup.Get("", 58068));
        final.Replace(StringLookup.Get("", 58633), StringLookup.Get("", 61763));
        return final.ToString();
    }

    /// <summary>
    /// Has the same eight-step sequential replacement shape as RestoreText but uses its own pairs
    /// of lookup strings.
    /// </summary>
    internal static string EncodeText(string text)
    {
        StringBuilder final = new StringBuilder(text);
        final.Replace(StringLookup.Get("", 58780), StringLookup.Get("", 58587));
        final.Replace(StringLookup.Get("", 63267), StringLookup.Get("", 63669));
        final.Replace(StringLookup.Get("", 58412), StringLookup.Get("", 61608));
        final.Replace(StringLookup.Get("", 58282), StringLookup.Get("", 63730));
        final.Replace(StringLookup.Get("", 62203), StringLookup.Get("", 58366));
        final.Replace(StringLookup.Get("", 61891), StringLookup.Get("", 60973));
        final.Replace(StringLookup.Get("", 57965), StringLookup.Get("", 58555));
        final.Replace(StringLookup.Get("", 61424), StringLookup.Get("", 59656));
        return final.ToString();
    }

    private void btnDocs_Click(object sender, EventArgs e)
    {
        try
        {
            // A Tag that is not a string becomes null, and the null or empty check then skips the
            // launch, while any exception from Process.Start appears only as a message box.
            string url = btnDocs.Tag as string;
            if (!string.IsNullOrEmpty(url))
                System.Diagnostics.Process.Start(url);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }

    private void openInBrowser_Click(object sender, EventArgs e)
    {
        // The output path is the current file's name plus a suffix, and WriteAllText overwrites
        // any file already there.
        string fileName = mainForm.CurrentFile + StringLookup.Get("", 57930);

        string jsonText = txtResult.Text;
        System.IO.File.WriteAllText(fileName, jsonText);
        
        // Starts a process whose argument string wraps the written file's path between two lookup
        // strings.
        System.Diagnostics.Process.Start(StringLookup.Get("", 61190), StringLookup.Get("", 61298) + fileName + StringLookup.Get("", 61356));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            // The container owns toolTip1, so disposing it releases the tooltip.
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout is suspended on the panels, tool strips and form while controls are configured and
    /// handlers attached, then resumed at the end in one pass.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        btnClose = new Button();
        pnlInfo = new Panel();
        btnDocs = new Button();
        label2 = new Label();
        label1 = new Label();
        linkLabel2 = new LinkLabel();
        linkLabel1 = new LinkLabel();
        lblHeader = new Label();
        pnlResult = new Panel();
        tsBrowsers = new ToolStrip();
        tsddbOptions = new ToolStripDropDownButton();
        tsbSimplified = new ToolStripMenuItem();
        tsbIndented = new ToolStripMenuItem();
        tsbSingleQuotes = new ToolStripMenuItem();
        txtResult = new CodeHighlightBox();
        tsCopy = new ToolStrip();
        tsbCopyAll = new ToolStripButton();
        tsbCopySimple = new ToolStripButton();
        tsbCopyComplex = new ToolStripButton();
        toolTip1 = new ToolTip(components);
        btnOpenInBrowser = new Button();
        pnlInfo.SuspendLayout();
        pnlResult.SuspendLayout();
        tsBrowsers.SuspendLayout();
        tsCopy.SuspendLayout();
        SuspendLayout();
        // 
        // btnClose
        // 
        btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnClose.DialogResult = DialogResult.Cancel;
        btnClose.Location = new Point(1197, 1079);
        btnClose.Margin = new Padding(6);
        btnClose.Name = StringLookup.Get("", 62228);
        btnClose.Size = new Size(213, 56);
        btnClose.TabIndex = 0;
        btnClose.Text = StringLookup.Get("", 60775);
        btnClose.UseVisualStyleBackColor = true;
        // 
        // pnlInfo
        // 
        pnlInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        pnlInfo.BackColor = SystemColors.Info;
        pnlInfo.BorderStyle = BorderStyle.FixedSingle;
        pnlInfo.Controls.Add(btnDocs);
        pnlInfo.Controls.Add(label2);
        pnlInfo.Controls.Add(label1);
        pnlInfo.Controls.Add(linkLabel2);
        pnlInfo.Controls.Add(linkLabel1);
        pnlInfo.Controls.Add(lblHeader);
        pnlInfo.Location = new Point(27, 26);
        pnlInfo.Margin = new Padding(8, 9, 8, 9);
        pnlInfo.Name = StringLookup.Get("", 59720);
        pnlInfo.Padding = new Padding(13, 11, 13, 11);
        pnlInfo.Size = new Size(1381, 215);
        pnlInfo.TabIndex = 44;
        // 
        // btnDocs
        // 
        btnDocs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnDocs.Image = BarCodeReader.Properties.Resources.DocsIcon;
        btnDocs.Location = new Point(1288, 137);
        btnDocs.Margin = new Padding(8, 9, 8, 9);
        btnDocs.Name = StringLookup.Get("", 61556);
        btnDocs.Size = new Size(82, 68);
        btnDocs.TabIndex = 5;
        btnDocs.UseVisualStyleBackColor = true;
        btnDocs.Click += new EventHandler(btnDocs_Click);
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(21, 154);
        label2.Margin = new Padding(8, 0, 8, 0);
        label2.Name = StringLookup.Get("", 57828);
        label2.Size = new Size(310, 37);
        label2.TabIndex = 4;
        label2.Text = StringLookup.Get("", 63202);
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(21, 102);
        label1.Margin = new Padding(8, 0, 8, 0);
        label1.Name = StringLookup.Get("", 60830);
        label1.Size = new Size(265, 37);
        label1.TabIndex = 3;
        label1.Text = StringLookup.Get("", 62059);
        // 
        // linkLabel2
        // 
        linkLabel2.AutoSize = true;
        linkLabel2.Font = new Font(StringLookup.Get("", 60283), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        linkLabel2.Location = new Point(359, 154);
        linkLabel2.Margin = new Padding(8, 0, 8, 0);
        linkLabel2.Name = StringLookup.Get("", 60848);
        linkLabel2.Size = new Size(755, 38);
        linkLabel2.TabIndex = 2;
        linkLabel2.TabStop = true;
        linkLabel2.Text = StringLookup.Get("", 63056);
        linkLabel2.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel_LinkClicked);
        // 
        // linkLabel1
        // 
        linkLabel1.AutoSize = true;
        linkLabel1.Font = new Font(StringLookup.Get("", 60283), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        linkLabel1.Location = new Point(359, 102);
        linkLabel1.Margin = new Padding(8, 0, 8, 0);
        linkLabel1.Name = StringLookup.Get("", 60131);
        linkLabel1.Size = new Size(791, 38);
        linkLabel1.TabIndex = 1;
        linkLabel1.TabStop = true;
        linkLabel1.Text = StringLookup.Get("", 57358);
        linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel_LinkClicked);
        // 
        // lblHeader
        // 
        lblHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        lblHeader.Location = new Point(21, 11);
        lblHeader.Margin = new Padding(8, 0, 8, 0);
        lblHeader.Name = StringLookup.Get("", 59989);
        lblHeader.Size = new Size(1336, 89);
        lblHeader.TabIndex = 0;
        lblHeader.Text = StringLookup.Get("", 58615);
        // 
        // pnlResult
        // 
        pnlResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        pnlResult.BorderStyle = BorderStyle.FixedSingle;
        pnlResult.Controls.Add(tsBrowsers);
        pnlResult.Controls.Add(txtResult);
        pnlResult.Controls.Add(tsCopy);
        pnlResult.Location = new Point(27, 261);
        pnlResult.Margin = new Padding(8, 9, 8, 9);
        pnlResult.Name = StringLookup.Get("", 60348);
        pnlResult.Padding = new Padding(6, 6, 0, 0);
        pnlResult.Size = new Size(1381, 801);
        pnlResult.TabIndex = 45;
        // 
        // tsBrowsers
        // 
        tsBrowsers.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        tsBrowsers.Dock = DockStyle.None;
        tsBrowsers.GripStyle = ToolStripGripStyle.Hidden;
        tsBrowsers.ImageScalingSize = new Size(24, 24);
        tsBrowsers.Items.AddRange(new ToolStripItem[] { tsddbOptions });
        tsBrowsers.Location = new Point(1307, 6);
        tsBrowsers.Name = StringLookup.Get("", 60002);
        tsBrowsers.Padding = new Padding(0, 0, 6, 0);
        tsBrowsers.Size = new Size(63, 37);
        tsBrowsers.TabIndex = 4;
        tsBrowsers.Text = StringLookup.Get("", 59410);
        // 
        // tsddbOptions
        // 
        tsddbOptions.Alignment = ToolStripItemAlignment.Right;
        tsddbOptions.DisplayStyle = ToolStripItemDisplayStyle.Image;
        tsddbOptions.DropDownItems.AddRange(new ToolStripItem[] { tsbSimplified, tsbIndented, tsbSingleQuotes });
        tsddbOptions.Image = BarCodeReader.Properties.Resources.SettingsIcon;
        tsddbOptions.ImageTransparentColor = Color.Magenta;
        tsddbOptions.Name = StringLookup.Get("", 60293);
        tsddbOptions.Size = new Size(55, 28);
        tsddbOptions.Text = StringLookup.Get("", 62726);
        tsddbOptions.ToolTipText = StringLookup.Get("", 59435);
        // 
        // tsbSimplified
        // 
        tsbSimplified.Name = StringLookup.Get("", 59797);
        tsbSimplified.Size = new Size(488, 66);
        tsbSimplified.Text = StringLookup.Get("", 57579);
        tsbSimplified.Click += new EventHandler(tsbSimplified_Click);
        // 
        // tsbIndented
        // 
        tsbIndented.Name = StringLookup.Get("", 61141);
        tsbIndented.Size = new Size(488, 66);
        tsbIndented.Text = StringLookup.Get("", 61864);
        tsbIndented.Click += new EventHandler(tsbIndented_Click);
        // 
        // tsbSingleQuotes
        // 
        tsbSingleQuotes.Name = StringLookup.Get("", 63469);
        tsbSingleQuotes.Size = new Size(488, 66);
        tsbSingleQuotes.Text = StringLookup.Get("", 61795);
        tsbSingleQuotes.Click += new EventHandler(tsbSingleQuotes_Click);
        // 
        // txtResult
        // 
        txtResult.BorderStyle = BorderStyle.None;
        txtResult.Dock = DockStyle.Fill;
        txtResult.Font = new Font(StringLookup.Get("", 60283), 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
        txtResult.HighlightPattern = null;
        txtResult.Location = new Point(6, 6);
        txtResult.Margin = new Padding(6);
        txtResult.Name = StringLookup.Get("", 62538);
        txtResult.Size = new Size(1373, 597);
        txtResult.Language = WrapMode.Json;
        txtResult.TabIndex = 5;
        txtResult.Text = "";
        // 
        // tsCopy
        // 
        tsCopy.AutoSize = false;
        tsCopy.CanOverflow = false;
        tsCopy.Dock = DockStyle.Bottom;
        tsCopy.GripStyle = ToolStripGripStyle.Hidden;
        tsCopy.ImageScalingSize = new Size(24, 24);
        tsCopy.Items.AddRange(new ToolStripItem[] { tsbCopyAll, tsbCopySimple, tsbCopyComplex });
        tsCopy.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
        tsCopy.Location = new Point(6, 603);
        tsCopy.Name = StringLookup.Get("", 58779);
        tsCopy.Padding = new Padding(0, 0, 6, 0);
        tsCopy.Size = new Size(1373, 196);
        tsCopy.TabIndex = 3;
        tsCopy.Text = StringLookup.Get("", 59410);
        // 
        // tsbCopyAll
        // 
        tsbCopyAll.ImageTransparentColor = Color.Magenta;
        tsbCopyAll.Name = StringLookup.Get("", 59552);
        tsbCopyAll.Size = new Size(1366, 52);
        tsbCopyAll.Text = StringLookup.Get("", 62247);
        tsbCopyAll.TextAlign = ContentAlignment.MiddleLeft;
        tsbCopyAll.ToolTipText = StringLookup.Get("", 58470);
        tsbCopyAll.Click += new EventHandler(tsbCopyAll_Click);
        // 
        // tsbCopySimple
        // 
        tsbCopySimple.ImageTransparentColor = Color.Magenta;
        tsbCopySimple.Name = StringLookup.Get("", 62926);
        tsbCopySimple.Size = new Size(1366, 52);
        tsbCopySimple.Text = StringLookup.Get("", 63357);
        tsbCopySimple.TextAlign = ContentAlignment.MiddleLeft;
        tsbCopySimple.ToolTipText = StringLookup.Get("", 63151);
        tsbCopySimple.Click += new EventHandler(tsbCopySimple_Click);
        // 
        // tsbCopyComplex
        // 
        tsbCopyComplex.ImageTransparentColor = Color.Magenta;
        tsbCopyComplex.Name = StringLookup.Get("", 61318);
        tsbCopyComplex.Size = new Size(1366, 52);
        tsbCopyComplex.Text = StringLookup.Get("", 60778);
        tsbCopyComplex.TextAlign = ContentAlignment.MiddleLeft;
        tsbCopyComplex.ToolTipText = StringLookup.Get("", 60973);
        tsbCopyComplex.Click += new EventHandler(tsbCopyComplex_Click);
        // 
        // btnOpenInBrowser
        // 
        btnOpenInBrowser.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnOpenInBrowser.Location = new Point(27, 1079);
        btnOpenInBrowser.Margin = new Padding(6);
        btnOpenInBrowser.Name = StringLookup.Get("", 61441);
        btnOpenInBrowser.Size = new Size(700, 56);
        btnOpenInBrowser.TabIndex = 47;
        btnOpenInBrowser.Text = StringLookup.Get("", 60554);
        btnOpenInBrowser.UseVisualStyleBackColor = true;
        btnOpenInBrowser.Click += new EventHandler(openInBrowser_Click);
        // 
        // BarcodeResultForm
        // 
        AutoScaleDimensions = new SizeF(19f, 37f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnClose;
        ClientSize = new Size(1436, 1156);
        Controls.Add(btnOpenInBrowser);
        Controls.Add(pnlResult);
        Controls.Add(pnlInfo);
        Controls.Add(btnClose);
        Margin = new Padding(6);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringLookup.Get("", 60617);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = StringLookup.Get("", 57460);
        pnlInfo.ResumeLayout(false);
        pnlInfo.PerformLayout();
        pnlResult.ResumeLayout(false);
        pnlResult.PerformLayout();
        tsBrowsers.ResumeLayout(false);
        tsBrowsers.PerformLayout();
        tsCopy.ResumeLayout(false);
        tsCopy.PerformLayout();
        ResumeLayout(false);
    }
}
