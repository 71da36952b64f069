using System;
using System.Windows.Forms;

internal static class Program
{
	/// <summary>
	/// The program's start: the barcode image window.
	/// </summary>
	[STAThread]
	private static void Main()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.Run(new BarcodeImageForm());
	}
}
