using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows an image beside the same image after the image processing filters of the scan settings,
/// so the user can see what the reader will get.
/// </summary>
internal sealed class ImageViewerForm : Form
{
	private SplitContainer splitter;
	private PictureBox originalBox;
	private PictureBox processedBox;

	public ImageViewerForm()
	{
		InitializeComponent();
	}

	public Image OriginalImage
	{
		get { return originalBox.Image; }
		set { originalBox.Image = value; }
	}

	public Image ProcessedImage
	{
		get { return processedBox.Image; }
		set { processedBox.Image = value; }
	}

	/// <summary>
	/// SplitterDistance 400 in a client width of 804 gives the two images about equal halves.
	/// </summary>
	private void InitializeComponent()
	{
		splitter = new SplitContainer();
		originalBox = new PictureBox();
		processedBox = new PictureBox();
		((System.ComponentModel.ISupportInitialize)splitter).BeginInit();
		splitter.Panel1.SuspendLayout();
		splitter.Panel2.SuspendLayout();
		SuspendLayout();

		originalBox.Dock = DockStyle.Fill;
		originalBox.Name = "originalBox";
		originalBox.SizeMode = PictureBoxSizeMode.Zoom;

		processedBox.Dock = DockStyle.Fill;
		processedBox.Name = "processedBox";
		processedBox.SizeMode = PictureBoxSizeMode.Zoom;

		splitter.Dock = DockStyle.Fill;
		splitter.Name = "splitter";
		splitter.Panel1.Controls.Add(originalBox);
		splitter.Panel2.Controls.Add(processedBox);
		splitter.SplitterDistance = 400;

		ClientSize = new Size(804, 500);
		Controls.Add(splitter);
		Name = "ImageViewerForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Original and processed image";
		splitter.Panel1.ResumeLayout(false);
		splitter.Panel2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)splitter).EndInit();
		ResumeLayout(false);
	}
}
