/*
 * Unpacks an archive supplied as a stream or as a PackageArchive into a fresh folder under the
 * system temp path, then reads one XML content file from that folder into a Workbook. ReadDocument
 * loads the XML, fills the shared namespace manager and adds one worksheet per matching element.
 * ReadRows, ReadCells and ReadCell then walk rows, cells and typed values, tracking row and column
 * positions themselves. Both constructors extract immediately, so ReadDocument can be called next.
 * Dispose or the finalizer deletes the temp folder and any temp copy of the input.
 */
using System;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Globalization;

internal class TempDocumentReader : IDisposable
{
	/// <summary>
	/// Folder named by a new GUID that holds the extracted archive; every path ReadDocument opens
	/// is built by appending to it.
	/// </summary>
	private string tempDirectory;
	/// <summary>
	/// Set only when the input is not a FileStream; null otherwise, so cleanup then finds no file
	/// to delete.
	/// </summary>
	private string tempFile;
	/// <summary>
	/// Built in ReadDocument and reused by the XPath queries in ReadRows and ReadCell, so those
	/// methods must run after it is set.
	/// </summary>
	private XmlNamespaceManager namespaceManager;
	/// <summary>
	/// Passed to the Workbook constructor, so it must be assigned before ReadDocument to take
	/// effect.
	/// </summary>
	private CacheEvents model;
	public TempDocumentReader(Stream stream)
	{
		TempDocumentReader reader = this;
		string tempPath = Path.GetTempPath();
		Guid guid = Guid.NewGuid();
		reader.tempDirectory = Path.Combine(tempPath, guid.ToString(ResourceStrings.DecodeString("", 59425)));
		// A FileStream is closed here and the archive is reopened from its file name, so the
		// caller's stream cannot be used after this constructor.
		if (stream is FileStream)
		{
			string fileName = ((FileStream)stream).Name;
			stream.Close();
			PackageArchive archive = new PackageArchive(fileName, true);
			archive.ExtractTo(this.tempDirectory);
		}
		else
		{
			// Any other stream is copied in full into a temp file, because the archive is opened
			// from a path; the int casts cap this at int.MaxValue bytes.
			byte[] data = new byte[stream.Length];
			stream.Seek(0L, SeekOrigin.Begin);
			stream.Read(data, 0, (int)stream.Length);
			TempDocumentReader owner = this;
			string filePath = Path.GetTempPath();
			guid = Guid.NewGuid();
			owner.tempFile = Path.Combine(filePath, guid.ToString(ResourceStrings.DecodeString("", 59425)));
			FileStream file = new FileStream(this.tempFile, FileMode.Create, FileAccess.ReadWrite);
			file.Write(data, 0, (int)stream.Length);
			file.Close();
			PackageArchive archive = new PackageArchive(file.Name, true);
			archive.ExtractTo(this.tempDirectory);
		}
	}
	/// <summary>
	/// Extracts an already opened archive; no temp copy is made, so tempFile stays null.
	/// </summary>
	internal TempDocumentReader(PackageArchive archive)
	{
		this.tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(ResourceStrings.DecodeString("", 62431)));
		archive.ExtractTo(this.tempDirectory);
	}
	public CacheEvents Model
	{
		get
		{
			return this.model;
		}
		set
		{
			this.model = value;
		}
	}
	public Workbook ReadDocument()
	{
		Workbook workbook = new Workbook(this.model);
		XmlDocument document = new XmlDocument();
		// With no resolver, loading does not fetch external DTDs or entities.
		document.XmlResolver = null;
		FileStream content = new FileStream(this.tempDirectory + ResourceStrings.DecodeString("", 60866), FileMode.Open, FileAccess.Read);
		document.Load(content);
		this.namespaceManager = new XmlNamespaceManager(document.NameTable);
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62514), ResourceStrings.DecodeString("", 58135));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 61796), ResourceStrings.DecodeString("", 58992));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 58394), ResourceStrings.DecodeString("", 62104));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62409), ResourceStrings.DecodeString("", 62766));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 57931), ResourceStrings.DecodeString("", 59937));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62363), ResourceStrings.DecodeString("", 60435));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62815), ResourceStrings.DecodeString("", 62141));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 59347), ResourceStrings.DecodeString("", 58713));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 63437), ResourceStrings.DecodeString("", 59089));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 61572), ResourceStrings.DecodeString("", 63644));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 57924), ResourceStrings.DecodeString("", 63128));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62103), ResourceStrings.DecodeString("", 63288));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 59748), ResourceStrings.DecodeString("", 61741));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 63446), ResourceStrings.DecodeString("", 62633));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62249), ResourceStrings.DecodeString("", 57941));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 63215), ResourceStrings.DecodeString("", 62778));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 58912), ResourceStrings.DecodeString("", 57664));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 60983), ResourceStrings.DecodeString("", 62148));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 62813), ResourceStrings.DecodeString("", 63202));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 58689), ResourceStrings.DecodeString("", 57800));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 63593), ResourceStrings.DecodeString("", 62038));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 58300), ResourceStrings.DecodeString("", 58901));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 61495), ResourceStrings.DecodeString("", 62151));
		this.namespaceManager.AddNamespace(ResourceStrings.DecodeString("", 58405), ResourceStrings.DecodeString("", 63288));
		_ = document[ResourceStrings.DecodeString("", 58109)][ResourceStrings.DecodeString("", 59956)];
		// Each matching element becomes a new sheet named by one of its attributes; ReadRows then
		// fills the sheet just added, found as the last in the list.
		foreach (XmlNode table in document.GetElementsByTagName(ResourceStrings.DecodeString("", 58451)))
		{
			workbook.Sheets.Add(table.Attributes[ResourceStrings.DecodeString("", 62474)].Value);
			this.ReadRows(table, workbook.Sheets[workbook.Sheets.Count - 1]);
		}
		content.Close();
		return workbook;
	}
	/// <summary>
	/// Row indexes are zero-based and counted here, not read from the XML, so every child that
	/// counts as a row must advance the counter.
	/// </summary>
	private void ReadRows(XmlNode table, Worksheet sheet)
	{
		int row = 0;
		for (int index = 0; index < table.ChildNodes.Count; index++)
		{
			XmlNode child = table.ChildNodes[index];
			// Plain row children are read directly; children of the second kind are groups whose
			// rows are found by XPath and handled the same way.
			if (child.Name == ResourceStrings.DecodeString("", 61947))
			{
				XmlAttribute repeat = child.Attributes[ResourceStrings.DecodeString("", 57563)];
				if (repeat == null)
				{
					this.ReadCells(child, row, sheet);
					row++;
				}
				else
				{
					// A row carrying a repeat attribute has no cells read; it only moves the index
					// forward. With row at 1 and a repeat of 4, the next row is read at index 5.
					for (int count = int.Parse(repeat.Value), i = 0; i < count; i++)
					{
						row++;
					}
				}
			}
			else if (child.Name == ResourceStrings.DecodeString("", 58263))
			{
				XmlNodeList rows = child.SelectNodes(ResourceStrings.DecodeString("", 60052), this.namespaceManager);
				for (int n = 0; n < rows.Count; n++)
				{
					XmlAttribute repeat = rows[n].Attributes[ResourceStrings.DecodeString("", 57563)];
					if (repeat == null)
					{
						this.ReadCells(rows[n], row, sheet);
						row++;
					}
					else
					{
						for (int count = int.Parse(repeat.Value), i = 0; i < count; i++)
						{
							row++;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Columns are counted from zero in document order. Cells of the first kind are read, and cells
	/// of the second kind only reserve positions.
	/// </summary>
	private void ReadCells(XmlNode rowNode, int row, Worksheet sheet)
	{
		int column = 0;
		for (int index = 0; index < rowNode.ChildNodes.Count; index++)
		{
			XmlNode cell = rowNode.ChildNodes[index];
			if (cell.Name == ResourceStrings.DecodeString("", 60558))
			{
				XmlAttribute repeat = cell.Attributes[ResourceStrings.DecodeString("", 63418)];
				if (repeat == null)
				{
					this.ReadCell(cell, row, column, sheet);
					column++;
				}
				else
				{
					// A repeat attribute copies the same cell into consecutive columns: a repeat
					// of 3 starting at column 2 writes columns 2, 3 and 4, and the next cell lands
					// at 5.
					for (int count = int.Parse(repeat.Value), i = 0; i < count; i++)
					{
						this.ReadCell(cell, row, column, sheet);
						column++;
					}
				}
			}
			else if (cell.Name == ResourceStrings.DecodeString("", 57349))
			{
				XmlAttribute repeat = cell.Attributes[ResourceStrings.DecodeString("", 63418)];
				if (repeat == null)
				{
					column++;
				}
				else
				{
					int count = int.Parse(repeat.Value);
					for (int i = 0; i < count; i++)
					{
						column++;
					}
				}
			}
		}
	}
	/// <summary>
	/// Picks how to store the value from the type attribute; with no type attribute the value
	/// attribute, if present, is stored as a string.
	/// </summary>
	private void ReadCell(XmlNode cell, int row, int column, Worksheet sheet)
	{
		XmlAttribute valueType = cell.Attributes[ResourceStrings.DecodeString("", 58345)];
		XmlAttribute value = cell.Attributes[ResourceStrings.DecodeString("", 61058)];
		if (valueType == null)
		{
			if (value != null)
			{
				sheet.GetCell(row, column).Value = value.Value;
			}
			return;
		}
		string type = valueType.Value;
		if (type == ResourceStrings.DecodeString("", 57404))
		{
			// Only an exact match gives true; any other value is stored as false.
			if (value.Value == ResourceStrings.DecodeString("", 59376))
			{
				sheet.GetCell(row, column).Value = true;
			}
			else
			{
				sheet.GetCell(row, column).Value = false;
			}
		}
		else if (type == ResourceStrings.DecodeString("", 59628))
		{
			// This type reads its value from a separate attribute and parses it with the invariant
			// culture, so it does not depend on the machine locale.
			XmlAttribute dateValue = cell.Attributes[ResourceStrings.DecodeString("", 58623)];
			if (dateValue != null)
			{
				sheet.GetCell(row, column).ValueAsDateTime = DateTime.Parse(dateValue.Value, CultureInfo.InvariantCulture);
			}
		}
		else if (type == ResourceStrings.DecodeString("", 59625) || type == ResourceStrings.DecodeString("", 61309))
		{
			XmlAttribute numberValue = cell.Attributes[ResourceStrings.DecodeString("", 61058)];
			if (numberValue != null)
			{
				sheet.GetCell(row, column).NumericValue = double.Parse(numberValue.Value, CultureInfo.InvariantCulture);
			}
		}
		else if (type == ResourceStrings.DecodeString("", 61108))
		{
			// This type takes its text from a child node, found through the namespace manager,
			// rather than from an attribute.
			XmlNode text = cell.SelectSingleNode(ResourceStrings.DecodeString("", 59327), this.namespaceManager);
			if (text != null)
			{
				sheet.GetCell(row, column).Value = text.InnerText;
			}
		}
		else if (type == ResourceStrings.DecodeString("", 58843))
		{
			sheet.GetCell(row, column).ValueAsDateTime = DateTime.Parse(value.Value, CultureInfo.InvariantCulture);
		}
		else if (value != null)
		{
			sheet.GetCell(row, column).Value = value.Value;
		}
	}
	/// <summary>
	/// Runs if Dispose was not called; unlike Dispose it does not catch errors from the deletes.
	/// </summary>
	~TempDocumentReader()
	{
		if (Directory.Exists(this.tempDirectory))
		{
			Directory.Delete(this.tempDirectory, true);
		}
		if (File.Exists(this.tempFile))
		{
			File.Delete(this.tempFile);
		}
	}
	/// <summary>
	/// Deletes the extracted folder and the temp copy, ignoring any error such as a file still
	/// being open, so disposing never throws from these deletes.
	/// </summary>
	public void Dispose()
	{
		if (Directory.Exists(this.tempDirectory))
		{
			try
			{
				Directory.Delete(this.tempDirectory, true);
			}
			catch
			{
			}
		}
		if (File.Exists(this.tempFile))
		{
			try
			{
				File.Delete(this.tempFile);
			}
			catch
			{
			}
		}
	}
}
