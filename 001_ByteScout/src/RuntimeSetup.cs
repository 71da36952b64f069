// The PDF writer's licence check, made once for the whole process before a document is written
// (PdfDocument2.CreateWriter; part 003's copy of the writer makes the same static check there with
// LicenseValidator.Validate()). This part's writer keeps no registration of its own that a static check
// could read (its UserName/CompanyName stand on each document's LicenseInfo3, which is checked against the
// parser's product id), so the process-wide licence is the one the library's validator reads from the licence
// files (LicenseValidator's constructor). A licence that is missing or does not pass throws the library's
// licence ParserException, as LicenseValidator.ValidateLicense does, on every write until it passes.
internal static class RuntimeSetup
{
	private static readonly object syncRoot = new object();

	private static LicenseValidator license;

	internal static void Initialize()
	{
		lock (syncRoot)
		{
			if (license == null)
			{
				license = new LicenseValidator();
			}
			if (!license.IsLicenseValid)
			{
				license.ValidateLicense();
			}
		}
	}
}
