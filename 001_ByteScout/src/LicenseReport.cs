using System;

internal class LicenseReport
{
	public string Status { get; internal set; }

	public string ExpiryText { get; internal set; }

	public string Edition { get; internal set; }

	public string LicenseKind { get; internal set; }

	public long UsedCredits { get; internal set; }

	public long RemainingCredits { get; internal set; }

	public string Company { get; internal set; }

	public string Version { get; internal set; }

	public override string ToString()
	{
		return String.Format(ResourceStrings.DecodeString(gnu._kwq, 63198),
			Status,
			ExpiryText,
			Edition,
			LicenseKind,
			UsedCredits,
			RemainingCredits,
			Company,
			Version,
			this.HardwareId);
	}

	public string HardwareId { get; internal set; }
}
