using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

internal class ImagePart2
{
	/// <summary>Xml namespace for image relationships</summary>
	public const string XmlNamespaceStrict = null;
	/// <summary>Xml namespace for image relationships</summary>
	public const string XmlNamespaceTransitional = 
		"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";

	private byte[] fImage;
	private string fPPath = ResourceStrings.DecodeString("", 59250);
	private ImageFormat fFormat = ImageFormat.Png;
	/// <summary>
	/// Creates a new ImagePart2 instance
	/// </summary>
	public ImagePart2(OpenXmlPackage Spreadsheet, ChartImage Source)
	{
		if(Source.Border != null)
		{
			StoreAnchorLink(Spreadsheet, Source);
		}
		else
		{
			StoreAnchorImage(Spreadsheet, Source);
		}
	}
	/// <summary>
	/// Current Name of the picture part
	/// </summary>
	public string PartName
	{
		get
		{return fPPath;}
	}
	/// <summary>
	/// Writes this image to the package xml writer
	/// </summary>
	public void WriteTo(PackageXmlWriter PXMLR)
	{
		PXMLR.BeginEntryWithFlag(PartName);
		PXMLR.WriteBytes(fImage);
	}
	/// <summary>
	/// Builds an image part by encoding the picture
	/// </summary>
	/// <param name="Spreadsheet">package instance</param>
	/// <param name="Value">picture to attach</param>
	private void StoreAnchorImage(OpenXmlPackage Spreadsheet, ChartImage Value)
	{
		string Extension;
		ColorUtility.EncodeImage(Value.Image, out Extension, out fImage);
		fPPath = string.Format(fPPath, ++Spreadsheet.ImageCount, Extension);
	}
	/// <summary>
	/// Builds an image part from the linked picture data
	/// </summary>
	/// <param name="Spreadsheet">package instance</param>
	/// <param name="Value">picture to attach</param>
	private void StoreAnchorLink(OpenXmlPackage Spreadsheet, ChartImage Value)
	{
		string Extension = Path.GetExtension(Value.Border.FileName);
		fPPath = string.Format(fPPath, ++Spreadsheet.ImageCount, Extension);
		fImage = Value.Border.Data;
	}
}
