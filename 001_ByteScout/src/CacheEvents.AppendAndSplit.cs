/*
 * Exports the workbook held in Items: either one sheet as delimited text through SaveRangeAsCsv,
 * or every sheet as a linked HTML file, or the whole workbook through SaveToStream. Each export
 * path calls WriteHeaderRow first, and the CSV path also requires Settings.chzf to be true.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

internal partial class CacheEvents : IDisposable, IDataSink
{
	/// <summary>
	/// Each Append overload only adds arguments; it throws when Settings.chzf is false, before
	/// anything is written.
	/// </summary>
	public void Append(string path, int sheetIndex)
	{
		WriteHeaderRow();
		if (!Settings.chzf)
		{
			throw new Exception(ResourceStrings.DecodeString("", 63557));
		}
		Items.Sheets[sheetIndex].SaveRangeAsCsv(path);
	}

	public void Append(string path, int sheetIndex, string separator)
	{
		WriteHeaderRow();
		if (!Settings.chzf)
		{
			throw new Exception(ResourceStrings.DecodeString("", 61892));
		}
		Items.Sheets[sheetIndex].SaveRangeAsCsv(path, separator);
	}

	public void Append(string path, int sheetIndex, string separator, string quote)
	{
		WriteHeaderRow();
		if (!Settings.chzf)
		{
			throw new Exception(ResourceStrings.DecodeString("", 63602));
		}
		Items.Sheets[sheetIndex].SaveRangeAsCsv(path, separator, quote);
	}

	public void Append(string path, int sheetIndex, string separator, string quote, Encoding encoding)
	{
		WriteHeaderRow();
		if (!Settings.chzf)
		{
			throw new Exception(ResourceStrings.DecodeString("", 59724));
		}
		Items.Sheets[sheetIndex].SaveRangeAsCsv(path, separator, quote, encoding);
	}

	public void Append(string path, int sheetIndex, string separator, string quote, Encoding encoding, bool flag)
	{
		WriteHeaderRow();
		if (!Settings.chzf)
		{
			throw new Exception(ResourceStrings.DecodeString("", 58451));
		}
		Items.Sheets[sheetIndex].SaveRangeAsCsv(path, separator, quote, encoding, flag);
	}

	public string[] WriteSplitFiles(string path)
	{
		return WriteSplitFiles(path, true);
	}

	public string[] WriteSplitFiles(string path, bool linkSheets)
	{
		// The path names the first output file, so an existing directory at that path is rejected.
		if (Directory.Exists(path))
		{
			throw new ArgumentException(ResourceStrings.DecodeString("", 60822));
		}
		WriteHeaderRow();
		string[] fileNames = new string[Items.Sheets.Count];
		string[] sheetNames = new string[Items.Sheets.Count];
		string baseName = Path.GetFileNameWithoutExtension(path);
		string extension = Path.GetExtension(path);
		string directory = Path.GetDirectoryName(Path.GetFullPath(path));
		// A path with no extension gets a default extension, so later file names still end
		// consistently.
		if (extension == "")
		{
			extension = ResourceStrings.DecodeString("", 63267);
		}
		for (int i = 0; i < Items.Sheets.Count; i++)
		{
			sheetNames[i] = Items.Sheets[i].Name;
			if (i == 0)
			{
				fileNames[i] = Path.GetFullPath(path);
			}
			else
			{
				// Sheets after the first get numbered names: for example, the sheet at index 2
				// becomes the base name plus number 3 in the same directory.
				fileNames[i] = string.Concat(new string[]
				{
					directory,
					ResourceStrings.DecodeString("", 62794),
					baseName,
					ResourceStrings.DecodeString("", 57701),
					(i + 1).ToString(),
					extension
				});
			}
		}
		// Fresh font and format indices are built and styles remapped before any HTML is written;
		// the finally block clears them even if writing fails.
		Items.FontIndex = new NodeIndex();
		Items.FormatIndex = new UniqueItemList4();
		Items.RemapStyleIndices(Items.FontIndex, Items.FormatIndex);
		try
		{
			for (int n = 0; n < Items.Sheets.Count; n++)
			{
				// Each file is overwritten, not appended to, is encoded as UTF-8, and is closed in
				// the finally block.
				StreamWriter writer = new StreamWriter(fileNames[n], false, Encoding.UTF8);
				try
				{
					// Linking passes all sheet names, file paths and the current index so each
					// page can refer to the others; otherwise null and -1 are passed.
					if (linkSheets)
					{
						Items.Sheets[n].WriteHtml(writer, sheetNames, fileNames, n);
					}
					else
					{
						Items.Sheets[n].WriteHtml(writer, null, null, -1);
					}
				}
				finally
				{
					writer.Close();
				}
			}
		}
		finally
		{
			Items.FontIndex = null;
			Items.FormatIndex = null;
		}
		return fileNames;
	}

	public void Save(string path)
	{
		Save(path, false, null);
	}

	public void Save(string path, bool flag)
	{
		Save(path, flag, null);
	}

	public void Save(string path, bool flag, string option)
	{
		// FileMode.Create replaces any existing file.
		using (FileStream fileStream = new FileStream(path, FileMode.Create))
		{
			SaveToStream(fileStream, flag, option);
		}
	}

	[ComVisible(false)]
	public void Save(Stream stream)
	{
		SaveToStream(stream, false, null);
	}

	[ComVisible(false)]
	public void Save(Stream stream, bool flag)
	{
		SaveToStream(stream, flag, null);
	}
}
