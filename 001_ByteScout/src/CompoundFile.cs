/*
 * Reads and writes a sector-based compound file. LoadStructures parses the header, the FAT, the
 * optional mini table and the directory from BaseStream, and copies the root entry's chain into
 * memory as ResultStream. Save and SaveAs rebuild the file from the entries' streamData: first a
 * blank 512-byte header, then the stream sectors and the directory (WriteStreams), then the FAT
 * and any DIFAT sectors (WriteFat), and last the real header. SaveAs first loads every stream that
 * was never read, using the old header and tables. Outputs that cannot seek or write are built in
 * a MemoryStream and copied out.
 */
using System;
using System.IO;

internal class CompoundFile {
    internal Stream BaseStream;
    /// <summary>
    /// In-memory copy of the root entry's chain, from which SaveAs reads small streams through
    /// MiniFat; stays null when the root has no start sector or no data.
    /// </summary>
    internal Stream ResultStream;
    internal SectorTable Fat;
    internal MemorySectorTable MiniFat;
    internal FileHeader Header;
    internal DirectoryTable Directory;
    protected bool KeepOpen;
    internal CompoundFile(Stream stream, bool keepOpen) {
        BaseStream = stream;
        KeepOpen = keepOpen;
    }

    /// <summary>
    /// Must run before any save. The order matters: the tables need the header's sector size and
    /// start sectors, and the directory chain is followed through Fat.
    /// </summary>
    protected void LoadStructures() {
        // Holds BaseStream for the whole sequence, so other code that locks the same stream cannot
        // interleave its reads.
        lock (BaseStream) {
            Header = new FileHeader(BaseStream);
            Fat = new SectorTable(BaseStream, Header);
            uint num = Header.MiniFatStartSector;
            // uint.MaxValue - 1 is the value this code writes after the last sector of a chain;
            // finding it here means there is no mini table, and MiniFat stays null.
            if (num != uint.MaxValue - 1) {
                MiniFat = new MemorySectorTable(new SectorChainStream(BaseStream, Fat, Header.SectorSize, Header.MiniFatStartSector));
            }

            Directory = new DirectoryTable(BaseStream, Fat, Header.SectorSize, Header.DirectoryStartSector);
            uint num2 = Directory.RootEntry.StartSector;
            // A root start of uint.MaxValue or a size of zero means there is nothing to read, and
            // ResultStream stays null.
            if (num2 != uint.MaxValue && Directory.RootEntry.StreamSize > 0) {
                DirectoryEntry rootEntry = Directory.RootEntry;
                ResultStream = new MemoryStream(new SectorChainStream(BaseStream, Fat, Header.SectorSize, rootEntry.StartSector).ReadChain());
            }
        }
    }

    /// <summary>
    /// Uses only the streamData already attached to entries; WriteStreams skips large entries whose
    /// streamData is null, so SaveAs is the path that also carries over streams never read from the
    /// loaded file.
    /// </summary>
    internal void Save(Stream output) {
        Stream stream;
        // The header placeholder and the rewrite at offset 0 need seeking, so an output that
        // cannot seek or write is built in memory first.
        if (!output.CanSeek || !output.CanWrite) {
            stream = new MemoryStream();
        } else {
            stream = output;
        }

        // Old content is dropped so no stale bytes remain past the end of the new file.
        if (stream.Length > 0) {
            stream.SetLength(0L);
            stream.Flush();
        }

        // Reserves the header, whose fields are known only after all sectors are written; sector 0
        // starts at offset 512.
        stream.Write(new byte[512], 0, 512);
        // A fresh header resets the sizes to 512-byte sectors, 64-byte mini sectors and a
        // 4096-byte cutoff; WriteStreams and WriteFat fill in the rest.
        Header = new FileHeader();
        Directory.AllocateSectors(ref MiniFat, Header.MiniStreamCutoff, (ushort)Header.MiniSectorSize);
        WriteStreams(stream);
        WriteFat(stream);
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Write(Header.GetHeaderBytes(), 0, 512);
        stream.Flush();
        if (output.CanSeek && output.CanWrite) {
            return;
        }

        stream.Seek(0L, SeekOrigin.Begin);
        // Copies the built file byte by byte, from the start of the memory buffer to the output.
        for (long num = 0L; num < stream.Length; num++) {
            output.WriteByte((byte)stream.ReadByte());
        }
    }

    public void SaveAs(Stream output) {
        Stream stream;
        if (!output.CanSeek || !output.CanWrite) {
            stream = new MemoryStream();
        } else {
            stream = output;
        }

        if (stream.Length > 0) {
            stream.SetLength(0L);
            stream.Flush();
        }

        stream.Write(new byte[512], 0, 512);
        // Index 0, the root, is skipped. This pass must run before Header is replaced below,
        // because it reads the loaded header's cutoff and sector sizes, and before WriteStreams
        // overwrites each StartSector.
        for (int i = 1; i < Directory.Entries.Count; i++) {
            if (Directory.Entries[i].ObjectType == DirectoryEntryType.Stream && Directory.Entries[i].streamData == null) {
                // Streams under the cutoff sit in the in-memory mini stream, chained through
                // MiniFat in mini sectors; larger ones are chained through Fat in BaseStream.
                if (Directory.Entries[i].StreamSize < Header.MiniStreamCutoff) {
                    Directory.Entries[i].streamData = new SectorChainStream(ResultStream, MiniFat, Header.MiniSectorSize, Directory.Entries[i].StartSector);
                    byte[] chainData = Directory.Entries[i].streamData.GetData();
                    // The chain data is trimmed to StreamSize; a chain shorter than the declared
                    // size throws rather than reading past its end.
                    if (Directory.Entries[i].StreamSize > chainData.Length) {
                        throw new FormatException("Stream size exceeds the sector chain length.");
                    }

                    byte[] array = new byte[Directory.Entries[i].StreamSize];
                    Array.Copy(chainData, array, Directory.Entries[i].StreamSize);
                    Directory.Entries[i].streamData.SetData(array);
                } else {
                    Directory.Entries[i].streamData = new SectorChainStream(BaseStream, Fat, Header.SectorSize, Directory.Entries[i].StartSector);
                    byte[] chainData2 = Directory.Entries[i].streamData.GetData();
                    if (Directory.Entries[i].StreamSize > chainData2.Length) {
                        throw new FormatException("Stream size exceeds the sector chain length.");
                    }

                    byte[] array2 = new byte[Directory.Entries[i].StreamSize];
                    Array.Copy(chainData2, array2, Directory.Entries[i].StreamSize);
                    Directory.Entries[i].streamData.SetData(array2);
                }
            }
        }

        Header = new FileHeader();
        Directory.AllocateSectors(ref MiniFat, Header.MiniStreamCutoff, (ushort)Header.MiniSectorSize);
        WriteStreams(stream);
        WriteFat(stream);
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Write(Header.GetHeaderBytes(), 0, 512);
        if (output.CanSeek && output.CanWrite) {
            return;
        }

        // Unlike Save, nothing is copied when the output cannot be written.
        if (output.CanWrite) {
            stream.Seek(0L, SeekOrigin.Begin);
            stream.CopyTo(output);
        }
    }

    /// <summary>
    /// Lays out sectors one after another: the root's data and the mini table first, then each
    /// stream at or above the cutoff, then the directory. Each sector written gets one FAT entry,
    /// appended in the same order.
    /// </summary>
    private void WriteStreams(Stream stream) {
        // Index of the next free sector; sector 0 is the one right after the header.
        int num = 0;
        if (Fat != null) {
            Fat.Flush();
        } else {
            Fat = new SectorTable();
        }

        // Without root data, neither it nor MiniFat is written, and the header keeps the
        // end-marker start that the fresh FileHeader set for the mini table.
        if (Directory.Entries[0].streamData != null && Directory.Entries[0].streamData.Length > 0) {
            int num2 = Directory.Entries[0].streamData.Length;
            stream.Write(Directory.Entries[0].streamData.GetData(), 0, num2);
            // Pads with zeros to a whole sector; for example, 1300 bytes in 512-byte sectors gets
            // 276 used and 236 padding bytes.
            if (num2 % Header.SectorSize != 0) {
                for (int i = 0; i < Header.SectorSize - num2 % Header.SectorSize; i++) {
                    stream.WriteByte(0);
                }
            }

            Directory.Entries[0].StartSector = (uint)num;
            Directory.Entries[0].StreamSize = (uint)num2;
            // Each of the first n-1 sectors points to the next one, and the last gets
            // uint.MaxValue - 1. For 1300 bytes from sector 0, n is 3, the entries are 1, 2 and
            // the end marker, and num becomes 3.
            int num3 = MathUtil.CeilingDivide(num2, (int)Header.SectorSize);
            for (int j = 0; j < num3 - 1; j++) {
                Fat.Append((uint)(num + j + 1));
            }

            Fat.Append(uint.MaxValue - 1);
            num += num3;
            // The mini table takes 4 bytes per entry, so 200 entries make 800 bytes and need two
            // 512-byte sectors.
            num2 = MiniFat.GetLength() * 4;
            stream.Write(MiniFat.ToBytes(), 0, num2);
            if (num2 % Header.SectorSize != 0) {
                for (int k = 0; k < Header.SectorSize - num2 % Header.SectorSize; k++) {
                    stream.WriteByte(0);
                }
            }

            num3 = MathUtil.CeilingDivide(num2, (int)Header.SectorSize);
            Header.MiniFatStartSector = (uint)num;
            Header.MiniFatSectorCount = (uint)num3;
            for (int l = 0; l < num3 - 1; l++) {
                Fat.Append((uint)(num + l + 1));
            }

            Fat.Append(uint.MaxValue - 1);
            num += num3;
        }

        for (int m = 1; m < Directory.Entries.Count; m++) {
            // Only streams of cutoff size or more get sectors of their own here.
            if (Directory.Entries[m].ObjectType == DirectoryEntryType.Stream && Directory.Entries[m].streamData != null && Directory.Entries[m].streamData.Length >= Header.MiniStreamCutoff) {
                int num4 = Directory.Entries[m].streamData.Length;
                stream.Write(Directory.Entries[m].streamData.GetData(), 0, num4);
                if (num4 % Header.SectorSize != 0) {
                    for (int n = 0; n < Header.SectorSize - num4 % Header.SectorSize; n++) {
                        stream.WriteByte(0);
                    }
                }

                Directory.Entries[m].StartSector = (uint)num;
                Directory.Entries[m].StreamSize = (uint)num4;
                int num5 = MathUtil.CeilingDivide(num4, (int)Header.SectorSize);
                for (int o = 0; o < num5 - 1; o++) {
                    Fat.Append((uint)(num + o + 1));
                }

                Fat.Append(uint.MaxValue - 1);
                num += num5;
            }
        }

        int num6 = 0;
        for (int p = 0; p < Directory.Entries.Count; p++) {
            // Each entry is 128 bytes, so four fill a sector; six entries make 768 bytes and get
            // 256 zeros, filling two sectors.
            stream.Write(Directory.Entries[p].ToBytes(), 0, 128);
            num6 += 128;
        }

        if (num6 % Header.SectorSize != 0) {
            for (int q = 0; q < Header.SectorSize - num6 % Header.SectorSize; q++) {
                stream.WriteByte(0);
            }
        }

        int num7 = MathUtil.CeilingDivide(num6, (int)Header.SectorSize);
        for (int num8 = 0; num8 < num7 - 1; num8++) {
            Fat.Append((uint)(num + num8 + 1));
        }

        Fat.Append(uint.MaxValue - 1);
        Header.DirectoryStartSector = (uint)num;
    }

    /// <summary>
    /// Appends the FAT after all other sectors. The FAT's own sectors need FAT entries too, so the
    /// sector count is grown until the table covers itself. DIFAT sectors are added once more than
    /// the header's 109 slots are needed.
    /// </summary>
    private void WriteFat(Stream stream) {
        // Index of the next sector, with the header taking the first 512 bytes: a 2048-byte stream
        // gives 4 - 1 = 3.
        int num = (int)(stream.Length / Header.SectorSize - 1L);
        // 128 entries fit one sector. If the entries for the FAT sectors themselves overflow the
        // room left in the last sector, more sectors are counted. With 256 entries, 2 sectors
        // leave no room, so a third is added and the 259 entries fit 3. With 200 entries, 2
        // sectors leave 56 free slots and the count stays 2.
        int num2 = MathUtil.CeilingDivide(Fat.GetLength(), 128);
        if (num2 > 128 - Fat.GetLength() % 128) {
            num2 += MathUtil.CeilingDivide(num2 - 128 + Fat.GetLength() % 128, 128);
        } else if (Fat.GetLength() % 128 == 0) {
            num2 += MathUtil.CeilingDivide(num2, 128);
        }

        for (int i = 0; i < num2; i++) {
            // uint.MaxValue - 2 marks the slots of the sectors that will hold the FAT, right after
            // the data.
            Fat.Overwrite(num + i, uint.MaxValue - 2);
        }

        // Past 109 FAT sectors, each DIFAT sector lists 127 more plus a link to the next; 300 FAT
        // sectors need ceil(191 / 127) = 2 DIFAT sectors.
        if (num2 > 109) {
            int num3 = MathUtil.CeilingDivide(num2 - 109, 127);
            // DIFAT entries also need FAT slots. If they do not fit the free slots of the last FAT
            // sector, more FAT sectors are marked ahead of the DIFAT sectors.
            if (num3 > Fat.GetLength() % 128) {
                int num4 = MathUtil.CeilingDivide(num3 - Fat.GetLength() % 128, 128);
                for (int j = 0; j < num4; j++) {
                    Fat.Overwrite(num + num2 + j, uint.MaxValue - 2);
                }

                num2 += num4;
            }

            for (int k = 0; k < num3; k++) {
                // uint.MaxValue - 3 marks the DIFAT sectors, placed right after the FAT sectors.
                Fat.Overwrite(num + num2 + k, uint.MaxValue - 3);
            }

            num2 = MathUtil.CeilingDivide(Fat.GetLength(), 128);
            byte[] array = Fat.ToBytes();
            stream.Write(array, 0, array.Length);
            for (int l = 0; l < 109; l++) {
                Header.SetDifatEntry(l, (uint)(num + l));
            }

            // Pads with 0xFF bytes, so unused slots read as uint.MaxValue.
            if (array.Length % Header.SectorSize != 0) {
                for (int m = 0; m < Header.SectorSize - array.Length % Header.SectorSize; m++) {
                    stream.WriteByte(byte.MaxValue);
                }
            }

            int num5 = (int)(stream.Length / Header.SectorSize - 1L);
            int num6 = 0;
            int num7 = 1;
            for (int n = 109; n < num2; n++) {
                // After every 127 FAT sector numbers, the next 4 bytes link to the following DIFAT
                // sector.
                if (num6 == 127) {
                    stream.Write(BitConverter.GetBytes((uint)(num5 + num7)), 0, 4);
                    num7++;
                    num6 = 0;
                }

                stream.Write(BitConverter.GetBytes((uint)(num + n)), 0, 4);
                num6++;
            }

            long length = stream.Length;
            // 0xFF padding makes the unused slots of the last DIFAT sector, and its link, read as
            // uint.MaxValue.
            if (length % Header.SectorSize != 0) {
                for (int o = 0; o < Header.SectorSize - length % Header.SectorSize; o++) {
                    stream.WriteByte(byte.MaxValue);
                }
            }

            Header.DifatStartSector = (uint)num5;
            Header.DifatSectorCount = (uint)num3;
        } else {
            // With 109 or fewer FAT sectors, all are listed in the header and no DIFAT sector is
            // written.
            byte[] array2 = Fat.ToBytes();
            stream.Write(array2, 0, array2.Length);
            for (int p = 0; p < num2; p++) {
                Header.SetDifatEntry(p, (uint)(num + p));
            }

            if (array2.Length % Header.SectorSize != 0) {
                for (int q = 0; q < Header.SectorSize - array2.Length % Header.SectorSize; q++) {
                    stream.WriteByte(byte.MaxValue);
                }
            }
        }

        Header.FatSectorCount = (uint)num2;
    }
}
