/*
 * Exposes a workbook held in Items through CSV, whole-file, byte-array, collection,
 * DataTable/DataSet and JSON entry points, and releases an optional backing file. WriteSheet calls
 * WriteHeaderRow, then saves one sheet as CSV only when Settings.IsEnabled is true and otherwise
 * throws. SaveAs picks a writer by FileFormat, and the To*Bytes helpers run SaveAs into a
 * MemoryStream. Each import or export call builds its own WorkbookSheetWriter around this instance
 * and hands all work to it. The IDataSink members forward to the public properties, and Dispose,
 * the finalizer and CloseFile close fileStream and delete its file when usesTempFile is set.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Security.Cryptography;
using System.Management;
using Bytescout.Spreadsheet;

internal partial class CacheEvents : IDisposable, IDataSink
{
	/// <summary>
	/// WriteHeaderRow runs before the IsEnabled test, so it still runs when the call ends in an
	/// exception. The loop body either saves and breaks or throws, so it runs once. sheetIndex goes
	/// straight to the Sheets indexer with no range check here.
	/// </summary>
	public void WriteSheet(Stream stream, int sheetIndex, string delimiter)
	{
		while(true)
		{
			WriteHeaderRow();
			if(Settings.IsEnabled)
			{
				Items.Sheets[sheetIndex].SaveAsCsv(stream, delimiter);
				break;
			}
			else throw new Exception(ResourceStrings.DecodeString("", 62606));
		}
	}

	/// <summary>
	/// Same guard and order as the delimiter-only overload, with textQualifier also passed to
	/// SaveAsCsv.
	/// </summary>
	public void WriteSheet(Stream stream, int sheetIndex, string delimiter, string textQualifier)
	{
		while(true)
		{
			WriteHeaderRow();
			if(Settings.IsEnabled)
			{
				Items.Sheets[sheetIndex].SaveAsCsv(stream, delimiter, textQualifier);
				break;
			}
			else throw new Exception(ResourceStrings.DecodeString("", 61562));
		}
	}

	/// <summary>
	/// Same guard as above, and the encoding is also passed to SaveAsCsv.
	/// </summary>
	public void WriteSheet(Stream stream, int sheetIndex, string delimiter, string textQualifier, Encoding encoding)
	{
		while(true)
		{
			WriteHeaderRow();
			if(Settings.IsEnabled)
			{
				Items.Sheets[sheetIndex].SaveAsCsv(stream, delimiter, textQualifier, encoding);
				break;
			}
			else throw new Exception(ResourceStrings.DecodeString("", 58543));
		}
	}

	/// <summary>
	/// Same guard as above, with quoteAll as the last argument to SaveAsCsv.
	/// </summary>
	public void WriteSheet(Stream stream, int sheetIndex, string delimiter, string textQualifier, Encoding encoding, bool quoteAll)
	{
		while(true)
		{
			WriteHeaderRow();
			if(Settings.IsEnabled)
			{
				Items.Sheets[sheetIndex].SaveAsCsv(stream, delimiter, textQualifier, encoding, quoteAll);
				break;
			}
			else throw new Exception(ResourceStrings.DecodeString("", 59079));
		}
	}

	/// <summary>
	/// Does the same as SaveAs with FileFormat.Xls, since both call Save2.
	/// </summary>
	public void Save3(Stream stream)
	{
		this.Save2(stream);
	}

	/// <summary>
	/// Txt, Csv and Html pass sheet index 0, so each of them writes only the first sheet. Xls, Xlsx
	/// and Xml use whole-workbook writers that take no index. Any other FileFormat value throws
	/// SpreadsheetException before anything is written.
	/// </summary>
	public void SaveAs(Stream stream, FileFormat format)
	{
		switch(format)
		{
			case FileFormat.Xls:
				this.Save2(stream);
				break;
			case FileFormat.Xlsx:
				this.Export(stream);
				break;
			case FileFormat.Txt:
				this.WriteItem(stream, 0);
				break;
			case FileFormat.Csv:
				this.Write(stream, 0);
				break;
			case FileFormat.Html:
				this.WriteFooter(stream, 0);
				break;
			case FileFormat.Xml:
				this.WriteRoot(stream);
				break;
			default:
				throw new SpreadsheetException(ResourceStrings.DecodeString("", 58326));
		}
	}

	/// <summary>
	/// MemoryStream.ToArray copies the whole buffer whatever the stream's Position is, so the
	/// writer does not need to rewind. For example, FileFormat.Csv goes through Write(memory, 0)
	/// and returns the first sheet's CSV bytes. If SaveAs throws, the exception propagates after
	/// the using block disposes the stream, so null is not returned.
	/// </summary>
	public byte[] ToBytes(FileFormat format)
	{
		byte[] result = null;

		using(MemoryStream memory = new MemoryStream())
		{
			this.SaveAs(memory, format);
			result = memory.ToArray();
		}
		return result;
	}

	/// <summary>
	/// Each To*Bytes helper below is ToBytes with a fixed format, and it has the same first-sheet
	/// limit for Csv, Html and Txt.
	/// </summary>
	public byte[] ToXlsBytes()
	{
		return this.ToBytes(FileFormat.Xls);
	}

	public byte[] ToXlsxBytes()
	{
		return this.ToBytes(FileFormat.Xlsx);
	}

	public byte[] ToCsvBytes()
	{
		return this.ToBytes(FileFormat.Csv);
	}

	public byte[] ToHtmlBytes()
	{
		return this.ToBytes(FileFormat.Html);
	}

	public byte[] ToTextBytes()
	{
		return this.ToBytes(FileFormat.Txt);
	}

	public byte[] ToXmlBytes()
	{
		return this.ToBytes(FileFormat.Xml);
	}

	/// <summary>
	/// Returns the named sheet's ToTiff output directly, without going through SaveAs or a
	/// MemoryStream.
	/// </summary>
	public byte[] GetSheetBytes(int sheetIndex)
	{
		return this.Items.Sheets[sheetIndex].ToTiff();
	}

	/// <summary>
	/// The overloads that take no sheet argument target the first sheet. The int and string
	/// overloads pick a sheet by index or by name, and the writer resolves the choice.
	/// </summary>
	public void ImportRows(IList list)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportListToFirstSheet(list);
	}

	public void ImportRows(IList list, int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportListToSheet(list, sheetIndex);
	}

	public void ImportRows(IList list, string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportListToNamedSheet(list, sheetName);
	}

	/// <summary>
	/// Forwards the list to the writer's ReadListFrom... methods, which are a different family from
	/// the ImportList... methods used by ImportRows.
	/// </summary>
	public void AppendRows(IList list)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ReadListFromFirstSheet(list);
	}

	public void AppendRows(IList list, string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ReadListFromNamedSheet(list, sheetName);
	}

	public void AppendRows(IList list, int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ReadListFromSheet(list, sheetIndex);
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public void ImportJaggedArray(string[][] values)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportJaggedToFirstSheet(values);
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public void ImportJaggedArray(string[][] values, int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportJaggedToSheet(values, sheetIndex);
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public void ImportJaggedArray(string[][] values, string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportJaggedToNamedSheet(values, sheetName);
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public string[][] ExportJaggedArray()
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadJaggedFromFirstSheet();
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public string[][] ExportJaggedArray(string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadJaggedFromNamedSheet(sheetName);
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public string[][] ExportJaggedArray(int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadJaggedFromSheet(sheetIndex);
	}

	public void ImportGrid(string[,] values)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportMatrixToFirstSheet(values);
	}

	public void ImportGrid(string[,] values, int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportMatrixToSheet(values, sheetIndex);
	}

	public void ImportGrid(string[,] values, string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportMatrixToNamedSheet(values, sheetName);
	}

	public string[,] ExportGrid()
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadMatrixFromFirstSheet();
	}

	public string[,] ExportGrid(string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadMatrixFromNamedSheet(sheetName);
	}

	public string[,] ExportGrid(int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadMatrixFromSheet(sheetIndex);
	}

	public void ImportTable(DataTable table)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportDataTableToFirstSheet(table);
	}

	/// <summary>
	/// chunkSize is a uint, so negative sizes cannot reach the writer.
	/// </summary>
	public void ImportTable(DataTable table, uint chunkSize)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportDataTableWithChunkSize(table, chunkSize);
	}

	public void ImportTable(DataTable table, string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportDataTableToNamedSheet(table, sheetName);
	}

	public void ImportTable(DataTable table, int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportDataTableToSheet(table, sheetIndex);
	}

	public DataTable ExportTable()
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadDataTableFromFirstSheet();
	}

	/// <summary>
	/// Passes false for the header flag, so this equals ExportTable(sheetIndex, false).
	/// </summary>
	public DataTable ExportTable(int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadDataTableFromSheet(sheetIndex, false);
	}

	public DataTable ExportTable(int sheetIndex, bool firstRowIsHeader)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadDataTableFromSheet(sheetIndex, firstRowIsHeader);
	}

	/// <summary>
	/// Also defaults the header flag to false, like the index overload.
	/// </summary>
	public DataTable ExportTable(string sheetName)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadDataTableFromNamedSheet(sheetName, false);
	}

	public DataTable ExportTable(string sheetName, bool firstRowIsHeader)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadDataTableFromNamedSheet(sheetName, firstRowIsHeader);
	}

	public void ImportDataSet(DataSet dataSet)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportDataSet(dataSet);
	}

	/// <summary>
	/// Forwards to the chunked DataSet import, and the uint again rules out negative chunk sizes.
	/// </summary>
	public void ImportDataSetAt(DataSet dataSet, uint chunkSize)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportDataSetWithChunkSize(dataSet, chunkSize);
	}

	/// <summary>
	/// Fills the given DataSet from the sheets, with the header flag set to false.
	/// </summary>
	public void ImportDataSetWithHeaders(DataSet dataSet)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.FillDataSetFromSheets(dataSet, false);
	}

	public void ImportDataSetWithHeaders(DataSet dataSet, bool firstRowIsHeader)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.FillDataSetFromSheets(dataSet, firstRowIsHeader);
	}

	public DataSet ExportDataSet()
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadAllSheetsAsDataSet();
	}

	/// <summary>
	/// Despite its name, this parses the string as JSON into the first sheet rather than opening a
	/// file.
	/// </summary>
	public void OpenFile(string json)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		writer.ImportJsonToFirstSheet(json);
	}

	/// <summary>
	/// Returns the sheet at sheetIndex as JSON text, read through ReadJsonFromSheet.
	/// </summary>
	public string GetCellText(int sheetIndex)
	{
		WorkbookSheetWriter writer = new WorkbookSheetWriter(this);
		return writer.ReadJsonFromSheet(sheetIndex);
	}

	public SaveOptions Info
	{
		get
		{
			return this.saveOptions;
		}
	}

	public TextOptions Settings2
	{
		get
		{
			return this.documentSettings;
		}
	}

	/// <summary>
	/// The setter also sets Cache on the new workbook back to this instance, which links the two. A
	/// null value is stored in Items first and then throws NullReferenceException on the Cache
	/// assignment.
	/// </summary>
	public Workbook Worksheets
	{
		get
		{
			return this.Items;
		}
		set
		{
			this.Items = value;
			this.Items.Cache = this;
		}
	}

	public Worksheet GetSheet(int sheetIndex)
	{
		return this.Items.Sheets[sheetIndex];
	}

	public WorksheetCollection SheetItems
	{
		get
		{
			// Reads through the Worksheets getter, so this is Items.Sheets.
			return this.Worksheets.Sheets;
		}
	}

	// The sink interface's names for the members above.
	Workbook IDataSink.Workbook
	{
		get
		{
			return this.Worksheets;
		}
		// Routes through the public Worksheets setter, so assigning via the interface also sets
		// the Cache back-reference.
		set
		{
			this.Worksheets = value;
		}
	}

	WorksheetCollection IDataSink.Worksheets
	{
		get
		{
			return this.SheetItems;
		}
	}

	TextOptions IDataSink.TextOptions
	{
		get
		{
			return this.Settings2;
		}
	}

	SaveOptions IDataSink.SaveOptions
	{
		get
		{
			return this.Info;
		}
	}

	string IDataSink.RegistrationName
	{
		// This is write-only through the interface, and the value lands in PrimaryText.
		set
		{
			this.PrimaryText = value;
		}
	}

	string IDataSink.RegistrationKey
	{
		// This is write-only through the interface, and the value lands in SecondaryText.
		set
		{
			this.SecondaryText = value;
		}
	}

	string IDataSink.Version
	{
		get
		{
			return this.AssemblyVersion;
		}
	}

	LicenseDetails IDataSink.LicenseDetails
	{
		get
		{
			return this.DocumentInfo;
		}
	}

	/// <summary>
	/// Plain get and set access to the openMode field.
	/// </summary>
	public Marker Options
	{
		get
		{
			return this.openMode;
		}
		set
		{
			this.openMode = value;
		}
	}

	/// <summary>
	/// Does the same cleanup as Dispose: close the stream, delete its file only when usesTempFile
	/// is set, then dispose it.
	/// </summary>
	~CacheEvents()
	{
		if(this.fileStream != null)
		{
			this.fileStream.Close();
			if(usesTempFile)File.Delete(this.fileStream.Name);

			fileStream.Dispose();
		}
	}

	/// <summary>
	/// The Name of the closed stream supplies the path for File.Delete, so Close comes first and
	/// the stream object is kept until the end.
	/// </summary>
	public void Dispose()
	{
		if(this.fileStream != null)
		{
			this.fileStream.Close();
			if(usesTempFile)File.Delete(this.fileStream.Name);

			fileStream.Dispose();
		}
	}

	/// <summary>
	/// Leaves fileStream set and does not dispose it, so a later Dispose or finalizer runs the same
	/// steps again. That repeat causes no error from the delete, because File.Delete does not throw
	/// when the file is already gone.
	/// </summary>
	public void CloseFile()
	{
		if(this.fileStream != null)
		{
			this.fileStream.Close();
			if(usesTempFile)File.Delete(this.fileStream.Name);
		}
	}

	/// <summary>
	/// Internal accessor for the diagnostics field, which is not exposed through IDataSink.
	/// </summary>
	internal IdGenerator Formatting
	{
		get
		{
			return diagnostics;
		}
	}
}
