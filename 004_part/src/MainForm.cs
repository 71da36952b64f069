using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The dialog shown after a read: the analysis results page, and the recognition direction page
/// that the button at the bottom switches to. Both pages are direct children of the form and call
/// <see cref="Accept"/> to close it with OK, which makes the main window read the image again.
/// </summary>
internal sealed class MainForm : Form
{
	private readonly GlyphInspectorPanel resultsPage;
	private readonly OrientationSelector directionPage;
	private Panel buttonPanel;
	private Button pageButton;
	private Button closeButton;

	public MainForm(BarcodeImageForm mainForm, ScanOptions options, BarcodeResult[] results, DecoderOptions timing)
	{
		resultsPage = new GlyphInspectorPanel(mainForm, options, results, timing);
		directionPage = new OrientationSelector(options);
		InitializeComponent();
	}

	/// <summary>
	/// Closes the dialog with OK: the settings changed on a page are to be used for a new read.
	/// </summary>
	public void Accept()
	{
		DialogResult = DialogResult.OK;
		Close();
	}

	private void OnPageButtonClick(object sender, EventArgs e)
	{
		bool showDirections = resultsPage.Visible;
		resultsPage.Visible = !showDirections;
		directionPage.Visible = showDirections;
		pageButton.Text = showDirections ? "Analysis results" : "Recognition direction";
	}

	private void InitializeComponent()
	{
		buttonPanel = new Panel();
		pageButton = new Button();
		closeButton = new Button();
		buttonPanel.SuspendLayout();
		SuspendLayout();

		resultsPage.Dock = DockStyle.Fill;
		resultsPage.Name = "resultsPage";

		directionPage.Dock = DockStyle.Fill;
		directionPage.Name = "directionPage";
		directionPage.Visible = false;

		pageButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		pageButton.Location = new Point(12, 8);
		pageButton.Name = "pageButton";
		pageButton.Size = new Size(200, 30);
		pageButton.Text = "Recognition direction";
		pageButton.UseVisualStyleBackColor = true;
		pageButton.Click += new EventHandler(OnPageButtonClick);

		closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		closeButton.DialogResult = DialogResult.Cancel;
		closeButton.Location = new Point(833, 8);
		closeButton.Name = "closeButton";
		closeButton.Size = new Size(100, 30);
		closeButton.Text = "Close";
		closeButton.UseVisualStyleBackColor = true;

		buttonPanel.Controls.Add(pageButton);
		buttonPanel.Controls.Add(closeButton);
		buttonPanel.Dock = DockStyle.Bottom;
		buttonPanel.Name = "buttonPanel";
		buttonPanel.Size = new Size(945, 46);

		CancelButton = closeButton;
		ClientSize = new Size(945, 591);
		Controls.Add(resultsPage);
		Controls.Add(directionPage);
		Controls.Add(buttonPanel);
		MinimizeBox = false;
		Name = "MainForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Barcode reading results";
		buttonPanel.ResumeLayout(false);
		ResumeLayout(false);
	}
}
