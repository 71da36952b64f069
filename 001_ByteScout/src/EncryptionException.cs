using System;

/// <summary>
/// Thrown when the password given does not open an encrypted document. It carries a checker
/// that tries other passwords against the document's security handler.
/// </summary>
internal class EncryptionException : Exception
{
	private readonly PasswordChecker checker;

	public PasswordChecker Checker
	{
		get { return checker; }
	}

	internal EncryptionException(PasswordChecker checker)
	{
		this.checker = checker;
	}
}

/// <summary>
/// Tries passwords against the security handler of a document that the first password did not open.
/// </summary>
internal class PasswordChecker
{
	private readonly PdfEncryption encryption;

	internal PasswordChecker(PdfEncryption encryption)
	{
		this.encryption = encryption;
	}

	public bool TryPassword(string password)
	{
		return encryption.TryAuthenticate(password);
	}
}
