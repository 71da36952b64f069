internal class LicenseInfo4
{
    // Constants
    internal const string EM_FORMAT_STR = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.example";
    
    // Fields
    private string licenseName;
    private string licenseKey;
    private string productName;
    private bool validated = false;
    private bool valid = false;
    private System.DateTime expiryDate;
    private bool isTrial;
    private bool isActivated;
    private LicenseKind kind;
    private int usageLimit;
    private string usageKey;

    // Properties
    internal string LicenseName
    {
        get { return licenseName; }
        set { licenseName = value; }
    }

    internal string LicenseKey
    {
        get { return licenseKey; }
        set { licenseKey = value; }
    }

    internal string ProductName
    {
        get { return productName; }
        private set { productName = value; }
    }

    internal bool IsLicensed
    {
        get
        {
            if (!validated)
                MarkValid();
            return valid;
        }
    }

    internal System.DateTime ExpiryDate
    {
        get { return expiryDate; }
        set { expiryDate = value; }
    }

    internal bool IsTrial
    {
        get { return isTrial; }
        set { isTrial = value; }
    }

    internal bool IsActivated
    {
        get { return isActivated; }
        set { isActivated = value; }
    }

    internal LicenseKind Kind
    {
        get { return kind; }
        set { kind = value; }
    }

    internal int UsageLimit
    {
        get { return usageLimit; }
        set { usageLimit = value; }
    }

    internal bool AllowBarcodeRead { get; set; } = true;
    internal bool AllowBarcodeWrite { get; set; } = true;
    internal bool AllowPdf { get; set; } = true;
    internal bool AllowImages { get; set; } = true;
    internal bool AllowBatch { get; set; } = true;
    internal bool AllowExport { get; set; } = true;
    internal bool AllowOcr { get; set; } = true;
    internal bool AllowSave { get; set; } = true;

    // Fields
    internal const string ProductTitle = "Barcode Reader SDK";
    internal const short ProductId = 12187;
    internal const int TrialDurationMs = 120000;
    internal const int ExtendedDurationMs = 300000;
    private static long sharedCounter = 0L;

    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetVolumeInformation", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    private static extern bool GetVolumeInformation(string rootPathName, System.Text.StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out VolumeFlags fileSystemFlags, System.Text.StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

    // Constructors
    internal LicenseInfo4()
    {
    }

    // Methods
    private void LoadFromFile(string path)
    {
        string[] lines = System.IO.File.ReadAllLines(path);
        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            if (trimmed.StartsWith(ResourceStrings.DecodeString("", 60612)))
            {
                int nameIndex = trimmed.IndexOf(ResourceStrings.DecodeString("", 58267), System.StringComparison.InvariantCultureIgnoreCase);
                if (nameIndex != -1)
                {
                    LicenseName = trimmed.Substring(nameIndex + 1).Trim();
                }
            }
            else if (trimmed.StartsWith(ResourceStrings.DecodeString("", 59148)))
            {
                int keyIndex = trimmed.IndexOf(ResourceStrings.DecodeString("", 58267), System.StringComparison.InvariantCultureIgnoreCase);
                if (keyIndex != -1)
                {
                    LicenseKey = trimmed.Substring(keyIndex + 1).Trim();
                }
            }
        }

        if (string.IsNullOrEmpty(LicenseName) && string.IsNullOrEmpty(LicenseKey))
        {
            if (lines.Length >= 2)
            {
                LicenseName = lines[0].Trim();
                LicenseKey = lines[1].Trim();
            }
        }
    }

    internal static string GetVersion()
    {
        return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    internal void MarkValid()
    {
        valid = true;
        validated = true;
    }

    internal void Reset()
    {
    }

    internal void SetDuration(long duration)
    {
    }

    internal void SetExtension(long extension = 0L)
    {
    }

    internal static void DrawWatermark(PdfDocument2 document)
    {
        string suffix = ResourceStrings.DecodeString("", 62477);
        string text = ResourceStrings.DecodeString("", 58289) + GetVersion() + ResourceStrings.DecodeString("", 60610) + suffix;
        PdfFont2 font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 9f);
        ShapeBase brush = new SolidFillShape(new RgbColor(0, 0, 255));
        
        foreach (var page in document.Pages)
        {
            var canvas = page.Renderer;
            canvas.SaveState();
            float width = page.Alignment == PageRotation.Rotate0 || page.Alignment == PageRotation.Rotate180
                ? page.ContentHeight - 2f * font.GetLineHeight()
                : page.ContentWidth - 2f * font.GetLineHeight();
            switch (page.Alignment)
            {
                case PageRotation.Rotate90:
                    canvas.Rotate(-90f);
                    canvas.Translate(-page.ContentHeight, 0f);
                    break;
                case PageRotation.Rotate180:
                    canvas.Rotate(180f);
                    canvas.Translate(-page.ContentWidth, -page.ContentHeight);
                    break;
                case PageRotation.Rotate270:
                    canvas.Rotate(-270f);
                    canvas.Translate(0f, -page.ContentWidth);
                    break;
            }
            canvas.ShowText(text, font, brush, 10f, width);
            canvas.RestoreState();
        }
    }

    internal SystemInfo CreateReport()
    {
        bool licensed = IsLicensed;
        string caption = licensed ? ResourceStrings.DecodeString("", 58981) : ResourceStrings.DecodeString("", 61948);
        string expiry;
        if (licensed)
            expiry = ExpiryDate.Year == 1 ? ResourceStrings.DecodeString("", 58003) : ExpiryDate.ToShortDateString();
        else
            expiry = ExpiryDate.Year != 1 ? ExpiryDate.ToShortDateString() : ResourceStrings.DecodeString("", 59468);
        string edition = licensed ? IsActivated ? ResourceStrings.DecodeString("", 59952) : ResourceStrings.DecodeString("", 61637) : ResourceStrings.DecodeString("", 61637);
        string vendor = licensed ? IsActivated ? Kind == LicenseKind.Basic ? ResourceStrings.DecodeString("", 60793) : ResourceStrings.DecodeString("", 62573) : ResourceStrings.DecodeString("", 62487) : ResourceStrings.DecodeString("", 62487);
        long total = licensed ? IsActivated ? UsageLimit : -1 : -1;
        long free = licensed ? IsActivated ? System.Math.Max(0L, total - UsageTracker2.GetUsage(usageKey)) : -1L : -1L;
        string platform = new System.Text.RegularExpressions.Regex(ResourceStrings.DecodeString("", 60776)).Replace(LicenseKey ?? string.Empty, ResourceStrings.DecodeString("", 58865), 24);

        string locale = ProductName ?? ResourceStrings.DecodeString("", 59920);
        return new SystemInfo
        {
            Caption = caption,
            Version = expiry,
            Edition = edition,
            Vendor = vendor,
            TotalBytes = total,
            FreeBytes = free,
            Platform = platform,
            Architecture = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
            Locale = locale
        };
    }

    private bool IsRestrictedEnvironment()
    {
        return false;
    }

    private bool IsServerEnvironment()
    {
        string[] strArray = new string[9]
        {
            ResourceStrings.DecodeString("", 61772),
            ResourceStrings.DecodeString("", 58135),
            ResourceStrings.DecodeString("", 59945),
            ResourceStrings.DecodeString("", 59075),
            ResourceStrings.DecodeString("", 58815),
            ResourceStrings.DecodeString("", 57793),
            ResourceStrings.DecodeString("", 58360),
            ResourceStrings.DecodeString("", 62573),
            ResourceStrings.DecodeString("", 63110)
        };
        foreach (string variable in strArray)
        {
            if (System.Environment.GetEnvironmentVariable(variable) != null)
                return true;
        }
        return false;
    }

    // Enum types
    internal enum LicenseKind
    {
        Basic = 0,
        Full = 1
    }

    [System.Flags]
    private enum VolumeFlags : uint
    {
        CaseSensitiveSearch = 1U,
        CasePreservedNames = 2U,
        UnicodeOnDisk = 4U,
        PersistentAcls = 8U,
        FileCompression = 0x10U,
        VolumeQuotas = 0x20U,
        SparseFiles = 0x40U,
        ReparsePoints = 0x80U,
        VolumeCompressed = 0x8000U,
        SupportsObjectIds = 0x10000U,
        SupportsEncryption = 0x20000U,
        SupportsTransactions = 0x40000U,
        SupportsHardLinks = 0x80000U,
        SupportsSparseFiles = 0x100000U,
        SupportsRemoteStorage = 0x200000U
    }
}
