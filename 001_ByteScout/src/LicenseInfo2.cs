using System;
using System.Reflection;

// Licence state of the spreadsheet engine (CacheEvents.Settings). The registration name and key that the
// spreadsheet is given are checked with the library's key validator (LicenseKey) against the product id the
// parser's own validator uses; nothing is valid without a key that passes. While the licence is not valid the
// writers mark their output with the product string (the demo notice). The feature switches gate single
// operations (each caller throws when its switch is off); they are on unless the owner turns them off.
internal class LicenseInfo2
{
	internal const short ProductId = LicenseValidator.ProductId;

	private string registrationName;

	private string registrationKey;

	private bool validated;

	private bool valid;

	private bool expired;

	private DateTime expiryDate;

	private bool canRead = true;

	private bool canWrite = true;

	private bool canSaveRange = true;

	private bool isAllowed = true;

	private bool isEnabled = true;

	private bool saveable = true;

	private bool enabled = true;

	private bool canUseEnvironment = true;

	internal string RegistrationName
	{
		get
		{
			return registrationName;
		}
		set
		{
			registrationName = value;
		}
	}

	internal string RegistrationKey
	{
		get
		{
			return registrationKey;
		}
		set
		{
			registrationKey = value;
		}
	}

	internal bool IsLicenseValid
	{
		get
		{
			if (!validated)
			{
				ValidateLicense();
			}
			return valid;
		}
	}

	internal DateTime ExpiryDate
	{
		get
		{
			return expiryDate;
		}
	}

	internal bool CanRead
	{
		get
		{
			return canRead;
		}
		set
		{
			canRead = value;
		}
	}

	internal bool CanWrite
	{
		get
		{
			return canWrite;
		}
		set
		{
			canWrite = value;
		}
	}

	// Under its obfuscated name, as CacheEvents.Append and Save2 call it.
	internal bool chzf
	{
		get
		{
			return canSaveRange;
		}
		set
		{
			canSaveRange = value;
		}
	}

	internal bool IsAllowed
	{
		get
		{
			return isAllowed;
		}
		set
		{
			isAllowed = value;
		}
	}

	internal bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	internal bool Saveable
	{
		get
		{
			return saveable;
		}
		set
		{
			saveable = value;
		}
	}

	internal bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	internal bool CanUseEnvironment
	{
		get
		{
			return canUseEnvironment;
		}
		set
		{
			canUseEnvironment = value;
		}
	}

	internal LicenseInfo2()
	{
	}

	internal void ValidateLicense()
	{
		LicenseKey key = new LicenseKey();
		key.FirstPart = RegistrationName;
		key.Key = RegistrationKey;
		key.Checksum = ProductId;
		DateTime date = default(DateTime);
		bool outdated = false;
		valid = !string.IsNullOrEmpty(RegistrationName) && key.ValidateKey(ref outdated, ref date);
		expired = outdated;
		expiryDate = date;
		validated = true;
	}

	// The notice the writers put into the output of an unlicensed workbook: the host product's string.
	internal static string BuildProductString()
	{
		return LicenseValidator.BuildUserAgent();
	}

	internal static string GetAssemblyVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	internal LicenseDetails BuildLicenseDetails()
	{
		bool licensed = IsLicenseValid;
		return new LicenseDetails
		{
			RegistrationName = RegistrationName,
			IsLicenseValid = licensed,
			IsExpired = expired,
			ExpiryDate = ExpiryDate,
			Version = GetAssemblyVersion()
		};
	}
}
