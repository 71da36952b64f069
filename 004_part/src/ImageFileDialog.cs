using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;

/// <summary>
/// Asks the user for the image files (and PDF documents) to read barcodes from. The filter lists
/// the formats the image decoders of the system can read.
/// </summary>
internal class ImageFileDialog
{
	public string Title { get; set; }

	public ResultFilterMode FilterMode { get; set; }

	public PdfRenderOptions PdfOptions { get; set; }

	public ScanMode Mode { get; set; }

	public bool CheckFileExists { get; set; }

	public string[] FileNames { get; private set; }

	/// <summary>
	/// Shows the dialog; true when the user chose a file, whose names are then in FileNames.
	/// </summary>
	public bool Execute()
	{
		using (OpenFileDialog dlg = new OpenFileDialog())
		{
			dlg.Title = Title;
			dlg.CheckFileExists = CheckFileExists;
			dlg.Filter = BuildFilter();

			if (dlg.ShowDialog() != DialogResult.OK)
				return false;

			FileNames = dlg.FileNames;
			return true;
		}
	}

	private string BuildFilter()
	{
		List<string> patterns = new List<string>();
		List<string> filters = new List<string>();

		foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
		{
			string extensions = codec.FilenameExtension.ToLowerInvariant();
			patterns.Add(extensions);
			filters.Add(codec.FormatDescription + " (" + extensions + ")|" + extensions);
		}

		if (PdfOptions == PdfRenderOptions.RenderAll)
		{
			patterns.Add("*.pdf");
			filters.Add("PDF (*.pdf)|*.pdf");
		}

		if (FilterMode == ResultFilterMode.Supported)
			filters.Insert(0, "Supported files|" + string.Join(";", patterns.ToArray()));

		filters.Add("All files (*.*)|*.*");
		return string.Join("|", filters.ToArray());
	}
}
