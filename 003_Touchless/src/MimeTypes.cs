using System.Collections.Generic;
using System.IO;

/// <summary>
/// MIME type of an embedded file, taken from its file name's extension.
/// </summary>
internal static class MimeTypes
{
	private const string DefaultMimeType = "application/octet-stream";

	/// <summary>
	/// Keys are lowercase and include the dot, to match what FromFileName looks up. A key added in
	/// capitals would never match.
	/// </summary>
	private static readonly Dictionary<string, string> mimeTypesByExtension = new Dictionary<string, string>
	{
		{ ".txt", "text/plain" },
		{ ".csv", "text/csv" },
		{ ".htm", "text/html" },
		{ ".html", "text/html" },
		{ ".xml", "text/xml" },
		{ ".json", "application/json" },
		{ ".pdf", "application/pdf" },
		{ ".zip", "application/zip" },
		{ ".rtf", "application/rtf" },
		{ ".doc", "application/msword" },
		{ ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
		{ ".xls", "application/vnd.ms-excel" },
		{ ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
		{ ".ppt", "application/vnd.ms-powerpoint" },
		{ ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
		{ ".png", "image/png" },
		{ ".jpg", "image/jpeg" },
		{ ".jpeg", "image/jpeg" },
		{ ".gif", "image/gif" },
		{ ".bmp", "image/bmp" },
		{ ".tif", "image/tiff" },
		{ ".tiff", "image/tiff" },
		{ ".svg", "image/svg+xml" },
		{ ".mp3", "audio/mpeg" },
		{ ".wav", "audio/wav" },
		{ ".mp4", "video/mp4" },
		{ ".avi", "video/x-msvideo" }
	};

	/// <summary>
	/// An unknown or missing extension gives application/octet-stream.
	/// </summary>
	internal static string FromFileName(string fileName)
	{
		// Lowercased so that ".PDF" matches ".pdf". A null name becomes "", and a name without an
		// extension also gives "", so both fall through to the default.
		string extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
		string mimeType;
		if (mimeTypesByExtension.TryGetValue(extension, out mimeType))
		{
			return mimeType;
		}
		return DefaultMimeType;
	}
}
