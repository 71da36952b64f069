using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The specification of a file embedded in the document (an attachment): the file's bytes go
/// into an embedded file stream (/EF /F) with its MIME type and parameters (size, dates, MD5
/// checksum).
/// </summary>
internal class ImageSource : DocumentStore
{
	internal ImageSource(string path)
	{
		FileInfo fileInfo = new FileInfo(path);
		using (FileStream stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
		{
			Initialize(stream, fileInfo.Name, fileInfo);
		}
	}

	internal ImageSource(Stream stream, string fileName)
	{
		Initialize(stream, fileName, null);
	}

	/// <summary>
	/// The whole stream is read into memory from its current position.
	/// </summary>
	private void Initialize(Stream stream, string fileName, FileInfo fileInfo)
	{
		// Name and FileName both get the bare file name, not the full path.
		Name = fileName;
		FileName = fileName;
		byte[] content = new byte[stream.Length - stream.Position];
		int read = 0;
		while (read < content.Length)
		{
			int count = stream.Read(content, read, content.Length - read);
			if (count <= 0)
			{
				break;
			}
			read += count;
		}
		PdfStream fileStream = new PdfStream();
		fileStream.GetContentStream().Write(content, 0, read);
		// the decoded length, beside the /Size of the parameters
		fileStream.Dictionary.Set("DL", new PdfNumber(read));
		fileStream.Dictionary.Set("Subtype", new PdfName(MimeTypes.FromFileName(fileName)));
		PdfDictionary2 parameters = new PdfDictionary2();
		// The MD5 checksum is stored as a hex string over exactly the bytes that were embedded.
		byte[] checksum;
		using (MD5 md5 = MD5.Create())
		{
			checksum = md5.ComputeHash(content, 0, read);
		}
		parameters.Set("CheckSum", new PdfString(checksum, true));
		// A stream with no file behind it has no file dates, so both dates are the current time.
		parameters.Set("CreationDate", new PdfString(Encoding.ASCII.GetBytes(DataFormatting.FormatTimestamp(fileInfo != null ? fileInfo.CreationTime : DateTime.Now)), false));
		parameters.Set("ModDate", new PdfString(Encoding.ASCII.GetBytes(DataFormatting.FormatTimestamp(fileInfo != null ? fileInfo.LastWriteTime : DateTime.Now)), false));
		parameters.Set("Size", new PdfNumber(read));
		fileStream.Dictionary.Set("Params", parameters);
		PdfDictionary2 files = new PdfDictionary2();
		files.Set("F", fileStream);
		Files = files;
	}
}
