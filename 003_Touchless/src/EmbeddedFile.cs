/*
 * Wraps an embedded file's PdfDictionary2, taken from an existing entry or built by FileRecord
 * from a path or a stream, and writes the file's decoded stream data to a file or a stream.
 */
using System;
using System.IO;

internal class EmbeddedFile
{
	private readonly PdfDictionary2 dictionary;
	private readonly PdfArray owner;
	private RecordBase content;

	public string FileName
	{
		get
		{
			RecordBase record = Content;
			while (record != null)
				return record.Label;
			return "";
		}
	}

	internal RecordBase Content
	{
		get
		{
			if (content == null)
				content = new RecordBase(dictionary);
			return content;
		}
	}

	internal EmbeddedFile(PdfDictionary2 fileDictionary, PdfArray ownerArray)
	{
		owner = ownerArray;
		dictionary = fileDictionary;
	}

	public EmbeddedFile(string path)
	{
		dictionary = new FileRecord(path).GetValues();
	}

	public EmbeddedFile(Stream stream, string fileName)
	{
		dictionary = new FileRecord(stream, fileName).GetValues();
	}

	public void Save(string path)
	{
		// FileMode.Create replaces any existing file at the path.
		using (FileStream fileStream = new FileStream(path, FileMode.Create))
		{
			WriteContent(fileStream);
		}
	}

	public void SaveTo(Stream stream)
	{
		WriteContent(stream);
	}

	/// <summary>
	/// Decodes the stream stored in Content.Properties under a fixed key and rewinds the decoded
	/// MemoryStream to 0 so that WriteTo copies all of it. Any failure, including a missing entry
	/// or an entry of the wrong type that makes the cast throw, is rethrown as CacheException
	/// carrying only the message.
	/// </summary>
	private void WriteContent(Stream stream)
	{
		try
		{
			PdfStream2 pdfStream = (PdfStream2)Content.Properties[StringTable.bdnr(279171)];
			pdfStream.Decode();
			MemoryStream memoryStream = pdfStream.GetData();
			memoryStream.Position = 0L;
			memoryStream.WriteTo(stream);
		}
		catch (Exception ex)
		{
			throw new CacheException(ex.Message);
		}
	}
}
