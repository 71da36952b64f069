using System;

// What the spreadsheet engine reports about its licence (CacheEvents.DocumentInfo, LicenseInfo2.BuildLicenseDetails).
internal class LicenseDetails
{
	public string RegistrationName { get; internal set; }

	public bool IsLicenseValid { get; internal set; }

	public bool IsExpired { get; internal set; }

	public DateTime ExpiryDate { get; internal set; }

	public string Version { get; internal set; }
}
