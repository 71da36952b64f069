/*
 * Edits two strings in a modal dialog with two text boxes. The caller sets FirstText and
 * SecondText before showing the dialog, and OnLoad copies them into the boxes. OnClosing copies
 * the box contents back only when the dialog closes with OK, so Cancel leaves both properties at
 * what the caller set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Dialog asking for two text values
/// </summary>
internal sealed class InputDialog : Form
{
	private string m_strTitle, m_strComment;
	private System.ComponentModel.IContainer components;
	private Label m_lblPrompt;
	private Label m_lblTitle;
	private TextBox m_sbTitle;
	private TextBox m_sbComment;
	private Label m_lblComment;
	private Button m_btnCancel;
	private Button m_btnOK;

	public string FirstText
	{
		get {return m_strTitle;}
		set {m_strTitle = value;}
	}
	public string SecondText
	{
		get {return m_strComment;}
		set {m_strComment = value;}
	}

	public InputDialog()
	{
		InitializeComponent();
	}

	protected override void OnLoad(EventArgs e)
	{
		// Load runs before the form is first shown, so property values set after that never reach
		// the boxes; a null value shows as an empty box.
		m_sbTitle.Text = FirstText;
		m_sbComment.Text = SecondText;
		base.OnLoad (e);
	}

	protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
	{
        switch (this.DialogResult)
        {
            case DialogResult.OK:
                {
                    FirstText = m_sbTitle.Text;
                    SecondText = m_sbComment.Text;
                    break;
                }
            default:
                {
                    break;
                }
        }
		base.OnClosing (e);
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		m_lblPrompt = new Label();
		m_lblTitle = new Label();
		m_sbTitle = new TextBox();
		m_sbComment = new TextBox();
		m_lblComment = new Label();
		m_btnCancel = new Button();
		m_btnOK = new Button();

		SuspendLayout();

		m_lblPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		m_lblPrompt.Location = new Point(18, 14);
		m_lblPrompt.Margin = new Padding(4, 0, 4, 0);
		m_lblPrompt.Name = StringLookup.Get("", 57916);
		m_lblPrompt.Size = new Size(482, 63);
		m_lblPrompt.TabIndex = 0;
		m_lblPrompt.Text = StringLookup.Get("", 59818);

		m_lblTitle.AutoSize = true;
		m_lblTitle.Location = new Point(18, 86);
		m_lblTitle.Margin = new Padding(4, 0, 4, 0);
		m_lblTitle.Name = StringLookup.Get("", 60073);
		m_lblTitle.Size = new Size(110, 20);
		m_lblTitle.TabIndex = 1;
		m_lblTitle.Text = StringLookup.Get("", 60933);

		m_sbTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		m_sbTitle.Location = new Point(140, 82);
		m_sbTitle.Margin = new Padding(4, 5, 4, 5);
		m_sbTitle.Name = StringLookup.Get("", 57473);
		m_sbTitle.Size = new Size(358, 26);
		m_sbTitle.TabIndex = 0;

		m_sbComment.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		m_sbComment.Location = new Point(140, 122);
		m_sbComment.Margin = new Padding(4, 5, 4, 5);
		m_sbComment.Name = StringLookup.Get("", 62184);
		m_sbComment.Size = new Size(358, 26);
		m_sbComment.TabIndex = 1;

		m_lblComment.AutoSize = true;
		m_lblComment.Location = new Point(18, 126);
		m_lblComment.Margin = new Padding(4, 0, 4, 0);
		m_lblComment.Name = StringLookup.Get("", 63642);
		m_lblComment.Size = new Size(94, 20);
		m_lblComment.TabIndex = 4;
		m_lblComment.Text = StringLookup.Get("", 59161);

		m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		m_btnCancel.DialogResult = DialogResult.Cancel;
		m_btnCancel.Location = new Point(387, 195);
		m_btnCancel.Margin = new Padding(4, 5, 4, 5);
		m_btnCancel.Name = StringLookup.Get("", 60484);
		m_btnCancel.Size = new Size(112, 35);
		m_btnCancel.TabIndex = 3;
		m_btnCancel.Text = StringLookup.Get("", 61746);
		m_btnCancel.UseVisualStyleBackColor = true;

		m_btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		m_btnOK.DialogResult = DialogResult.OK;
		m_btnOK.Location = new Point(266, 195);
		m_btnOK.Margin = new Padding(4, 5, 4, 5);
		m_btnOK.Name = StringLookup.Get("", 59087);
		m_btnOK.Size = new Size(112, 35);
		m_btnOK.TabIndex = 2;
		m_btnOK.Text = StringLookup.Get("", 58027);
		m_btnOK.UseVisualStyleBackColor = true;

		AcceptButton = m_btnOK;
		AutoScaleDimensions = new SizeF(144f, 144f);
		AutoScaleMode = AutoScaleMode.Dpi;
		CancelButton = m_btnCancel;
		ClientSize = new Size(518, 249);
		Controls.Add(m_btnOK);
		Controls.Add(m_btnCancel);
		Controls.Add(m_lblComment);
		Controls.Add(m_sbComment);
		Controls.Add(m_sbTitle);
		Controls.Add(m_lblTitle);
		Controls.Add(m_lblPrompt);
		Margin = new Padding(4, 5, 4, 5);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringLookup.Get("", 59036);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = StringLookup.Get("", 62863);

		ResumeLayout(false);
		PerformLayout();
	}
}
