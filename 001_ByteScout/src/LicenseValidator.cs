/*
 * Decides whether the library may run by loading a license key and registered name from a license
 * file, then validating them. ValidateLicense passes them to a LicenseKey3 check and, once that
 * passes, applies environment rules: expiry, attached debugger, server OS, running processes,
 * environment variables and a WMI-queried count. It then derives metering and usage-limit settings
 * from patterns in the key. IsLicenseValid runs ValidateLicense lazily on first read. ReportUsage,
 * WaitForRetry and GetLicenseInfo later use the limit state and the usageKey that validation set
 * up. GetMachineFingerprint and HashString build the six-character hardware ID used by
 * IsDeveloperMachineRegistered.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

internal class LicenseValidator
{
	internal enum LimitPeriod
	{
		Monthly,
		Yearly
	}

	[Flags]
	private enum VolumeFlags : uint
	{
		CaseSensitiveSearch = 1u,
		CasePreservedNames = 2u,
		UnicodeOnDisk = 4u,
		PersistentAcls = 8u,
		CompressedFiles = 0x10u,
		VolumeQuotas = 0x20u,
		SparseFiles = 0x40u,
		ReparsePoints = 0x80u,
		VolumeCompressed = 0x8000u,
		ObjectIds = 0x10000u,
		Encryption = 0x20000u,
		NamedStreams = 0x40000u,
		ReadOnlyVolume = 0x80000u,
		SequentialWriteOnce = 0x100000u,
		TransactionsSupported = 0x200000u
	}

	internal const string ProductName = "Document Parser SDK";

	internal const short ProductId = 13002;

	internal const int DefaultWaitMs = 120000;

	internal const int RestrictedWaitMs = 300000;

	private string licenseKey;

	private string registeredName;

	private string hardwareFingerprint;

	/// <summary>
	/// Set by ValidateLicense before it reads IsLicenseValid, so the getter does not call
	/// ValidateLicense again and recurse.
	/// </summary>
	private bool validated;

	private bool isValid;

	private DateTime expiresOn;

	/// <summary>
	/// Starts true and is overwritten only after a successful validation, so an unvalidated
	/// instance reports full licensing.
	/// </summary>
	private bool isFullyLicensed = true;

	private bool isMetered;

	private bool hasLimit;

	private LimitPeriod limitType;

	private int limitCount;

	/// <summary>
	/// MD5 hex of the license key; ties UsageTracker3 counters to one key. It stays null until
	/// ValidateLicense succeeds.
	/// </summary>
	private string usageKey;

	internal const string RestrictedEnvironmentMessage = "{0}: This license cannot be used in restricted environment. For more information, contact Customer Support at https://support.bytescout.com";

	/// <summary>
	/// Static, so the flag is shared by every instance in the process: usage is sent at most once
	/// however many validators are created.
	/// </summary>
	private static long usageRecorded;

	internal string LicenseKey
	{
		get
		{
			return licenseKey;
		}
		set
		{
			licenseKey = value;
		}
	}

	internal string RegisteredName
	{
		get
		{
			return registeredName;
		}
		set
		{
			registeredName = value;
		}
	}

	internal string HardwareFingerprint
	{
		get
		{
			return hardwareFingerprint;
		}
		private set
		{
			hardwareFingerprint = value;
		}
	}

	internal bool IsLicenseValid
	{
		// Reading this property can throw, because ValidateLicense throws on a missing or rejected
		// key.
		get
		{
			if (!validated)
			{
				ValidateLicense();
			}
			return isValid;
		}
	}

	internal DateTime ExpiresOn
	{
		get
		{
			return expiresOn;
		}
		set
		{
			expiresOn = value;
		}
	}

	internal bool IsFullyLicensed
	{
		get
		{
			return isFullyLicensed;
		}
		set
		{
			isFullyLicensed = value;
		}
	}

	internal bool IsMetered
	{
		get
		{
			return isMetered;
		}
		set
		{
			isMetered = value;
		}
	}

	internal bool HasLimit
	{
		get
		{
			return hasLimit;
		}
		set
		{
			hasLimit = value;
		}
	}

	internal LimitPeriod LimitType
	{
		get
		{
			return limitType;
		}
		set
		{
			limitType = value;
		}
	}

	internal int LimitCount
	{
		get
		{
			return limitCount;
		}
		set
		{
			limitCount = value;
		}
	}

	[DllImport("kernel32", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out VolumeFlags fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

	/// <summary>
	/// Tries three locations in order: roaming app data, then common app data, then the assembly's
	/// own folder. The first file that exists is read and the rest are skipped. If none exists,
	/// LicenseKey and RegisteredName stay null and a later validation throws.
	/// </summary>
	internal LicenseValidator()
	{
		string text = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ResourceStrings.DecodeString("", 63056)), ResourceStrings.DecodeString("", 61055));
		if (File.Exists(text))
		{
			ReadLicenseFile(text);
			return;
		}
		text = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.DecodeString("", 63056)), ResourceStrings.DecodeString("", 61055));
		if (File.Exists(text))
		{
			ReadLicenseFile(text);
			return;
		}
		text = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, ResourceStrings.DecodeString("", 62481));
		if (File.Exists(text))
		{
			ReadLicenseFile(text);
		}
	}

	/// <summary>
	/// Lines that start with one of two prefixes are scanned for a separator, and the trimmed text
	/// after it is stored. A later matching line overwrites an earlier one.
	/// </summary>
	private void ReadLicenseFile(string path)
	{
		string[] lines = File.ReadAllLines(path);
		foreach (string line in lines)
		{
			string text = line.Trim();
			if (text.StartsWith(ResourceStrings.DecodeString("", 63260)))
			{
				int num = text.IndexOf(ResourceStrings.DecodeString("", 62483), StringComparison.InvariantCultureIgnoreCase);
				if (num != -1)
				{
					LicenseKey = text.Substring(num + 1).Trim();
				}
			}
			else if (text.StartsWith(ResourceStrings.DecodeString("", 62162)))
			{
				int num2 = text.IndexOf(ResourceStrings.DecodeString("", 62483), StringComparison.InvariantCultureIgnoreCase);
				if (num2 != -1)
				{
					RegisteredName = text.Substring(num2 + 1).Trim();
				}
			}
		}
		// The positional fallback runs only when neither prefixed value was found. Finding just
		// one of them blocks it.
		if (!string.IsNullOrEmpty(LicenseKey) || !string.IsNullOrEmpty(RegisteredName))
		{
			return;
		}
		// Fallback for a plain file: line one is the key and line two is the name. A one-line file
		// leaves both unset.
		if (lines.Length >= 2)
		{
			LicenseKey = lines[0].Trim();
			RegisteredName = lines[1].Trim();
		}
	}

	internal static string BuildUserAgent()
	{
		string text = ResourceStrings.DecodeString("", 62781);
		return ResourceStrings.DecodeString("", 62931) + GetAssemblyVersion() + ResourceStrings.DecodeString("", 57409) + text;
	}

	private static string GetAssemblyVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	internal void ValidateLicense()
	{
		if (string.IsNullOrEmpty(LicenseKey))
		{
			throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 58136));
		}
		if (string.IsNullOrEmpty(RegisteredName))
		{
			throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 58136));
		}
		// The license key goes into Company and the registered name into Key. The checksum equals
		// ProductId.
		LicenseKey3 newKey = new LicenseKey3();
		newKey.Checksum = 13002;
		newKey.Company = LicenseKey;
		newKey.Key = RegisteredName;
		LicenseKey3 key = newKey;
		// When the key contains the first marker, a second marker is either stripped from Company
		// or Company is replaced outright.
		if (LicenseKey.Contains(ResourceStrings.DecodeString("", 59696)))
		{
			if (LicenseKey.Contains(ResourceStrings.DecodeString("", 63204)))
			{
				key.Company = key.Company.Replace(ResourceStrings.DecodeString("", 63204), "");
			}
			else
			{
				key.Company = ResourceStrings.DecodeString("", 63403);
			}
		}
		// Stays default(DateTime), year 1, unless Validate sets it. Such a date is earlier than
		// now, so the expired-date checks below still run.
		DateTime date = default(DateTime);
		bool wrongProduct = false;
		isValid = key.Validate(ref wrongProduct, ref date);
		validated = true;
		ExpiresOn = date;
		// IsLicenseValid now just returns isValid, because validated is already true. A product
		// mismatch gets its own message.
		if (!IsLicenseValid)
		{
			if (wrongProduct)
			{
				throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 60652));
			}
			throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 58136));
		}
		if (IsLicenseValid)
		{
			usageKey = HashHelper2.ComputeMd5Hex(LicenseKey);
			if (date < DateTime.Now)
			{
				if (LicenseKey.IndexOf(ResourceStrings.DecodeString("", 60470), StringComparison.OrdinalIgnoreCase) != -1)
				{
					throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 60899));
				}
				if (LicenseKey.IndexOf(ResourceStrings.DecodeString("", 63659), StringComparison.OrdinalIgnoreCase) != -1)
				{
					string text = ResourceStrings.DecodeString("", 62885);
					if (Debugger.IsAttached || (OperatingSystemInfo.IsServerOperatingSystem && HasEnvironmentMarker()))
					{
						throw new ByteScout.DocumentParser.ParserException(text);
					}
					// Exact, case-sensitive process-name matches. The error text carries 100 plus
					// the list index, so a match at index 2 reports 102.
					string[] array = new string[6]
					{
						ResourceStrings.DecodeString("", 60292),
						ResourceStrings.DecodeString("", 58601),
						ResourceStrings.DecodeString("", 62133),
						ResourceStrings.DecodeString("", 63739),
						ResourceStrings.DecodeString("", 57543),
						ResourceStrings.DecodeString("", 60008)
					};
					Process[] processes = Process.GetProcesses();
					foreach (Process process in processes)
					{
						string processName = process.ProcessName;
						for (int j = 0; j < array.Length; j++)
						{
							if (array[j].Equals(processName, StringComparison.Ordinal))
							{
								throw new ByteScout.DocumentParser.ParserException(text + string.Format(ResourceStrings.DecodeString("", 60964), 100 + j));
							}
						}
					}
				}
			}
			// Throws on a server OS without an attached debugger when the key has the first marker
			// but not the second.
			if (LicenseKey.IndexOf(ResourceStrings.DecodeString("", 61078), StringComparison.InvariantCultureIgnoreCase) > -1 && LicenseKey.IndexOf(ResourceStrings.DecodeString("", 63522), StringComparison.InvariantCultureIgnoreCase) == -1 && OperatingSystemInfo.IsServerOperatingSystem && !Debugger.IsAttached)
			{
				throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 60263));
			}
			// Keys without this marker need a registered developer machine while a debugger is
			// attached. Without a debugger, the machine check applies only on a server OS, for
			// keys with a further marker and no environment marker variable.
			if (LicenseKey.IndexOf(ResourceStrings.DecodeString("", 58417), StringComparison.OrdinalIgnoreCase) == -1)
			{
				if (Debugger.IsAttached)
				{
					if (!IsDeveloperMachineRegistered())
					{
						throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 62378));
					}
				}
				else if (OperatingSystemInfo.IsServerOperatingSystem && LicenseKey.IndexOf(ResourceStrings.DecodeString("", 60291), StringComparison.OrdinalIgnoreCase) != -1 && !HasEnvironmentMarker() && !IsDeveloperMachineRegistered())
				{
					throw new ByteScout.DocumentParser.ParserException(ResourceStrings.DecodeString("", 58649));
				}
			}
			// On a server OS, a key pattern can carry a numeric cap. Validation fails if the first
			// WMI result's property exceeds it. Example: cap 4 with a value of 8 throws.
			if (OperatingSystemInfo.IsServerOperatingSystem && !HasEnvironmentMarker())
			{
				Match match = Regex.Match(LicenseKey, ResourceStrings.DecodeString("", 62390));
				if (match.Success)
				{
					uint num = Convert.ToUInt32(match.Groups[ResourceStrings.DecodeString("", 59580)].Value);
					ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(ResourceStrings.DecodeString("", 60009));
					ManagementObjectCollection.ManagementObjectEnumerator enumerator2 = managementObjectSearcher.Get().GetEnumerator();
					if (enumerator2.MoveNext() && (uint)enumerator2.Current.Properties[ResourceStrings.DecodeString("", 60538)].Value > num)
					{
						throw new ByteScout.DocumentParser.ParserException(string.Format(ResourceStrings.DecodeString("", 59784), num) + ResourceStrings.DecodeString("", 58213) + GetAssemblyVersion() + ResourceStrings.DecodeString("", 62740) + LicenseKey);
					}
				}
			}
			// Metered if the key contains any one of four markers.
			IsMetered = (LicenseKey.Contains(ResourceStrings.DecodeString("", 59477)) || LicenseKey.Contains(ResourceStrings.DecodeString("", 60620)) || LicenseKey.Contains(ResourceStrings.DecodeString("", 62209)) || LicenseKey.Contains(ResourceStrings.DecodeString("", 62275)));
			// Full licensing needs all eight feature flags set. A single false flag makes it
			// false.
			IsFullyLicensed = (key.FeatureFlag0 && key.FeatureFlag1 && key.FeatureFlag2 && key.FeatureFlag3 && key.FeatureFlag4 && key.FeatureFlag5 && key.FeatureFlag6 && key.FeatureFlag7);
			Match match2 = Regex.Match(LicenseKey, ResourceStrings.DecodeString("", 62352));
			if (match2.Success)
			{
				int num2 = int.Parse(match2.Groups[ResourceStrings.DecodeString("", 62443)].Value);
				string value = match2.Groups[ResourceStrings.DecodeString("", 59882)].Value;
				string value2 = match2.Groups[ResourceStrings.DecodeString("", 60134)].Value;
				HasLimit = true;
				// The count is scaled by its suffix. For count 5, the first suffix gives 5000, the
				// second gives 5000000, and any other gives 5.
				LimitCount = num2 * ((value == ResourceStrings.DecodeString("", 61940)) ? 1000 : ((value == ResourceStrings.DecodeString("", 61851)) ? 1000000 : 1));
				// Only one exact period value means Monthly. Every other value, including an empty
				// group, means Yearly.
				LimitType = ((value2 != ResourceStrings.DecodeString("", 58012)) ? LimitPeriod.Yearly : LimitPeriod.Monthly);
				UsageTracker3.Touch(usageKey);
				long num3 = UsageTracker3.GetCount(usageKey);
				// The stored value is compared with month numbers. For Monthly, a stored 3 read in
				// April (4) resets the amount.
				if (LimitType == LimitPeriod.Monthly && num3 != DateTime.Now.Month)
				{
					UsageTracker3.ResetAmount(usageKey);
				}
				else if (LimitType == LimitPeriod.Yearly)
				{
					Match match3 = Regex.Match(LicenseKey, ResourceStrings.DecodeString("", 62521));
					if (match3.Success)
					{
						DateTime dateTime = DateTime.ParseExact(match3.Groups[ResourceStrings.DecodeString("", 62266)].Value, ResourceStrings.DecodeString("", 58415), CultureInfo.InvariantCulture);
						// For Yearly, the amount resets only when the stored month equals the
						// month parsed from the key and is not the current month.
						if (num3 == dateTime.Month && num3 != DateTime.Now.Month)
						{
							UsageTracker3.ResetAmount(usageKey);
						}
					}
				}
			}
			// Runs after all checks pass, so a thrown validation never records usage.
			if (IsMetered)
			{
				RecordUsage();
			}
		}
	}

	internal void RecordUsage()
	{
		if (Interlocked.Read(ref usageRecorded) != 0L)
		{
			return;
		}
		// Only the first call in the process passes the check above, so Track is reached once.
		Interlocked.Increment(ref usageRecorded);
		TelemetrySink.Track(ResourceStrings.DecodeString("", 60377));
	}

	internal void ReportUsage(long amount)
	{
		if (IsLicenseValid && HasLimit)
		{
			UsageTracker3.AddAmount(usageKey, amount);
		}
	}

	/// <summary>
	/// Blocks the calling thread. Over the limit it waits 120000 ms, the value of DefaultWaitMs. A
	/// valid metered key waits 300000 ms, RestrictedWaitMs, and this replaces the limit wait.
	/// Otherwise it returns at once.
	/// </summary>
	internal void WaitForRetry(long amount = 0L)
	{
		int millisecondsTimeout = 0;
		if (IsLicenseValid && HasLimit)
		{
			if (UsageTracker3.GetAmount(usageKey) > LimitCount)
			{
				millisecondsTimeout = 120000;
			}
		}
		if (IsLicenseValid && IsMetered)
		{
			millisecondsTimeout = 300000;
		}
		if (millisecondsTimeout > 0)
		{
			// An event that is never signalled, so WaitOne simply sleeps for the full timeout.
			using (AutoResetEvent autoResetEvent = new AutoResetEvent(false))
			{
				autoResetEvent.WaitOne(millisecondsTimeout);
			}
		}
	}

	internal ByteScout.DocumentParser.LicenseInfo GetLicenseInfo()
	{
		string licenseType = (IsLicenseValid ? ResourceStrings.DecodeString("", 59677) : ResourceStrings.DecodeString("", 58321));
		// A year of 1 means no expiry date was set, so placeholder text is shown instead of the
		// date.
		string updatesExpireOn = (IsLicenseValid ? ((ExpiresOn.Year == 1) ? ResourceStrings.DecodeString("", 63143) : ExpiresOn.ToShortDateString()) : ((ExpiresOn.Year == 1) ? ResourceStrings.DecodeString("", 57600) : ExpiresOn.ToShortDateString()));
		string limitType = (IsLicenseValid ? (HasLimit ? ResourceStrings.DecodeString("", 58672) : ResourceStrings.DecodeString("", 58321)) : ResourceStrings.DecodeString("", 58321));
		string limitTerm = (IsLicenseValid ? (HasLimit ? ((LimitType == LimitPeriod.Monthly) ? ResourceStrings.DecodeString("", 58496) : ResourceStrings.DecodeString("", 57373)) : ResourceStrings.DecodeString("", 60623)) : ResourceStrings.DecodeString("", 60623));
		long limit = (IsLicenseValid ? (HasLimit ? LimitCount : (-1L)) : (-1L));
		// Clamped at zero. With limit 1000 and 1200 used, the remainder is 0 rather than -200. -1
		// means no limit applies.
		long remainder = (IsLicenseValid ? (HasLimit ? Math.Max(0L, limit - UsageTracker3.GetAmount(usageKey)) : (-1L)) : (-1L));
		// At most 24 pattern matches in the registered name are replaced before it is shown. A
		// null name becomes empty.
		string licenseKeyText = new Regex(ResourceStrings.DecodeString("", 63657)).Replace(RegisteredName ?? string.Empty, ResourceStrings.DecodeString("", 62563), 24);
		string dLLVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		// Set only as a side effect of IsDeveloperMachineRegistered. Until that runs, placeholder
		// text is used.
		string hardwareID = HardwareFingerprint ?? ResourceStrings.DecodeString("", 62774);
		return new ByteScout.DocumentParser.LicenseInfo
		{
			LicenseType = licenseType,
			UpdatesExpireOn = updatesExpireOn,
			LimitType = limitType,
			LimitTerm = limitTerm,
			Limit = limit,
			Remainder = remainder,
			LicenseKey = licenseKeyText,
			DLLVersion = dLLVersion,
			HardwareID = hardwareID
		};
	}

	/// <summary>
	/// Builds a six-character ID from the machine fingerprint plus a suffix and stores it as
	/// HardwareFingerprint. It then reads a file in common app data, splits it on '\n' alone, and
	/// needs exactly three non-empty parts. The third part must equal the first six characters of a
	/// hash of that stored ID plus the same suffix. A missing or empty file, or any other part
	/// count, returns false.
	/// </summary>
	private bool IsDeveloperMachineRegistered()
	{
		string text = HashString(GetMachineFingerprint() + ResourceStrings.DecodeString("", 62644)).Substring(0, 6);
		HardwareFingerprint = text;
		string text2 = null;
		try
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.DecodeString("", 59115));
			text2 = (File.Exists(path) ? File.ReadAllText(path) : null);
		}
		catch (SecurityException)
		{
			// Access errors are rethrown as a general Exception with a formatted message, not
			// returned as false.
			throw new Exception(string.Format(ResourceStrings.DecodeString("", 62396), ResourceStrings.DecodeString("", 58984)));
		}
		catch (UnauthorizedAccessException)
		{
			throw new Exception(string.Format(ResourceStrings.DecodeString("", 62396), ResourceStrings.DecodeString("", 58984)));
		}
		if (!string.IsNullOrEmpty(text2))
		{
			string[] array = text2.Split(new char[1]
			{
				'\n'
			}, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length == 3)
			{
				string text4 = array[2];
				if (!string.IsNullOrEmpty(text4))
				{
					return HashString(HardwareFingerprint + ResourceStrings.DecodeString("", 62644)).Substring(0, 6) == text4;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True as soon as any of nine environment variables is defined, whatever its value. Otherwise
	/// false.
	/// </summary>
	private bool HasEnvironmentMarker()
	{
		string[] array = new string[9]
		{
			ResourceStrings.DecodeString("", 60412),
			ResourceStrings.DecodeString("", 61033),
			ResourceStrings.DecodeString("", 60431),
			ResourceStrings.DecodeString("", 60396),
			ResourceStrings.DecodeString("", 59126),
			ResourceStrings.DecodeString("", 61401),
			ResourceStrings.DecodeString("", 61507),
			ResourceStrings.DecodeString("", 61418),
			ResourceStrings.DecodeString("", 59533)
		};
		string[] array2 = array;
		int num = 0;
		while (num < array2.Length)
		{
			if (Environment.GetEnvironmentVariable(array2[num]) == null)
			{
				num++;
				continue;
			}
			return true;
		}
		return false;
	}

	internal static uint GetVolumeSerial()
	{
		StringBuilder stringBuilder = new StringBuilder(261);
		StringBuilder stringBuilder2 = new StringBuilder(261);
		uint volumeSerialNumber;
		uint maximumComponentLength;
		VolumeFlags fileSystemFlags;
		// The call's boolean result is not checked. Only the serial number is used, and the name
		// buffers (261 characters each) are discarded.
		GetVolumeInformation(ResourceStrings.DecodeString("", 62587), stringBuilder, stringBuilder.Capacity, out volumeSerialNumber, out maximumComponentLength, out fileSystemFlags, stringBuilder2, stringBuilder2.Capacity);
		return volumeSerialNumber;
	}

	internal static string GetMachineFingerprint()
	{
		int num = (int)GetVolumeSerial();
		// Each value is a nibble XORed with the nibble below it, and the top nibble is kept as is.
		// Serial 0x12345678 gives 15, 1, 3, 1, 7, 1, 3, 1. The mask drops any sign bits from the
		// int shift.
		int num2 = num >> 4 & 0xF ^ (num & 0xF);
		int num3 = num >> 8 & 0xF ^ (num >> 4 & 0xF);
		int num4 = num >> 12 & 0xF ^ (num >> 8 & 0xF);
		int num5 = num >> 16 & 0xF ^ (num >> 12 & 0xF);
		int num6 = num >> 20 & 0xF ^ (num >> 16 & 0xF);
		int num7 = num >> 24 & 0xF ^ (num >> 20 & 0xF);
		int num8 = num >> 28 & 0xF ^ (num >> 24 & 0xF);
		int num9 = 0 ^ (num >> 28 & 0xF);
		return string.Format(ResourceStrings.DecodeString("", 61804), num2, num3, num4, num5, num6, num7, num8, num9);
	}

	/// <summary>
	/// Each MD5 byte is appended in decimal without padding. The result is 16 to 48 characters
	/// long, so the six-character prefixes taken above always exist.
	/// </summary>
	internal static string HashString(string text)
	{
		using (MD5 mD = MD5.Create())
		{
			// Encoding.Default depends on the runtime and system code page, so the same text can
			// hash differently on different machines.
			byte[] bytes = Encoding.Default.GetBytes(text);
			byte[] value = mD.ComputeHash(bytes);
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				stringBuilder.Append(value[i].ToString());
			}
			return stringBuilder.ToString();
		}
	}
}
