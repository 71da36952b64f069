using System;
using System.Reflection;

// Licence state of the PDF document writer (PdfDocument2.License): the user name and key (CompanyName) it is
// registered with. They are checked with the library's key validator (LicenseKey) against the product id the
// parser's own validator uses; nothing is registered without a key that passes. CreateReport fills the
// document's licence report (ExecutionRecord) in the order the library's other licence reports use
// (status, expiry, edition, kind, used, remaining, key, version, hardware id); the texts are the hidden
// strings the PDF extractor's licence (LicenseManager2) reports with, and what this licence does not know
// (edition, kind, usage limits, hardware id) stays unset or -1.
internal class LicenseInfo3
{
	internal const short ProductId = LicenseValidator.ProductId;

	private string userName;

	private string companyName;

	private bool validated;

	private bool registered;

	private DateTime expiryDate;

	internal string UserName
	{
		get
		{
			return userName;
		}
		set
		{
			userName = value;
		}
	}

	internal string CompanyName
	{
		get
		{
			return companyName;
		}
		set
		{
			companyName = value;
		}
	}

	internal bool IsRegistered
	{
		get
		{
			if (!validated)
			{
				Validate();
			}
			return registered;
		}
	}

	internal DateTime ExpiryDate
	{
		get
		{
			return expiryDate;
		}
	}

	internal LicenseInfo3()
	{
	}

	internal void Validate()
	{
		LicenseKey key = new LicenseKey();
		key.FirstPart = UserName;
		key.Key = CompanyName;
		key.Checksum = ProductId;
		DateTime date = default(DateTime);
		bool outdated = false;
		registered = !string.IsNullOrEmpty(UserName) && key.ValidateKey(ref outdated, ref date);
		expiryDate = date;
		validated = true;
	}

	internal ExecutionRecord CreateReport()
	{
		bool isRegistered = IsRegistered;
		string status = isRegistered ? ResourceStrings.DecodeString(gnu._nojq, 57733) : ResourceStrings.DecodeString(gnu._jo, 62583);
		string expiry;
		if (isRegistered)
		{
			expiry = ExpiryDate.Year == 1 ? ResourceStrings.DecodeString("", 62721) : ExpiryDate.ToShortDateString();
		}
		else
		{
			expiry = ExpiryDate.Year != 1 ? ExpiryDate.ToShortDateString() : ResourceStrings.DecodeString(gnu._bzqnx, 59209);
		}
		return new ExecutionRecord
		{
			Source = status,
			Target = expiry,
			StartTicks = -1L,
			EndTicks = -1L,
			Detail = Assembly.GetExecutingAssembly().GetName().Version.ToString()
		};
	}
}
