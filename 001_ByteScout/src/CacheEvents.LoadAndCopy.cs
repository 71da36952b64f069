/*
 * Loads a spreadsheet from a stream into Items, choosing a reader by FileFormat, and writes it
 * back out as a whole workbook or as a single sheet in CSV. LoadStream resets the shared fields
 * Items, protectedWorkbook, usesTempFile and openMode before reading, and a protectedWorkbook set
 * there is reused by SaveCopy for writing. The save methods first call WriteHeaderRow, which adds
 * a marker sheet when the license check fails. SaveCopy also fills a default password label and
 * adjusts the first visible tab before writing. Settings flags gate both loading and saving, and
 * refusals are raised as exceptions with resource-decoded messages.
 */
using System;
using System.IO;
using Bytescout.Spreadsheet;
using System.Text;

internal partial class CacheEvents : IDisposable, IDataSink
{
    public void LoadStream(Stream a, FileFormat b, Marker c, string d, System.Text.Encoding f, string g)
    {
        // Clearing state first keeps a previous load's workbook or temp-file flag from carrying
        // into this one.
        this.Items = null;
        this.protectedWorkbook = null;
        this.usesTempFile = false;
        this.openMode = c;
        // Readers start from offset 0 regardless of where the caller left the stream.
        a.Seek(0, SeekOrigin.Begin);
        
        if(Settings.CanWrite)
        {
            try
            {
                switch (b)
                {
                    case FileFormat.Csv:
                        CsvImporter objCsvReaderNew;
                        // d is the CSV delimiter and f the text encoding; the importer is disposed
                        // right after the import.
                        objCsvReaderNew = new CsvImporter(a, f);
                        objCsvReaderNew.Delimiter = d;
                        this.Items = objCsvReaderNew.Import(this, Info.CompressOutput);
                        objCsvReaderNew.Dispose();
                        break;
                    
                    case FileFormat.Xml:
                        TempDocumentReader objExcelReaderXls;
                        objExcelReaderXls = new TempDocumentReader(a);
                        objExcelReaderXls.Model = this;
                        this.Items = objExcelReaderXls.ReadDocument();
                        break;

                    case FileFormat.Xls:
                        // The first eight bytes are compared as one UInt64 against a fixed
                        // constant to choose between ProtectedWorkbook and OpenXmlPackage; the
                        // stream is rewound afterwards so either reader sees the whole content.
                        byte[] buffer =  new byte[8];
                        a.Read(buffer, 0, 8);
                        a.Seek(0, SeekOrigin.Begin);
                        if (BitConverter.ToUInt64(buffer, 0) == 16220472316735377360L)
                        {                                                        
                            // With CanRead, the whole stream is copied first, into memory for
                            // Marker.None and otherwise into a new temporary file recorded by
                            // usesTempFile; without it, the caller's stream is handed over
                            // directly.
                            if (Settings.CanRead)
                            {
                                byte[] bufferNew = new byte[a.Length];
                                a.Read(bufferNew, 0, (int)a.Length);
                                if (this.openMode == Marker.None)
                                {
                                    System.IO.MemoryStream memoryStreamNew = new System.IO.MemoryStream();
                                    memoryStreamNew.Write(bufferNew, 0, bufferNew.Length);
                                    this.protectedWorkbook = new ProtectedWorkbook(memoryStreamNew, false);
                                }
                                else
                                {
                                    this.fileStream = new System.IO.FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
                                    this.fileStream.Write(bufferNew, 0, (int)a.Length);
                                    this.usesTempFile = true;
                                    this.protectedWorkbook = new ProtectedWorkbook(this.fileStream, false);
                                }
                            }
                            else
                            {
                                this.protectedWorkbook = new ProtectedWorkbook(a, false);
                            }
                            // g is the password; the last argument is true only when openMode is
                            // Marker.None.
                            this.Items = this.protectedWorkbook.OpenWithPassword(g, this, this.openMode == Marker.None);                              
                        }
                        else
                        {
                            // The package is disposed when the block ends, and only its Workbook
                            // is kept in Items.
                            using (OpenXmlPackage objLotus = new OpenXmlPackage())
                            {
                                objLotus.Load(a, this.openMode == Marker.None);
                                objLotus.Context.Owner = this;
                                this.Items = objLotus.Workbook;                                
                            }
                        }
                        break;

                    // Xlsx uses the same copy-or-pass-through choice as the Xls branch but builds
                    // the workbook with CreateWorkbook, without a password.
                    case FileFormat.Xlsx:
                        if (Settings.CanRead)
                        {
                            byte[] bufferNew = new byte[a.Length];
                            a.Read(bufferNew, 0, (int)a.Length);
                            if (this.openMode == Marker.None)
                            {
                                System.IO.MemoryStream memoryStreamNew = new System.IO.MemoryStream();
                                memoryStreamNew.Write(bufferNew, 0, bufferNew.Length);
                                this.protectedWorkbook = new ProtectedWorkbook(memoryStreamNew, false);
                            }
                            else
                            {
                                this.fileStream = new System.IO.FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
                                this.fileStream.Write(bufferNew, 0, (int)a.Length);
                                this.usesTempFile = true;
                                this.protectedWorkbook = new ProtectedWorkbook(this.fileStream, false);
                            }
                        }
                        else
                        {
                            this.protectedWorkbook = new ProtectedWorkbook(a, false);
                        }
                        this.Items = this.protectedWorkbook.CreateWorkbook(this);                                      
                        break;
                }
                // Links the loaded workbook back to this instance.
                this.Items.Cache = this;
            }
            catch (SpreadsheetException)
            {
                // Spreadsheet errors propagate unchanged; any other exception is wrapped so
                // callers see one exception type, with the original kept as InnerException.
                throw;
            }
            catch (Exception exceptionNew)
            {
                throw new SpreadsheetException(exceptionNew.Message, exceptionNew);
            }
        }
        else
        {
            // Without CanWrite nothing is read and a plain Exception is thrown.
            throw new Exception(ResourceStrings.DecodeString("꽀찂Ⱄ", 62059));
        }
    }
  
    /// <summary>
    /// Sets Password to CryptoHelper2.DefaultLabel only when a password hash exists but the
    /// password text is empty.
    /// </summary>
    private void EnsureSheetName()
    {
        if (this.Items.PasswordHash != 0)
        {
            if (this.Items.Password == String.Empty)
                this.Items.Password = CryptoHelper2.DefaultLabel;
        }
    }
         
    /// <summary>
    /// Only when the license check fails and the product string is non-empty, it adds a sheet with
    /// a resource-decoded name and fills fifteen cells, indexes 0 to 14, with that string in bold
    /// 12-point red; the name lookup stops repeated saves from adding it twice.
    /// </summary>
    internal void WriteHeaderRow()
    {
        string strH = string.Empty;
        if (!Settings.IsLicenseValid)
            strH = LicenseInfo2.BuildProductString();
        if (!string.IsNullOrEmpty(strH))
        {
            if (this.Items.Sheets.FindWorksheet(ResourceStrings.DecodeString("䨾灀", 59918)) == null)
            {
                int intIndex;
                Worksheet objSheet = this.Items.Sheets.Add(ResourceStrings.DecodeString("䨾灀", 59918));
                for (intIndex = 0; intIndex <= 14; ++intIndex)
                {
                    objSheet.GetCell(intIndex, 0).Value = strH;
                    objSheet.GetCell(intIndex, 0).Font = new System.Drawing.Font(ResourceStrings.DecodeString("찴䯵昷", 58091), 12, System.Drawing.FontStyle.Bold);
                    objSheet.GetCell(intIndex, 0).FontColor = System.Drawing.Color.Red;
                }
            }
        }
    }
    
    /// <summary>
    /// Leaves the view alone when ActiveTabIndex points to an existing sheet; otherwise the first
    /// sheet whose Visibility is 0 gets IsHidden set and becomes FirstVisibleTab, and with no such
    /// sheet nothing changes.
    /// </summary>
    private void SelectFirstVisibleSheet()
    {
        if (this.Items.ActiveTabIndex < this.Items.Sheets.Count)
            return;
        for (int intIt = 0; intIt < this.Items.Sheets.Count; intIt += 1)
        {
            if (this.Items.Sheets[intIt].Visibility == 0)
            {
                this.Items.Sheets[intIt].IsHidden = true;                    
                this.Items.View.FirstVisibleTab = (ushort)intIt;
                return;
            }
        }
    }    
    
    internal int GetSheetCount()
    {
        return this.Worksheets.Sheets.Count;
    }

    /// <summary>
    /// a is the target path, overwritten by FileMode.Create; before writing, the steps run in
    /// order: marker sheet, CanRead check, password label, tab adjustment, then RefreshAllSheets
    /// when KeepEmptyRows is set.
    /// </summary>
    public void SaveCopy(string a)
    {
        this.WriteHeaderRow();
        if (!Settings.CanRead)
        {
            throw new Exception(ResourceStrings.DecodeString("", 63120));
        }
        this.EnsureSheetName();
        this.SelectFirstVisibleSheet();
        if (this.saveOptions.KeepEmptyRows)
        {
            this.Items.RefreshAllSheets();
        }
        // A workbook loaded without ProtectedWorkbook gets one created over the output file and
        // stored, so a later SaveCopy takes the other branch and writes with WriteWorkbook.
        if (this.protectedWorkbook == null)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(a, FileMode.Create, FileAccess.ReadWrite))
            {
                this.protectedWorkbook = new ProtectedWorkbook(fs, true);
                this.protectedWorkbook.Write(this.Items);
            }
        }
        else
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(a, FileMode.Create, FileAccess.ReadWrite))
            {
                this.protectedWorkbook.WriteWorkbook(fs, this.Items);
            }
        }
    }

    /// <summary>
    /// Writes the sheet at index b to path a as CSV, after adding the marker sheet if needed;
    /// requires CanRead.
    /// </summary>
    public void SaveSheet(string a, int b)
    {
        this.WriteHeaderRow();
        if (Settings.CanRead)
        {
            this.Items.Sheets[b].SaveAsCsv(a);                            
        }
        else
        {
            throw new Exception(ResourceStrings.DecodeString("菀䯂昄Ѱ쥲怴", 61563));
        }
    }

    /// <summary>
    /// Same as the two-argument overload, but writes the CSV with encoding c.
    /// </summary>
    public void SaveSheet(string a, int b, Encoding c)
    {
        this.WriteHeaderRow();
        if (Settings.CanRead)
        {
            this.Items.Sheets[b].SaveAsCsv(a, c);
        }
        else
        {
            throw new Exception(ResourceStrings.DecodeString("䀀䪂眄옆䤈인賌李", 60927));
        }
    }
}
