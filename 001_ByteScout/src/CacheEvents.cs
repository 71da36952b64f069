/*
 * Loads a spreadsheet from a file or stream into Items. It first identifies the format from the
 * leading bytes, then hands the data to the reader for that format. DetectFormat serves both
 * LoadFile and LoadStream. The main load methods clear Items, protectedWorkbook and usesTempFile,
 * record the open mode and check Settings before reading. For compound and BIFF data, the open
 * mode and Settings.CanRead decide whether the bytes are copied into memory, copied into a
 * temporary file kept in fileStream, or read from the original. A loaded workbook gets Cache
 * pointed back at this object.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

internal partial class CacheEvents : IDisposable, IDataSink
{
    internal const string ClassGuid = "176B06EB-3629-4e0b-9D2C-E830EE3B1A96";
    internal const string EventsGuid = "F4F57E53-B91E-4e8a-ADE9-6AEA413D71B9";

    /// <summary>
    /// Stream that can outlive a load when compound or BIFF data is worked on through a temp copy;
    /// in LoadFile it also holds the read-only original when Settings.CanRead is false, and is
    /// closed right after opening.
    /// </summary>
    private FileStream fileStream;
    private Marker openMode;
    /// <summary>
    /// Set only when the data was copied to a file from Path.GetTempFileName; every load resets it
    /// to false first.
    /// </summary>
    private bool usesTempFile;
    /// <summary>
    /// Set by compound loads; LoadFile clears it again when the opened workbook had CalcAutomatic
    /// off.
    /// </summary>
    internal ProtectedWorkbook protectedWorkbook;
    /// <summary>
    /// Starts as an empty Workbook bound to this object; each load sets it to null before reading,
    /// so a load that fails before a reader returns leaves it null.
    /// </summary>
    internal Workbook Items;
    public ProgressNotifier Progress;
    private ScriptHandler exportConfig;

    internal LicenseInfo2 Settings
    {
        get { return settings; }
        set { settings = value; }
    }

    public ScriptHandler ExportConfig
    {
        get { return exportConfig; }
        set { exportConfig = value; }
    }

    private LicenseInfo2 settings = new LicenseInfo2();
    private SaveOptions saveOptions = new SaveOptions();
    private TextOptions documentSettings = new TextOptions();
    private IdGenerator diagnostics = new IdGenerator();
    internal int percent = 100;
    private string fallbackText = ResourceStrings.DecodeString("", 62329);

    public CacheEvents()
    {
        Items = new Workbook(this);
    }

    /// <summary>
    /// Chains to the parameterless constructor so Items exists before the two strings are stored
    /// through Settings.
    /// </summary>
    public CacheEvents(string primaryText, string secondaryText) : this()
    {
        PrimaryText = primaryText;
        SecondaryText = secondaryText;
    }

    public string PrimaryText
    {
        get { return Settings.RegistrationName; }
        set { Settings.RegistrationName = value; }
    }

    public string SecondaryText
    {
        get { return Settings.RegistrationKey; }
        set { Settings.RegistrationKey = value; }
    }

    public string AssemblyVersion
    {
        // Reports the version of the assembly containing this class, not that of the caller.
        get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }

    public LicenseDetails DocumentInfo
    {
        // Calls BuildLicenseDetails on every read; nothing is stored here.
        get { return Settings.BuildLicenseDetails(); }
    }

    public string DefaultValue
    {
        get { return fallbackText; }
        set { fallbackText = value; }
    }

    /// <summary>
    /// Checks run from most to least specific: fixed signatures in the first 8 bytes, then a
    /// zero-byte scan of up to 256 bytes that separates plain text from text with a byte-order
    /// mark. The stream is rewound before each read but left past the last read, so callers must
    /// seek back themselves.
    /// </summary>
    private DocumentFormat DetectFormat(Stream stream)
    {
        int length = 8;
        byte[] buffer = new byte[length];
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Read(buffer, 0, length);

        // The first 4, 8 and 2 bytes are read as integers through BitConverter, which uses the
        // platform's byte order, and compared with fixed signature values for ZIP, compound and
        // BIFF data.
        if (BitConverter.ToUInt32(buffer, 0) == 67324752u)
            return DocumentFormat.Zip;
        if (BitConverter.ToUInt64(buffer, 0) == 16220472316735377360ul)
            return DocumentFormat.Compound;
        if (BitConverter.ToUInt16(buffer, 0) == 2057)
            return DocumentFormat.Biff;

        // Caps the sample at 256 bytes; a 100-byte stream gives a 100-byte buffer.
        length = (int)(stream.Length > 256L ? 256L : stream.Length);
        buffer = new byte[length];
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Read(buffer, 0, length);

        // Any zero byte in the sample marks the data as something other than plain single-byte
        // text.
        bool isText = true;
        for (int i = 0; i < buffer.Length; i++)
        {
            if (buffer[i] == 0)
            {
                isText = false;
                break;
            }
        }

        if (isText)
        {
            // Rereads the whole stream because the 256-byte sample may stop before the markers
            // looked for below.
            length = (int)stream.Length;
            buffer = new byte[length];
            stream.Seek(0L, SeekOrigin.Begin);
            stream.Read(buffer, 0, length);
            using (StreamReader reader = new StreamReader(new MemoryStream(buffer)))
            {
                string text = reader.ReadToEnd();
                // On this path the XML marker must sit at the very start of the text, while the
                // HTML markers may appear anywhere. Neither load method has an Html case, so that
                // result ends in their default branch.
                if (text.IndexOf(ResourceStrings.DecodeString("", 62001)) == 0)
                    return DocumentFormat.Xml;
                if (text.IndexOf(ResourceStrings.DecodeString("", 59113)) >= 0 || text.IndexOf(ResourceStrings.DecodeString("", 63414)) >= 0)
                    return DocumentFormat.Html;
            }
            return DocumentFormat.Text;
        }

        // Reached only when the sample held a zero byte. Four-byte marks are tested first, so 255,
        // 254, 0, 0 becomes code page 12000 (UTF-32 little-endian) before the shorter 255, 254
        // test could take it as UTF-16. For example, UTF-16 little-endian text starting 255, 254,
        // 65, 0 has zeros in its sample, fails the four-byte tests and gets Encoding.Unicode.
        Encoding encoding = null;
        if (buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 254 && buffer[3] == 255)
            encoding = Encoding.GetEncoding(12001);
        else if (buffer[0] == 255 && buffer[1] == 254 && buffer[2] == 0 && buffer[3] == 0)
            encoding = Encoding.GetEncoding(12000);
        else if (buffer[0] == 254 && buffer[1] == 255)
            encoding = Encoding.BigEndianUnicode;
        else if (buffer[0] == 255 && buffer[1] == 254)
            encoding = Encoding.Unicode;
        else if (buffer[0] == 239 && buffer[1] == 187 && buffer[2] == 191)
            encoding = Encoding.UTF8;
        else if (buffer[0] == 43 && buffer[1] == 47 && buffer[2] == 118)
            encoding = Encoding.UTF7;

        // Binary data with no recognised mark stays Unknown, which both load methods reject in
        // their default branch.
        if (encoding == null)
            return DocumentFormat.Unknown;

        length = (int)stream.Length;
        buffer = new byte[length];
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Read(buffer, 0, length);
        using (StreamReader reader = new StreamReader(new MemoryStream(buffer), encoding))
        {
            string text = reader.ReadToEnd();
            // Unlike the plain-text path, the XML marker may appear anywhere once an encoding mark
            // was found.
            if (text.IndexOf(ResourceStrings.DecodeString("", 62001)) >= 0)
                return DocumentFormat.Xml;
            if (text.IndexOf(ResourceStrings.DecodeString("", 59113)) >= 0 || text.IndexOf(ResourceStrings.DecodeString("", 63414)) >= 0)
                return DocumentFormat.Html;
        }
        // Decoded text without any of the markers is treated as delimited text.
        return DocumentFormat.Text;
    }

    public void LoadFile(string fileName)
    {
        // The shorter overloads all lead to the five-argument LoadFile, defaulting to Marker.None,
        // a fixed delimiter string, Encoding.Default and an empty password.
        LoadFile(fileName, Marker.None);
    }

    public void LoadFile(string fileName, string delimiter)
    {
        LoadFile(fileName, Marker.None, delimiter);
    }

    public void LoadFile(string fileName, Marker mode)
    {
        LoadFile(fileName, mode, ResourceStrings.DecodeString("", 61982));
    }

    public void LoadFile(string fileName, Marker mode, string delimiter)
    {
        LoadFile(fileName, mode, delimiter, Encoding.Default);
    }

    public void LoadFile(string fileName, string delimiter, Encoding encoding)
    {
        LoadFile(fileName, Marker.None, delimiter, encoding);
    }

    public void LoadFile(string fileName, Marker mode, string delimiter, Encoding encoding)
    {
        LoadFile(fileName, mode, delimiter, encoding, "");
    }

    /// <summary>
    /// State is cleared and the mode recorded before the checks, so even a rejected call drops the
    /// previous workbook. The detection stream opened here is closed in finally whatever happens;
    /// only fileStream may outlive the call.
    /// </summary>
    public void LoadFile(string fileName, Marker mode, string delimiter, Encoding encoding, string password)
    {
        Items = null;
        protectedWorkbook = null;
        usesTempFile = false;
        openMode = mode;
        bool licenseValid = Settings.IsLicenseValid;
        // A false CanWrite stops the load before the file is checked for existence.
        if (!Settings.CanWrite)
            throw new Exception(ResourceStrings.DecodeString("", 62774));
        if (!File.Exists(fileName))
            throw new Exception(ResourceStrings.DecodeString("", 61807));

        FileStream stream = null;
        string directory = null;
        try
        {
            directory = new FileInfo(fileName).DirectoryName;
            stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            DocumentFormat format = DetectFormat(stream);
            switch (format)
            {
                case DocumentFormat.Zip:
                    // DetectFormat leaves the position past its last read, so the archive needs it
                    // reset.
                    stream.Position = 0L;
                    PackageArchive archive = new PackageArchive(stream, openMode == Marker.None);
                    // Entries are scanned in order, and the first one matching either of the two
                    // names decides the reader. Break exits the for loop; if neither name occurs,
                    // Items stays null and the check after the try throws.
                    for (int i = 0; i < archive.Count; i++)
                    {
                        if (archive[i].Name == ResourceStrings.DecodeString("", 62641))
                        {
                            using (OpenXmlPackage package = new OpenXmlPackage())
                            {
                                package.LoadArchive(archive);
                                package.Context.Owner = this;
                                // The workbook is taken before the using block disposes the
                                // package.
                                Items = package.Workbook;
                                break;
                            }
                        }
                        if (archive[i].Name == ResourceStrings.DecodeString("", 61216))
                        {
                            TempDocumentReader reader = new TempDocumentReader(archive);
                            reader.Model = this;
                            Items = reader.ReadDocument();
                            break;
                        }
                    }
                    break;

                case DocumentFormat.Compound:
                    if (Settings.CanRead)
                    {
                        // With Marker.None the whole file is copied into a MemoryStream and the
                        // file handle released, so the source file is not held open. Any other
                        // mode works on a read-write temp copy kept in fileStream, leaving the
                        // original file untouched.
                        if (openMode == Marker.None)
                        {
                            FileStream source = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                            byte[] data = new byte[source.Length];
                            source.Read(data, 0, (int)source.Length);
                            MemoryStream memory = new MemoryStream();
                            memory.Write(data, 0, data.Length);
                            protectedWorkbook = new ProtectedWorkbook(memory, false);
                            source.Close();
                        }
                        else
                        {
                            string tempFile = Path.GetTempFileName();
                            File.Copy(fileName, tempFile, true);
                            fileStream = new FileStream(tempFile, FileMode.Open, FileAccess.ReadWrite);
                            usesTempFile = true;
                            protectedWorkbook = new ProtectedWorkbook(fileStream, false);
                        }
                    }
                    else
                    {
                        // Without CanRead the original is opened read-only; it is closed right
                        // after the workbook is opened below.
                        fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                        protectedWorkbook = new ProtectedWorkbook(fileStream, false);
                    }
                    // The last argument passes whether the mode is Marker.None, the same flag
                    // given to the ZIP archive.
                    Items = protectedWorkbook.OpenWithPassword(password, this, openMode == Marker.None);
                    if (!Settings.CanRead)
                        fileStream.Close();
                    // When the opened workbook has CalcAutomatic off, the protectedWorkbook
                    // reference is dropped and the flag turned on.
                    if (!Items.CalcAutomatic)
                    {
                        protectedWorkbook = null;
                        Items.CalcAutomatic = true;
                    }
                    break;

                case DocumentFormat.Biff:
                    // Makes the same three-way choice of memory copy, temp copy or read-only
                    // original as the compound case, but without the CalcAutomatic step.
                    BiffWorkbookWriter writer;
                    if (Settings.CanRead)
                    {
                        if (openMode == Marker.None)
                        {
                            FileStream source = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                            byte[] data = new byte[source.Length];
                            source.Read(data, 0, (int)source.Length);
                            MemoryStream memory = new MemoryStream();
                            memory.Write(data, 0, data.Length);
                            writer = new BiffWorkbookWriter(memory);
                            source.Close();
                        }
                        else
                        {
                            string tempFile = Path.GetTempFileName();
                            File.Copy(fileName, tempFile, true);
                            fileStream = new FileStream(tempFile, FileMode.Open, FileAccess.ReadWrite);
                            usesTempFile = true;
                            writer = new BiffWorkbookWriter(fileStream);
                        }
                    }
                    else
                    {
                        fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                        writer = new BiffWorkbookWriter(fileStream);
                    }
                    Items = writer.AddSheet(password, this);
                    if (!Settings.CanRead)
                        fileStream.Close();
                    break;

                case DocumentFormat.Text:
                    // Only text input uses the delimiter and encoding arguments; the importer
                    // reads by file name, not from the detection stream.
                    using (CsvImporter importer = new CsvImporter(fileName, encoding))
                    {
                        importer.Delimiter = delimiter;
                        Items = importer.Import(this, Info.CompressOutput);
                    }
                    break;

                case DocumentFormat.Xml:
                    using (XmlSheetLoader loader = new XmlSheetLoader(fileName))
                    {
                        Items = loader.ReadSheet(this);
                    }
                    break;

                default:
                    // Html and Unknown detections land here.
                    throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 58936));
            }
        }
        catch (Bytescout.Spreadsheet.SpreadsheetException)
        {
            // Library exceptions pass through unchanged. Anything else is wrapped, keeping its
            // message and the original as inner exception, so callers see one exception type.
            throw;
        }
        catch (Exception ex)
        {
            throw new Bytescout.Spreadsheet.SpreadsheetException(ex.Message, ex);
        }
        finally
        {
            if (stream != null)
                stream.Close();
        }

        // Covers a ZIP archive without either expected entry.
        if (Items == null)
            throw new Bytescout.Spreadsheet.SpreadsheetException(string.Format(ResourceStrings.DecodeString("", 63281), fileName));

        // Links the workbook back to this object and records the source file's directory, which
        // only LoadFile sets.
        Items.Cache = this;
        Items.SourceName = directory;
    }

    /// <summary>
    /// Shorter overloads default to Marker.None and an empty password.
    /// </summary>
    public void LoadStream(Stream stream)
    {
        LoadStream(stream, Marker.None);
    }

    public void LoadStream(Stream stream, Marker mode)
    {
        LoadStream(stream, mode, "");
    }

    /// <summary>
    /// Unlike LoadFile, this method does not close the caller's stream, wrap exceptions, check
    /// Items for null or set SourceName. BIFF data has no case here and falls to the default throw.
    /// </summary>
    public void LoadStream(Stream stream, Marker mode, string password)
    {
        Items = null;
        protectedWorkbook = null;
        usesTempFile = false;
        openMode = mode;
        if (!Settings.CanWrite)
            throw new Exception(ResourceStrings.DecodeString("", 61427));

        DocumentFormat format = DetectFormat(stream);
        // Rewinds after detection so each reader starts at the first byte.
        stream.Seek(0L, SeekOrigin.Begin);
        switch (format)
        {
            case DocumentFormat.Zip:
                try
                {
                    // If the OpenXML reader throws for any reason, the same stream is retried with
                    // TempDocumentReader.
                    using (OpenXmlPackage package = new OpenXmlPackage())
                    {
                        package.LoadStream(stream, openMode == Marker.None);
                        package.Context.Owner = this;
                        Items = package.Workbook;
                    }
                }
                catch
                {
                    TempDocumentReader reader = new TempDocumentReader(stream);
                    reader.Model = this;
                    Items = reader.ReadDocument();
                }
                break;

            case DocumentFormat.Compound:
                if (Settings.CanRead)
                {
                    // The whole stream is buffered first, then copied into memory for Marker.None
                    // or into a fresh temp file held in fileStream for other modes.
                    byte[] data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                    if (openMode == Marker.None)
                    {
                        MemoryStream memory = new MemoryStream();
                        memory.Write(data, 0, data.Length);
                        protectedWorkbook = new ProtectedWorkbook(memory, false);
                    }
                    else
                    {
                        fileStream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
                        fileStream.Write(data, 0, (int)stream.Length);
                        usesTempFile = true;
                        protectedWorkbook = new ProtectedWorkbook(fileStream, false);
                    }
                }
                else
                {
                    // Without CanRead the workbook reads the caller's stream directly, with no
                    // copy.
                    protectedWorkbook = new ProtectedWorkbook(stream, false);
                }
                Items = protectedWorkbook.OpenWithPassword(password, this, openMode == Marker.None);
                break;

            case DocumentFormat.Text:
                // This overload has no delimiter or encoding, so the importer gets only the
                // stream; it is disposed only after Import returns.
                CsvImporter importer = new CsvImporter(stream);
                Items = importer.Import(this, Info.CompressOutput);
                importer.Dispose();
                break;

            case DocumentFormat.Xml:
                using (XmlSheetLoader loader = new XmlSheetLoader(stream))
                {
                    Items = loader.ReadSheet(this);
                }
                break;

            default:
                throw new Exception(ResourceStrings.DecodeString("", 62124));
        }

        Items.Cache = this;
    }

    /// <summary>
    /// These overloads forward to the six-argument overload, filling in Marker.None, a fixed
    /// delimiter string, Encoding.Default and an empty password where the caller gave none.
    /// </summary>
    public void LoadStream(Stream stream, FileFormat fileFormat)
    {
        LoadStream(stream, fileFormat, Marker.None);
    }

    public void LoadStream(Stream stream, FileFormat fileFormat, Marker mode)
    {
        LoadStream(stream, fileFormat, mode, ResourceStrings.DecodeString("", 60252), Encoding.Default);
    }

    public void LoadStream(Stream stream, FileFormat fileFormat, string delimiter, Encoding encoding)
    {
        LoadStream(stream, fileFormat, Marker.None, delimiter, encoding);
    }

    public void LoadStream(Stream stream, FileFormat fileFormat, Marker mode, string delimiter, Encoding encoding)
    {
        LoadStream(stream, fileFormat, mode, delimiter, encoding, "");
    }
}
