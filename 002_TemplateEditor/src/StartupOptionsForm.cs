/*
 * A modal dialog that edits one shared setting through a single check box, whether recent
 * documents load at startup. The constructor copies the setting from Program.DefaultConfig into
 * the box, and only the OK click writes it back, so closing with Cancel or Escape leaves the
 * setting unchanged.
 */
using System;
using System.Windows.Forms;


class StartupOptionsForm : Form
{

    private System.ComponentModel.IContainer components = null;
    private Button cancelButton;
    private Button okButton;
    private ToolTip toolTip;
    private CheckBox loadRecentCheckBox;


    public StartupOptionsForm()
    {
        InitializeComponent();
        loadRecentCheckBox.Checked = Program.DefaultConfig.LoadRecentDocumentsAtStartup;
    }


    private void OkButton_Click(object sender, EventArgs e)
    {
        Program.DefaultConfig.LoadRecentDocumentsAtStartup = loadRecentCheckBox.Checked;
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
        components = new System.ComponentModel.Container();
        cancelButton = new Button();
        okButton = new Button();
        toolTip = new System.Windows.Forms.ToolTip(components);
        loadRecentCheckBox = new CheckBox();
        SuspendLayout();
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new System.Drawing.Point(415, 184);
        cancelButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        cancelButton.Name = StringDecoder.Decode("", 60373);
        cancelButton.Size = new System.Drawing.Size(112, 36);
        cancelButton.TabIndex = 5;
        cancelButton.Text = StringDecoder.Decode("", 62436);
        cancelButton.UseVisualStyleBackColor = true;
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new System.Drawing.Point(294, 184);
        okButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        okButton.Name = StringDecoder.Decode("", 59200);
        okButton.Size = new System.Drawing.Size(112, 36);
        okButton.TabIndex = 4;
        okButton.Text = StringDecoder.Decode("", 62734);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OkButton_Click;
        loadRecentCheckBox.AutoSize = true;
        loadRecentCheckBox.Location = new System.Drawing.Point(18, 19);
        loadRecentCheckBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        loadRecentCheckBox.Name = StringDecoder.Decode("", 62870);
        loadRecentCheckBox.Size = new System.Drawing.Size(375, 24);
        loadRecentCheckBox.TabIndex = 6;
        loadRecentCheckBox.Text = StringDecoder.Decode("", 60230);
        loadRecentCheckBox.UseVisualStyleBackColor = true;
        AcceptButton = okButton;
        AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        CancelButton = cancelButton;
        ClientSize = new System.Drawing.Size(546, 239);
        Controls.Add(loadRecentCheckBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringDecoder.Decode("", 60121);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = StringDecoder.Decode("", 60121);
        ResumeLayout(false);
        PerformLayout();
    }
}
