internal partial class CacheEvents : System.IDisposable, IDataSink
{
    /// <summary>
    /// Calls WriteHeaderRow, then checks that the workbook can be saved and has at least one
    /// visible sheet, throwing a plain Exception if either check fails.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public void SaveToStream(System.IO.Stream stream, bool closeStream, string password)
    {
        WriteHeaderRow();

        if (Settings.Saveable)
        {
            System.Collections.Generic.List<Worksheet> sheets = new System.Collections.Generic.List<Worksheet>();
            foreach (Worksheet Sheet in this.SheetItems)
            {
                // A sheet counts only when its Visibility equals Justification.Visible; sheets
                // with any other setting are left out of the list.
                if (Sheet.Visibility == Justification.Visible)
                {
                    sheets.Add(Sheet);
                }
            }

            if (sheets.Count <= 0)
            {
                throw new System.Exception("There are no worksheets in workbook to save");
            }

        }
        else
        {
            throw new System.Exception("Workbook contains no sheets");
        }
    }

    /// <summary>
    /// Takes the encrypted path only when a real password exists and some protection is set,
    /// meaning either a structure lock or at least one protected sheet. For example, a workbook
    /// with a password but no lock and no protected sheet is written unencrypted by WriteContent.
    /// </summary>
    public void SaveToFile(string FileName)
    {
        EnsureSheetName();

        bool isProtected = Items.LockStructure;

        if (!isProtected)
        {
            // The sheets are scanned only when the structure is not locked, and the scan stops at
            // the first protected sheet, since one is enough.
            for (int i = 0; i < Items.Sheets.Count; i++)
            {
                if (Items.Sheets[i].IsProtected)
                {
                    isProtected = true;
                    break;
                }
            }
        }

        // A null password, an empty password or CryptoHelper2.DefaultLabel all count as no
        // password.
        bool hasPassword = Items.Password != null
            && Items.Password != string.Empty
            && Items.Password != CryptoHelper2.DefaultLabel;

        if (hasPassword && isProtected)
        {
            WriteEncrypted(FileName, Items.Password);
            return;
        }

        WriteContent(FileName);
    }

    /// <summary>
    /// Always encrypts with the given password, without checking the lock or sheet-protection
    /// flags.
    /// </summary>
    public void SaveToFile(string Filename, string Password)
    {
        this.WriteEncrypted(Filename, Password);
    }

    /// <summary>
    /// The target is either a path string or a Stream. The type test picks WriteToFile or
    /// WriteToStream, and the using block disposes the package on both branches, including the
    /// early return.
    /// </summary>
    private void WriteContent(object target)
    {
        WriteHeaderRow();

        if (!Settings.Saveable)
        {
            throw new System.Exception(ResourceStrings.DecodeString("", 58466));
        }

        SelectFirstVisibleSheet();

        // RefreshAllSheets runs only when saveOptions.KeepEmptyRows is set.
        if (saveOptions.KeepEmptyRows)
        {
            Items.RefreshAllSheets();
        }

        using (OpenXmlPackage package = new OpenXmlPackage())
        {
            if (target is string)
            {
                package.WriteToFile(this, target as string);
                return;
            }

            package.WriteToStream(this, target as System.IO.Stream);
        }
    }

    /// <summary>
    /// Writes the whole unencrypted package into a memory buffer first, then passes that buffer and
    /// the password to TableLoader2, which writes the encrypted result to the output.
    /// </summary>
    private void WriteEncrypted(object target, string password)
    {
        if (Settings.Saveable)
        {
            using (System.IO.MemoryStream content = new System.IO.MemoryStream())
            {
                WriteContent(content);

                // Only a stream opened here is closed. A stream supplied by the caller is flushed
                // and left open.
                bool closeOutput = false;
                System.IO.Stream output;

                if (target as string != null)
                {
                    // FileMode.CreateNew makes FileStream throw an IOException when the file
                    // already exists, so this path never overwrites a file.
                    output = new System.IO.FileStream(target as string, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite);
                    closeOutput = true;
                }
                else
                {
                    output = target as System.IO.Stream;
                }

                TableLoader2 loader = new TableLoader2(output, true);

                // Reuses the encryption info stream kept in protectedWorkbook when there is one;
                // otherwise a new EncryptedContainer with fixed settings is built.
                if (protectedWorkbook != null && protectedWorkbook.encryptionInfoStream != null)
                {
                    loader.LoadFromStream(content, password, protectedWorkbook.encryptionInfoStream);
                }
                else
                {
                    EncryptedContainer container = new EncryptedContainer(
                        new WordPair(4, 4),
                        new ResourceFlags(64u),
                        new ArchiveEntry(ResourceStrings.DecodeString("", 59961)),
                        new RecordBlock(Level3.Standard));
                    loader.LoadFromStream(content, password, container);
                }

                if (closeOutput)
                {
                    output.Close();
                    return;
                }

                output.Flush();
            }
        }
        else
        {
            throw new System.Exception(ResourceStrings.DecodeString("", 63577));
        }
    }

    /// <summary>
    /// Sends each FileFormat value to its own save routine; any value not listed throws
    /// SpreadsheetException.
    /// </summary>
    public void SaveAsFormat(string FileName, FileFormat Type)
    {
        switch (Type)
        {
            case FileFormat.Xls:
                SaveCopy(FileName);
                break;

            case FileFormat.Csv:
                SaveToFile(FileName);
                break;

            case FileFormat.Xlsx:
                SaveSheet(FileName, 0);
                break;

            case FileFormat.Txt:
                Dispatch(FileName, 0);
                break;

            case FileFormat.Xml:
                Append(FileName, 0);
                break;

            case FileFormat.Html:
                WriteSplitFiles(FileName);
                break;

            default:
                throw new Bytescout.Spreadsheet.SpreadsheetException("Unsupported file format");
        }
    }


    /// <summary>
    /// Matches the extension without regard to case by upper-casing it, then calls SaveAsFormat.
    /// For example, "report.xlsx" gives ".XLSX", then FileFormat.Xlsx, then SaveSheet(FileName, 0).
    /// </summary>
    public void SaveByExtension(string FileName)
    {
        string exte = System.IO.Path.GetExtension(FileName);

        // Path.GetExtension returns null only when the path itself is null.
        if (exte == null)
        {
            throw new Bytescout.Spreadsheet.SpreadsheetException("Unsupported file format");
        }

        // An extension that matches no case and neither decoded string keeps this Xls default.
        FileFormat type = FileFormat.Xls;

        switch (exte.ToUpper())
        {
            case ".XLS":
                {
                    type = FileFormat.Xls;
                }
                break;

            case ".CSV":
                {
                    type = FileFormat.Csv;
                }
                break;

            case ".XLSX":
                {
                    type = FileFormat.Xlsx;
                }
                break;

            case ".XLSB":
                {
                    type = FileFormat.Txt;
                }
                break;

            case ".ODS":
                {
                    type = FileFormat.Xml;
                }
                break;

            case ".TSV":
                {
                    type = FileFormat.Html;
                }
                break;

            default:
                {
                    string upper = exte.ToUpper();

                    // Extensions not listed above are compared with two decoded resource strings,
                    // one mapping to Csv and the other to Html.
                    if (upper == ResourceStrings.DecodeString("", 59104))
                    {
                        type = FileFormat.Csv;
                    }
                    else if (upper == ResourceStrings.DecodeString("", 58943))
                    {
                        type = FileFormat.Html;
                    }
                }
                break;
        } // end switch



        this.SaveAsFormat(FileName, type);
    }
}
