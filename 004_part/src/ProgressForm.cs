using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The window shown while a read runs: it reads FilePath (page PageIndex, or every page when
/// it is -1) with Decoder on a worker thread and closes itself when the read ends. Results and
/// the read's timing (Options) are kept for the main window.
/// </summary>
internal sealed class ProgressForm : Form
{
	private BackgroundWorker worker;
	private Label messageLabel;
	private ProgressBar progressBar;

	public ProgressForm()
	{
		InitializeComponent();
		Results = new BarcodeResult[0];
		Options = new DecoderOptions();
	}

	/// <summary>
	/// The reader (with its settings) that runs the read.
	/// </summary>
	public ScanOptions Decoder { get; set; }

	public string FilePath { get; set; }

	/// <summary>
	/// Page to read; -1 reads every page.
	/// </summary>
	public int PageIndex { get; set; }

	/// <summary>
	/// Barcodes found by the last read.
	/// </summary>
	public BarcodeResult[] Results { get; private set; }

	/// <summary>
	/// Timing of the last read.
	/// </summary>
	public DecoderOptions Options { get; private set; }

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		Results = new BarcodeResult[0];
		Options = new DecoderOptions();
		worker.RunWorkerAsync();
	}

	private void OnDoWork(object sender, DoWorkEventArgs e)
	{
		DecoderOptions timing = new DecoderOptions();
		e.Result = Decoder.ReadFrom(FilePath, PageIndex, timing);
		Options = timing;
	}

	private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		if (e.Error != null)
		{
			MessageBox.Show(this, e.Error.Message, Text);
		}
		else
		{
			Results = (BarcodeResult[])e.Result;
		}

		DialogResult = DialogResult.OK;
		Close();
	}

	private void InitializeComponent()
	{
		worker = new BackgroundWorker();
		messageLabel = new Label();
		progressBar = new ProgressBar();
		SuspendLayout();

		worker.DoWork += new DoWorkEventHandler(OnDoWork);
		worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkCompleted);

		messageLabel.AutoSize = true;
		messageLabel.Location = new Point(12, 12);
		messageLabel.Name = "messageLabel";
		messageLabel.Text = "Reading barcodes, please wait...";

		progressBar.Location = new Point(12, 36);
		progressBar.Name = "progressBar";
		progressBar.Size = new Size(336, 20);
		progressBar.Style = ProgressBarStyle.Marquee;

		ClientSize = new Size(360, 70);
		ControlBox = false;
		Controls.Add(messageLabel);
		Controls.Add(progressBar);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		Name = "ProgressForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Reading";
		ResumeLayout(false);
		PerformLayout();
	}
}
