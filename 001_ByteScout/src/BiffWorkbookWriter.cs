/*
 * Reads a BIFF workbook stream into a Workbook model and writes a model back out as a BIFF stream,
 * with optional password encryption in both directions. Reading goes through AddSheet.
 * ReadWorkbookGlobals walks the global records, fills the font, xf and string tables held in
 * fields, and logs each record's type and start in workbook.Entries. ReadSheetRecords then reads
 * each sheet against those tables through ApplyCellRecord and ResolveFormat. WriteWorkbook either
 * copies unchanged byte ranges of the source data, located through workbook.Entries, and splices
 * regenerated records between them, or, with no source data, writes a full set of global records
 * itself. Encryption state, the format and string tables and the shared-formula cache live in
 * fields, so read and write calls on one instance share them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;

internal class BiffWorkbookWriter : SectorChainStream
{
	/// <summary>
	/// Offset of the next record for ReadRecord and Seek; it indexes data, the source buffer, not
	/// the output.
	/// </summary>
	private uint readPosition;
	/// <summary>
	/// Length of data captured at construction; Seek's End origin, Seek's bounds check and the
	/// unencrypted check in ReadRecordAt measure against it.
	/// </summary>
	private int dataLength;
	/// <summary>
	/// Output being built; its Capacity serves as the count of bytes written so far, used for
	/// stream offsets, boundsheet positions and the 4096-byte minimum.
	/// </summary>
	internal PacketBuilder OutputBuffer;
	/// <summary>
	/// The 0xFC string table, extended by 0x3C records until 0xFF arrives and built at 0x0A;
	/// labelsst cells look their text up in it.
	/// </summary>
	private StringTable2 sharedStrings;
	/// <summary>
	/// The first 0xEB record of the globals; later 0xEB and 0x3C records are appended to it, and
	/// its data is parsed for pictures at 0x0A.
	/// </summary>
	private ContinuedRecord drawingGroup;
	internal PictureRecordWriter Images;
	/// <summary>
	/// Unique strings collected by WriteCellRecords; each label cell's stringIndex points into it,
	/// and WriteSharedStrings serializes it.
	/// </summary>
	internal UniqueItemList2 Blocks;
	/// <summary>
	/// Font2 entries from 0x31 records in read order; ResolveFormat maps an xf's FontIndex into
	/// this list, and WriteStyles writes each entry back.
	/// </summary>
	internal UniqueItemList3 Formats;
	/// <summary>
	/// Xf entries from 0xE0 records in read order, so a cell's format index is simply a position in
	/// this list.
	/// </summary>
	internal KeyedEntryList CellFormatList;
	/// <summary>
	/// Holds the 0x87D records; ResolveFormat applies the one whose FontCount equals the format
	/// index to formats that have a background fill.
	/// </summary>
	internal List<IndexedRecord> Validations;
	/// <summary>
	/// Holds the 0x293 records that parse as NameRecord2.
	/// </summary>
	internal List<NameRecord2> Comments;
	/// <summary>
	/// Builds and encodes rich-text runs against Formats, so it is recreated whenever Formats is
	/// complete, keeping font indices aligned.
	/// </summary>
	internal TextMeasurer Resolver;
	/// <summary>
	/// Shared formula payloads keyed by sheet name and the two indices from a formula cell's
	/// leading token; filled while reading sheets and read by ApplyCellRecord. The parameterless
	/// constructor does not create it.
	/// </summary>
	private ByteTable sharedFormulas;
	/// <summary>
	/// While true, ReadRecordAt decrypts each record's payload in place before parsing it, and
	/// WriteWorkbook encrypts the finished output.
	/// </summary>
	private bool encrypted;
	private Rule encryptionType;
	/// <summary>
	/// Random salt from WritePasswordRecord; the encryption step of WriteWorkbook derives its
	/// cipher bytes from it, so the filepass record must be written before that step.
	/// </summary>
	private byte[] salt;
	/// <summary>
	/// Password used to check the 0x2F record and derive keys; it is replaced by
	/// CryptoHelper2.DefaultLabel when the given one is empty or fails.
	/// </summary>
	private string currentPassword;
	private byte[] xorKey;
	/// <summary>
	/// Stream-sized buffer from CryptoHelper2.ProcessPayload, aligned byte for byte with the buffer
	/// it serves; payload bytes are copied from it at identical offsets.
	/// </summary>
	private byte[] cipherData;
	private Encoding textEncoding = Encoding.Default;
	/// <summary>
	/// Version word from the first BOF; many records are marked modifiable only when it equals
	/// 1536, and externsheet, xct and crn handling differs for other values.
	/// </summary>
	private ushort biffVersion = 1536;
	/// <summary>
	/// Parallel lists filled for each non-1536 externsheet record: the running count of such
	/// records and the slot AddEntry returned for it.
	/// </summary>
	private IndexList externIndices = new IndexList();
	private IndexList externPositions = new IndexList();

	public BiffWorkbookWriter()
		: base()
	{
		// With no source data, WriteWorkbook writes every global record itself and hands the
		// result to SetData.
		this.OutputBuffer = new PacketBuilder();
	}
	public BiffWorkbookWriter(System.IO.Stream stream, ISectorChain chain, uint startSector, uint size)
        : base(stream, chain, startSector, size)
	{
		textEncoding = System.Text.Encoding.Default;
		biffVersion = 1536;
		externIndices = new IndexList();
		externPositions = new IndexList();
		OutputBuffer = new PacketBuilder();
		// data is expected to be filled by the base constructor from the sector chain; its length
		// fixes the readable range.
		dataLength = data.Length;
		readPosition = 0;
		sharedFormulas = new ByteTable();
	}
	public BiffWorkbookWriter(System.IO.Stream stream)
	{
		textEncoding = System.Text.Encoding.Default;
		biffVersion = 1536;
		externIndices = new IndexList();
		externPositions = new IndexList();
		OutputBuffer = new PacketBuilder();
		// Loads the whole stream into data, starting from position 0 wherever the caller left the
		// stream.
		data = new byte[stream.Length];
		stream.Position = 0;
		stream.Read(data, 0, (int)stream.Length);
		dataLength = data.Length;
		readPosition = 0;
		sharedFormulas = new ByteTable();
	}
	public int Length3 {
		get { return dataLength; }
	}
	public int OutputLength {
		get { return OutputBuffer.Capacity; }
	}
	public uint Position {
		get { return readPosition; }
	}
	/// <summary>	Устанавливает позицию в буфере </summary>
	/// <param name="offset">	позиция на которую необходимо установить </param>
	/// <param name="origin">	способ вычисления позиции </param>
	public void Seek(uint offset, System.IO.SeekOrigin origin)
	{
		// Offsets are unsigned, so Current only moves forward and End counts back from dataLength;
		// with 100 bytes of data, End with offset 10 gives position 90.
		switch (origin)
		{
			case System.IO.SeekOrigin.Begin:
				readPosition = offset;
				break;
			case System.IO.SeekOrigin.Current:
				readPosition += offset;
				break;
			case System.IO.SeekOrigin.End:
				readPosition = (uint)(dataLength - offset);
				break;
		}
		if (readPosition < 0)
			throw new System.IndexOutOfRangeException(ResourceStrings.DecodeString("", 61666));
		// A position equal to dataLength is allowed and marks the end; anything past it is
		// rejected.
		if (readPosition > dataLength)
			throw new System.IndexOutOfRangeException(ResourceStrings.DecodeString("", 61628));
	}
	/// <summary>	Возвращает следующую запись из буфера. </summary>
	/// <returns>	следующая запись в буфере </returns>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public BiffRecord ReadRecord()
	{
		// Parses at the current offset, then advances by the record's total length, header
		// included; the Synchronized attribute locks the instance so two callers cannot interleave
		// the read and the advance.
		BiffRecord record = ReadRecordAt((int)readPosition);
		readPosition += (uint)record.TotalLength;
		return record;
	}
	/// <summary> Возвращает запись из буфера c смещением offset </summary>
	/// <param name="offset"> смещение записи в буфере </param>
	/// <returns> запись для смещения offset </returns>
	public BiffRecord ReadRecordAt(int offset)
	{
		// In encrypted mode the payload of the record is replaced with plaintext inside data
		// itself before the typed record is parsed, so each offset must be processed only once;
		// ReadSheetRecords clears the flag before it rereads a sheet for that reason.
		if (encrypted)
		{
			BiffRecord raw = new BiffRecord(data, (uint)offset);
			switch ((int)raw.RecordType)
			{
				// A boundsheet keeps its first four payload bytes as stored and only the rest is
				// processed; the XOR routine receives the offset just past the record plus 4 to
				// match.
				case 0x0085: // boundsheet
					if (encryptionType == Rule.Xor)
						HashEncoder.XorDecryptBytes(xorKey, data, raw.End + 4, raw.PayloadLength - 4, (uint)(offset + raw.TotalLength + 4));
					else
						Array.Copy(cipherData, raw.End + 4, data, raw.End + 4, raw.PayloadLength - 4);
					break;
				// The interface header and BOF records are left as stored.
				case 0xE1: // interfacehdr
				case 0x809: // bof
					break;
				default:
					if (encryptionType == Rule.Xor)
						HashEncoder.XorDecryptBytes(xorKey, data, raw.End, raw.PayloadLength, (uint)(offset + raw.TotalLength));
					else
						Array.Copy(cipherData, raw.End, data, raw.End, (int)raw.PayloadLength);
					break;
			}
			return BiffRecord.Create(data, (uint)offset);
		}
		// Unencrypted reads return null for a record that would run past the end of data.
		BiffRecord record = BiffRecord.Create(data, (uint)offset);
		if (offset + record.TotalLength > dataLength)
			return null;
		return record;
	}
	/// <summary>	парсит XLS и возвращает линеаризованную структуру в виде Workbook </summary>
	/// <param name="password">	пароль файла </param>
	/// <param name="options">	параметры чтения </param>
	/// <returns>	линеаризованная структура </returns>
	internal Workbook AddSheet(string password, CacheEvents options)
	{
		// Globals are read first because sheet reading needs Formats, CellFormatList,
		// sharedStrings and Resolver; sheets then follow in boundsheet order, each by its index.
		currentPassword = password;
		Workbook workbook = new Workbook(options);
		workbook.Password = password;
		ReadWorkbookGlobals(workbook);
		for (int i = 0; i < workbook.Sheets.Count; i++)
			ReadSheetRecords(workbook, workbook.Sheets[i], i);
		return workbook;
	}
	/// <summary>	Читает общие записи книги. </summary>
	/// <param name="workbook">	книга. </param>
	private void ReadWorkbookGlobals(Workbook workbook)
	{
		// Always restarts at offset 0 and clears Entries, so Entries lists the globals in file
		// order as type plus start offset; WriteWorkbook walks that list to find byte ranges to
		// copy.
		Seek(0, SeekOrigin.Begin);
		workbook.Entries.Clear();
		BiffRecord record = ReadRecord();
		// The stream must open with a record that parses as StyleRecord, used here as the BOF;
		// anything else is rejected.
		StyleRecord bof = record as StyleRecord;
		if (bof == null)
			throw new Bytescout.Spreadsheet.XLSInvalidDataException(ResourceStrings.DecodeString("", 59945));
		textEncoding = System.Text.Encoding.Unicode;
		biffVersion = bof.Id;
		// CalcAutomatic doubles as the version-1536 flag and is passed on to Font2 and
		// EmbeddedBinaryPart.
		workbook.CalcAutomatic = biffVersion == 1536;
		// For version 1280 the palette is reset from AlternatePalette, whose entry i+8 feeds
		// palette slot i.
		if (biffVersion == 1280)
		{
			for (int i = 0; i < workbook.Palette.Length; i++)
				workbook.Palette[i] = PaletteColors.AlternatePalette[i + 8];
		}
		// A stream that opens as a single worksheet gets one sheet and no globals; Formats and
		// CellFormatList stay unset on this path.
		if (bof.Category == ChartFlags.Worksheet)
		{
			workbook.Sheets.Add(new Worksheet(ResourceStrings.DecodeString("", 61330), workbook));
			return;
		}
		if (bof.Category != ChartFlags.WorkbookGlobals)
			throw new Bytescout.Spreadsheet.XLSInvalidDataException(ResourceStrings.DecodeString("", 59945));
		// These two flags decide where a 0x3C continue record goes: into the drawing group, into
		// the string table, or nowhere.
		bool drawingOpen = false;
		bool stringsOpen = false;
		workbook.Entries.Add(new ValueEntry((ushort)record.RecordType, record.Start));
		Formats = new UniqueItemList3();
		CellFormatList = new KeyedEntryList();
		Validations = new List<IndexedRecord>();
		Comments = new List<NameRecord2>();
		// Most recent externsheet entry in non-1536 files; xct and crn records attach to it while
		// its Index is above -1.
		LayoutDefaults externEntry = new LayoutDefaults();
		int externCount = 0;
		while ((record = ReadRecord()) != null)
		{
			workbook.Entries.Add(new ValueEntry((ushort)record.RecordType, record.Start));
			switch ((int)record.RecordType)
			{
				case 0x22: // date1904
					if (((FlagOnlyRecord)record).IsSet)
						workbook.Date1904 = true;
					break;
				case 0x3D: // window1
					workbook.View = ((CellInfoRecord)record).ParseDetails();
					break;
				// Presence alone enables protection; the key stays 0 unless a following 0x5B
				// supplies one.
				case 0x86: // writeprot
					workbook.ProtectionEnabled = true;
					workbook.ProtectionKey = 0;
					break;
				case 0x5C: // writeaccess
				{
					NameRecord3 access = (NameRecord3)record;
					access.IsModifiable = biffVersion == 1536;
					workbook.Cache.DefaultValue = access.Name;
					break;
				}
				case 0x5B: // filesharing
				{
					SheetReferenceRecord sharing = (SheetReferenceRecord)record;
					// 0x5B enables protection only when its flag is set, taking its Row value as
					// the key; WriteSheetName writes that key back.
					if (sharing.IsEnabled)
					{
						workbook.ProtectionEnabled = true;
						workbook.ProtectionKey = sharing.Row;
					}
					break;
				}
				case 0x2F: // filepass
				{
					DocumentRecord filePass = (DocumentRecord)record;
					// A zero SheetTotal selects XOR, accepted only when both the password hash and
					// the key checksum match the stored values; WritePasswordRecord writes the
					// checksum before the hash in this same layout.
					if (filePass.SheetTotal == 0)
					{
						if (HashEncoder.CreatePasswordHash(currentPassword) == filePass.LastSheet && HashEncoder.ComputeKeyChecksum(currentPassword) == filePass.FirstSheet)
						{
							encrypted = true;
							encryptionType = Rule.Xor;
							workbook.CalculationMode = Rule.Xor;
							xorKey = HashEncoder.BuildXorKey(currentPassword);
						}
						else
						{
							throw new Bytescout.Spreadsheet.SpreadsheetProtectionPasswordRequired();
						}
					}
					else
					{
						// A missing or failing password is replaced by CryptoHelper2.DefaultLabel
						// and checked again; only when that also fails is the password-required
						// exception raised.
						if (currentPassword == null || currentPassword == "" || !CryptoHelper2.VerifyPassword(filePass, currentPassword))
						{
							currentPassword = CryptoHelper2.DefaultLabel;
							workbook.Password = currentPassword;
						}
						if (CryptoHelper2.VerifyPassword(filePass, currentPassword))
						{
							encrypted = true;
							// Header.first above 1 selects CryptoApi with the key size and salt
							// from the record; otherwise RC4 with the value 0x80 and FirstGuid as
							// salt. Either way cipherData is computed once over the whole stream.
							if (filePass.Header.first > 0x1)
							{
								encryptionType = Rule.CryptoApi;
								workbook.CalculationMode = Rule.CryptoApi;
								workbook.EncryptionKeySize = (ushort)filePass.Table.Length;
								workbook.RawData = filePass.Index.Salt;
								cipherData = CryptoHelper2.ProcessPayload(filePass.Header.first, filePass.Table.Length, filePass.Index.Salt, currentPassword, data);
							}
							else
							{
								encryptionType = Rule.Rc4;
								workbook.CalculationMode = Rule.Rc4;
								workbook.RawData = filePass.FirstGuid;
								cipherData = CryptoHelper2.ProcessPayload(filePass.Header.first, (uint)0x80, filePass.FirstGuid, currentPassword, data);
							}
						}
						else
						{
							throw new Bytescout.Spreadsheet.SpreadsheetProtectionPasswordRequired();
						}
					}
					// Mirrors the chosen scheme into the workbook so WriteWorkbook encrypts the
					// same way.
					workbook.CalculationMode = encryptionType;
					break;
				}
				case 0x13: // Protect
					workbook.PasswordHash = ((TotalRecord)record).Total;
					break;
				case 0x12: // ScenProtect
					workbook.LockStructure = ((StateRecord)record).State == 1;
					break;
				case 0x19: // ObjProtect
					workbook.LockWindows = ((StateRecord)record).State == 1;
					break;
				case 0x1AF: // ProtectionRevision
					workbook.CalcOnLoad = ((StateRecord)record).State == 1;
					break;
				case 0x1BC: // Password2
					workbook.ShareCount = ((TotalRecord)record).Total;
					break;
				case 0x31: // font
					// Font records come before the palette, so their colors are resolved again
					// when 0x92 arrives.
					Formats.Add(new Font2(record.CopyRecord(), workbook.CalcAutomatic));
					break;
				case 0x41E: // format
				{
					ShortNameRecord format = (ShortNameRecord)record;
					format.IsModifiable = biffVersion == 1536;
					workbook.Names.SetIdString(format);
					break;
				}
				case 0xE0: // xf
					// List order matters: the position of each xf becomes the format index cells
					// refer to.
					CellFormatList.Add(new CellFormatRecord2(record.CopyRecord(), biffVersion));
					break;
				case 0x87D: // xfext
					Validations.Add(new IndexedRecord(record.CopyRecord()));
					break;
				case 0x293: // style
					if (record is NameRecord2)
					{
						NameRecord2 style = (NameRecord2)record;
						style.IsModifiable = biffVersion == 1536;
						Comments.Add(style);
					}
					break;
				case 0x92: // palette
				{
					ColorTable colors = (ColorTable)record;
					// Copies only as many colors as both the record and the palette hold, then
					// recolors every font already read against the updated palette.
					for (short i = 0; i < colors.Count && i < workbook.Palette.Length; i++)
						workbook.Palette[i] = colors.GetColor(i);
					for (int i = 0; i < Formats.Count; i++)
						Formats[i].SetColor(PaletteColors.LookupColorInPalette(Formats[i].ColorIndex, workbook.Palette));
					break;
				}
				case 0x85: // boundsheet
				{
					// Only encodings 0 and 2 create a Worksheet; other boundsheet entries are
					// logged in Entries but get no sheet, so sheet indices follow the filtered
					// list.
					StringRecord sheet = (StringRecord)record;
					sheet.IsModifiable = biffVersion == 1536;
					// лист или диаграмма
					if ((byte)sheet.Encoding == 0 || (byte)sheet.Encoding == 2)
						workbook.Sheets.Add(new Worksheet(sheet, workbook));
					break;
				}
				case 0x8C: // country
					workbook.Locale = SpreadsheetConversions.GetCultureFromCode(((PairRecord)record).MaximumValue);
					workbook.CountryDefault = ((PairRecord)record).MinimumValue;
					break;
				case 0x1AE: // supbook
					// Each supbook becomes a FunctionNames entry; the externname, xct and crn
					// records after it attach to the last one added, and are ignored while the
					// list is empty.
					workbook.FunctionNames.Add((Descriptor)record);
					break;
				case 0x23: // externname
					if (workbook.FunctionNames.Count > 0)
					{
						TextRecord externName = (TextRecord)record;
						externName.IsModifiable = biffVersion == 1536;
						externName.Kind = workbook.FunctionNames[workbook.FunctionNames.Count - 1].Kind;
						workbook.FunctionNames[workbook.FunctionNames.Count - 1].AddEntry(externName);
					}
					break;
				case 0x59: // xct
					if (workbook.FunctionNames.Count > 0)
					{
						HeaderRecord3 xct = (HeaderRecord3)record;
						// Outside version 1536, a new HeaderRecord3 built from this record's
						// Capacity and the current extern entry's Width is registered on the entry
						// the last externsheet resolved.
						if (biffVersion != 1536)
						{
							if (externEntry.Index > -1)
								workbook.FunctionNames[externEntry.Index].RegisterBinding(new HeaderRecord3((short)xct.Capacity, (ushort)externEntry.Width));
						}
						else
							workbook.FunctionNames[workbook.FunctionNames.Count - 1].RegisterBinding(xct);
					}
					break;
				case 0x5A: // crn
					if (workbook.FunctionNames.Count > 0)
					{
						ParameterRecord crn = (ParameterRecord)record;
						if (biffVersion != 1536)
						{
							crn.IsModifiable = false;
							if (externEntry.Index > -1)
								workbook.FunctionNames[externEntry.Index].UpdateLastBinding(crn);
						}
						else
							workbook.FunctionNames[workbook.FunctionNames.Count - 1].UpdateLastBinding(crn);
					}
					break;
				case 0x18: // name
				{
					DefinedNameRecord name = (DefinedNameRecord)record;
					name.IsModifiable = biffVersion == 1536;
					workbook.Formulas.Add(new BiffNameRecord(name, workbook));
					break;
				}
				case 0x894: // name comment
					// A name comment belongs to the name read just before it, so at least one 0x18
					// record must precede it.
					workbook.Formulas[workbook.Formulas.Count - 1].LoadDescription((SheetNameRecord)record);
					break;
				case 0x17: // externsheet
					// Outside version 1536 each externsheet record is matched or added in
					// FunctionNames, added to ExternalSheets, and its count and slot recorded;
					// version 1536 holds the whole table in one record.
					if (biffVersion != 1536)
					{
						LookupTableRecord externSheet = (LookupTableRecord)record;
						externSheet.IsModifiable = false;
						++externCount;
						externEntry = workbook.FunctionNames.MatchOrAdd(externSheet.ReadText(), workbook, null);
						int entryIndex = workbook.ExternalSheets.AddEntry(externEntry);
						externIndices.Add(externCount);
						externPositions.Add(entryIndex);
					}
					else
					{
						workbook.ExternalSheets = new LookupTableRecord(record.CopyRecord());
						// Marks the ExternalSheets entry whose first value points at a
						// FunctionNames entry of kind 4 as AddInSheetIndex; a later match
						// overwrites an earlier one.
						for (ushort i = 0; i < workbook.ExternalSheets.EntryCount; i++)
						{
							if ((int)workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(i)].Kind == 4)
								workbook.AddInSheetIndex = i;
						}
					}
					break;
				case 0xEB: // mso drawing group
					// Consecutive 0xEB records form one drawing group: the first is kept and the
					// rest appended to it.
					if (drawingOpen)
					{
						drawingGroup.Append((ContinuedRecord)record);
					}
					else
					{
						drawingGroup = (ContinuedRecord)record;
						drawingOpen = true;
						workbook.HasDrawing = true;
					}
					break;
				case 0xFC: // sst
					// The SST closes the drawing group, so continue records after it extend the
					// string table instead.
					sharedStrings = (StringTable2)record;
					drawingOpen = false;
					stringsOpen = true;
					break;
				case 0x3C: // continue
					if (drawingOpen)
						drawingGroup.Append((EmptyRecord)record);
					else if (stringsOpen)
						sharedStrings.AddBlock((EmptyRecord)record);
					break;
				case 0xFF: // extsst
					// After extsst, continue records are ignored.
					stringsOpen = false;
					break;
				case 0x0A: // eof
					// At EOF the string table is finalized, Formats[0] becomes the default font,
					// which needs at least one 0x31 record, and Resolver is built over the
					// complete Formats list; pictures are then extracted from the collected
					// drawing data.
					if (sharedStrings != null)
						sharedStrings.Build();
					workbook.DefaultFont = Formats[0];
					Resolver = new TextMeasurer(Formats);
					if (drawingGroup != null)
					{
						if (workbook.Images == null)
							workbook.Images = new System.Collections.Generic.List<Image>();
						PictureRecordWriter.ReadRecord(drawingGroup.Data, (uint)drawingGroup.End, workbook.Images);
					}
					return;
			}
		}
		if (Formats.Count > 0)
			workbook.DefaultFont = Formats[0];
		workbook.CellFormats.Add(CellFormatList[15]);
	}
	public void ReadSheetRecords(Workbook workbook, Worksheet sheet, int sheetIndex)
	{
		// Sheets are located by the offset stored in SourceId. Every sheet but the last takes the
		// next sheet's SourceId as ColumnOffset; the last sheet's value is set from its final
		// record below.
		Seek(sheet.SourceId, SeekOrigin.Begin);
		if (sheetIndex < workbook.Sheets.Count - 1)
			sheet.ColumnOffset = (int)workbook.Sheets[sheetIndex + 1].SourceId;
		StyleRecord bof = ReadRecord() as StyleRecord;
		if (bof == null)
			throw new System.Exception(ResourceStrings.DecodeString("", 63311));
		// CellStyles logs each sheet record's type and start, the per-sheet counterpart of
		// workbook.Entries.
		sheet.CellStyles.Add(new ValueEntry((ushort)bof.RecordType, bof.Start));
		ushort protection = 0;
		BiffRecord record;
		// Offsets from the 0x20B index record; when non-empty, the second pass reads rows and
		// cells block by block through them.
		uint[] blockOffsets = new uint[0];
		// This pass walks with its own offset rather than readPosition, so the row case below can
		// jump it forward.
		int offset = bof.Start + bof.TotalLength;
		int depth = 0;
		PictureRecord picture = null;
		// Type of the last non-continue record, starting as BOF, so a 0x3C record knows which
		// record it extends.
		int previousType = 0x809;
		// externIndices starts fresh for each sheet.
		externIndices = new IndexList();
		LayoutDefaults externEntry;
		int externCount = 0;
		// The loop stops at a ReservedRecord only while depth is zero; a BOF of chart category
		// raises depth and each 0x0A lowers it, so the end of an embedded chart does not end the
		// sheet.
		while (!((record = ReadRecordAt(offset)) is ReservedRecord) || depth != 0)
		{
			if ((int)record.RecordType == 0x809 && ((StyleRecord)record).Category == ChartFlags.Chart)
				depth++;
			sheet.CellStyles.Add(new ValueEntry((ushort)record.RecordType, record.Start));
			offset += record.TotalLength;
			switch ((int)record.RecordType)
			{
				case 0x41E: // format
				{
					ShortNameRecord format = (ShortNameRecord)record;
					format.IsModifiable = biffVersion == 1536;
					workbook.Names.SetIdString(format);
					break;
				}
				case 0x0D: // calcmode
					workbook.AutoRecalculate = ((OffsetRecord3)record).Offset != 0;
					break;
				case 0x0A: // eof
					depth--;
					break;
				case 0x2A: // printheaders
					sheet.PrintOptions.ShowFooter = ((SwitchRecord)record).IsOn;
					break;
				case 0x2B: // printgridlines
					sheet.PrintOptions.ShowHeader = ((FlagRecord2)record).IsSet;
					break;
				case 0x1B: // horizontal page breaks
					sheet.Window.AddRange(((CellRangeList)record).Ranges);
					break;
				case 0x1A: // vertical page breaks
					sheet.PageBreaks.AddRange(((MappingTable)record).Entries);
					break;
				case 0x14: // header
					sheet.PrintOptions.Header = ((StringRecord2)record).Text;
					break;
				case 0x81: // wsbool
					(record as FlagRecord3).CopyTo2(sheet.PrintOptions);
					break;
				case 0x15: // footer
					sheet.PrintOptions.Footer = ((StringRecord2)record).Text;
					break;
				case 0x83: // hcenter
					// Page layout records met inside an embedded chart (depth not zero) are
					// skipped so they do not overwrite the sheet's own settings.
					if (depth != 0)
						break;
					sheet.PrintOptions.AutoFit = ((ToggleRecord2)record).IsActive;
					break;
				case 0x84: // vcenter
					if (depth != 0)
						break;
					sheet.PrintOptions.ShowGridlines = ((ToggleRecord2)record).IsActive;
					break;
				case 0x26: // leftmargin
					if (depth != 0)
						break;
					sheet.PrintOptions.MarginLeft = ((MeasureRecord)record).MeasureValue;
					break;
				case 0x27: // rightmargin
					if (depth != 0)
						break;
					sheet.PrintOptions.MarginRight = ((MeasureRecord)record).MeasureValue;
					break;
				case 0x28: // topmargin
					if (depth != 0)
						break;
					sheet.PrintOptions.MarginBottom = ((MeasureRecord)record).MeasureValue;
					break;
				case 0x29: // bottommargin
					if (depth != 0)
						break;
					sheet.PrintOptions.MarginTop = ((MeasureRecord)record).MeasureValue;
					break;
				case 0x4D: // printer settings
				{
					if (depth != 0)
						break;
					ExtendedRecord settings = (ExtendedRecord)record;
					settings.IsModifiable = biffVersion == 1536;
					sheet.PrintOptions.LayoutSettings = settings.Payload;
					break;
				}
				case 0xA1: // pagesetup
					if (depth != 0)
						break;
					(record as OrderRecord).ReadInto(sheet.PrintOptions);
					break;
				case 0x12: // protect
					protection = ((StateRecord)record).State;
					break;
				case 0x13: // password
					sheet.PasswordHash = ((TotalRecord)record).Total;
					break;
				case 0x20B: // index
				{
					OffsetRecord index = (OffsetRecord)record;
					index.IsModifiable = biffVersion == 1536;
					// The index holds the first used row and one past the last, hence the minus
					// one; values 0 and 10 give rows 0 through 9.
					sheet.FirstUsedRow = (int)index.DataOffset;
					sheet.LastUsedRow = (int)index.ExtraOffset - 1;
					blockOffsets = index.Entries;
					break;
				}
				case 0x225: // defaultrowheight
					sheet.ReservedRowLimit = (record as SizeRecord).Tag;
					break;
				case 0x55: // defcolwidth
					// Scaled by 256, so 8 becomes 2048.
					sheet.characterLimit = (record as IdRecord).Sequence * 256u;
					break;
				case 0x7D: // colinfo
				{
					CounterRecord columns = (CounterRecord)record;
					// A colinfo whose SecondCount is 256 sets the sheet-wide default format and
					// CharacterLimit instead of per-column values.
					if (columns.SecondCount == 256)
					{
						BorderFormat2 border = null;
						Font2 font = null;
						ResolveFormat(sheet.Workbook, ref border, ref font, columns.FourthCount);
						sheet.DefinedNameRef = border;
						sheet.DefinedName = font;
						sheet.CharacterLimit = columns.ThirdCount;
						break;
					}
					// Every column from FirstCount to SecondCount inclusive gets the same width,
					// flags and resolved format.
					for (int column = columns.FirstCount; column <= columns.SecondCount; column++)
					{
						sheet.Columns[column].widthRaw = columns.ThirdCount;
						sheet.Columns[column].flags = columns.FifthCount;
						ResolveFormat(sheet.Workbook, ref sheet.Columns[column].borderFormat, ref sheet.Columns[column].fontFormat, columns.FourthCount);
					}
					break;
				}
				case 0x200: // dimensions
				{
					LocationRecord dimensions = (LocationRecord)record;
					dimensions.IsModifiable = biffVersion == 1536;
					sheet.LastUsedColumn = dimensions.Extension;
					break;
				}
				case 0x99: // standardwidth
					sheet.characterLimit = (record as IdRecord3).Id;
					break;
				case 0x23E: // window2
				{
					StyleRecord3 window = (StyleRecord3)record;
					window.IsModifiable = biffVersion == 1536;
					sheet.Layout.Flags = window.FirstRow;
					// Version 1536 stores a palette index, resolved through
					// PaletteColors.LookupColor; other versions supply the color directly.
					if (biffVersion == 1536)
						sheet.Layout.TintColor = PaletteColors.LookupColor(window.RowHeight, true);
					else
						sheet.Layout.TintColor = window.TextColor;
					sheet.Layout.HorizontalScale = window.ScaleX;
					sheet.Layout.VerticalScale = window.ScaleY;
					break;
				}
				case 0xA0: // scl
					// scl replaces only the VerticalScale that window2 set.
					sheet.Layout.VerticalScale = (record as PercentRecord).Percent;
					break;
				case 0x41: // pane
				{
					HeaderRecord pane = (HeaderRecord)record;
					sheet.Layout.Mode = pane.Kind;
					sheet.Layout.StartIndex = pane.FourthWord;
					sheet.Layout.EndIndex = pane.ThirdWord;
					sheet.Layout.EndTicks = pane.SecondWord;
					sheet.Layout.StartTicks = pane.FirstWord;
					break;
				}
				case 0x1D: // selection
				{
					RegionRecord selection = (RegionRecord)record;
					FormulaState pane;
					// The selection's kind picks one of four pane states (0 to 3, 1 to 1, 2 to 2,
					// any other kind to 0), which then takes the record's kind, indices, offset
					// and region list.
					switch ((int)selection.Kind)
					{
						case 0:
							pane = sheet.Layout.GetFormulaState(3);
							break;
						case 1:
							pane = sheet.Layout.GetFormulaState(1);
							break;
						case 2:
							pane = sheet.Layout.GetFormulaState(2);
							break;
						default:
							pane = sheet.Layout.GetFormulaState(0);
							break;
					}
					pane.Owner = selection.Kind;
					pane.StartIndex = selection.Width;
					pane.EndIndex = selection.Height;
					pane.Flags = (uint)selection.OffsetX;
					pane.Tokens = selection.Regions;
					break;
				}
				case 0xE5: // merge cells
				{
					PaletteRecord merged = (PaletteRecord)record;
					// Each merged range becomes one entry in sheet.Shapes.
					for (ushort i = 0; i < merged.EntryCount; i++)
						sheet.Shapes.Add(merged.GetEntry(i));
					break;
				}
				case 0x1B8: // hlink
					sheet.Hyperlinks.Add(((ObjectRecord2)record).ReadObjectData());
					break;
				case 0x800: // hlink tooltip
					// A tooltip must follow a hyperlink; it sets Prefix on the last one added.
					if (sheet.Hyperlinks.Count < 1)
						throw new Bytescout.Spreadsheet.XLSInvalidDataException();
					sheet.Hyperlinks[sheet.Hyperlinks.Count - 1].Prefix = ((NameRecord)record).Name;
					break;
				case 0xE9: // bitmap
					picture = (PictureRecord)record;
					break;
				case 0x1B2: // dval
				{
					// dval replaces any list started by earlier dv records with a new one carrying
					// its header values.
					sheet.Groups = new DataValidationList();
					SheetHeaderRecord header = (SheetHeaderRecord)record;
					sheet.Groups.Flagged = header.IsEnabled;
					sheet.Groups.FirstOffset = header.FirstOffset;
					sheet.Groups.SecondOffset = header.SecondOffset;
					break;
				}
				case 0x1BE: // dv
				{
					if (sheet.Groups == null)
						sheet.Groups = new DataValidationList();
					DescriptorRecord validation = (DescriptorRecord)record;
					// dv records with no entries are skipped.
					if (validation.EntryCount <= 0)
						break;
					sheet.Groups.Add(validation.ToDescriptor(workbook));
					break;
				}
				case 0x1B0: // condfmt
					if (sheet.Sequences == null)
						sheet.Sequences = new SequenceCollection();
					sheet.Sequences.Add(new StyleKeySequence((EntryListRecord)record));
					break;
				case 0x1C: // note
				{
					if (sheet.Addresses == null)
						sheet.Addresses = new CellAddressList();
					VersionRecord note = (VersionRecord)record;
					sheet.Addresses.Add(new CellAddress((int)note.Version, (int)note.Kind));
					break;
				}
				case 0x3C: // continue
					// A continue record extends the last non-continue record: its payload is
					// appended to the printer settings or to the pending bitmap; after any other
					// type it is ignored.
					switch (previousType)
					{
						case 0x4D:
						{
							// Rebuilds the settings as old bytes followed by this payload; 100
							// stored bytes plus a 40-byte payload give a 140-byte part.
							byte[] settings = new byte[sheet.PrintOptions.LayoutSettings.Data.Length + record.PayloadLength];
							Array.Copy(sheet.PrintOptions.LayoutSettings.Data, 0, settings, 0, sheet.PrintOptions.LayoutSettings.Data.Length);
							Array.Copy(record.ReadBytes(0, record.PayloadLength), 0, settings, sheet.PrintOptions.LayoutSettings.Data.Length, (int)record.PayloadLength);
							sheet.PrintOptions.LayoutSettings = new EmbeddedBinaryPart(settings, workbook.CalcAutomatic);
							break;
						}
						case 0xE9: // bitmap
							if (picture != null)
								picture.AppendData((EmptyRecord)record);
							break;
					}
					break;
				case 0x17: // externsheet
				{
					// In version 1536 externsheet is handled only in the globals.
					if (biffVersion == 1536)
						break;
					LookupTableRecord externSheet = (LookupTableRecord)record;
					externSheet.IsModifiable = false;
					externCount++;
					externEntry = workbook.FunctionNames.MatchOrAdd(externSheet.ReadText(), null, sheet);
					int entryIndex = workbook.ExternalSheets.AddEntry(externEntry);
					externIndices.Add(externCount);
					externPositions.Add(entryIndex);
					break;
				}
				case 0x867: // sheet protection
				{
					ObjectRecord sheetProtection = (ObjectRecord)record;
					// Only records whose count is 2 are used; the range form below also needs a
					// footer.
					if (sheetProtection.ObjectCount != 2)
						break;
					sheet.Permissions = sheetProtection.Category;
					break;
				}
				case 0x868: // range protection
				{
					FormatTableRecord ranges = (FormatTableRecord)record;
					if (ranges.ShapeCount != 2)
						break;
					if (sheet.ProtectedRanges == null)
						sheet.ProtectedRanges = new EntryList();
					BiffRecordHeader header = ranges.Footer;
					if (header == null)
						break;
					sheet.ProtectedRanges.Add(new Record(ranges.Items, header.Label, header.Size));
					break;
				}
				case 0x208: // row
				{
					// With an index and no encryption the row and cell area is skipped by jumping
					// to the last block offset, since the second pass reads it through
					// blockOffsets; encrypted data is walked record by record because each read
					// decrypts in place.
					if (encrypted || blockOffsets.Length == 0)
						break;
					int saved = offset;
					offset = (int)blockOffsets[blockOffsets.Length - 1];
					try
					{
						// The jump is taken only if the target lies within data and holds a 0xD7
						// record; otherwise the walk resumes where it was, and an exception also
						// drops the index.
						if (offset > data.Length || (int)ReadRecordAt(offset).RecordType != 0xD7)
							offset = saved;
					}
					catch (System.Exception)
					{
						blockOffsets = new uint[0];
						offset = saved;
					}
					break;
				}
			}
			// Continue records leave previousType alone, so a chain of them all extend the same
			// owner.
			if ((int)record.RecordType != 0x3C)
				previousType = (int)record.RecordType;
		}
		if (picture != null)
			sheet.BackgroundImage = picture.Picture as System.Drawing.Bitmap;
		// Payloads read above are already decrypted in place, so encryption is switched off while
		// the same bytes are reread and restored at the end.
		bool wasEncrypted = encrypted;
		encrypted = false;
		sheet.CellStyles.Add(new ValueEntry((ushort)record.RecordType, record.Start));
		// For the last sheet, ColumnOffset becomes the start of the 0x0A that ended the loop plus
		// 5.
		if (workbook.Sheets.Count - 1 == sheetIndex && (int)record.RecordType == 0x0A)
			sheet.ColumnOffset = record.Start + 4 + 1;
		// Row span used to scale progress reports.
		int rowSpan = sheet.LastUsedRow - sheet.FirstUsedRow;
		Seek(sheet.SourceId, SeekOrigin.Begin);
		record = ReadRecord();
		// Indexed path: each block offset points at a record read as OffsetTableRecord, whose
		// DataLength gives where its row records begin and whose first offset gives where its
		// cells begin.
		if (blockOffsets.Length != 0)
		{
			try
			{
				int lastRow = 0;
				for (int block = 0; block < blockOffsets.Length; block++)
				{
					OffsetTableRecord cellIndex = (OffsetTableRecord)ReadRecordAt((int)blockOffsets[block]);
					offset = cellIndex.DataLength;
					while (true)
					{
						BiffRecord rowRecord = ReadRecordAt(offset);
						offset += rowRecord.TotalLength;
						// Row records are read until the first record of another kind.
						if (!(rowRecord is HeaderInfoRecord))
							break;
						HeaderInfoRecord row = rowRecord as HeaderInfoRecord;
						sheet.Rows[row.Signature].height = row.Length;
						sheet.Rows[row.Signature].options = row.Checksum;
						// Only rows with option bit 128 carry their own format; options 0x81 has
						// it, 0x01 does not.
						if ((row.Checksum & 128) == 128)
							ResolveFormat(sheet.Workbook, ref sheet.Rows[row.Signature].borderFormat, ref sheet.Rows[row.Signature].font, row.ExtraSize);
					}
					if (cellIndex.Offsets.Length != 0)
					{
						offset = (int)cellIndex.Offsets[0];
						while (true)
						{
							BiffRecord cellRecord = ReadRecordAt(offset);
							offset += cellRecord.TotalLength;
							// Cells are read until the next block's OffsetTableRecord or a
							// ReservedRecord; for the last sheet the latter also sets ColumnOffset
							// to its start plus 4.
							if (cellRecord is OffsetTableRecord)
								break;
							if (cellRecord is ReservedRecord)
							{
								if (sheetIndex != workbook.Sheets.Count - 1)
									break;
								sheet.ColumnOffset = cellRecord.Start + 4;
								break;
							}
							if (cellRecord is CellPositionRecord)
							{
								if (sheet.ArrayFormulas == null)
									sheet.ArrayFormulas = new CellPositionRecordsByName();
								CellPositionRecord position = (CellPositionRecord)cellRecord;
								// Array formulas and table records are stored in dictionaries
								// keyed by two numbers joined with a separator string.
								sheet.ArrayFormulas.Add(string.Concat(position.RowStart.ToString(), ResourceStrings.DecodeString("", 58702), position.RowSpan.ToString()), position);
							}
							else if (cellRecord is RecordHeader)
							{
								if (sheet.SortState == null)
									sheet.SortState = new RecordHeadersByName();
								RecordHeader sortHeader = (RecordHeader)cellRecord;
								sheet.SortState.Add(string.Concat(sortHeader.Tag.ToString(), ResourceStrings.DecodeString("", 58702), sortHeader.Mode.ToString()), sortHeader);
							}
							else
							{
								FileInfoRecord cell = cellRecord as FileInfoRecord;
								if (cell != null)
								{
									// A type-6 record flagged HasFormula refers to a shared
									// formula whose key comes from its leading token; the first
									// cell with a new key is followed by the record carrying the
									// shared payload, which is stored and stepped over.
									if ((int)cell.RecordType == 6 && ((CellRecord)cell).HasFormula)
									{
										RangeIndexToken token = (RangeIndexToken)Token3.ParseToken(((CellRecord)cell).RawBytes, 2);
										uint firstIndex = token.FirstIndex;
										uint lastIndex = token.LastIndex;
										string key = string.Concat(new string[] { sheet.Name, ResourceStrings.DecodeString("", 58702), firstIndex.ToString(), ResourceStrings.DecodeString("", 58702), lastIndex.ToString() });
										if (!sharedFormulas.ContainsKey(key))
										{
											HeaderRecord2 shared = ReadRecordAt(offset) as HeaderRecord2;
											sharedFormulas.Add(key, shared.Payload);
											offset += shared.TotalLength;
										}
									}
									ApplyCellRecord(sheet, cell);
									// Progress fires when lastRow is a multiple of Cache.percent
									// and the row changed; the value is (row / rowSpan +
									// sheetIndex) / sheet count * 100, so row 50 of span 100 on
									// sheet 1 of 4 gives 37.5.
									if (workbook.Cache.Progress != null && lastRow % workbook.Cache.percent == 0 && lastRow != cell.Major)
										workbook.Cache.Progress.Invoke(((double)cell.Major / (double)rowSpan + sheetIndex) / workbook.Sheets.Count * 100d);
									lastRow = cell.Major;
								}
							}
						}
					}
				}
			}
			catch (System.Exception)
			{
				// Any failure in the indexed path clears blockOffsets so the sequential scan below
				// rereads the whole sheet; cells already applied are applied again.
				blockOffsets = new uint[0];
			}
		}
		if (blockOffsets.Length == 0)
		{
			// Sequential fallback: restarts at the sheet's BOF and reads every record through
			// ReadRecord until a ReservedRecord.
			Seek(sheet.SourceId, SeekOrigin.Begin);
			record = ReadRecord();
			while (!(record is ReservedRecord))
			{
				record = ReadRecord();
				switch ((int)record.RecordType)
				{
					case 0x24: // colwidth
					{
						FixedFieldsRecord widths = (FixedFieldsRecord)record;
						for (int column = widths.Kind; column <= widths.SubKind; column++)
							sheet.Columns[column].widthRaw = widths.Length;
						break;
					}
					case 0x7D: // colinfo
					{
						CounterRecord columns = (CounterRecord)record;
						for (int column = columns.FirstCount; column <= columns.SecondCount; column++)
						{
							sheet.Columns[column].widthRaw = columns.ThirdCount;
							sheet.Columns[column].flags = columns.FifthCount;
							ResolveFormat(sheet.Workbook, ref sheet.Columns[column].borderFormat, ref sheet.Columns[column].fontFormat, columns.FourthCount);
						}
						break;
					}
					case 0x208: // row
					{
						HeaderInfoRecord row = record as HeaderInfoRecord;
						sheet.Rows[row.Signature].height = row.Length;
						sheet.Rows[row.Signature].options = row.Checksum;
						if ((row.Checksum & 128) == 128)
							ResolveFormat(sheet.Workbook, ref sheet.Rows[row.Signature].borderFormat, ref sheet.Rows[row.Signature].font, row.ExtraSize);
						break;
					}
					default:
					{
						FileInfoRecord cell = record as FileInfoRecord;
						if (cell != null)
						{
							if ((int)cell.RecordType == 6 && ((CellRecord)cell).HasFormula)
							{
								RangeIndexToken token = (RangeIndexToken)Token3.ParseToken(((CellRecord)cell).RawBytes, 2);
								uint firstIndex = token.FirstIndex;
								uint lastIndex = token.LastIndex;
								string key = string.Concat(new string[] { sheet.Name, ResourceStrings.DecodeString("", 58702), firstIndex.ToString(), ResourceStrings.DecodeString("", 58702), lastIndex.ToString() });
								// For a new shared key the next record is consumed here and stored
								// only if it is a HeaderRecord2.
								if (!sharedFormulas.ContainsKey(key))
								{
									record = ReadRecord();
									if (record is HeaderRecord2)
									{
										HeaderRecord2 shared = record as HeaderRecord2;
										sharedFormulas.Add(key, shared.Payload);
									}
								}
							}
							ApplyCellRecord(sheet, cell);
						}
						break;
					}
				}
			}
			// For the last sheet, ColumnOffset becomes the final record's start plus 4.
			if (sheetIndex == workbook.Sheets.Count - 1)
				sheet.ColumnOffset = record.Start + 4;
		}
		// The protect value gathered in the first pass is applied once at the end.
		sheet.ProtectionState = protection;
		encrypted = wasEncrypted;
	}
	internal void ApplyCellRecord(Worksheet sheet, FileInfoRecord record)
	{
		// Every record first gets its cell at Major (row) and Minor (column), its format index,
		// and the border and font from ResolveFormat; the switch then sets kind and value, and the
		// 0x202 type stops after this common part.
		Cell cell = sheet.GetCell((int)record.Major, (int)record.Minor);
		cell.formatIndex = record.Build;
		ResolveFormat(sheet.Workbook, ref cell.borderFormat, ref cell.fontFormat, record.Build);
		switch ((int)record.RecordType)
		{
			case 0x203: // number
				cell.kind = CellKind.Number;
				cell.numericValue = ((PriceRecord)record).Price;
				return;
			case 0x04: // label (biff2)
			{
				NamedRecord label = (NamedRecord)record;
				cell.kind = CellKind.Label;
				cell.text = label.Title;
				// The 0x04 label wraps the resolved border format in a new BorderFormat2 carrying
				// the record's SheetType flag and SheetIndex.
				cell.borderFormat = new BorderFormat2(cell.borderFormat, label.SheetType != 0, label.SheetIndex);
				return;
			}
			case 0x204: // label
			{
				cell.kind = CellKind.Label;
				NamedStringRecord label = (NamedStringRecord)record;
				label.IsModifiable = sheet.Workbook.CalcAutomatic;
				cell.text = label.Name;
				return;
			}
			case 0xD6: // rstring
			{
				cell.kind = CellKind.Label;
				TextRecord2 rich = (TextRecord2)record;
				rich.IsModifiable = sheet.Workbook.CalcAutomatic;
				cell.text = rich.Text;
				// Rich strings keep plain text in text and rebuild their runs as markup through
				// Resolver, using the cell's font as base.
				cell.markup = Resolver.RebuildMarkup(rich.Text, rich.Items, cell.fontFormat);
				return;
			}
			case 0xFD: // labelsst
			{
				cell.kind = CellKind.Label;
				// A missing entry leaves a label cell with no text; markup is built only for
				// entries with attributes.
				ValueRecord2 entry = sharedStrings.GetEntry(((StringIndexRecord)record).StringIndex);
				if (entry == null)
					return;
				cell.text = entry.Text;
				if (!entry.HasAttributes)
					return;
				cell.markup = Resolver.RebuildMarkup(entry.Text, entry.Segments, cell.fontFormat);
				return;
			}
			case 0x27E: // rk
				cell.kind = CellKind.Rk;
				cell.numericValue = ((RatioRecord)record).Ratio;
				return;
			case 0xBD: // mulrk
				// mulrk and mulblank cover a column range in one row; each cell from Minor to
				// LastIndex gets its own format index and value, so Minor 2 and LastIndex 4 fill
				// columns 2, 3 and 4.
				for (ushort column = record.Minor; column <= ((RowInfoRecord)record).LastIndex; column++)
				{
					cell = sheet.GetCell((int)record.Major, (int)column);
					cell.kind = CellKind.Rk;
					cell.formatIndex = ((RowInfoRecord)record).GetIndex(column);
					ResolveFormat(sheet.Workbook, ref cell.borderFormat, ref cell.fontFormat, cell.formatIndex);
					cell.numericValue = ((RowInfoRecord)record).GetDouble(column);
				}
				return;
			case 0x201: // blank
				cell.kind = CellKind.Blank;
				return;
			case 0xBE: // mulblank
				for (ushort column = record.Minor; column <= ((ColumnWidthRecord)record).LastIndex; column++)
				{
					cell = sheet.GetCell((int)record.Major, (int)column);
					cell.kind = CellKind.Blank;
					cell.formatIndex = ((ColumnWidthRecord)record).GetValue(column);
					ResolveFormat(sheet.Workbook, ref cell.borderFormat, ref cell.fontFormat, cell.formatIndex);
				}
				return;
			case 0x205: // boolerr
				// Sublevel 0 means a boolean, true when Level is 1; otherwise Level is an error
				// code kept as number and as display text from GetBorderGlyph.
				if (((ExtendedHeaderRecord)record).Sublevel == 0)
				{
					cell.Value = (object)(((ExtendedHeaderRecord)record).Level == 1);
					return;
				}
				cell.ErrorCode = ((ExtendedHeaderRecord)record).Level;
				cell.numericValue = cell.ErrorCode;
				cell.text = ColorIndexCodes.GetBorderGlyph(cell.ErrorCode);
				cell.kind = CellKind.BoolErr;
				return;
			case 0x06: // formula
			{
				CellRecord formula = (CellRecord)record;
				// The cached result sets ResultType: 3 when empty, 5 for a number, 2 for an error,
				// 1 for a boolean, 0 for a string.
				formula.TextEncoding = textEncoding;
				object value = formula.Value;
				if (value == null)
				{
					cell.text = string.Empty;
					cell.ResultType = 3;
				}
				else if (value is double)
				{
					cell.numericValue = (double)value;
					cell.ResultType = 5;
				}
				else if (value is FormulaError)
				{
					cell.ErrorCode = (byte)value;
					cell.numericValue = (byte)value;
					cell.text = ColorIndexCodes.GetBorderGlyph((byte)value);
					cell.ResultType = 2;
				}
				else if (value is bool)
				{
					cell.numericValue = (bool)value ? 1 : 0;
					cell.text = value.ToString();
					cell.ResultType = 1;
				}
				else if (value is string)
				{
					cell.text = (string)value;
					cell.ResultType = 0;
				}
				// A shared formula looks up its stored payload and shifts its relative references
				// to this cell's row and column before parsing; an ordinary formula parses its own
				// bytes.
				if (formula.HasFormula)
				{
					RangeIndexToken token = (RangeIndexToken)Token3.ParseToken(formula.RawBytes, 2);
					uint firstIndex = token.FirstIndex;
					uint lastIndex = token.LastIndex;
					uint row = formula.Major;
					uint column = formula.Minor;
					byte[] shifted = FormulaParser.ShiftRelativeRefsBytes(sharedFormulas[string.Concat(new string[] { sheet.Name, ResourceStrings.DecodeString("", 62483), firstIndex.ToString(), ResourceStrings.DecodeString("", 62483), lastIndex.ToString() })], row, column);
					cell.FormulaBytes = shifted;
					cell.FormulaTokens = FormulaParser.ParseInstructions(shifted, sheet.Workbook, null);
				}
				else
				{
					cell.FormulaBytes = formula.RawBytes;
					cell.FormulaTokens = FormulaParser.ParseInstructions(formula.RawBytes, sheet.Workbook, null);
				}
				cell.kind = CellKind.Formula;
				cell.FormulaFlags = formula.Flags;
				return;
			}
			case 0x202: // integer
				return;
		}
	}
	private void ResolveFormat(Workbook workbook, ref BorderFormat2 border, ref Font2 font, ushort formatIndex)
	{
		// Index 15 uses workbook.CellFormats[0]; other indices add the read xf to the workbook
		// pool and take the result. In both, FontIndex above 4 is lowered by one, so 4 reads
		// Formats[4] and 6 reads Formats[5]; fonts are pooled through workbook.Fonts.Add.
		if (formatIndex == 15)
		{
			border = workbook.CellFormats[0];
			if (border.FontIndex <= 4)
				font = workbook.Fonts.Add(Formats[border.FontIndex]);
			else
				font = workbook.Fonts.Add(Formats[border.FontIndex - 1]);
		}
		else if (CellFormatList != null)
		{
			border = workbook.CellFormats.Add(CellFormatList[formatIndex]);
			if (border.FontIndex > 4)
				font = workbook.Fonts.Add(Formats[border.FontIndex - 1]);
			else
				font = workbook.Fonts.Add(Formats[border.FontIndex]);
		}
		// When the xf has a background fill, the first 0x87D record whose FontCount equals this
		// format index is applied on top of the border format.
		if (CellFormatList[formatIndex].HasBackgroundFill)
		{
			for (int i = 0; i < Validations.Count; i++)
			{
				if (Validations[i].FontCount == formatIndex)
				{
					border.ApplyStyle(Validations[i]);
					return;
				}
			}
		}
	}
	public void WriteWorkbook(Workbook workbook)
	{
		// Each entry of a sheet's DataValidation collection gets a BiffChartWriter; the instance
		// is discarded, so only what its constructor does is used.
		for (int s = 0; s < workbook.Sheets.Count; s++)
		{
			ChartCollection charts = workbook.Sheets[s].DataValidation;
			if (charts == null)
				continue;
			for (int n = 0; n < workbook.Sheets[s].DataValidation.Count; n++)
				new BiffChartWriter(workbook.Sheets[s].DataValidation[n]);
		}
		// Encryption is on only for a real password; null, empty and CryptoHelper2.DefaultLabel
		// all give plain output.
		if (workbook.Password != null && workbook.Password != "" && workbook.Password != CryptoHelper2.DefaultLabel)
		{
			encrypted = true;
			currentPassword = workbook.Password;
		}
		else
		{
			encrypted = false;
		}
		// Without a valid license a notice sheet is added unless one with that name exists: rows 0
		// to 14 of column 0 get the product string in bold red 12-point text.
		if (!workbook.Cache.Settings.IsLicenseValid && workbook.Sheets[ResourceStrings.DecodeString("", 58476)] == null)
		{
			Worksheet notice = workbook.Sheets.Add(ResourceStrings.DecodeString("", 58476));
			for (int row = 0; row < 15; row++)
			{
				notice.GetCell(row, 0).Value = LicenseInfo2.BuildProductString();
				notice.GetCell(row, 0).Font = new System.Drawing.Font(ResourceStrings.DecodeString("", 62874), 12f, System.Drawing.FontStyle.Bold);
				notice.GetCell(row, 0).FontColor = System.Drawing.Color.Red;
			}
		}
		int sheetCount = workbook.Sheets.Count;
		ColorPalette2 palette = new ColorPalette2(workbook.Palette);
		OutputBuffer.Reset();
		uint stringCount = 0u;
		ByteBuffer2 stringBlock = new ByteBuffer2();
		EntryList2 records = workbook.Entries;
		int index = 0;
		int start = 0;
		byte[] chunk = new byte[0];
		// Patch mode: with source data and logged Entries, unchanged byte ranges are copied from
		// data between record starts and regenerated records are written between them. index walks
		// Entries, and start marks where the next copied range begins.
		if (data != null && records.Count > 0)
		{
			OutputBuffer.Position = (int)workbook.Sheets[0].SourceId * 2;
			// Writes the opening record of the globals with the category ReadWorkbookGlobals
			// expects; index then steps past the original BOF entry.
			OutputBuffer.SendHandshake(ChartFlags.WorkbookGlobals);
			index++;
			if (workbook.ProtectionEnabled && workbook.ProtectionKey != 0)
				WriteBookBoolean();
			if (encrypted)
				WritePasswordRecord(currentPassword, workbook);
			// Original writeprot and filepass entries are skipped because fresh ones were just
			// written.
			while (records[index].Code == 0x86 || records[index].Code == 0x2F)
				index++;
			start = records[index].Value;
			if (workbook.ProtectionEnabled)
			{
				// With protection, the copy runs to the first writeaccess, filesharing or 0x42
				// record, and fresh 0x5C and 0x5B records follow it.
				while (records[index].Code != 0x5C && records[index].Code != 0x5B && records[index].Code != 0x42)
					index++;
				chunk = new byte[records[index].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
				WriteUserName(workbook);
				WriteSheetName(workbook);
				while (records[index].Code == 0x86 || records[index].Code == 0x2F)
					index++;
				start = records[index].Value;
			}
			// Copies up to the first protection record, window1 or font; when PasswordHash is set
			// the five protection records are regenerated here.
			while (records[index].Code != 0x19 && records[index].Code != 0x12 && records[index].Code != 0x13 && records[index].Code != 0x3D && records[index].Code != 0x31)
				index++;
			chunk = new byte[records[index].Value - start];
			Array.Copy(data, start, chunk, 0, chunk.Length);
			OutputBuffer.AppendBytes(chunk);
			if (workbook.PasswordHash != 0)
				WriteSheetOptions(workbook);
			while (records[index].Code != 0x3D && records[index].Code != 0x31)
				index++;
			// An original window1 is copied with only its Order replaced by the active tab, then
			// the bytes up to the first font follow.
			if (records[index].Code == 0x3D)
			{
				CellInfoRecord window = new CellInfoRecord(data, (uint)records[index].Value);
				window.Order = workbook.ActiveTabIndex;
				OutputBuffer.AppendBytes(window.CopyRecord());
				index++;
				start = records[index].Value;
				while (records[index].Code != 0x31)
					index++;
				chunk = new byte[records[index].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
			}
			// Fonts, formats and xf records come from the model; PrepareFormats must run first so
			// every cell holds its final format index, and WriteCellRecords needs the settled
			// Formats for Resolver.
			PrepareFormats(workbook, palette);
			stringCount = WriteCellRecords(workbook);
			WriteStyles(palette);
			WriteFonts(workbook.Names);
			WriteXfRecords();
			// The original font, format and xf records are dropped by resuming the copy at the
			// first style or xfext record and copying up to the palette, 0x160 or the first
			// boundsheet.
			while (records[index].Code != 0x293 && records[index].Code != 0x87D)
				index++;
			start = records[index].Value;
			while (records[index].Code != 0x92 && records[index].Code != 0x160 && records[index].Code != 0x85)
				index++;
			chunk = new byte[records[index].Value - start];
			Array.Copy(data, start, chunk, 0, chunk.Length);
			OutputBuffer.AppendBytes(chunk);
			WritePalette(workbook.Palette);
			// The original palette is skipped since WritePalette wrote the current one; an
			// original 0x160 record is copied once.
			if (records[index].Code == 0x92)
				index++;
			if (records[index].Code == 0x160)
			{
				start = records[index].Value;
				index++;
				chunk = new byte[records[index].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
			}
			// The string table is built now, with the current length as the base of its bucket
			// offsets, but appended later after names and drawings.
			stringBlock = WriteSharedStrings(stringCount, OutputBuffer.Capacity);
		}
		else
		{
			// Fresh mode: every global record is written in a fixed order, with PrepareFormats run
			// before anything else.
			PrepareFormats(workbook, palette);
			OutputBuffer.SendHandshake(ChartFlags.WorkbookGlobals);
			if (workbook.ProtectionEnabled && workbook.ProtectionKey != 0)
				WriteBookBoolean();
			if (encrypted)
				WritePasswordRecord(currentPassword, workbook);
			WriteInterfaceHeader();
			WriteUserName(workbook);
			if (workbook.ProtectionEnabled)
				WriteSheetName(workbook);
			WriteCodePage();
			WriteBookFormat();
			WriteTabIds(workbook.Sheets.Count);
			WriteSheetOptions(workbook);
			WriteWindowInfo(workbook);
			WriteBackup();
			WriteHideObjects();
			WriteDate1904(workbook.Date1904);
			WritePrecision(true);
			WriteRefreshAll(false);
			WriteBookOptions();
			stringCount = WriteCellRecords(workbook);
			WriteStyles(palette);
			WriteFonts(workbook.Names);
			WriteXfRecords();
			WriteStyleSection();
			WritePalette(workbook.Palette);
			WriteUseSelfs();
			stringBlock = WriteSharedStrings(stringCount, OutputBuffer.Capacity);
		}
		// Each boundsheet is written with position 0, and RowOffset remembers where its 4-byte
		// position field lies, record start plus 4; a boundsheet starting at byte 2000 gets
		// RowOffset 2004, patched once the sheet's data begins.
		for (int s = 0; s < sheetCount; s++)
		{
			workbook.Sheets[s].RowOffset = OutputBuffer.Capacity + 4;
			WriteBoundSheet(workbook.Sheets[s], 0);
		}
		// In patch mode the original boundsheets are skipped and records between them and the next
		// country, supbook, name, 0x1C1, drawing, SST or EOF are copied; if EOF comes first, index
		// returns to just after the boundsheets.
		if (index != 0)
		{
			while (records[index].Code == 0x85)
				index++;
			int afterSheets = index;
			while (records[index].Code != 0x8C && records[index].Code != 0x1AE && records[index].Code != 0x18 && records[index].Code != 0x1C1 && records[index].Code != 0xEB && records[index].Code != 0xFC && records[index].Code != 0x0A)
				index++;
			if (records[afterSheets - 1].Code == 0x85 && index - afterSheets > 0 && records[index].Code != 0x0A)
			{
				start = records[afterSheets].Value;
				chunk = new byte[records[index].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
			}
			else if (records[index].Code == 0x0A)
			{
				index = afterSheets;
			}
		}
		// Country, then supbooks with the externsheet table, then names with their comments are
		// all written from the model.
		WriteCountry(workbook.CountryDefault, SpreadsheetConversions.GetLanguageCode(workbook.Locale));
		if (workbook.ExternalSheets != null)
		{
			for (int i = 0; i < workbook.FunctionNames.Count; i++)
				OutputBuffer.AppendBytes(workbook.FunctionNames[i].Serialize());
			OutputBuffer.AppendBytes(workbook.ExternalSheets.CopyRecord());
		}
		if (workbook.Formulas != null)
		{
			for (int i = 0; i < workbook.Formulas.Count; i++)
			{
				OutputBuffer.AppendBytes(workbook.Formulas[i].BuildRecordBytes());
				if (workbook.Formulas[i].Description != null && workbook.Formulas[i].Description.Length > 0)
					OutputBuffer.AppendBytes(workbook.Formulas[i].BuildExtendedBytes());
			}
		}
		if (index != 0)
		{
			// Skips the original versions of what was just written, then copies up to the original
			// SST; without an SST the copy runs to the last entry and index becomes 0, which turns
			// off the remaining patch steps.
			while (records[index].Code == 0x85 || records[index].Code == 0x8C || records[index].Code == 0x1AE || records[index].Code == 0x17 || records[index].Code == 0x23 || records[index].Code == 0x59 || records[index].Code == 0x5A || records[index].Code == 0x18 || records[index].Code == 0x894)
				index++;
			start = records[index].Value;
			while (records[index].Code != 0xFC && index < records.Count - 1)
				index++;
			if (index < records.Count - 1)
			{
				chunk = new byte[records[index].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
			}
			else
			{
				chunk = new byte[records[records.Count - 1].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
				index = 0;
			}
		}
		// A drawing group is generated when index is 0 or the source had none, and only if some
		// sheet has Formatting or DataValidation entries.
		if (index == 0 || !workbook.HasDrawing)
		{
			bool hasFormatting = false;
			bool hasCharts = false;
			for (int s = 0; s < workbook.Sheets.Count; s++)
			{
				if (workbook.Sheets[s].Formatting != null && workbook.Sheets[s].Formatting.Count > 0)
					hasFormatting = true;
				if (workbook.Sheets[s].DataValidation != null && workbook.Sheets[s].DataValidation.Count > 0)
					hasCharts = true;
			}
			if (hasFormatting | hasCharts)
			{
				Images = new PictureRecordWriter(workbook);
				WriteDrawingBlock(Images);
			}
		}
		OutputBuffer.AppendBytes(stringBlock.ToArray());
		if (index != 0)
		{
			// After the original extsst, records are copied up to EOF; a run of 0x87C and 0x87D
			// records restarts the copy after itself, leaving out the run and everything before it
			// since the extsst.
			while (index < records.Count && records[index].Code != 0xFF)
				index++;
			if (index < records.Count)
			{
				start = records[index + 1].Value;
				while (records[index].Code != 0x0A)
				{
					if (records[index].Code == 0x87C)
					{
						while (records[index].Code == 0x87C || records[index].Code == 0x87D)
							index++;
						start = records[index].Value;
					}
					else
					{
						index++;
					}
				}
				chunk = new byte[records[index].Value - start];
				Array.Copy(data, start, chunk, 0, chunk.Length);
				OutputBuffer.AppendBytes(chunk);
			}
		}
		OutputBuffer.SendHeartbeat();
		for (int s = 0; s < sheetCount; s++)
		{
			// Each sheet's start offset is written into its boundsheet position field before the
			// sheet's records are appended.
			OutputBuffer.WriteAt(BitConverter.GetBytes((uint)OutputBuffer.Capacity), workbook.Sheets[s].RowOffset);
			OutputBuffer.AppendBytes(new SheetRecordWriter(workbook.Sheets[s], (uint)OutputBuffer.Capacity, data, this).ToBytes());
		}
		// Encryption runs over the finished output: cipher bytes come from the salt
		// WritePasswordRecord stored, or the XOR key is rebuilt, and each payload is replaced
		// record by record as in ReadRecordAt. BOF, interface header and filepass stay plain,
		// boundsheets keep four plain bytes, and XOR receives the offset just past the record, the
		// value the reader uses.
		if (encrypted)
		{
			byte[] output = OutputBuffer.ToBytes();
			switch (workbook.CalculationMode)
			{
				case Rule.CryptoApi:
					cipherData = CryptoHelper2.ProcessPayload(2, workbook.EncryptionKeySize, salt, currentPassword, output);
					break;
				case Rule.Rc4:
					cipherData = CryptoHelper2.ProcessPayload(1, 128u, salt, currentPassword, output);
					break;
				case Rule.Xor:
					xorKey = HashEncoder.BuildXorKey(currentPassword);
					break;
			}
			uint recordOffset = 0u;
			uint total = (uint)output.Length;
			while (recordOffset < total)
			{
				BiffRecord record = BiffRecord.Create(output, recordOffset);
				recordOffset += (uint)record.TotalLength;
				switch ((int)record.RecordType)
				{
					case 0x85: // boundsheet
						if (workbook.CalculationMode == Rule.Xor)
						{
							HashEncoder.XorEncryptBytes(xorKey, output, record.End + 4, record.PayloadLength - 4, recordOffset + 4u);
							break;
						}
						Array.Copy(cipherData, record.End + 4, output, record.End + 4, record.PayloadLength - 4);
						break;
					case 0x2F: // filepass
					case 0xE1: // interfacehdr
					case 0x809: // bof
						break;
					default:
						if (workbook.CalculationMode == Rule.Xor)
							HashEncoder.XorEncryptBytes(xorKey, output, record.End, record.PayloadLength, recordOffset);
						else
							Array.Copy(cipherData, record.End, output, record.End, (int)record.PayloadLength);
						break;
				}
			}
			OutputBuffer.Reset();
			OutputBuffer.AppendBytes(output);
		}
		// Output shorter than 4096 bytes is zero-padded to 4096; 3000 bytes gain 1096.
		if (OutputBuffer.Capacity < 4096)
			OutputBuffer.AppendBytes(new byte[4096 - OutputBuffer.Capacity]);
		// Without source data the output becomes this stream's data.
		if (data == null)
			SetData(OutputBuffer.ToBytes());
	}
	private void PrepareFormats(Workbook workbook, ColorPalette2 palette)
	{
		// For a workbook not read from a file, Formats gets five copies of the default font, and
		// CellFormatList gets 15 style xfs plus one cell xf, so index 15 is the first cell format,
		// the index ResolveFormat treats specially.
		if (Formats == null)
		{
			Formats = new UniqueItemList3();
			for (int i = 0; i < 5; i++)
				Formats.Add(workbook.DefaultFont);
		}
		if (CellFormatList == null)
		{
			CellFormatList = new KeyedEntryList();
			CellFormatRecord2 styleFormat = new CellFormatRecord2(BiffVersion.StyleXf);
			for (int i = 0; i <= 14; i++)
				CellFormatList.Add(styleFormat);
			CellFormatList.Add(new CellFormatRecord2(BiffVersion.CellXf));
		}
		// Every sheet default, column, row and cell is given the index of its font and border
		// pair, adding entries as needed, so the lists written later cover everything in use.
		for (int s = 0; s < workbook.Sheets.Count; s++)
		{
			Worksheet sheet = workbook.Sheets[s];
			if (sheet.DefinedName != null && sheet.DefinedNameRef != null)
				sheet.MaxOutlineLevel = GetFormatIndex(sheet.DefinedName, sheet.DefinedNameRef, palette);
			for (int c = 0; c < sheet.Columns.columns.Count; c++)
			{
				SheetColumn column = sheet.Columns[c];
				column.Outline = GetFormatIndex(column.fontFormat, column.borderFormat, palette);
			}
			if (sheet.FirstRow <= -1)
				continue;
			for (int r = sheet.FirstRow; r <= sheet.LastRow; r++)
			{
				StyledRange row = sheet.Rows[r];
				row.options = GetFormatIndex(row.font, row.borderFormat, palette);
				// FirstMarkedRow is -1 for an empty row, which the c > -1 test skips.
				for (int c = sheet.Rows[r].FirstMarkedRow; c > -1 && c <= sheet.Rows[r].LastMarkedRow; c++)
				{
					Cell cell = sheet.Rows[r][c];
					if (cell != null)
						cell.formatIndex = GetFormatIndex(cell.fontFormat, cell.borderFormat, palette);
				}
			}
		}
	}
	private ushort GetFormatIndex(Font2 font, BorderFormat2 border, ColorPalette2 palette)
	{
		// The font's position in Formats is part of the xf lookup, so one border with two
		// different fonts yields two xf indices.
		ushort fontIndex = Formats.GetOrAddIndex(font);
		return (ushort)CellFormatList.GetOrAddIndex(border, fontIndex, palette);
	}
	internal void WriteSheetOptions(Workbook workbook)
	{
		// Writes five 6-byte records, each a type, payload length 2 and one word: 0x19 with
		// LockWindows, 0x12 with LockStructure, 0x13 with PasswordHash, 0x1AF with CalcOnLoad and
		// 0x1BC with ShareCount, the types ReadWorkbookGlobals maps to those same properties.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)25).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(workbook.LockWindows ? 1 : 0)).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)18).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(workbook.LockStructure ? 1 : 0)).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)19).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes(workbook.PasswordHash).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)431).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(workbook.CalcOnLoad ? 1 : 0)).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
		record = new byte[6];
		BitConverter.GetBytes((ushort)444).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes(workbook.ShareCount).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteDrawingBlock(PictureRecordWriter writer)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(writer.Serialize());
		// Up to 8224 bytes fit in one 0xEB record; its header is prepended with the length.
		if (buffer.Length <= 8224)
		{
			buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
			buffer.InsertRange(0, BitConverter.GetBytes((ushort)235));
		}
		else
		{
			// Longer data is cut into 8224-byte pieces and headers are inserted from the back so
			// earlier insertion points stay valid. For 20000 bytes, a 60 header with length 3552
			// goes at 16448, then 8224-length headers of type 235 at 8224 and 0. Pieces 0 and 1
			// get type 235, later ones 60; an exact multiple of 8224 ends with a zero-length 60
			// record.
			int blocks = (int)Math.Floor(buffer.Length / 8224d);
			int rest = buffer.Length - blocks * 8224;
			buffer.InsertRange(blocks * 8224, BitConverter.GetBytes((ushort)rest));
			buffer.InsertRange(blocks * 8224, BitConverter.GetBytes((ushort)60));
			for (int i = blocks - 1; i >= 0; i--)
			{
				buffer.InsertRange(8224 * i, BitConverter.GetBytes((ushort)8224));
				if (i > 1)
					buffer.InsertRange(8224 * i, BitConverter.GetBytes((ushort)60));
				else
					buffer.InsertRange(8224 * i, BitConverter.GetBytes((ushort)235));
			}
		}
		OutputBuffer.AppendBytes(buffer.ToArray());
	}
	internal uint WriteCellRecords(Workbook workbook)
	{
		// Collects the text of every label cell into Blocks without repeats and stores each cell's
		// slot in stringIndex; the return counts all label cells, repeats included, for the SST
		// total, so three cells with two distinct texts return 3 with Blocks.Count 2.
		Blocks = new UniqueItemList2();
		Resolver = new TextMeasurer(Formats);
		uint stringCount = 0;
		for (int s = 0; s < workbook.Sheets.Count; s++)
		{
			Worksheet sheet = workbook.Sheets[s];
			if (sheet.FirstRow <= -1)
				continue;
			for (int r = sheet.FirstRow; r <= sheet.LastRow; r++)
			{
				for (int c = sheet.Rows[r].FirstMarkedRow; c > -1 && c <= sheet.Rows[r].LastMarkedRow; c++)
				{
					Cell cell = sheet.GetCell(r, c);
					if (cell.Value == null)
						continue;
					if (cell.kind != CellKind.Label)
						continue;
					// With ThrowOnDataLoss set, a text over 32767 characters aborts the write.
					if (workbook.Cache.Info.ThrowOnDataLoss && cell.text.Length > 32767L)
						throw new Bytescout.Spreadsheet.SpreadsheetProtectionXLSSheetLimitationsException(string.Format(StringTable.Text10, (object)32767u));
					stringCount++;
					Symbol2 entry;
					if (cell.markup != null && cell.markup != "")
					{
						// Markup is encoded into runs measured against the cell's font and stored
						// with the text.
						byte[] runs = Resolver.EncodeToBytes(cell.markup, cell.fontFormat);
						entry = new Symbol2(cell.text, runs);
					}
					else
					{
						entry = new Symbol2(cell.text);
					}
					cell.stringIndex = Blocks.AddUnique(entry);
				}
			}
		}
		return stringCount;
	}
	internal ByteBuffer2 WriteSharedStrings(uint totalCount, int streamOffset)
	{
		if (Blocks.Count > 0)
		{
			ByteBuffer2 sst = new ByteBuffer2();
			sst.AddRange(BitConverter.GetBytes((ushort)252));
			sst.AddRange(BitConverter.GetBytes((ushort)0));
			sst.AddRange(BitConverter.GetBytes(totalCount));
			sst.AddRange(BitConverter.GetBytes((uint)Blocks.Count));
			ByteBuffer2 extSst = new ByteBuffer2();
			extSst.AddRange(BitConverter.GetBytes((ushort)255));
			extSst.AddRange(BitConverter.GetBytes((ushort)0));
			extSst.AddRange(BitConverter.GetBytes((ushort)8));
			// sstLength and extLength count the bytes of the record being filled, 4-byte header
			// included, so 8228 means a full record of 8224 payload bytes. Length fields start as
			// 0 and are patched when a record closes, at the spot sstLength bytes back from the
			// buffer end.
			int sstLength = sst.Length;
			int extLength = extSst.Length;
			byte[] size = new byte[2];
			for (int n = 0; n < Blocks.Count; n++)
			{
				// For strings 0, 8, 16 and so on, an EXTSST entry records the absolute offset,
				// streamOffset plus SST bytes so far, and the offset inside the current record; a
				// full EXTSST record is closed and continued first.
				if (Math.IEEERemainder((double)n, 8d) == 0d)
				{
					if (extLength + 8 > 8228)
					{
						BitConverter.GetBytes((ushort)(extLength - 4)).CopyTo(size, 0);
						extSst[extSst.Length - extLength + 2] = size[0];
						extSst[extSst.Length - extLength + 3] = size[1];
						extSst.AddRange(BitConverter.GetBytes((ushort)60));
						extSst.AddRange(BitConverter.GetBytes((ushort)0));
						extLength = 4;
					}
					extSst.AddRange(BitConverter.GetBytes((uint)(streamOffset + sst.Length)));
					extSst.AddRange(BitConverter.GetBytes((ushort)sstLength));
					extSst.AddRange(BitConverter.GetBytes((ushort)0));
					extLength += 8;
				}
				byte[] encoded = StringCodec.EncodeRichText(Blocks[n]);
				// A string that does not fit is split across continue records. minimum is the
				// leading part kept together, 5 bytes with runs and 3 without; if less room is
				// left, the record closes before the string starts. After the first pass minimum
				// drops to 0.
				if (sstLength + encoded.Length > 8228)
				{
					bool hasRuns = Blocks[n].Data != null && Blocks[n].Data.Length != 0;
					int minimum = hasRuns ? 5 : 3;
					int copied = 0;
					int remaining = encoded.Length;
					byte[] part;
					while (sstLength + remaining > 8228)
					{
						int space = 8228 - sstLength;
						if (space < minimum)
						{
							BitConverter.GetBytes((ushort)(sstLength - 4)).CopyTo(size, 0);
							sst[sst.Length - sstLength + 2] = size[0];
							sst[sst.Length - sstLength + 3] = size[1];
							sst.AddRange(BitConverter.GetBytes((ushort)60));
							sst.AddRange(BitConverter.GetBytes((ushort)0));
							sstLength = 4;
						}
						else if (hasRuns && remaining - space <= Blocks[n].Data.Length)
						{
							int padding = 0;
							if ((Blocks[n].Data.Length - remaining + space) % 4 != 0)
							{
								padding = (Blocks[n].Data.Length - remaining + space) % 4;
								space -= padding;
							}
							part = new byte[space];
							Array.Copy(encoded, copied, part, 0, space);
							sst.AddRange(part);
							remaining -= space;
							copied += space;
							BitConverter.GetBytes((ushort)(8228 - padding - 4)).CopyTo(size, 0);
							sst[sst.Length - 8228 + padding + 2] = size[0];
							sst[sst.Length - 8228 + padding + 3] = size[1];
							sst.AddRange(BitConverter.GetBytes((ushort)60));
							sst.AddRange(BitConverter.GetBytes((ushort)0));
							sstLength = 4;
						}
						else
						{
							// Otherwise the split falls within the characters and the continue
							// begins with a flag byte, 1 when Marked, so it starts at length 5.
							// skip depends on sstLength parity and on whether bytes were copied:
							// sstLength 8200 with nothing copied leaves 28 bytes, takes 27 and
							// patches length 8223.
							int skip = 1;
							if (Math.IEEERemainder((double)sstLength, 2d) == 0d && copied != 0 || Math.IEEERemainder((double)sstLength, 2d) != 0d && copied == 0)
								skip = 0;
							part = new byte[space - skip];
							Array.Copy(encoded, copied, part, 0, space - skip);
							sst.AddRange(part);
							remaining -= space - skip;
							copied += space - skip;
							BitConverter.GetBytes((ushort)(8228 - skip - 4)).CopyTo(size, 0);
							sst[sst.Length - (8228 - skip) + 2] = size[0];
							sst[sst.Length - (8228 - skip) + 3] = size[1];
							sst.AddRange(BitConverter.GetBytes((ushort)60));
							sst.AddRange(BitConverter.GetBytes((ushort)0));
							if (Blocks[n].Marked)
								sst.Add(1);
							else
								sst.Add(0);
							sstLength = 5;
						}
						minimum = 0;
					}
					part = new byte[remaining];
					Array.Copy(encoded, copied, part, 0, remaining);
					sst.AddRange(part);
					sstLength += remaining;
				}
				else
				{
					sst.AddRange(encoded);
					sstLength += encoded.Length;
				}
			}
			// The last SST and EXTSST records are patched and SST is placed before EXTSST; with no
			// strings an empty buffer is returned and neither record is written.
			BitConverter.GetBytes((ushort)(sstLength - 4)).CopyTo(size, 0);
			sst[sst.Length - sstLength + 2] = size[0];
			sst[sst.Length - sstLength + 3] = size[1];
			BitConverter.GetBytes((ushort)(extLength - 4)).CopyTo(size, 0);
			extSst[extSst.Length - extLength + 2] = size[0];
			extSst[extSst.Length - extLength + 3] = size[1];
			ByteBuffer2 result = new ByteBuffer2();
			result.AddRange(sst.ToArray());
			result.AddRange(extSst.ToArray());
			return result;
		}
		return new ByteBuffer2();
	}
	private void WriteInterfaceHeader()
	{
		// Three records in one array: type 225 with the word 1200, type 193 with the word 0, and
		// type 226 with no payload.
		byte[] record = new byte[16];
		BitConverter.GetBytes((ushort)225).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)1200).CopyTo(record, 4);
		BitConverter.GetBytes((ushort)193).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 10);
		BitConverter.GetBytes((ushort)226).CopyTo(record, 12);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteBookBoolean()
	{
		// A 0x86 record with no payload; when read back its presence alone enables protection.
		byte[] record = new byte[4];
		BitConverter.GetBytes((ushort)134).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteUserName(Workbook workbook)
	{
		// A 0x5C record with a fixed 112-byte payload: the encoded name from Cache.DefaultValue,
		// or a built-in default, cut at 112 bytes or zero-padded, so a 40-byte name gets 72 zeros.
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)92));
		buffer.AddRange(BitConverter.GetBytes((ushort)112));
		byte[] name;
		if (workbook.Cache.DefaultValue != null && workbook.Cache.DefaultValue != "")
			name = StringCodec.EncodeWordString(workbook.Cache.DefaultValue);
		else
			name = StringCodec.EncodeWordString(ResourceStrings.DecodeString("", 61722));
		if (name.Length > 112)
		{
			byte[] trimmed = new byte[112];
			Array.Copy(name, 0, trimmed, 0, 112);
			buffer.AddRange(trimmed);
		}
		else
		{
			buffer.AddRange(name);
		}
		for (int i = name.Length; i < 112; i++)
			buffer.Add(0);
		OutputBuffer.AppendBytes(buffer.ToArray());
	}
	internal void WriteSheetName(Workbook workbook)
	{
		// The payload is built first and the header prepended so the length covers exactly what
		// was added. The first word is 1; with a ProtectionKey the key and encoded name follow,
		// cut at 54 bytes, otherwise two zero words.
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)1));
		if (workbook.ProtectionKey != 0)
		{
			buffer.AddRange(BitConverter.GetBytes(workbook.ProtectionKey));
			byte[] name;
			if (workbook.Cache.DefaultValue != null && workbook.Cache.DefaultValue != "")
				name = StringCodec.EncodeWordLengthUnicode(workbook.Cache.DefaultValue);
			else
				name = StringCodec.EncodeWordLengthUnicode(ResourceStrings.DecodeString("", 57784));
			if (name.Length > 54)
			{
				byte[] trimmed = new byte[54];
				Array.Copy(name, 0, trimmed, 0, 54);
				buffer.AddRange(trimmed);
			}
			else
			{
				buffer.AddRange(name);
			}
		}
		else
		{
			buffer.AddRange(BitConverter.GetBytes((ushort)0));
			buffer.AddRange(BitConverter.GetBytes((ushort)0));
		}
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)91));
		OutputBuffer.AppendBytes(buffer.ToArray());
	}
	internal void WritePasswordRecord(string password, Workbook workbook)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		byte[] key;
		byte[] verifier;
		byte[] verifierHash;
		Rc4Cipher cipher;
		// The scheme follows CalculationMode. CryptoApi writes words 1, 2, 2 and flag 4, then a
		// header naming RC4 with SHA-1 whose provider string depends on a key size above 56; a
		// random salt and password derive the key, and one RC4 instance encrypts a random verifier
		// and then its hash, so the hash continues the same keystream.
		switch (workbook.CalculationMode)
		{
			case Rule.CryptoApi:
			{
				buffer.AddRange(BitConverter.GetBytes((ushort)1));
				buffer.AddRange(BitConverter.GetBytes((ushort)2));
				buffer.AddRange(BitConverter.GetBytes((ushort)2));
				buffer.AddRange(BitConverter.GetBytes(4u));
				ArchiveEntry header;
				if (workbook.EncryptionKeySize > 56)
					header = new ArchiveEntry(ResourceStrings.DecodeString("", 60652));
				else
					header = new ArchiveEntry(ResourceStrings.DecodeString("", 58874));
				header.Id = new ResourceFlags(4u);
				header.Kind = Tag2.Rc4;
				header.State = Flag2Set.Sha1;
				header.Length = workbook.EncryptionKeySize;
				header.Block = Level3.RsaFull;
				buffer.AddRange(BitConverter.GetBytes((uint)header.Data.Length));
				buffer.AddRange(header.Data);
				salt = CryptoHelper2.GenerateSalt();
				key = CryptoHelper2.DeriveKey(2, workbook.EncryptionKeySize, salt, password);
				verifier = CryptoHelper2.GenerateSalt();
				verifierHash = CryptoHelper.ComputeSha1(verifier);
				cipher = new Rc4Cipher();
				cipher.SetKey(key);
				RecordBlock block = new RecordBlock(Level3.RsaFull);
				block.Tag = 16u;
				block.Salt = salt;
				block.Nonce = cipher.Transform(verifier);
				block.Timestamp = 20u;
				block.Payload = cipher.Transform(verifierHash);
				buffer.AddRange(block.Data);
				break;
			}
			case Rule.Rc4:
				// RC4 mode uses key value 128 and an MD5 hash, written as three words of 1, the
				// salt, and the two encrypted blocks.
				salt = CryptoHelper2.GenerateSalt();
				key = CryptoHelper2.DeriveKey(1, 128u, salt, password);
				verifier = CryptoHelper2.GenerateSalt();
				verifierHash = CryptoHelper.ComputeMd5(verifier);
				cipher = new Rc4Cipher();
				cipher.SetKey(key);
				buffer.AddRange(BitConverter.GetBytes((ushort)1));
				buffer.AddRange(BitConverter.GetBytes((ushort)1));
				buffer.AddRange(BitConverter.GetBytes((ushort)1));
				buffer.AddRange(salt);
				buffer.AddRange(cipher.Transform(verifier));
				buffer.AddRange(cipher.Transform(verifierHash));
				break;
			case Rule.Xor:
				// XOR mode starts with word 0, the SheetTotal value ReadWorkbookGlobals tests,
				// followed by the checksum and the hash.
				buffer.AddRange(BitConverter.GetBytes((ushort)0));
				buffer.AddRange(BitConverter.GetBytes(HashEncoder.ComputeKeyChecksum(password)));
				buffer.AddRange(BitConverter.GetBytes(HashEncoder.CreatePasswordHash(password)));
				break;
		}
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)47));
		// The salt also stays in the field for the encryption step at the end of WriteWorkbook.
		workbook.RawData = salt;
		OutputBuffer.AppendBytes(buffer.ToArray());
	}
	internal void WriteBoundSheet(Worksheet sheet, int position)
	{
		byte[] name = StringCodec.EncodeShortString(sheet.Name);
		// Payload is 6 bytes plus the name: a 4-byte position that WriteWorkbook patches later, a
		// visibility byte, a SourceFormat byte, then the name. Each GetBytes call writes 2 bytes,
		// so the second overwrites byte 9 and its zero high byte at 10 is replaced by the name
		// copy.
		int size = 6 + name.Length;
		byte[] record = new byte[size + 4];
		BitConverter.GetBytes((ushort)133).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
		BitConverter.GetBytes((uint)position).CopyTo(record, 4);
		BitConverter.GetBytes((short)(byte)(ushort)sheet.Visibility).CopyTo(record, 8);
		BitConverter.GetBytes((short)(byte)sheet.SourceFormat).CopyTo(record, 9);
		Array.Copy(name, 0, record, 10, name.Length);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteCodePage()
	{
		// Type 66 (0x42), one of the types patch mode stops at before writeaccess, carrying the
		// word 1200.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)66).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)1200).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteBookFormat()
	{
		// Type 0x161 with the word 0.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)353).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteExcel9File()
	{
		byte[] record = new byte[4];
		BitConverter.GetBytes((ushort)448).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteTabIds(int count)
	{
		// One word per sheet numbered from 1; three sheets give a 6-byte payload of 1, 2, 3.
		byte[] record = new byte[4 + 2 * count];
		BitConverter.GetBytes((ushort)317).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)(record.Length - 4)).CopyTo(record, 2);
		for (int i = 0; i < count; i++)
			BitConverter.GetBytes((ushort)(i + 1)).CopyTo(record, 4 + 2 * i);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteFileSharing()
	{
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)156).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)14).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteCountry(ushort defaultCountry, ushort country)
	{
		// defaultCountry comes first and country second; the reader takes MinimumValue as
		// CountryDefault and MaximumValue as the locale source.
		byte[] record = new byte[8];
		BitConverter.GetBytes((ushort)140).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
		BitConverter.GetBytes(defaultCountry).CopyTo(record, 4);
		BitConverter.GetBytes(country).CopyTo(record, 6);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteWindowInfo(Workbook workbook)
	{
		// 18-byte 0x3D payload: position, size, flag word, active tab, first visible tab, selected
		// tab count and tab bar width.
		byte[] record = new byte[22];
		BitConverter.GetBytes((ushort)61).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)18).CopyTo(record, 2);
		BitConverter.GetBytes((short)workbook.View.WindowX).CopyTo(record, 4);
		BitConverter.GetBytes((short)workbook.View.WindowY).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)workbook.View.WindowWidth).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)workbook.View.WindowHeight).CopyTo(record, 10);
		CellInfoRecord.SheetFlags flags = 0;
		// Each flag bit is set from one view property; Visibility 0 sets Hidden, veryHidden sets
		// VeryHidden, and ShowStatusBar is stored inverted.
		if ((int)workbook.View.Visibility == 0)
			flags |= CellInfoRecord.SheetFlags.Hidden;
		if (workbook.View.Minimized)
			flags |= CellInfoRecord.SheetFlags.Locked;
		if (workbook.View.Visibility == Bytescout.Spreadsheet.Constants.VisibilityTypes.veryHidden)
			flags |= CellInfoRecord.SheetFlags.VeryHidden;
		if (workbook.View.ShowHorizontalScroll)
			flags |= CellInfoRecord.SheetFlags.Collapsed;
		if (workbook.View.ShowVerticalScroll)
			flags |= CellInfoRecord.SheetFlags.Grouped;
		if (workbook.View.ShowSheetTabs)
			flags |= CellInfoRecord.SheetFlags.Tabs;
		if (!workbook.View.ShowStatusBar)
			flags |= CellInfoRecord.SheetFlags.Visible;
		BitConverter.GetBytes((ushort)flags).CopyTo(record, 12);
		BitConverter.GetBytes(workbook.ActiveTabIndex).CopyTo(record, 14);
		BitConverter.GetBytes(workbook.View.FirstVisibleTab).CopyTo(record, 16);
		BitConverter.GetBytes(workbook.View.SelectedTabCount).CopyTo(record, 18);
		BitConverter.GetBytes(workbook.View.TabBarWidth).CopyTo(record, 20);
		OutputBuffer.AppendBytes(record);
	}
	private void WriteBackup()
	{
		// Type 0x40 with the word 0.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)64).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	private void WriteHideObjects()
	{
		// Type 0x8D with the word 0.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)141).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	private void WriteDate1904(bool enabled)
	{
		// Type 0x22 with 1 or 0; ReadWorkbookGlobals sets Date1904 from the same record.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)34).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(enabled ? 1 : 0)).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	private void WritePrecision(bool enabled)
	{
		// Type 0x0E with 1 or 0.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)14).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(enabled ? 1 : 0)).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	private void WriteRefreshAll(bool enabled)
	{
		// Type 0x1B7 with 1 or 0.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)439).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(enabled ? 1 : 0)).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	private void WriteBookOptions()
	{
		// Type 0xDA with the word 0.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)218).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
	internal void WriteStyles(ColorPalette2 palette)
	{
		// Order matters: each Formats entry is serialized against the palette at the position that
		// GetFormatIndex recorded in the xf records.
		for (int i = 0; i < Formats.Count; i++)
			OutputBuffer.AppendBytes(Formats[i].ToBytes(palette));
	}
	internal void WriteFonts(DefinedNameCollection names)
	{
		// Writes 0x41E records, the type the reader stores into workbook.Names: ids 5 to 8 and 41
		// to 44 from names.GetString, then every entry of names by key.
		for (ushort id = 5; id < 9; id++)
			WriteFont(id, names.GetString(id));
		for (ushort id = 41; id < 45; id++)
			WriteFont(id, names.GetString(id));
		for (int i = 0; i < names.Count; i++)
			WriteFont(names.GetKeyAt(i), names.GetValueAt(i));
	}
	internal void WriteFont(ushort id, string format)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)1054));
		byte[] text = StringCodec.EncodeWordLengthUnicode(format);
		// Payload length is the encoded text plus 2 for the id word.
		buffer.AddRange(BitConverter.GetBytes((ushort)(text.Length + 2)));
		buffer.AddRange(BitConverter.GetBytes(id));
		buffer.AddRange(text);
		OutputBuffer.AppendBytes(buffer.ToArray());
	}
	internal void WriteXfRecords()
	{
		// List order is the format index cells carry, so entries must not be reordered between
		// PrepareFormats and here.
		for (int i = 0; i < CellFormatList.Count; i++)
			OutputBuffer.AppendBytes(CellFormatList[i].GetData());
	}
	internal void WriteStyleSection()
	{
		WriteStyleRecord();
	}
	internal void WriteStyleRecord()
	{
		// One 0x293 record with the word 32768 followed by the bytes 0 and 255.
		byte[] record = new byte[8];
		BitConverter.GetBytes((ushort)659).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)32768).CopyTo(record, 4);
		record[6] = 0;
		record[7] = 255;
		OutputBuffer.AppendBytes(record);
	}
	internal void WritePalette(System.Drawing.Color[] palette)
	{
		bool changed = false;
		// Writes nothing when all 56 colors equal DefaultPalette[i+8]; the palette needs at least
		// 56 entries.
		for (int i = 0; i < 56; i++)
		{
			if (palette[i] != PaletteColors.DefaultPalette[i + 8])
			{
				changed = true;
				break;
			}
		}
		if (!changed)
			return;
		// 0x92 payload of 226 bytes: a 2-byte count plus 56 entries of 4 bytes each, red, green,
		// blue and a zero byte.
		byte[] record = new byte[230];
		BitConverter.GetBytes((ushort)146).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)226).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)56).CopyTo(record, 4);
		for (int i = 0; i < 56; i++)
		{
			record[6 + 4 * i] = palette[i].R;
			record[7 + 4 * i] = palette[i].G;
			record[8 + 4 * i] = palette[i].B;
		}
		OutputBuffer.AppendBytes(record);
	}
	private void WriteUseSelfs()
	{
		// Type 0x160 with the word 0; in patch mode an original 0x160 record is copied instead.
		byte[] record = new byte[6];
		BitConverter.GetBytes((ushort)352).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
		OutputBuffer.AppendBytes(record);
	}
}
