/*
 * Shows a modal choice between two radio buttons with OK and Cancel, titled by the text passed to
 * the constructor. The first radio button starts checked. When the dialog closes with OK,
 * OnClosing copies the second button's checked state into SecondChosen. Any other result leaves
 * SecondChosen as it was: false unless the caller set it.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Dialog offering a choice between two options
/// </summary>
internal sealed class ChoiceDialog: Form
{
	/// <summary>
	/// Backs SecondChosen; it is only overwritten when the dialog closes with OK.
	/// </summary>
	private bool m_bConfirm;
	private System.ComponentModel.IContainer components;
	private Label m_lblPrompt;
	private Button m_btnCancel;
	private Button m_btnOK;
	private RadioButton m_rbFirst;
	private RadioButton m_sbDeletionType;

	public bool SecondChosen
	{
		get {return m_bConfirm;}
		set {m_bConfirm = value;}
	}
	public ChoiceDialog(string lpszText)
	{	
		InitializeComponent();
        this.Text = lpszText;
	}

	/* <summary>
	 * OnClosing event handler for the form
	 * </summary>
	 * 
	 * <remarks>
	 * We over-ride this event to set the SecondChosen flag when the dialog is accepted
	 * </remarks>
	 */

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        switch (this.DialogResult)
        {
            case DialogResult.OK:
                {
                    // Copying the choice here lets the caller read SecondChosen after ShowDialog
                    // returns, without reaching into the radio buttons.
                    SecondChosen = m_sbDeletionType.Checked;
                    break;
                }

            default:
                {
                    break;
                }
        }

        base.OnClosing(e);
    }
	/// <summary>
	/// Dispose of the dialog and free resources
	/// </summary>
	 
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

	/// <summary>
	/// Sets up the controls of the dialog
	/// </summary>

	private void InitializeComponent()
	{
		m_lblPrompt = new Label();
		m_btnCancel = new Button();
		m_btnOK = new Button();
		m_rbFirst = new RadioButton();
		m_sbDeletionType = new RadioButton();

		SuspendLayout();

		m_lblPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		m_lblPrompt.Location = new Point(18, 14);
		m_lblPrompt.Margin = new Padding(4, 0, 4, 0);
		m_lblPrompt.Name = StringLookup.Get("", 62381);
		m_lblPrompt.Size = new Size(510, 49);
		m_lblPrompt.TabIndex = 0;
		m_lblPrompt.Text = StringLookup.Get("", 59592);

		m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		m_btnCancel.DialogResult = DialogResult.Cancel;
		m_btnCancel.Location = new Point(416, 170);
		m_btnCancel.Margin = new Padding(4, 5, 4, 5);
		m_btnCancel.Name = StringLookup.Get("", 63491);
		m_btnCancel.Size = new Size(112, 35);
		m_btnCancel.TabIndex = 3;
		m_btnCancel.Text = StringLookup.Get("", 60662);
		m_btnCancel.UseVisualStyleBackColor = true;

		m_btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		m_btnOK.DialogResult = DialogResult.OK;
		m_btnOK.Location = new Point(294, 170);
		m_btnOK.Margin = new Padding(4, 5, 4, 5);
		m_btnOK.Name = StringLookup.Get("", 58064);
		m_btnOK.Size = new Size(112, 35);
		m_btnOK.TabIndex = 2;
		m_btnOK.Text = StringLookup.Get("", 61728);
		m_btnOK.UseVisualStyleBackColor = true;

		m_rbFirst.AutoSize = true;
		m_rbFirst.Checked = true;
		m_rbFirst.Location = new Point(18, 72);
		m_rbFirst.Margin = new Padding(4, 5, 4, 5);
		m_rbFirst.Name = StringLookup.Get("", 57911);
		m_rbFirst.Size = new Size(127, 24);
		m_rbFirst.TabIndex = 0;
		m_rbFirst.TabStop = true;
		m_rbFirst.Text = StringLookup.Get("", 57355);
		m_rbFirst.UseVisualStyleBackColor = true;

		m_sbDeletionType.AutoSize = true;
		m_sbDeletionType.Location = new Point(18, 107);
		m_sbDeletionType.Margin = new Padding(4, 5, 4, 5);
		m_sbDeletionType.Name = StringLookup.Get("", 60874);
		m_sbDeletionType.Size = new Size(151, 24);
		m_sbDeletionType.TabIndex = 1;
		m_sbDeletionType.Text = StringLookup.Get("", 60770);
		m_sbDeletionType.UseVisualStyleBackColor = true;

		AcceptButton = m_btnOK;
		AutoScaleDimensions = new SizeF(144f, 144f);
		AutoScaleMode = AutoScaleMode.Dpi;
		CancelButton = m_btnCancel;
		ClientSize = new Size(546, 224);
		Controls.Add(m_sbDeletionType);
		Controls.Add(m_rbFirst);
		Controls.Add(m_btnOK);
		Controls.Add(m_btnCancel);
		Controls.Add(m_lblPrompt);
		Margin = new Padding(4, 5, 4, 5);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringLookup.Get("", 62378);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;

		ResumeLayout(false);
		PerformLayout();
	}
}
