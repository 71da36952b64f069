using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

internal class LicenseManager2
{
	internal enum LicenseType2
	{
		Standard = 0,
		Professional = 1
	}

	[Flags]
	private enum VolumeFlags : uint
	{
		CaseSensitiveSearch = 1u,
		CasePreservedNames = 2u,
		UnicodeOnDisk = 4u,
		PersistentAcls = 8u,
		FileCompression = 16u,
		VolumeQuotas = 32u,
		SupportsSparseFiles = 64u,
		SupportsReparsePoints = 128u,
		VolumeCompressed = 32768u,
		SupportsObjectIds = 65536u,
		SupportsEncryption = 131072u,
		SupportsSparseVdl = 262144u,
		ReadOnlyVolume = 524288u,
		SupportsHardLinks = 1048576u,
		SupportsOpenByFileId = 2097152u
	}

	internal const string ProductName = "PDF Extractor SDK";

	internal const short ProductId = 12894;

	// 120 sec = 2 min
	internal const int ShortCheckIntervalMs = 120000;

	// 300 sec = 5 min
	internal const int LongCheckIntervalMs = 300000;

	internal const string RestrictedEnvironmentMessage = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.vendor.example";

	private string _licenseeName;

	private string _licenseeCompany;

	private string _hardwareId;

	private bool _registrationUpdated;

	private bool _registered;

	private DateTime _licenseDate;

	private bool _isTrial;

	private bool _isLicensed;

	private LicenseType2 _licenseType;

	private int _usedCredits;

	private string _counterKey;

	private bool _canWriteText = true;

	private bool _showWatermark = true;

	private bool _allowCopy = true;

	private bool _allowPrint = true;

	internal string LicenseeName
	{
		get
		{
			return this._licenseeName;
		}
		set
		{
			this._licenseeName = value;
		}
	}

	internal string LicenseeCompany
	{
		get
		{
			return this._licenseeCompany;
		}
		set
		{
			this._licenseeCompany = value;
		}
	}

	internal string HardwareId
	{
		get
		{
			return this._hardwareId;
		}

		private set
		{
			this._hardwareId = value;
		}
	}

	internal bool IsRegistered
	{
		get
		{
			if (!this._registrationUpdated)
			{
				this.SetRegistered();
			}
			return this._registered;
		}
	}

	internal DateTime LicenseDate
	{
		get
		{
			return this._licenseDate;
		}
		set
		{
			this._licenseDate = value;
		}
	}

	internal bool CanWriteText
	{
		get
		{
			return this._canWriteText;
		}
		set
		{
			this._canWriteText = value;
		}
	}

	internal bool IsTrial
	{
		get
		{
			return this._isTrial;
		}
		set
		{
			this._isTrial = value;
		}
	}

	internal bool IsLicensed
	{
		get
		{
			return this._isLicensed;
		}
		set
		{
			this._isLicensed = value;
		}
	}

	internal LicenseType2 LicenseType
	{
		get
		{
			return this._licenseType;
		}
		set
		{
			this._licenseType = value;
		}
	}

	internal int UsedCredits
	{
		get
		{
			return this._usedCredits;
		}
		set
		{
			this._usedCredits = value;
		}
	}

	internal bool ShowWatermark
	{
		get
		{
			return this._showWatermark;
		}
		set
		{
			this._showWatermark = value;
		}
	}

	internal bool AllowCopy
	{
		get
		{
			return this._allowCopy;
		}
		set
		{
			this._allowCopy = value;
		}
	}

	internal bool AllowPrint
	{
		get
		{
			return this._allowPrint;
		}
		set
		{
			this._allowPrint = value;
		}
	}

	[DllImport("kernel32", EntryPoint = "GetVolumeInformation", SetLastError = true, CharSet = CharSet.Auto)]
	private static extern bool GetVolumeInformation(
		string RootPathName,
		StringBuilder VolumeNameBuffer,
		int VolumeNameSize,
		out uint VolumeSerialNumber,
		out uint MaximumComponentLength,
		out VolumeFlags FileSystemFlags,
		StringBuilder FileSystemNameBuffer,
		int nFileSystemNameSize);

	internal LicenseManager2()
	{
	}

	private void retrieveLicenseDataFromConfig(string configFilePath)
	{
		string[] configStrings = File.ReadAllLines(configFilePath);

		foreach (string configString in configStrings)
		{
			string line = configString.Trim();

			if (line.StartsWith(ResourceStrings.DecodeString("", 61415)))
			{
				int separatorIndex = line.IndexOf(ResourceStrings.DecodeString("", 60690), StringComparison.InvariantCultureIgnoreCase);
				if (separatorIndex != -1)
				{
					this.LicenseeName = line.Substring(separatorIndex + 1).Trim();
				}
			}
			else if (line.StartsWith(ResourceStrings.DecodeString("", 57657)))
			{
				int separatorIndex = line.IndexOf(ResourceStrings.DecodeString("", 60690), StringComparison.InvariantCultureIgnoreCase);
				if (separatorIndex != -1)
				{
					this.LicenseeCompany = line.Substring(separatorIndex + 1).Trim();
				}
			}
		}

		if (string.IsNullOrEmpty(this.LicenseeName) && string.IsNullOrEmpty(this.LicenseeCompany) && configStrings.Length >= 2)
		{
			this.LicenseeName = configStrings[0].Trim();
			this.LicenseeCompany = configStrings[1].Trim();
		}
	}

	internal string BuildLicenseInfo()
	{
		string singleOrMultithreadedText = ResourceStrings.DecodeString(gnu._jhkzw, 63005);

		return ResourceStrings.DecodeString(gnu._wk, 59536) + getVersionInfo() + ResourceStrings.DecodeString(gnu._jq, 60921) +
		 singleOrMultithreadedText;
	}

	private static string getVersionInfo()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	internal void SetRegistered()
	{
		this._registered = true;
		this._registrationUpdated = true;
	}

	internal void ResetState()
	{
	}

	internal void AddUsedCredits(long credits)
	{
	}

	internal void AddOptionalCredits(long credits = 0L)
	{
	}

	internal static void StampWatermarkOnPages(PdfDocument2 document)
	{
		string suffix = ResourceStrings.DecodeString(gnu._jhkzw, 58726);
		string url = ResourceStrings.DecodeString(gnu._wk, 58651) + getVersionInfo()
		+ ResourceStrings.DecodeString(gnu._tl, 58943)
		+ suffix;

		PdfFont2 font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 9f);
		ShapeBase xBrushBlue1 = new SolidFillShape(new RgbColor(0, 0, 255));

		for (int i = 0; i < document.Pages.Count; i++)
		{
			Annotation page = document.Pages[i];

			page.Renderer.SaveState();

			float lineWidth = (page.Alignment == PageRotation.Rotate0 || page.Alignment == PageRotation.Rotate180) ? page.ContentHeight - (2f * font.GetLineHeight()) : page.ContentWidth - (2f * font.GetLineHeight());

			switch (page.Alignment)
			{
				case PageRotation.Rotate90: page.Renderer.Rotate(-90f); page.Renderer.Translate(-page.ContentHeight, 0f); break;
				case PageRotation.Rotate180: page.Renderer.Rotate(180f); page.Renderer.Translate(-page.ContentWidth, -page.ContentHeight); break;
				case PageRotation.Rotate270: page.Renderer.Rotate(-270f); page.Renderer.Translate(0f, -page.ContentWidth); break;
			}

			page.Renderer.ShowText(url, font, xBrushBlue1, 10f, lineWidth);

			page.Renderer.RestoreState();
		}
	}

	internal LicenseReport BuildLicenseReport()
	{
		string statusText = this.IsRegistered
			? ResourceStrings.DecodeString(gnu._nojq, 57733)
			: ResourceStrings.DecodeString(gnu._jo, 62583);

		string expirationDateText;
		if (this.IsRegistered)
		{
			expirationDateText = this.LicenseDate.Year == 1
				? ResourceStrings.DecodeString("", 62721)
				: this.LicenseDate.ToShortDateString();
		}
		else
		{
			expirationDateText = this.LicenseDate.Year != 1
				? this.LicenseDate.ToShortDateString()
				: ResourceStrings.DecodeString(gnu._bzqnx, 59209);
		}

		string editionText = this.IsRegistered && this.IsLicensed
			? ResourceStrings.DecodeString(gnu._rojq, 62484) : ResourceStrings.DecodeString(gnu._kwjzj, 61769);

		string licenseKindText = this.IsRegistered && this.IsLicensed
			? this.LicenseType == LicenseType2.Standard
			? ResourceStrings.DecodeString(gnu._nojq, 61809) : ResourceStrings.DecodeString(gnu._mm, 62874)
			: ResourceStrings.DecodeString(gnu._kwjzj, 61631);

		long usedCreditsValue = this.IsRegistered && this.IsLicensed ? this.UsedCredits : -1;
		long remainingCreditsValue = this.IsRegistered && this.IsLicensed ? Math.Max(0L, usedCreditsValue - CounterStore.GetCounterCurrentValue(this._counterKey)) : -1L;

		string companyText = new Regex(ResourceStrings.DecodeString(gnu._ppww, 59794)).Replace(this.LicenseeCompany ?? String.Empty, ResourceStrings.DecodeString(gnu._jpmx, 58609), 24);

		string toolVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

		string hardwareIdText = this.HardwareId ?? ResourceStrings.DecodeString(gnu._dpjz, 58999);

		return new LicenseReport
		{
			Status = statusText,
			ExpiryText = expirationDateText,
			Edition = editionText,
			LicenseKind = licenseKindText,
			UsedCredits = usedCreditsValue,
			RemainingCredits = remainingCreditsValue,
			Company = companyText,
			Version = toolVersion,
			HardwareId = hardwareIdText
		};
	}

	private bool isRunningWithOutParams()
	{
		return false;
	}

	private bool isRestrictedEnvironment()
	{
		string[] names = {

			ResourceStrings.DecodeString(gnu._pwl, 60439), 
			ResourceStrings.DecodeString(gnu._llj, 59552), 
			ResourceStrings.DecodeString(gnu._bzqnx, 58427), 
			ResourceStrings.DecodeString(gnu._jop, 59692), 
			ResourceStrings.DecodeString(gnu._vv, 63347), 
			ResourceStrings.DecodeString(gnu._wx, 60591), 
			ResourceStrings.DecodeString(gnu._oq, 59287), 
			ResourceStrings.DecodeString(gnu._xjp, 58983), 
			ResourceStrings.DecodeString(gnu._jqp, 57754) 
		};

		for (int i = 0; i < names.Length; i++)
		{
			string value = Environment.GetEnvironmentVariable(names[i]);
			if (value != null)
			{
				return true;
			}
		}

		return false;
	}
}
