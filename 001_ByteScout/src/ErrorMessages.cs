/// <summary>
/// The warnings the PDF reader and the extractors record about a document (fonts that break the
/// PDF/A rules, filters not allowed, encryption). The texts of these messages are not in the
/// repository: as with the other resource classes whose texts are missing, each message is its
/// own name.
/// </summary>
internal static class ErrorMessages
{
	public static string EncryptedDocument
	{
		get { return "EncryptedDocument"; }
	}

	public static string LzwNotAllowed
	{
		get { return "LzwNotAllowed"; }
	}

	public static string MissingCidToGidMap
	{
		get { return "MissingCidToGidMap"; }
	}

	public static string UnsupportedCMapEncoding
	{
		get { return "UnsupportedCMapEncoding"; }
	}

	public static string WModeMismatch
	{
		get { return "WModeMismatch"; }
	}

	/// <summary>
	/// Formatted with the name of the font that is not embedded.
	/// </summary>
	public static string FontNotEmbedded
	{
		get { return "FontNotEmbedded"; }
	}

	public static string MissingCharSet
	{
		get { return "MissingCharSet"; }
	}
}
