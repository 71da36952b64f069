/*
 * Reads and writes a workbook stored in a compound-file container whose directory, FAT and
 * mini-FAT come from the base class. Opening either binds a BIFF writer to the existing workbook
 * stream and then loads the property and version streams into the workbook, or, when a package
 * entry exists, decrypts that entry and loads it as an Open XML package. Saving writes the
 * workbook through the writer, then adds or replaces either the property streams or, for a
 * password under CryptoApi mode, a protected container stream, and saves the file. Both opening
 * methods call LoadStructures before using Directory.
 */
using System;
using System.IO;

internal class ProtectedWorkbook : CompoundFile
{
	private DirectoryEntry workbookEntry;

	/// <summary>
	/// Set by CreateStorage while opening. WriteWorkbook creates a new writer only when none was
	/// set, so an opened workbook is written back through the writer bound to its original stream
	/// location.
	/// </summary>
	private BiffWorkbookWriter writer;

	/// <summary>
	/// Filled by DecryptStream from the encryption info entry and kept on the instance after
	/// decryption.
	/// </summary>
	internal EncryptedContainer encryptionInfoStream;

	internal ProtectedWorkbook(Stream stream, bool keepOpen) : base(stream, keepOpen)
	{
	}

	/// <summary>
	/// Opens an unencrypted binary workbook: it binds the writer, creates the workbook with an
	/// empty password and reads the side streams into it.
	/// </summary>
	internal Workbook CreateWorkbook(CacheEvents cacheEvents)
	{
		LoadStructures();
		writer = CreateStorage();
		Workbook workbook = writer.AddSheet("", cacheEvents);
		ApplyEncryptionSettings(workbook);
		return workbook;
	}

	internal Workbook OpenWithPassword(string password, CacheEvents cacheEvents, bool option)
	{
		LoadStructures();
		// Without the package entry the file is handled as a binary workbook, as in
		// CreateWorkbook, but with the caller's password.
		DirectoryEntry packageEntry = Directory.FindEntry(ResourceStrings.DecodeString("", 60347));
		if (packageEntry == null)
		{
			writer = CreateStorage();
			Workbook workbook = writer.AddSheet(password, cacheEvents);
			ApplyEncryptionSettings(workbook);
			return workbook;
		}
		Workbook result;
		using (OpenXmlPackage package = new OpenXmlPackage(cacheEvents))
		{
			// The default label is tried first, so a package encrypted without a user password
			// opens without one. An InvalidPasswordException from that attempt leads to a second
			// decryption with the caller's password, and a failure there propagates.
			try
			{
				package.Load(DecryptStream(packageEntry, CryptoHelper2.DefaultLabel), option);
				package.Context.Owner = cacheEvents;
				package.Workbook.Password = CryptoHelper2.DefaultLabel;
			}
			catch (Bytescout.Spreadsheet.InvalidPasswordException)
			{
				package.Load(DecryptStream(packageEntry, password), option);
				package.Context.Owner = cacheEvents;
				package.Workbook.Password = password;
			}
			// The workbook is taken out before the using block disposes the package.
			result = package.Workbook;
		}
		return result;
	}

	internal void Write(Workbook workbook)
	{
		WriteWorkbook(BaseStream, workbook);
	}

	internal void WriteWorkbook(Stream stream, Workbook workbook)
	{
		if (writer == null)
		{
			writer = new BiffWorkbookWriter();
		}
		// When this entry is present, the loaded directory is replaced by an empty table, and
		// setting KeepOpen sends control down the rebuild path below.
		if (Directory != null && Directory.FindEntry(ResourceStrings.DecodeString("", 62582)) != null)
		{
			KeepOpen = true;
			Directory = new DirectoryTable();
		}
		if (KeepOpen)
		{
			writer.WriteWorkbook(workbook);
			if (Directory == null)
			{
				Directory = new DirectoryTable();
			}
			int i;
			// The assignment inside the condition keeps the index for the flag updates. The
			// workbook stream is added only when no entry of that name exists.
			if ((i = Directory.Entries.IndexOfName(ResourceStrings.DecodeString("", 58849))) < 0)
			{
				i = Directory.AddEntry(writer, ResourceStrings.DecodeString("", 58849), DirectoryEntryType.Stream);
				Directory.Entries[i].ColorFlag = ColorKind.Black;
			}
			// With a nonempty password under CryptoApi, only the protected container stream is
			// added. Otherwise the summary and version streams are added.
			if (workbook.Password != null && workbook.Password != "" && workbook.CalculationMode == Rule.CryptoApi)
			{
				SectorChainStream containerStream = new SectorChainStream();
				containerStream.WriteBytes(ProtectedContainer.BuildContainer(workbook));
				if ((i = Directory.Entries.IndexOfName(ResourceStrings.DecodeString("", 58571))) < 0)
				{
					i = Directory.AddEntry(containerStream, ResourceStrings.DecodeString("", 58571), DirectoryEntryType.Stream);
					Directory.Entries[i].ColorFlag = ColorKind.Black;
					Directory.Entries[i].LeftSiblingId = 1u;
				}
			}
			else
			{
				if ((i = Directory.Entries.IndexOfName(ResourceStrings.DecodeString("", 63600))) < 0)
				{
					i = Directory.AddEntry(new SummaryInformationCodec(workbook.DocumentProperties), ResourceStrings.DecodeString("", 63600), DirectoryEntryType.Stream);
					Directory.Entries[i].ColorFlag = ColorKind.Black;
					Directory.Entries[i].LeftSiblingId = 1u;
					Directory.Entries[i].RightSiblingId = 3u;
				}
				if ((i = Directory.Entries.IndexOfName(ResourceStrings.DecodeString("", 60473))) < 0)
				{
					i = Directory.AddEntry(new VersionResource(workbook.SharedStrings), ResourceStrings.DecodeString("", 60473), DirectoryEntryType.Stream);
					Directory.Entries[i].ColorFlag = ColorKind.Black;
				}
			}
			// The fixed ids 1, 2 and 3 refer to positions in Directory.Entries, so the links
			// depend on the order in which entries were added above.
			Directory.RootEntry.ChildId = 2u;
			Save(stream);
		}
		else
		{
			// This path edits the loaded directory in place. The new workbook bytes replace the
			// data of the found workbook entry, and SaveAs writes the file.
			writer.WriteWorkbook(workbook);
			FindWorkbookEntry().WriteStreamData(writer.OutputBuffer.ToBytes());
			// The default label counts as no password here, so a file opened with it gets plain
			// property streams again.
			if (workbook.Password != null && workbook.Password != "" && workbook.Password != CryptoHelper2.DefaultLabel && workbook.CalculationMode == Rule.CryptoApi)
			{
				DirectoryEntry entry;
				if ((entry = Directory.FindEntry(ResourceStrings.DecodeString("", 58571))) != null)
				{
					entry.streamData = new ProtectedContainer(workbook);
				}
				else if ((entry = Directory.PrimaryNamedEntry) != null)
				{
					// The primary named entry is reused by renaming it to the container name. The
					// secondary entry then gets a version resource that carries only the code
					// page.
					entry.streamData = new ProtectedContainer(workbook);
					entry.Name = ResourceStrings.DecodeString("", 58571);
					if (Directory.SecondaryNamedEntry != null)
					{
						VersionInfo versionInfo = new VersionInfo();
						versionInfo.CodePage = workbook.SharedStrings.CodePage;
						Directory.SecondaryNamedEntry.streamData = new VersionResource(versionInfo);
					}
				}
				else
				{
					SectorChainStream containerStream = new SectorChainStream();
					containerStream.WriteBytes(ProtectedContainer.BuildContainer(workbook));
					int i = Directory.AddEntry(containerStream, ResourceStrings.DecodeString("", 58571), DirectoryEntryType.Stream);
					Directory.Entries[i].ColorFlag = ColorKind.Black;
					// The new entry is linked by walking left siblings from the root's child until
					// one has none (uint.MaxValue). For example, if child 2 has left sibling 5 and
					// entry 5 has none, the new index goes into entry 5's LeftSiblingId.
					uint id = Directory.RootEntry.ChildId;
					while (Directory.Entries[(int)id].LeftSiblingId != uint.MaxValue)
					{
						id = Directory.Entries[(int)id].LeftSiblingId;
					}
					Directory.Entries[(int)id].LeftSiblingId = (uint)i;
				}
			}
			else
			{
				DirectoryEntry entry;
				if ((entry = Directory.PrimaryNamedEntry) != null)
				{
					entry.streamData = new SummaryInformationCodec(workbook.DocumentProperties);
				}
				else
				{
					int i = Directory.AddEntry(new SummaryInformationCodec(workbook.DocumentProperties), ResourceStrings.DecodeString("", 63600), DirectoryEntryType.Stream);
					Directory.Entries[i].ColorFlag = ColorKind.Black;
					uint id = Directory.RootEntry.ChildId;
					while (Directory.Entries[(int)id].LeftSiblingId != uint.MaxValue)
					{
						id = Directory.Entries[(int)id].LeftSiblingId;
					}
					Directory.Entries[(int)id].LeftSiblingId = (uint)i;
				}
				DirectoryEntry stringsEntry;
				if ((stringsEntry = Directory.SecondaryNamedEntry) != null)
				{
					stringsEntry.streamData = new VersionResource(workbook.SharedStrings);
				}
				else
				{
					int i = Directory.AddEntry(new VersionResource(workbook.SharedStrings), ResourceStrings.DecodeString("", 60473), DirectoryEntryType.Stream);
					Directory.Entries[i].ColorFlag = ColorKind.Black;
					uint id = Directory.RootEntry.ChildId;
					while (Directory.Entries[(int)id].LeftSiblingId != uint.MaxValue)
					{
						id = Directory.Entries[(int)id].LeftSiblingId;
					}
					Directory.Entries[(int)id].LeftSiblingId = (uint)i;
				}
			}
			SaveAs(stream);
		}
		// This check runs after the file has been written. With ThrowOnDataLoss set, a sheet with
		// 70000 rows, or with more than 256 columns, raises the exception.
		for (int j = 0; j < workbook.Sheets.Count; j++)
		{
			if (workbook.Cache.Info.ThrowOnDataLoss && (workbook.Sheets[j].RowCount > 65536 || workbook.Sheets[j].ColumnCount > 256))
			{
				throw new Bytescout.Spreadsheet.SpreadsheetProtectionXLSSheetLimitationsException(string.Format(StringTable.SheetLimitsExceeded, 65536u, 256u));
			}
		}
	}

	/// <summary>
	/// Streams below the mini-stream cutoff are read through ResultStream with MiniFat and the mini
	/// sector size, and larger ones through BaseStream with the FAT. Every stream read in this
	/// class makes the same choice.
	/// </summary>
	internal BiffWorkbookWriter CreateStorage()
	{
		workbookEntry = FindWorkbookEntry();
		if (workbookEntry.StreamSize >= Header.MiniStreamCutoff)
		{
			return new BiffWorkbookWriter(BaseStream, Fat, Header.SectorSize, workbookEntry.StartSector);
		}
		return new BiffWorkbookWriter(ResultStream, MiniFat, Header.MiniSectorSize, workbookEntry.StartSector);
	}

	/// <summary>
	/// If the first named entry exists, the summary is read from it and the version resource from
	/// the second entry. Otherwise the protected container is decrypted with the workbook's
	/// password, key size and raw data, and each non-null part replaces the workbook's value.
	/// </summary>
	internal void ApplyEncryptionSettings(Workbook workbook)
	{
		DirectoryEntry entry = Directory.FindEntry(ResourceStrings.DecodeString("", 60236));
		if (entry != null)
		{
			SummaryInformationCodec summaryCodec;
			if (entry.StreamSize >= Header.MiniStreamCutoff)
			{
				summaryCodec = new SummaryInformationCodec(BaseStream, Fat, Header.SectorSize, entry.StartSector);
			}
			else
			{
				summaryCodec = new SummaryInformationCodec(ResultStream, MiniFat, Header.MiniSectorSize, entry.StartSector);
			}
			workbook.DocumentProperties = summaryCodec.DeserializeSummary();
			entry = Directory.FindEntry(ResourceStrings.DecodeString("", 62734));
			if (entry != null)
			{
				VersionResource versionResource;
				if (entry.StreamSize < Header.MiniStreamCutoff)
				{
					versionResource = new VersionResource(ResultStream, MiniFat, Header.MiniSectorSize, entry.StartSector);
				}
				else
				{
					versionResource = new VersionResource(BaseStream, Fat, Header.SectorSize, entry.StartSector);
				}
				workbook.SharedStrings = versionResource.Parse();
			}
		}
		else
		{
			entry = Directory.FindEntry(ResourceStrings.DecodeString("", 63514));
			// With no container entry, or no RawData to decrypt against, the workbook's properties
			// stay unchanged.
			if (entry == null || workbook.RawData == null)
			{
				return;
			}
			ProtectedContainer container;
			if (entry.StreamSize >= Header.MiniStreamCutoff)
			{
				container = new ProtectedContainer(BaseStream, Fat, Header.SectorSize, entry.StartSector);
			}
			else
			{
				container = new ProtectedContainer(ResultStream, MiniFat, Header.MiniSectorSize, entry.StartSector);
			}
			container.ReadSections(workbook.Password, workbook.EncryptionKeySize, workbook.RawData);
			if (container.Manifest != null)
			{
				workbook.DocumentProperties = container.Manifest;
			}
			if (container.VersionInfo != null)
			{
				workbook.SharedStrings = container.VersionInfo;
			}
			if (container.Sections != null)
			{
				workbook.Sections = container.Sections;
			}
			if (container.SectionBytes != null)
			{
				workbook.Thumbnails = container.SectionBytes;
			}
		}
	}

	/// <summary>
	/// Throws SpreadsheetProtectionException when the info entry is missing. Otherwise it reads
	/// both streams by size class and returns the decrypted bytes in a MemoryStream positioned at
	/// 0.
	/// </summary>
	internal Stream DecryptStream(DirectoryEntry packageEntry, string password)
	{
		DirectoryEntry infoEntry = Directory.FindEntry(ResourceStrings.DecodeString("", 58016));
		if (infoEntry != null)
		{
			if (infoEntry.StreamSize < Header.MiniStreamCutoff)
			{
				encryptionInfoStream = new EncryptedContainer(ResultStream, MiniFat, Header.MiniSectorSize, infoEntry.StartSector, infoEntry.StreamSize);
			}
			else
			{
				encryptionInfoStream = new EncryptedContainer(BaseStream, Fat, Header.SectorSize, infoEntry.StartSector, infoEntry.StreamSize);
			}
			SignatureBlock signature = ((packageEntry.StreamSize >= Header.MiniStreamCutoff) ? new SignatureBlock(BaseStream, Fat, Header.SectorSize, packageEntry.StartSector) : new SignatureBlock(ResultStream, MiniFat, Header.MiniSectorSize, packageEntry.StartSector));
			return new MemoryStream(PasswordCrypto.DecryptPackage(password, encryptionInfoStream, signature));
		}
		throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(ResourceStrings.DecodeString("", 60587));
	}

	/// <summary>
	/// Two names are looked up in turn. If both are missing, a third entry's presence selects
	/// SpreadsheetException over FileNotFoundException. A found entry that is not a stream throws
	/// FormatException.
	/// </summary>
	internal DirectoryEntry FindWorkbookEntry()
	{
		DirectoryEntry entry = Directory.FindEntry(ResourceStrings.DecodeString("", 57574));
		if (entry == null)
		{
			entry = Directory.FindEntry(ResourceStrings.DecodeString("", 63275));
		}
		if (entry == null)
		{
			if (Directory.FindEntry(ResourceStrings.DecodeString("", 59612)) != null)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 60023));
			}
			throw new FileNotFoundException(ResourceStrings.DecodeString("", 62350));
		}
		if (entry.ObjectType == DirectoryEntryType.Stream)
		{
			return entry;
		}
		throw new FormatException(ResourceStrings.DecodeString("", 59990));
	}
}
