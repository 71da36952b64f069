/*
 * Wraps one CacheEvents instance in a designer-visible Component so it can be placed on a form or
 * added to a container. Nearly every public method and property forwards straight to that single
 * instance, passing arguments and return values through unchanged. The registration name and key
 * are stored locally and also pushed to the wrapped object, and any failure there is ignored. The
 * wrapped object is disposed through Dispose(true) or ReleaseResources, and the finalizer calls
 * ReleaseResources.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Component wrapper for Spreadsheet.
/// </summary>
[ToolboxItem(true)]
internal class CacheComponent : global::System.ComponentModel.Component
{
	private IContainer components;
	/// <summary>
	/// Created with the component and shared by every forwarding member, so all calls on one
	/// component act on the same wrapped state.
	/// </summary>
	private CacheEvents vSpreadsheet = new CacheEvents();
	/// <summary>
	/// Both start empty and are returned by the getters as last assigned, even when forwarding them
	/// to the wrapped object failed.
	/// </summary>
	private string vName = "";
	private string vKey = "";

	/// <summary>
	/// Create empty Spreadsheet component.
	/// </summary>
	public CacheComponent()
	{
		InitializeComponent();
	}
	
	public CacheComponent(IContainer container)
	{
		// Adding to the container first means that disposing the container later also disposes
		// this component.
		container.Add(this);
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
	}

	protected override void Dispose( bool disposing )
	{
		// Managed cleanup runs only on the explicit dispose path, not from the finalizer's base
		// call.
		if( disposing )
		{
			// InitializeComponent always assigns components, so this check only guards a component
			// whose constructor did not finish.
			if(components != null)
			{
				components.Dispose();
				vSpreadsheet.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	/// <summary>
	/// Registration name.
	/// </summary>
	[Category("Spreadsheet")]
	[Description("The name part of the registration information.")]
	public string  RegistrationName
	{
		get { return vName;  }
		set 
		{  
			vName = value; 
			// Exceptions are swallowed, so the setter never throws and vName keeps the new value
			// whatever the wrapped object did.
			try { vSpreadsheet.PrimaryText = vName; }
			catch(Exception) {}
		}
	}
	
	/// <summary>
	/// Registration key.
	/// </summary>
	[Category("Spreadsheet")]
	[Description("The key number part of the registration information.")]
	public string  RegistrationKey
	{
		get { return vKey;  }
		set 
		{  
			vKey = value;
			// Same rule as the name: the key is kept locally even if the wrapped object rejects
			// it.
			try { vSpreadsheet.SecondaryText = vKey; }
			catch(Exception) {}
		}
	}
	
	/// <summary>
	/// Each Save overload adds one parameter and hands all of them, in the same order, to the
	/// matching LoadFile overload.
	/// </summary>
	public void Save(string filename) 
	{
		vSpreadsheet.LoadFile(filename);
	}
	
	public void Save(string filename, Marker cache) 
	{
		vSpreadsheet.LoadFile(filename, cache);
	}
	
	public void Save(string filename, Marker cache, string password) 
	{
		vSpreadsheet.LoadFile(filename, cache, password);
	}
	
	public void Save(string filename, string password, System.Text.Encoding encoding) 
	{
		vSpreadsheet.LoadFile(filename, password, encoding);
	}

	public void Save(string filename, Marker cache, string password, System.Text.Encoding encoding) 
	{
		vSpreadsheet.LoadFile(filename, cache, password, encoding);
	}

	public void Save(string filename, Marker cache, string password, System.Text.Encoding encoding, string separator) 
	{
		vSpreadsheet.LoadFile(filename, cache, password, encoding, separator);
	}
	
	/// <summary>
	/// The stream overloads follow the same pattern against LoadStream; the stream is passed
	/// through, not opened or closed here.
	/// </summary>
	public void Save(System.IO.Stream str) 
	{
		vSpreadsheet.LoadStream(str);
	}
	
	public void Save(System.IO.Stream str, Marker cache) 
	{
		vSpreadsheet.LoadStream(str, cache);
	}
	
	public void Save(System.IO.Stream str, FileFormat format) 
	{
		vSpreadsheet.LoadStream(str, format);
	}

	public void Save(System.IO.Stream str, FileFormat format, Marker cache) 
	{
		vSpreadsheet.LoadStream(str, format, cache);
	}

	public void Save(System.IO.Stream str, FileFormat format, string password, System.Text.Encoding encoding) 
	{
		vSpreadsheet.LoadStream(str, format, password, encoding);
	}

	public void Save(System.IO.Stream str, FileFormat format, Marker cache, string password, System.Text.Encoding encoding) 
	{
		vSpreadsheet.LoadStream(str, format, cache, password, encoding);
	}
	
	public void Remove(string filename) 
	{
		vSpreadsheet.SaveCopy(filename);
	}
	
	public void Put(string filename, int sheetIndex) 
	{
		vSpreadsheet.SaveSheet(filename, sheetIndex);
	}
	
	public void Put(string filename, int sheetIndex, string password) 
	{
		vSpreadsheet.Dispatch(filename, sheetIndex, password);
	}
	
	public void Put2(string filename, int sheetIndex) 
	{
		vSpreadsheet.Dispatch(filename, sheetIndex);
	}
	
	public void Update(string filename, int sheetIndex) 
	{
		vSpreadsheet.Append(filename, sheetIndex);
	}

	/// <summary>
	/// Returns the wrapped object's array directly, without copying or checking for null.
	/// </summary>
	public string[] ListNames(string filename) 
	{
		return vSpreadsheet.WriteSplitFiles(filename);
	}

	public string[] ListNames(string filename, bool useHidden) 
	{
		return vSpreadsheet.WriteSplitFiles(filename, useHidden);
	}

	public void Open(string filename) 
	{
		vSpreadsheet.SaveToFile(filename);
	}

	public void Delete(string filename) 
	{
		vSpreadsheet.SaveByExtension(filename);
	}

	public void Delete(string filename, FileFormat format) 
	{
		vSpreadsheet.SaveAsFormat(filename, format);
	}
	
	public void Read(System.IO.Stream str) 
	{
		vSpreadsheet.Save2(str);
	}
	
	public void Read2(System.IO.Stream str) 
	{
		vSpreadsheet.Export(str);
	}

	public void Read(System.IO.Stream str, int sheetIndex) 
	{
		vSpreadsheet.WriteItem(str, sheetIndex);
	}

	public void Read3(System.IO.Stream str) 
	{
		vSpreadsheet.WriteRoot(str);
	}

	public void Read2(System.IO.Stream str, int sheetIndex) 
	{
		vSpreadsheet.WriteRoot(str, sheetIndex);
	}

	public void Read(System.IO.Stream str, int sheetIndex, string password) 
	{
		vSpreadsheet.Write(str, sheetIndex, password);
	}

	public void Read3(System.IO.Stream str, int sheetIndex) 
	{
		vSpreadsheet.Write(str, sheetIndex);
	}

	public void Read4(System.IO.Stream str, int sheetIndex) 
	{
		vSpreadsheet.WriteFooter(str, sheetIndex);
	}

	public void Read4(System.IO.Stream str) 
	{
		vSpreadsheet.Save3(str);
	}

	/// <summary>
	/// Each ToBytes variant picks a fixed conversion on the wrapped object; only this overload lets
	/// the caller choose the format.
	/// </summary>
	public byte[] ToBytes(FileFormat format) 
	{
		return vSpreadsheet.ToBytes(format);
	}

	public byte[] ToBytes() 
	{
		return vSpreadsheet.ToXlsBytes();
	}

	public byte[] ToBytes2() 
	{
		return vSpreadsheet.ToXlsxBytes();
	}

	public byte[] ToBytes3() 
	{
		return vSpreadsheet.ToCsvBytes();
	}

	public byte[] ToBytes4() 
	{
		return vSpreadsheet.ToHtmlBytes();
	}

	public byte[] ToBytes5() 
	{
		return vSpreadsheet.ToTextBytes();
	}

	public byte[] ToBytes6() 
	{
		return vSpreadsheet.ToXmlBytes();
	}

	public byte[] ToBytes(int sheetIndex) 
	{
		return vSpreadsheet.GetSheetBytes(sheetIndex);
	}

	public void Read(System.IO.Stream str, FileFormat format) 
	{
		vSpreadsheet.SaveAs(str, format);
	}

	/// <summary>
	/// Spreadsheet options.
	/// </summary>
	[Category("Spreadsheet")]
	[Description("Spreadsheet options.")]
	public SaveOptions SpreadsheetOptionsSettings 
	{
		// Read-only here; callers change settings through the returned object rather than
		// replacing it.
		get { return vSpreadsheet.Info; }
	}

	/// <summary>
	/// Workbook options.
	/// </summary>
	[Category("Spreadsheet")]
	[Description("Workbook options.")]
	public Workbook WorkbookOptionsSettings 
	{
		get { return vSpreadsheet.Worksheets; }
		set { vSpreadsheet.Worksheets = value; }
	}

	public Worksheet GetWorksheetOptions(int index) 
	{
		return vSpreadsheet.GetSheet(index);
	}
	
	/// <summary>
	/// Cache type to use.
	/// </summary>
	[Category("Spreadsheet")]
	[Description("Cache type to use.")]
	public Marker CacheTypeSetting
	{
		get { return vSpreadsheet.Options;  }
		set { vSpreadsheet.Options = value; }
	}

	/// <summary>
	/// The finalizer delegates to ReleaseResources, so the wrapped object is disposed even when
	/// Dispose is never called.
	/// </summary>
	~CacheComponent()
	{
		ReleaseResources();
	}
	
	/// <summary>
	/// Disposes the wrapped object first, then runs Component.Dispose, which calls Dispose(true)
	/// and suppresses finalization; with components set, that path calls vSpreadsheet.Dispose a
	/// second time.
	/// </summary>
	public void ReleaseResources() 
	{
		vSpreadsheet.Dispose();		
		Dispose();
	}

	public void Commit() 
	{
		// Forwards to CloseFile on the shared wrapped object; nothing on this component is reset.
		vSpreadsheet.CloseFile();	
	}
}
