using System.Configuration;
using System.Drawing;

/// <summary>
/// The program's user settings: window layout, the last file, the licence entry and the scan
/// options the main window restores on start. Save() writes them to the user's configuration file.
/// </summary>
internal sealed class AppConfig : ApplicationSettingsBase
{
	private static readonly AppConfig settings = (AppConfig)Synchronized(new AppConfig());

	public static AppConfig Settings
	{
		get { return settings; }
	}

	/// <summary>
	/// Bounds of the main window when it is not maximized; empty until first saved.
	/// </summary>
	[UserScopedSetting]
	[DefaultSettingValue("0, 0, 0, 0")]
	public Rectangle WindowPlacement
	{
		get { return (Rectangle)this["WindowPlacement"]; }
		set { this["WindowPlacement"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("False")]
	public bool IsMaximized
	{
		get { return (bool)this["IsMaximized"]; }
		set { this["IsMaximized"] = value; }
	}

	/// <summary>
	/// Width of the folder tree; -1 keeps the width of the designer.
	/// </summary>
	[UserScopedSetting]
	[DefaultSettingValue("-1")]
	public int TreeWidth
	{
		get { return (int)this["TreeWidth"]; }
		set { this["TreeWidth"] = value; }
	}

	/// <summary>
	/// Height of the bottom pane; -1 keeps the height of the designer.
	/// </summary>
	[UserScopedSetting]
	[DefaultSettingValue("-1")]
	public int BottomPaneHeight
	{
		get { return (int)this["BottomPaneHeight"]; }
		set { this["BottomPaneHeight"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string LastFile
	{
		get { return (string)this["LastFile"]; }
		set { this["LastFile"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string LicenseName
	{
		get { return (string)this["LicenseName"]; }
		set { this["LicenseName"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string LicenseKey
	{
		get { return (string)this["LicenseKey"]; }
		set { this["LicenseKey"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("Default")]
	public OrientationType OrientationType
	{
		get { return (OrientationType)this["OrientationType"]; }
		set { this["OrientationType"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("WholePage")]
	public ScanAreaType ScanArea
	{
		get { return (ScanAreaType)this["ScanArea"]; }
		set { this["ScanArea"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("False")]
	public bool RequireQuietZones
	{
		get { return (bool)this["RequireQuietZones"]; }
		set { this["RequireQuietZones"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("False")]
	public bool AllowOrphanedSupplementals
	{
		get { return (bool)this["AllowOrphanedSupplementals"]; }
		set { this["AllowOrphanedSupplementals"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("0")]
	public int MinimalDataLength
	{
		get { return (int)this["MinimalDataLength"]; }
		set { this["MinimalDataLength"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("0")]
	public int MaxNumberOfBarcodesPerPage
	{
		get { return (int)this["MaxNumberOfBarcodesPerPage"]; }
		set { this["MaxNumberOfBarcodesPerPage"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("RenderPDF")]
	public PDFReadingMode PDFReadingMode
	{
		get { return (PDFReadingMode)this["PDFReadingMode"]; }
		set { this["PDFReadingMode"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("True")]
	public bool PDFRenderText
	{
		get { return (bool)this["PDFRenderText"]; }
		set { this["PDFRenderText"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("True")]
	public bool PDFFontSmoothing
	{
		get { return (bool)this["PDFFontSmoothing"]; }
		set { this["PDFFontSmoothing"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("300")]
	public int PDFRenderingResolution
	{
		get { return (int)this["PDFRenderingResolution"]; }
		set { this["PDFRenderingResolution"] = value; }
	}

	/// <summary>
	/// Web name of the encoding of barcode texts; the default is ISO-8859-1 (code page 28591).
	/// </summary>
	[UserScopedSetting]
	[DefaultSettingValue("iso-8859-1")]
	public string TextEncoding
	{
		get { return (string)this["TextEncoding"]; }
		set { this["TextEncoding"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("False")]
	public bool ProfileSimplified
	{
		get { return (bool)this["ProfileSimplified"]; }
		set { this["ProfileSimplified"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("True")]
	public bool ProfileIndented
	{
		get { return (bool)this["ProfileIndented"]; }
		set { this["ProfileIndented"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("False")]
	public bool ProfileSingleQuotes
	{
		get { return (bool)this["ProfileSingleQuotes"]; }
		set { this["ProfileSingleQuotes"] = value; }
	}
}
