/*
 * Writes one worksheet as a sequence of BIFF8-style little-endian records, each a two-byte type, a
 * two-byte length and a body, handed to the inherited AppendBytes and SendBuffer calls. All the
 * work happens in the constructor, which takes one of two paths. When source bytes and a non-empty
 * record map (CellStyles, entries of record type Code and byte offset Value) are given, it copies
 * unchanged slices of source and regenerates only the records the model controls. Otherwise it
 * writes every record from the model in a fixed order. Rows go out in blocks of 32, each closed by
 * a type-215 record whose buffer position is kept in BlockOffsets, so WriteIndexRecord has to run
 * after WriteBlockRows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;

internal class SheetRecordWriter : PacketBuilder {
	/// <summary>
	/// Offset added to every position in BlockOffsets when WriteIndexRecord turns them into index
	/// entries. The constructor sets it once.
	/// </summary>
	internal uint BaseOffset;
	/// <summary>
	/// Buffer positions of the type-215 records written by WriteCellOffsets, one per 32-row block,
	/// in block order. WriteIndexRecord reads them, so it must be called after WriteBlockRows.
	/// </summary>
	protected IndexList BlockOffsets;
	protected Worksheet SourceSheet;
	/// <summary>
	/// Taken from writer.Blocks. WriteSstCell uses a cell's stored string index only when this list
	/// is non-null and non-empty; otherwise it writes the text inline.
	/// </summary>
	protected UniqueItemList2 Styles;
	protected TextMeasurer Formats;
	/// <summary>
	/// Taken from writer.Images. It builds the byte sections of the type-236 groups in
	/// WriteArrayFormulas and WriteSharedFormulas, and both are skipped when it is null.
	/// </summary>
	protected PictureRecordWriter SharedStrings;
	/// <summary>
	/// Last row to write, clamped to 65535 because row numbers go into 16-bit fields.
	/// WriteDimensions, WriteBlockRows and WriteCellBlock all stop at it.
	/// </summary>
	private int maxRow;

	/// <summary>
	/// Copies one whole record from source: the first map entry at or after startIndex with the
	/// given type, up to the offset of the next entry. Nothing is written when no entry matches. A
	/// match must not be the last map entry, since the entry after it supplies the end offset.
	/// </summary>
	private void CopySourceRecord(ushort recordType, int startIndex, Worksheet sheet, byte[] source) {
		int found = -1;

		for (int index = startIndex; index < sheet.CellStyles.Count; ++index) {
			if (sheet.CellStyles[index].Code == recordType) {
				found = index;
				break;
			}
		}

		if (found <= -1) {
			return;
		}

		// The length is the gap to the next map entry, so header and body are copied together.
		// Example: offsets 4000 and 4022 give a 22-byte copy.
		byte[] record = new byte[sheet.CellStyles[found + 1].Value - sheet.CellStyles[found].Value];
		Array.Copy(source, sheet.CellStyles[found].Value, record, 0, record.Length);
		AppendBytes(record);
	}

	/// <summary>
	/// In the copy path, the regenerated records are written between copied source ranges rather
	/// than at the end, so that each keeps its place in the record order.
	/// </summary>
	public SheetRecordWriter(Worksheet sheet, uint baseOffset, byte[] source, BiffWorkbookWriter writer) {
		BlockOffsets = new IndexList();
		SourceSheet = sheet;
		BaseOffset = baseOffset;
		Styles = writer.Blocks;
		Formats = writer.Resolver;
		SharedStrings = writer.Images;
		maxRow = sheet.LastRow > 65535? 65535 : sheet.LastRow;

		// Copy path: CellStyles lists the source records in file order, and every copy below is a
		// slice of source between two of their offsets.
		if (source != null && sheet.CellStyles.Count > 0) {
			// Pre-sizes the buffer to 1.3 times the difference of the two sheet fields, to limit
			// regrowth while ranges and records are appended.
			buffer.Capacity = (Int32)((sheet.ColumnOffset - sheet.SourceId) * 1.3);

			Int32 start = 0;
			Int32 end;
			Int32 index = 0;
			byte[] chunk;

			// A substream whose first record does not parse as the worksheet category is copied
			// verbatim up to and including its type-10 record, and the constructor returns. The 4
			// added bytes cover that header-only record.
			if ((BiffRecord.Create(source, (UInt32)sheet.CellStyles[0].Value) as StyleRecord).Category != ChartFlags.Worksheet) {
				start = sheet.CellStyles[0].Value;

				// This scan has no bounds check, so the map must contain a type-10 entry.
				for (; sheet.CellStyles[index].Code != 10; index++) ;

				end = sheet.CellStyles[index].Value + 4;
				chunk = new byte[end - start];
				Array.Copy(source, start, chunk, 0, chunk.Length);
				buffer.AddRange(chunk);
				return;
			} else {
				// Scans forward to the first record the writer regenerates or must write new
				// records in front of, such as types 20, 21, 26, 27, 38 to 41, 85, 125, 144 or
				// 512. Everything between the start point and that record is copied unchanged.
				for (; sheet.CellStyles[index].Code != 129 && sheet.CellStyles[index].Code != 27 && sheet.CellStyles[index].Code != 26 && sheet.CellStyles[index].Code != 20 && sheet.CellStyles[index].Code != 21 && sheet.CellStyles[index].Code != 131 && sheet.CellStyles[index].Code != 132 && sheet.CellStyles[index].Code != 38 && sheet.CellStyles[index].Code != 39 && sheet.CellStyles[index].Code != 40 && sheet.CellStyles[index].Code != 41 && sheet.CellStyles[index].Code != 161 && sheet.CellStyles[index].Code != 233 && sheet.CellStyles[index].Code != 18 && sheet.CellStyles[index].Code != 85 && sheet.CellStyles[index].Code != 125 && sheet.CellStyles[index].Code != 144 && sheet.CellStyles[index].Code != 512; index++) {
					// A type-523 record marks where copying starts. Copying begins just past it,
					// or past a type-13 record that directly follows it, so the type-13 record
					// written below is not duplicated.
					if (sheet.CellStyles[index].Code == 523) {
						if (sheet.CellStyles[index + 1].Code == 13) {
							start = sheet.CellStyles[index + 2].Value;
						} else {
							start = sheet.CellStyles[index + 1].Value;
						}
					}

					// Type-43 records are patched in place inside source with the ShowHeader
					// option before the range that holds them is copied.
					if (sheet.CellStyles[index].Code == 43) {
						FlagRecord2.SetFlag(source, sheet.CellStyles[index].Value, sheet.PrintOptions.ShowHeader);
					}
				}

				// With no type-523 record, start skips the opening record at entry 0, an optional
				// type-94 record at entry 1 and an optional type-13 record after that. Example:
				// codes 2057, 94, 13, 12 make first 2, and start becomes the offset of the type-12
				// entry.
				if (start == 0) {
					Int32 first = sheet.CellStyles[1].Code == 94? 2 : 1;
					if (sheet.CellStyles[first].Code == 13) {
						start = sheet.CellStyles[first + 1].Value;
					} else {
						start = sheet.CellStyles[first].Value;
					}
				}

				// A new type-13 record carries the workbook's calculation mode ahead of the copied
				// range.
				WriteCalcMode(SourceSheet.Workbook.CalcAutomatic);

				end = sheet.CellStyles[index].Value;
				chunk = new byte[end - start];
				Array.Copy(source, start, chunk, 0, chunk.Length);
				buffer.AddRange(chunk);

				WriteSheetOptions(SourceSheet.PrintOptions);
				WriteStyleRecords();
				WriteCellRecords(SourceSheet.PrintOptions);

				// Brings over the source's type-2204 record, if there is one after index, so that
				// it follows the header and footer records just regenerated.
				CopySourceRecord(2204, index, sheet, source);

				if (sheet.BackgroundImage != null) {
					WriteBackgroundImage(sheet);
				}

				if (sheet.ProtectionState > 0) {
					WriteWindowFlags();
				}

				// Moves index to the next type-85 record if there is one. Otherwise index stays at
				// the record where the first scan stopped.
				for (Int32 scan = index; scan < sheet.CellStyles.Count; scan++) {
					if (sheet.CellStyles[scan].Code == 85) {
						index = scan;
						break;
					}
				}
			}

			// The type-153 record near the end is only needed when characterLimit is not a
			// multiple of 256. Example: 2560 gives 10.0, so type 85 gets 10 and type 153 is
			// skipped. 2340 gives 9.14, so type 85 gets 8 and type 153 later carries 2340. With no
			// type-85 record in source, neither is written here and the flag stays true.
			Boolean writeDefaultRowHeight = true;
			if (sheet.CellStyles[index].Code == 85) {
				Double columnWidth = SourceSheet.characterLimit / 256.0;
				if (columnWidth == Math.Round(columnWidth)) {
					WriteDefaultColumnWidth((UInt16)columnWidth);
					writeDefaultRowHeight = false;
				} else {
					WriteDefaultColumnWidth(8);
					writeDefaultRowHeight = true;
				}
			}

			WriteRowBlocks();

			// The source's type-144 and type-157 records are copied after the regenerated column
			// records, each only if present after index.
			CopySourceRecord(144, index, sheet, source);
			CopySourceRecord(157, index, sheet, source);

			// Skips past the source's type-512 record. Dimensions and all rows and cells are
			// regenerated from the model instead of copied.
			for (; sheet.CellStyles[index].Code != 512; index++) ;
			index++;

			WriteDimensions();
			WriteBlockRows();

			// Leaves index just past the last row or cell record (types such as 215, 253, 513,
			// 515, 6, 545 or 1212) that comes before any type-2057 record, which opens a nested
			// substream. The copy below then starts after the old cell data.
			for (Int32 scan = index; scan < sheet.CellStyles.Count; scan++) {
				if (sheet.CellStyles[scan].Code == 215 || sheet.CellStyles[scan].Code == 517 || sheet.CellStyles[scan].Code == 516 || sheet.CellStyles[scan].Code == 253 || sheet.CellStyles[scan].Code == 214 || sheet.CellStyles[scan].Code == 515 || sheet.CellStyles[scan].Code == 513 || sheet.CellStyles[scan].Code == 190 || sheet.CellStyles[scan].Code == 638 || sheet.CellStyles[scan].Code == 189 || sheet.CellStyles[scan].Code == 6 || sheet.CellStyles[scan].Code == 545 || sheet.CellStyles[scan].Code == 1212) {
					index = scan + 1;
				}

				if (sheet.CellStyles[scan].Code == 2057) {
					break;
				}
			}

			start = sheet.CellStyles[index].Value;

			// The range up to the type-574 record holds what sat between the cell data and the
			// window record in source. It is dropped when the sheet reports changes.
			for (; sheet.CellStyles[index].Code != 574; index++) ;

			end = sheet.CellStyles[index].Value;

			if (!sheet.HasChanges) {
				chunk = new byte[end - start];
				Array.Copy(source, start, chunk, 0, chunk.Length);
				buffer.AddRange(chunk);
			}

			// Drawing groups from Formatting are generated here only when the workbook has no
			// drawing of its own. The from-scratch path writes them without that check.
			if (!sheet.Workbook.HasDrawing && sheet.Formatting != null && sheet.Formatting.Count > 0 && SharedStrings != null) {
				WriteSharedFormulas(sheet);
			}

			WriteWindowTwo(sheet);

			// At most one type-160 record is written: HorizontalScale when Italic is set,
			// VerticalScale otherwise, and none when the chosen scale is 100.
			if (sheet.Layout.Italic && sheet.Layout.HorizontalScale != 100) {
				WriteZoomScale(sheet.Layout.HorizontalScale);
			} else if (!sheet.Layout.Italic && sheet.Layout.VerticalScale != 100) {
				WriteZoomScale(sheet.Layout.VerticalScale);
			}

			// With both StartTicks and EndTicks zero, only the type-29 record from
			// GetFormulaState(0) is written. Otherwise a type-65 record comes first, then states
			// 0, 1 if StartTicks is non-zero, 2 if EndTicks is non-zero, and 3 when both are.
			if (sheet.Layout.StartTicks == 0 && sheet.Layout.EndTicks == 0) {
				WriteTextObject(sheet.Layout.GetFormulaState(0));
			} else {
				WritePane(sheet.Layout);

				WriteTextObject(sheet.Layout.GetFormulaState(0));

				if (sheet.Layout.StartTicks != 0) {
					WriteTextObject(sheet.Layout.GetFormulaState(1));
				}

				if (sheet.Layout.EndTicks != 0) {
					WriteTextObject(sheet.Layout.GetFormulaState(2));
				}

				if (sheet.Layout.EndTicks != 0 && sheet.Layout.StartTicks != 0) {
					WriteTextObject(sheet.Layout.GetFormulaState(3));
				}
			}

			// Steps past the source's type-574 record. The scan then moves index past the last
			// type-160, 65 or 29 record anywhere later in the map, because the loop runs to the
			// end instead of stopping at the first other type.
			index++;
			start = sheet.CellStyles[index].Value;

			for (Int32 scan = index; scan < sheet.CellStyles.Count; scan++) {
				if (sheet.CellStyles[scan].Code == 160 || sheet.CellStyles[scan].Code == 65 || sheet.CellStyles[scan].Code == 29) {
					index = scan + 1;
				}
			}

			end = sheet.CellStyles[index].Value;

			if (writeDefaultRowHeight) {
				WriteDefaultRowHeight();
			}

			// Copies the first group of type-426 records, from the start of the first one up to
			// the offset of the type-427 entry that ends the group. index only moves forward here,
			// never back.
			for (Int32 scan = 0; scan < sheet.CellStyles.Count; scan++) {
				if (sheet.CellStyles[scan].Code == 426) {
					start = sheet.CellStyles[scan].Value;

					Int32 last = scan + 1;
					// The loop keeps going while the entry is not 427, or while a 427 is directly
					// followed by another 426. Back-to-back groups are therefore taken as one
					// range.
					for (; sheet.CellStyles[last].Code != 427 || sheet.CellStyles[last + 1].Code == 426; last++) ;
					end = sheet.CellStyles[last].Value;
					chunk = new byte[end - start];
					Array.Copy(source, start, chunk, 0, chunk.Length);
					buffer.AddRange(chunk);

					if (last <= index) {
						break;
					} else {
						index = last;
						break;
					}
				}
			}

			// Merged ranges are regenerated here. Any source type-153 or type-229 record at index
			// is then stepped over so it is not copied a second time.
			WriteMergedCells();

			if (sheet.CellStyles[index].Code == 153) {
				index++;
			}

			if (sheet.CellStyles[index].Code == 229) {
				index++;
			}

			// Copies records up to the first type-2152 or the type-10 end record. When a 2152 is
			// directly preceded by a 2151, the copy stops before the 2151 so that the pair can be
			// replaced or kept below.
			start = sheet.CellStyles[index].Value;
			for (; sheet.CellStyles[index].Code != 2152 && sheet.CellStyles[index].Code != 10; index++) ;

			if (sheet.CellStyles[index].Code == 2152) {
				if (sheet.CellStyles[index - 1].Code == 2151) {
					end = sheet.CellStyles[index - 1].Value;
				} else {
					end = sheet.CellStyles[index].Value;
				}
			} else {
				end = sheet.CellStyles[index].Value;
			}

			chunk = new byte[end - start];
			Array.Copy(source, start, chunk, 0, chunk.Length);
			buffer.AddRange(chunk);

			// A protected sheet, or one whose permissions are anything other than the two select
			// flags, gets a newly written type-2151 record, followed by the source's run of
			// type-2152 records if there is one. Otherwise a source 2151/2152 group is copied as
			// it was.
			if (sheet.ProtectionState > 0 || sheet.Permissions != (ProtectionFlags.SelectLockedCells | ProtectionFlags.SelectUnlockedCells)) {
				WriteFeatureHeader();

				if (sheet.CellStyles[index].Code == 2152) {
					start = sheet.CellStyles[index].Value;

					for (; sheet.CellStyles[index].Code == 2152; index++) ;
					end = sheet.CellStyles[index].Value;
					chunk = new byte[end - start];
					Array.Copy(source, start, chunk, 0, chunk.Length);
					buffer.AddRange(chunk);
				}
			} else if (sheet.CellStyles[index].Code == 2152 && sheet.CellStyles[index - 1].Code == 2151) {
				start = sheet.CellStyles[index - 1].Value;

				for (; sheet.CellStyles[index].Code == 2152; index++) ;
				end = sheet.CellStyles[index].Value;
				chunk = new byte[end - start];
				Array.Copy(source, start, chunk, 0, chunk.Length);
				buffer.AddRange(chunk);
			}

			// Steps over any remaining 2151/2152 entries, whether they were copied or replaced.
			while (sheet.CellStyles[index].Code == 2151 || sheet.CellStyles[index].Code == 2152) {
				index++;
			}

			// Copies the rest of the substream up to and including the type-10 end record, whose
			// 4-byte header is added to end.
			start = sheet.CellStyles[index].Value;
			for (; sheet.CellStyles[index].Code != 10; index++) ;

			end = sheet.CellStyles[index].Value + 4;
			chunk = new byte[end - start];
			Array.Copy(source, start, chunk, 0, chunk.Length);
			buffer.AddRange(chunk);

			// The index record is built only after every row block exists, because it needs all
			// BlockOffsets entries.
			WriteIndexRecord();

			// When source had a type-94 record as its second entry, a bare type-94 record with
			// length 0 is sent after the index record.
			if (sheet.CellStyles[1].Code == 94) {
				byte[] header = new byte[] {
					94,
					0,
					0,
					0
				};
				SendBuffer(header);
			}

			SendHandshake(ChartFlags.Worksheet);
		} else {
			WriteCalcMode(SourceSheet.Workbook.CalcAutomatic);
			WriteCalcCount();
			WriteRefMode();
			WriteIteration();
			WriteDelta();
			WriteSaveRecalc();
			WritePrintHeadings(SourceSheet.PrintOptions.ShowFooter);
			WritePrintGridlines(SourceSheet.PrintOptions.ShowHeader);
			WriteGridSet();
			WriteGuts();

			WriteSheetInfo();
			WriteSheetOptions(SourceSheet.PrintOptions);
			WriteStyleRecords();
			WriteCellRecords(SourceSheet.PrintOptions);

			if (sheet.BackgroundImage != null) {
				WriteBackgroundImage(sheet);
			}

			if (sheet.ProtectionState > 0) {
				WriteWindowFlags();
			}

			// Integer division truncates here, so a characterLimit of 2340 writes 9. The type-153
			// record written later on this path always carries the exact value.
			WriteDefaultColumnWidth((UInt16)(SourceSheet.characterLimit / 256));

			WriteRowBlocks();
			WriteDimensions();
			WriteBlockRows();

			if (sheet.Formatting != null && sheet.Formatting.Count > 0 && SharedStrings != null) {
				WriteSharedFormulas(sheet);
			}

			// Drawing groups for DataValidation are written only on this path, and only when
			// SharedStrings is available.
			if (sheet.DataValidation != null && sheet.DataValidation.Count > 0 && SharedStrings != null) {

				WriteArrayFormulas(sheet);
			}

			WriteWindowTwo(sheet);

			if (sheet.Layout.Italic && sheet.Layout.HorizontalScale != 100) {
				WriteZoomScale(sheet.Layout.HorizontalScale);
			} else if (!sheet.Layout.Italic && sheet.Layout.VerticalScale != 100) {
				WriteZoomScale(sheet.Layout.VerticalScale);
			}

			if (sheet.Layout.StartTicks == 0 && sheet.Layout.EndTicks == 0) {
				WriteTextObject(sheet.Layout.GetFormulaState(0));
			} else {
				WritePane(sheet.Layout);

				WriteTextObject(sheet.Layout.GetFormulaState(0));

				if (sheet.Layout.StartTicks != 0) {
					WriteTextObject(sheet.Layout.GetFormulaState(1));
				}

				if (sheet.Layout.EndTicks != 0) {
					WriteTextObject(sheet.Layout.GetFormulaState(2));
				}

				if (sheet.Layout.EndTicks != 0 && sheet.Layout.StartTicks != 0) {
					WriteTextObject(sheet.Layout.GetFormulaState(3));
				}
			}

			WriteDefaultRowHeight();
			WriteMergedCells();
			WriteHyperlinks();

			// The bytes from SheetHeaderRecord are followed by one descriptor per Groups entry, in
			// list order.
			if (sheet.Groups != null && sheet.Groups.Count > 0) {
				AppendBytes(SheetHeaderRecord.Create(sheet.Groups));
				for (Int32 item = 0; item < sheet.Groups.Count; item++) {
					AppendBytes(DescriptorRecord.CreateDescriptorBytes(sheet.Groups[item], sheet.Workbook));
				}
			}

			// On this path the type-2151 record depends on ProtectionState alone. The copy path
			// also checks Permissions.
			if (sheet.ProtectionState > 0) {
				WriteFeatureHeader();
			}

			WriteIndexRecord();
			SendHandshake(ChartFlags.Worksheet);
			SendHeartbeat();
		}
	}
	/// <summary>
	/// Type 13 with 1 for automatic calculation and 0 otherwise.
	/// </summary>
	private void WriteCalcMode(Boolean automatic) {
		byte[] record = new byte[6];
		// GetBytes of an int gives four bytes. The two high zero bytes land at offsets 2 and 3 and
		// are overwritten by the length field written next; the same pattern recurs in several
		// writers below.
		byte[] type = BitConverter.GetBytes(13);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		if (automatic) {
			BitConverter.GetBytes((Int16)1).CopyTo(record, 4);
		} else {
			BitConverter.GetBytes((Int16)0).CopyTo(record, 4);
		}
		AppendBytes(record);
	}
	/// <summary>
	/// Type 12 with a fixed value of 100.
	/// </summary>
	private void WriteCalcCount() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(12);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((Int16)100).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 15 with the value 1.
	/// </summary>
	private void WriteRefMode() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(15);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((Int16)1).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 17 with the value 0.
	/// </summary>
	private void WriteIteration() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(17);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 16 whose 8-byte body is the double 0.0.
	/// </summary>
	private void WriteDelta() {
		byte[] record = new byte[12];
		byte[] type = BitConverter.GetBytes(16);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes(0.0).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 95 with the value 1.
	/// </summary>
	private void WriteSaveRecalc() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(95);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// The record bytes come from SwitchRecord. The from-scratch path passes ShowFooter here.
	/// </summary>
	private void WritePrintHeadings(Boolean enabled) {
		byte[] record = SwitchRecord.CreateSwitch(enabled);
		AppendBytes(record);
	}
	/// <summary>
	/// The record bytes come from FlagRecord2. The caller passes ShowHeader, the same option the
	/// copy path patches into type-43 records.
	/// </summary>
	private void WritePrintGridlines(Boolean enabled) {
		byte[] record = FlagRecord2.CreateFlag(enabled);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 130 with the value 1.
	/// </summary>
	private void WriteGridSet() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(130);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 128 with an 8-byte body that stays all zero; offsets 4 to 7 keep their default zeros.
	/// </summary>
	private void WriteGuts() {
		byte[] record = new byte[12];
		byte[] type = BitConverter.GetBytes(128);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 8);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 10);
		AppendBytes(record);
	}
	/// <summary>
	/// The bytes come from FlagRecord3, built from the export options.
	/// </summary>
	private void WriteSheetOptions(ExportOptions options) {
		byte[] record = FlagRecord3.ToRecordBytes(options);
		AppendBytes(record);
	}
	/// <summary>
	/// Writes the Window ranges, then the PageBreaks entries, each only when its list is non-empty.
	/// </summary>
	internal void WriteStyleRecords() {
		if (SourceSheet.Window != null && SourceSheet.Window.Count > 0) {
			AppendBytes(CellRangeList.EncodeRanges(SourceSheet.Window));
		}
		if (SourceSheet.PageBreaks != null && SourceSheet.PageBreaks.Count > 0)
			AppendBytes(MappingTable.SerializeEntries(SourceSheet.PageBreaks));
	}
	/// <summary>
	/// Fixed order: header, footer, the type-131 and type-132 records, the four margin records, the
	/// type-77 data, then OrderRecord's bytes. Both constructor paths call this at the same point,
	/// right after the sheet-option record.
	/// </summary>
	internal void WriteCellRecords(ExportOptions options) {
		WriteHeader(options);
		WriteFooter(options);
		WritePrintOptions(options);
		WriteMargins(options);
		WriteSheetName(options);
		WriteCellTable(options);
	}
	internal void WriteHeader(ExportOptions options) {
		byte[] record = StringRecord2.CreateBytes(options.Header, RecordSubKind.Header);
		AppendBytes(record);
	}
	internal void WriteFooter(ExportOptions options) {
		byte[] record = StringRecord2.CreateBytes(options.Footer, RecordSubKind.Footer);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 131 holds AutoFit and type 132 holds ShowGridlines, each as 1 or 0.
	/// </summary>
	internal void WritePrintOptions(ExportOptions options) {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(131);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		if (options.AutoFit) {
			BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		} else {
			BitConverter.GetBytes((UInt16)0).CopyTo(record, 4);
		}
		AppendBytes(record);

		record = new byte[6];
		BitConverter.GetBytes((UInt16)132).CopyTo(record, 0);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		if (options.ShowGridlines) {
			BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		} else {
			BitConverter.GetBytes((UInt16)0).CopyTo(record, 4);
		}
		AppendBytes(record);
	}
	/// <summary>
	/// Four records of types 38 to 41, each an 8-byte double converted from points by
	/// PointsToInches. The code fills them from MarginLeft, MarginRight, MarginBottom and
	/// MarginTop, in that order.
	/// </summary>
	internal void WriteMargins(ExportOptions options) {
		byte[] record = new byte[12];
		byte[] type = BitConverter.GetBytes(38);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes(SpreadsheetConversions.PointsToInches(options.MarginLeft)).CopyTo(record, 4);
		AppendBytes(record);

		record = new byte[12];
		BitConverter.GetBytes((UInt16)39).CopyTo(record, 0);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes(SpreadsheetConversions.PointsToInches(options.MarginRight)).CopyTo(record, 4);
		AppendBytes(record);

		record = new byte[12];
		BitConverter.GetBytes((UInt16)40).CopyTo(record, 0);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes(SpreadsheetConversions.PointsToInches(options.MarginBottom)).CopyTo(record, 4);
		AppendBytes(record);

		record = new byte[12];
		BitConverter.GetBytes((UInt16)41).CopyTo(record, 0);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes(SpreadsheetConversions.PointsToInches(options.MarginTop)).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Writes LayoutSettings.Data as a type-77 record whose body is two zero bytes followed by the
	/// data. Nothing is written when LayoutSettings is null or Data is empty.
	/// </summary>
	internal void WriteSheetName(ExportOptions options) {
		if (options.LayoutSettings != null) {
			if (options.LayoutSettings.Data.Length > 0) {
				byte[] header = new byte[6];
				BitConverter.GetBytes((UInt16)77).CopyTo(header, 0);
				BitConverter.GetBytes((UInt16)(options.LayoutSettings.Data.Length + 2)).CopyTo(header, 2);
				BitConverter.GetBytes((UInt16)0).CopyTo(header, 4);

				// A body over 8224 bytes is split. The first record carries the 2-byte prefix plus
				// 8222 data bytes, and the rest follows in type-60 records of at most 8224 bytes
				// each. Example: 20000 bytes give 8222, then 8224 from offset 8222, then 3554 from
				// offset 16446.
				if (options.LayoutSettings.Data.Length > 8222) {
					BitConverter.GetBytes((UInt16)8224).CopyTo(header, 2);
					AppendBytes(header);

					// remaining is the count of data bytes not yet written: the length minus the
					// 8222 already sent, written here as length - 8224 + 2.
					Int32 remaining = options.LayoutSettings.Data.Length - 8224 + 2;
					Int32 block = 0;
					byte[] chunk = new byte[8222];
					Array.Copy(options.LayoutSettings.Data, 0, chunk, 0, 8222);
					AppendBytes(chunk);

					byte[] continueHeader = new byte[4];
					BitConverter.GetBytes((UInt16)60).CopyTo(continueHeader, 0);
					while (remaining > 0) {
						if (remaining > 8224) {
							BitConverter.GetBytes((UInt16)8224).CopyTo(continueHeader, 2);
							chunk = new byte[8224];
							Array.Copy(options.LayoutSettings.Data, 8222 + (8224 * block), chunk, 0, 8224);
							remaining -= 8224;
							block++;
						} else {
							BitConverter.GetBytes((UInt16)remaining).CopyTo(continueHeader, 2);
							chunk = new byte[remaining];
							Array.Copy(options.LayoutSettings.Data, 8222 + (8224 * block), chunk, 0, remaining);
							remaining = 0;
						}

						AppendBytes(continueHeader);
						AppendBytes(chunk);
					}

					return;
				}

				// In the short case the length field covers the prefix plus the data, so 100 data
				// bytes give 102.
				BitConverter.GetBytes((UInt16)(options.LayoutSettings.Data.Length + 2)).CopyTo(header, 2);
				AppendBytes(header);
				AppendBytes(options.LayoutSettings.Data);
			}
		}
	}
	internal void WriteCellTable(ExportOptions options) {
		AppendBytes(OrderRecord.Serialize(options));
	}
	/// <summary>
	/// Type 85 with the given width as a 16-bit value.
	/// </summary>
	internal void WriteDefaultColumnWidth(UInt16 width) {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes(85);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes(width).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Builds a chain of type-236 records for the DataValidation entries by prepending to records.
	/// The loop therefore runs from the last entry back to entry 0, and the bytes still come out in
	/// forward order. It needs at least one entry and a non-null SharedStrings.
	/// </summary>
	internal void WriteArrayFormulas(Worksheet sheet) {
		ByteBuffer2 records = new ByteBuffer2();
		UInt16 sheetIndex = sheet.Workbook.Sheets.IndexOfWorksheet(sheet.Name);
		Int32 total = 0;

		// Because InsertRange(0) reverses the call order, each entry from the last down to 1 ends
		// up as: a 236 header with the shape length, the shape, BuildRecord(item + 1), then the
		// chart bytes.
		for (Int32 item = sheet.DataValidation.Count - 1; item > 0; item--) {
			BiffChartWriter chart = new BiffChartWriter(sheet.DataValidation[item]);
			byte[] chartBytes = chart.ToBytes();
			records.InsertRange(0, chartBytes);
			records.InsertRange(0, BinaryRecordBuilder.BuildRecord((UInt16)(item + 1)));
			byte[] shape = SharedStrings.BuildShapeSection(sheet.DataValidation[item], sheetIndex, item);
			total += shape.Length;
			records.InsertRange(0, shape);
			records.InsertRange(0, BitConverter.GetBytes((UInt16)shape.Length));
			records.InsertRange(0, BitConverter.GetBytes((UInt16)236));
		}

		// Entry 0 comes first, and its 236 record also holds the cell section and page record, so
		// its length is firstShape + cells + page. total, passed to BuildPageRecord, sums every
		// shape and the cell section but not the page itself. Example: shapes of 40, 30 and 30
		// bytes with 20 cell bytes give total 120.
		BiffChartWriter firstChart = new BiffChartWriter(sheet.DataValidation[0]);
		records.InsertRange(0, firstChart.ToBytes());
		records.InsertRange(0, BinaryRecordBuilder.BuildRecord(1));
		byte[] firstShape = SharedStrings.BuildShapeSection(sheet.DataValidation[0], sheetIndex, 0);
		Int32 length = firstShape.Length;

		total += firstShape.Length;
		records.InsertRange(0, firstShape);

		byte[] cells = SharedStrings.BuildCellSection(sheetIndex, -1);
		length += cells.Length;
		total += cells.Length;
		records.InsertRange(0, cells);

		byte[] page = SharedStrings.BuildPageRecord(sheetIndex, sheet.DataValidation.Count, total);
		length += page.Length;
		records.InsertRange(0, page);

		records.InsertRange(0, BitConverter.GetBytes((UInt16)length));
		records.InsertRange(0, BitConverter.GetBytes((UInt16)236));

		AppendBytes(records.ToArray());
	}
	/// <summary>
	/// Same prepend scheme as WriteArrayFormulas, applied to Formatting entries. Each entry gets a
	/// 236 header, its object record, then BuildRecordWithFlags. Entry 0's 236 record also holds
	/// the cell section and page record, and at least one Formatting entry is required.
	/// </summary>
	internal void WriteSharedFormulas(Worksheet sheet) {
		ByteBuffer2 records = new ByteBuffer2();

		UInt16 sheetIndex = sheet.Workbook.Sheets.IndexOfWorksheet(sheet.Name);
		Int32 total = 0;

		for (Int32 item = sheet.Formatting.Count - 1; item > 0; item--) {
			byte[] header = BinaryRecordBuilder.BuildRecordWithFlags((UInt16)(item + 1), sheet.Formatting[item]);
			byte[] objectRecord = SharedStrings.BuildObjectRecord(sheet.Formatting[item], sheetIndex, item);
			records.InsertRange(0, header);
			records.InsertRange(0, objectRecord);
			total += objectRecord.Length;
			records.InsertRange(0, BitConverter.GetBytes((UInt16)objectRecord.Length));
			records.InsertRange(0, BitConverter.GetBytes((UInt16)236));
		}

		records.InsertRange(0, BinaryRecordBuilder.BuildRecordWithFlags(1, sheet.Formatting[0]));
		byte[] section = SharedStrings.BuildObjectRecord(sheet.Formatting[0], sheetIndex, 0);
		Int32 length = section.Length;

		total += section.Length;
		records.InsertRange(0, section);

		section = SharedStrings.BuildCellSection(sheetIndex, -1);
		length += section.Length;
		total += section.Length;
		records.InsertRange(0, section);

		section = SharedStrings.BuildPageRecord(sheetIndex, sheet.Formatting.Count, total);
		length += section.Length;
		records.InsertRange(0, section);

		records.InsertRange(0, BitConverter.GetBytes((UInt16)length));
		records.InsertRange(0, BitConverter.GetBytes((UInt16)236));

		AppendBytes(records.ToArray());
	}
	/// <summary>
	/// records is still empty when its length is read, so this appends a 4-byte type-236 record
	/// with a zero length field.
	/// </summary>
	internal void WriteStringTable() {
		ByteBuffer2 records = new ByteBuffer2();
		records.AddRange(BitConverter.GetBytes((UInt16)records.Length));
		records.InsertRange(0, BitConverter.GetBytes((UInt16)236));

		AppendBytes(records.ToArray());
	}
	/// <summary>
	/// Type 549 with a zero option word and ReservedRowLimit as a 16-bit value. Only the
	/// from-scratch path writes it.
	/// </summary>
	internal void WriteSheetInfo() {
		byte[] record = new byte[8];
		byte[] type = BitConverter.GetBytes((UInt16)549);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)4).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)SourceSheet.ReservedRowLimit).CopyTo(record, 6);
		AppendBytes(record);
	}
	/// <summary>
	/// Encodes BackgroundImage as a 24-bit bitmap in a type-233 record: a 2-byte 9, a 2-byte 1, the
	/// 4-byte size, a 12-byte header (12, width, height, 1, 24), then the pixel rows.
	/// </summary>
	internal void WriteBackgroundImage(Worksheet sheet) {
		ByteBuffer2 data = new ByteBuffer2();
		using (Bitmap image = new Bitmap(sheet.BackgroundImage)) {
			data.AddRange(BitConverter.GetBytes((UInt16)9));
			data.AddRange(BitConverter.GetBytes((UInt16)1));

			Int32 size, padding = 0;
			// Each row holds 3 bytes per pixel, padded to a multiple of 4. Example: width 10 gives
			// 30 bytes, remainder 2 and padding 2, so rows are 32 bytes; with height 5 the size is
			// 12 + 160 = 172.
			Int32 remainder = image.Width * 3 % 4;
			if (remainder != 0) {
				padding = 4 - (image.Width * 3 % 4);
			} else {
				padding = 0;
			}

			size = 12 + (image.Width * 3 + padding) * image.Height;
			data.AddRange(BitConverter.GetBytes(size));
			data.AddRange(BitConverter.GetBytes(12));
			data.AddRange(BitConverter.GetBytes((UInt16)image.Width));
			data.AddRange(BitConverter.GetBytes((UInt16)image.Height));
			data.AddRange(BitConverter.GetBytes((UInt16)1));
			data.AddRange(BitConverter.GetBytes((UInt16)24));
			// Rows are written from the bottom up, and each pixel as blue, green, red.
			for (Int32 y = image.Height - 1; y > -1; y--) {
				for (Int32 x = 0; x < image.Width; x++) {
					Color pixel = image.GetPixel(x, y);
					data.Add(pixel.B);
					data.Add(pixel.G);
					data.Add(pixel.R);
				}

				for (Int32 pad = 0; pad < padding; pad++) {
					data.Add(0);
				}
			}
		}

		// Data longer than 8220 bytes is cut into 8220-byte pieces. The first piece gets a
		// type-233 header, and each later piece and the remainder get type-60 headers. Inserts run
		// from the end toward the start, so each position still refers to the unshifted data.
		// Example: 20000 bytes give blocks 2 and rest 3560, with headers inserted at 16440, 8220
		// and 0.
		if (data.Length > 8220) {
			double blocks = Math.Floor(data.Length / 8220.0);
			Int32 rest = data.Length - (Int32)(blocks * 8220.0);
			data.InsertRange((Int32)(blocks * 8220.0), BitConverter.GetBytes((UInt16)rest));
			data.InsertRange((Int32)(blocks * 8220.0), BitConverter.GetBytes((UInt16)60));
			for (Int32 block = (Int32)(blocks - 1.0); block >= 0; block--) {
				data.InsertRange(8220 * block, BitConverter.GetBytes((UInt16)8220));
				if (block > 0) {
					data.InsertRange(8220 * block, BitConverter.GetBytes((UInt16)60));
				} else {
					data.InsertRange(8220 * block, BitConverter.GetBytes((UInt16)233));
				}
			}
		} else {
			// Short data gets one type-233 header whose length is the data size, e.g. 180 for the
			// 10 by 5 image above (8 + 12 + 160).
			data.InsertRange(0, BitConverter.GetBytes((UInt16)data.Length));
			data.InsertRange(0, BitConverter.GetBytes((UInt16)233));
		}

		AppendBytes(data.ToArray());
	}
	/// <summary>
	/// Writes type 18 always, type 99 when the Objects permission bit is clear, type 221 when the
	/// Scenarios bit is clear, and type 19 when PasswordHash is positive. Both constructor paths
	/// call this only when ProtectionState is above zero.
	/// </summary>
	internal void WriteWindowFlags() {
		WriteSheetProtect();

		if ((SourceSheet.Permissions & ProtectionFlags.Objects) != ProtectionFlags.Objects) {
			WriteObjectProtect();
		}

		if ((SourceSheet.Permissions & ProtectionFlags.Scenarios) != ProtectionFlags.Scenarios) {
			WriteScenarioProtect();
		}

		if (SourceSheet.PasswordHash > 0) {
			WriteProtectionPassword();
		}
	}
	internal void WriteSheetProtect() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes((UInt16)18);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		AppendBytes(record);
	}
	internal void WriteObjectProtect() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes((UInt16)99);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		AppendBytes(record);
	}
	internal void WriteScenarioProtect() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes((UInt16)221);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)1).CopyTo(record, 4);
		AppendBytes(record);
	}
	internal void WriteProtectionPassword() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes((UInt16)19);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes(SourceSheet.PasswordHash).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Builds a 27-byte type-2151 record: the type repeated at offset 4, a zero word, 8 zero bytes,
	/// the value 2 at 16, then the permissions.
	/// </summary>
	internal void WriteFeatureHeader() {
		byte[] record = new byte[27];
		byte[] type = BitConverter.GetBytes((UInt16)2151);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)23).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)2151).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 6);
		BitConverter.GetBytes((UInt64)0).CopyTo(record, 8);
		BitConverter.GetBytes((UInt16)0x0002).CopyTo(record, 16);
		// The Int16 at 18 spans bytes 18 and 19. The 0xffffffff written at 19 overwrites its high
		// byte, leaving byte 18 as 1 and bytes 19 to 22 as 0xff.
		BitConverter.GetBytes((Int16)1).CopyTo(record, 18);
		BitConverter.GetBytes(0xffffffff).CopyTo(record, 19);
		// The cast binds before the mask, so this writes a four-byte int into offsets 23 to 26,
		// with the two lowest permission bits cleared.
		BitConverter.GetBytes((UInt16)SourceSheet.Permissions & 0xfffc).CopyTo(record, 23);
		AppendBytes(record);
	}
	/// <summary>
	/// Writes type-125 column records for at most the first 256 columns. Each run of adjacent
	/// columns with equal Outline, widthRaw and flags becomes one record spanning first to last.
	/// </summary>
	internal void WriteRowBlocks() {
		Int32 columnCount = SourceSheet.Columns.columns.Count > 256? 256 : SourceSheet.Columns.columns.Count;

		for (Int32 column = 0; column < columnCount; column++) {
			UInt16 style = SourceSheet.Columns[column].Outline;
			// A column with Outline 15, the default width and no selection starts no record.
			// Example: columns 0 to 2 of width 3000 with equal Outline and flags, followed by a
			// default column 3, give one record for 0 to 2 and none for 3.
			if (style == 15 && SourceSheet.Columns[column].widthRaw == SourceSheet.characterLimit && !SourceSheet.Columns[column].IsSelected) {
				continue;
			}

			Int32 first = column;
			Int32 last = column + 1;
			for (; last < columnCount && SourceSheet.Columns[first].Outline == SourceSheet.Columns[last].Outline && SourceSheet.Columns[first].widthRaw ==
			         SourceSheet.Columns[last].widthRaw && SourceSheet.Columns[first].flags == SourceSheet.Columns[last].flags;) {
				last++;
			}
			// After the loop, last is one past the run. It is stepped back and copied to column,
			// so the outer loop's increment resumes right after the run.
			last--;
			column = last;
			byte[] record = new byte[16];
			byte[] type = BitConverter.GetBytes((UInt16)125);
			Buffer.BlockCopy(type, 0, record, 0, type.Length);
			BitConverter.GetBytes((UInt16)12).CopyTo(record, 2);
			BitConverter.GetBytes((UInt16)first).CopyTo(record, 4);
			BitConverter.GetBytes((UInt16)last).CopyTo(record, 6);
			BitConverter.GetBytes((UInt16)SourceSheet.Columns[first].widthRaw).CopyTo(record, 8);
			BitConverter.GetBytes(SourceSheet.Columns[first].Outline).CopyTo(record, 10);
			// The value 2 is set in the flags word when the width differs from characterLimit.
			if (SourceSheet.Columns[column].widthRaw != SourceSheet.characterLimit) {
				BitConverter.GetBytes((UInt16)(SourceSheet.Columns[first].flags | 2)).CopyTo(record, 12);
			} else {
				BitConverter.GetBytes(SourceSheet.Columns[first].flags).CopyTo(record, 12);
			}
			AppendBytes(record);
		}

		// When DefinedName and DefinedNameRef are both set and fewer than 256 columns are listed,
		// one more record covers columnCount up to 256, using CharacterLimit and MaxOutlineLevel.
		if (SourceSheet.DefinedName != null && SourceSheet.DefinedNameRef != null && columnCount < 256) {
			byte[] record = new byte[16];
			byte[] type = BitConverter.GetBytes((UInt16)125);
			Buffer.BlockCopy(type, 0, record, 0, type.Length);
			BitConverter.GetBytes((UInt16)12).CopyTo(record, 2);
			BitConverter.GetBytes((UInt16)columnCount).CopyTo(record, 4);
			BitConverter.GetBytes((UInt16)256).CopyTo(record, 6);
			BitConverter.GetBytes((UInt16)SourceSheet.CharacterLimit).CopyTo(record, 8);
			BitConverter.GetBytes(SourceSheet.MaxOutlineLevel).CopyTo(record, 10);
			BitConverter.GetBytes((UInt16)0).CopyTo(record, 12);
			AppendBytes(record);
		}
	}
	/// <summary>
	/// Type 512: 32-bit first row and one past maxRow, then 16-bit first column and one past the
	/// last column. A FirstRow of -1 writes zero for both rows, and a StoredFirstColumn of -1
	/// writes column 0.
	/// </summary>
	internal void WriteDimensions() {
		byte[] record = new byte[18];
		byte[] type = BitConverter.GetBytes((UInt16)512);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)14).CopyTo(record, 2);
		if (SourceSheet.FirstRow == -1) {
			BitConverter.GetBytes((UInt32)0).CopyTo(record, 4);
			BitConverter.GetBytes((UInt32)0).CopyTo(record, 8);
		} else {
			BitConverter.GetBytes((UInt32)SourceSheet.FirstRow).CopyTo(record, 4);
			BitConverter.GetBytes((UInt32)(maxRow + 1)).CopyTo(record, 8);
		}
		if (SourceSheet.StoredFirstColumn == -1) {
			BitConverter.GetBytes((UInt16)0).CopyTo(record, 12);
		} else {
			BitConverter.GetBytes((UInt16)SourceSheet.StoredFirstColumn).CopyTo(record, 12);
		}

		// A last column above 256 is written as 256 rather than plus one.
		if (SourceSheet.StoredLastColumn > 256) {
			BitConverter.GetBytes((UInt16)256).CopyTo(record, 14);
		} else {
			// The cast binds before + 1, so a four-byte int goes into offsets 14 to 17. The zero
			// written at 16 next leaves only its low two bytes.
			BitConverter.GetBytes((UInt16)SourceSheet.StoredLastColumn + 1).CopyTo(record, 14);
		}
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 16);

		AppendBytes(record);
	}
	/// <summary>
	/// Walks from FirstRow to maxRow in steps of 32, one block per step. A FirstRow of -1 gives no
	/// blocks and so no BlockOffsets entries.
	/// </summary>
	internal void WriteBlockRows() {
		Int32 firstRow = SourceSheet.FirstRow;
		if (firstRow > -1) {
			for (Int32 row = SourceSheet.FirstRow; row <= maxRow; row += 32) {
				WriteCellBlock(row);
			}
		}
	}
	/// <summary>
	/// One block is built in three steps: the row records for up to 32 rows, then the cell records
	/// of those rows, then a type-215 record with the block length and per-row offsets.
	/// </summary>
	internal void WriteCellBlock(Int32 firstRow) {
		Int32 blockStart = buffer.Length;
		UShortList cellOffsets = new UShortList();
		for (Int32 row = firstRow; row < (firstRow + 32) && row <= maxRow; row++) {
			// A row with no marked range and all-default settings (options 15, height equal to
			// ReservedRowLimit, no custom format, flags 256) gets no row record.
			if (!SourceSheet.Rows[row].HasMarkedRows && SourceSheet.Rows[row].options == 15 && SourceSheet.Rows[row].height == SourceSheet.ReservedRowLimit && !SourceSheet.Rows[row].HasCustomFormat && SourceSheet.Rows[row].flags == 256) {
				continue;
			}
			WriteRowRecord(row);
		}

		UInt16 written = 0;
		// This pass uses a looser test than the first, without HasCustomFormat or flags, to choose
		// which rows contribute an offset.
		for (Int32 row = firstRow; row < (firstRow + 32) && row <= maxRow; row++) {
			if (SourceSheet.Rows[row].HasMarkedRows || SourceSheet.Rows[row].options != 15 || SourceSheet.Rows[row].height != SourceSheet.ReservedRowLimit) {
				// buffer.Length - blockStart is where this row's cells begin inside the block. The
				// first entry is measured from byte 20, the end of the first row record. written
				// holds the running sum, so each later entry is the distance from the previous
				// row's cells. Example: 60 bytes of row records and 30 bytes of cells for the
				// first row give entries 40, then 30.
				cellOffsets.Add((UInt16)(buffer.Length - blockStart - 20 - written));
				written += cellOffsets[cellOffsets.Count - 1];
				// Columns run from FirstMarkedRow to LastMarkedRow. The loop stops after column
				// 255, skips null cells, and does nothing when FirstMarkedRow is -1.
				for (Int32 column = SourceSheet.Rows[row].FirstMarkedRow; column <= SourceSheet.Rows[row].LastMarkedRow && column != -1; column++) {
					if (column > 255) {
						break;
					}
					if (SourceSheet.Rows[row][column] == null) {
						continue;
					}
					// A cell is written only if it has a value, a format other than 15, or is a
					// formula with tokens.
					if (SourceSheet.GetCell(row, column).Value != null || SourceSheet.GetCell(row, column).formatIndex != 15 || SourceSheet.GetCell(row, column).Kind == CellKind.Formula && SourceSheet.GetCell(row, column).FormulaTokens != null) {
						switch (SourceSheet.Rows[row][column].Kind) {
						// LabelSst cells write nothing here, while Label cells go through
						// WriteSstCell.
						case CellKind.LabelSst:
							break;
						case CellKind.Blank:
							// A blank cell followed by another blank with a format other than 15
							// starts a multiple-blank record. The last column it returns lets the
							// loop continue after the run.
							if (column < SourceSheet.Rows[row].LastMarkedRow && SourceSheet.Rows[row][column + 1] != null && SourceSheet.Rows[row][column + 1].Kind == CellKind.Blank && SourceSheet.Rows[row][column + 1].formatIndex != 15) {
								column = WriteMulBlankCells(row, column);
							} else {
								WriteBlankCell(row, column);
							}
							break;
						case CellKind.Label:
							WriteSstCell(row, column);
							break;
						case CellKind.Number:
						case CellKind.Rk:
							WriteNumberCell(row, column);
							break;
						case CellKind.BoolErr:
							WriteBoolErrCell(row, column);
							break;
						case CellKind.Formula:
							WriteFormulaCell(row, column);
							// A formula with ResultType 0 and non-null text is followed by its
							// type-519 string record.
							if (SourceSheet.GetCell(row, column).ResultType == 0 && SourceSheet.GetCell(row, column).text != null) {
								WriteStringResult(row, column);
							}
							break;
						}
					}
				}
			}
		}

		// The block length passed on is everything written since blockStart, row records and cells
		// together.
		WriteCellOffsets((UInt32)(buffer.Length - blockStart), cellOffsets);
	}
	/// <summary>
	/// Type-215 record with the block length and one 16-bit offset per contributing row. Its buffer
	/// position goes into BlockOffsets before it is appended, so the index record can point at it.
	/// </summary>
	internal void WriteCellOffsets(UInt32 blockLength, UShortList offsets) {
		Int32 size = 4 + (offsets.Count * 2);
		byte[] record = new byte[size + 4];
		BitConverter.GetBytes((UInt16)215).CopyTo(record, 0);
		BitConverter.GetBytes((UInt16)size).CopyTo(record, 2);
		BitConverter.GetBytes(blockLength).CopyTo(record, 4);
		for (Int32 item = 0; item < offsets.Count; item++) {
			BitConverter.GetBytes(offsets[item]).CopyTo(record, (item * 2) + 8);
		}
		BlockOffsets.Add(buffer.Length);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 520 with a 16-byte body: row, first column, one past the last column (clamped to 255
	/// before adding one), height, two zero words, flags and options.
	/// </summary>
	internal void WriteRowRecord(Int32 row) {
		byte[] record = new byte[20];
		byte[] type = BitConverter.GetBytes((UInt16)520);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)16).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)row).CopyTo(record, 4);
		// A row with no marked columns is written as spanning columns 0 to 1.
		if (SourceSheet.Rows[row].FirstMarkedRow == -1) {
			BitConverter.GetBytes((UInt16)0).CopyTo(record, 6);
			BitConverter.GetBytes((UInt16)1).CopyTo(record, 8);
		} else {
			BitConverter.GetBytes((UInt16)SourceSheet.Rows[row].FirstMarkedRow).CopyTo(record, 6);
			BitConverter.GetBytes((UInt16)((SourceSheet.Rows[row].LastMarkedRow > 255? 255 : SourceSheet.Rows[row].LastMarkedRow) + 1)).CopyTo(record, 8);
		}
		BitConverter.GetBytes((UInt16)SourceSheet.Rows[row].height).CopyTo(record, 10);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 12);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 14);
		// The 0x80 bit of flags is cleared when options is 15 and set otherwise.
		if (SourceSheet.Rows[row].options == 15) {
			BitConverter.GetBytes((UInt16)(SourceSheet.Rows[row].flags & 0xff7f)).CopyTo(record, 16);
		} else {
			BitConverter.GetBytes((UInt16)(SourceSheet.Rows[row].flags | 0x0080)).CopyTo(record, 16);
		}
		BitConverter.GetBytes(SourceSheet.Rows[row].options).CopyTo(record, 18);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 523: a zero word, the first used row (0 when it is -1), one past LastUsedRow, another
	/// zero, then one 32-bit offset per BlockOffsets entry.
	/// </summary>
	internal void WriteIndexRecord() {
		Int32 size = 16 + (BlockOffsets.Count * 4);
		byte[] record = new byte[size + 4];
		BitConverter.GetBytes((UInt16)523).CopyTo(record, 0);
		byte[] field = BitConverter.GetBytes((UInt16)size);
		Buffer.BlockCopy(field, 0, record, 2, field.Length);
		field = BitConverter.GetBytes((UInt32)0);
		Buffer.BlockCopy(field, 0, record, 4, field.Length);

		if (SourceSheet.FirstUsedRow != -1) {
			BitConverter.GetBytes((UInt32)SourceSheet.FirstUsedRow).CopyTo(record, 8);
		} else {
			BitConverter.GetBytes((UInt32)0).CopyTo(record, 8);
		}

		BitConverter.GetBytes((UInt32)(SourceSheet.LastUsedRow + 1)).CopyTo(record, 12);
		BitConverter.GetBytes((UInt32)0).CopyTo(record, 16);

		for (Int32 item = 0; item < BlockOffsets.Count; item++) {
			// Each offset is the type-215 record's buffer position plus BaseOffset, this record's
			// full length and 20. Example: BaseOffset 1000, one block at position 500 and a
			// 24-byte record give 1544.
			BitConverter.GetBytes((UInt32)(BaseOffset + BlockOffsets[item] + record.Length + 20)).
			CopyTo(record, (item * 4) + 20);
		}

		// This goes through SendBuffer instead of AppendBytes, as does the trailing type-94
		// record.
		SendBuffer(record);
	}
	/// <summary>
	/// Type 513 with row, column and the cell's format index.
	/// </summary>
	internal void WriteBlankCell(Int32 row, Int32 column) {
		byte[] record = new byte[10];
		byte[] type = BitConverter.GetBytes((UInt16)513);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)6).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)row).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)column).CopyTo(record, 6);
		BitConverter.GetBytes(SourceSheet.Rows[row][column].formatIndex).CopyTo(record, 8);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 190 for a run of blank cells starting at column. It collects format indices while cells
	/// are blank with a format other than 15, up to LastMarkedRow clamped to 255, and ends the body
	/// with the last column. Example: blanks at 3, 4 and 5 with formats 20, 21 and 22 give size 12
	/// and return 5.
	/// </summary>
	internal Int32 WriteMulBlankCells(Int32 row, Int32 column) {
		ByteBuffer2 styles = new ByteBuffer2();
		Int32 lastColumn = SourceSheet.Rows[row].LastMarkedRow > 255? 255 : SourceSheet.Rows[row].LastMarkedRow;
		Int32 current = column;
		for (; current <= lastColumn && SourceSheet.Rows[row][current] != null && SourceSheet.Rows[row][current].Kind == CellKind.Blank && SourceSheet.Rows[row][current].formatIndex != 15; current++) {
			styles.AddRange(BitConverter.GetBytes(SourceSheet.Rows[row][current].formatIndex));
		}
		Int32 last = current - 1;
		if (last > lastColumn) {
			last = lastColumn;
		}
		ByteBuffer2 record = new ByteBuffer2();
		Int32 size = 6 + styles.Length;

		record.AddRange(BitConverter.GetBytes((UInt16)190));
		record.AddRange(BitConverter.GetBytes((UInt16)size));
		record.AddRange(BitConverter.GetBytes((UInt16)row));
		record.AddRange(BitConverter.GetBytes((UInt16)column));
		record.AddRange(styles.ToArray());
		record.AddRange(BitConverter.GetBytes((UInt16)last));
		AppendBytes(record.ToArray());
		return (UInt16)last;
	}
	/// <summary>
	/// Writes type 253 with a 4-byte string index when the list from writer.Blocks is non-empty and
	/// the cell's stringIndex is not negative. Otherwise it writes type 516 with the text encoded
	/// inline by EncodeWordLengthUnicode.
	/// </summary>
	internal void WriteSstCell(Int32 row, Int32 column) {
		Int32 stringIndex = -1;
		if (Styles != null && Styles.Count > 0) {
			stringIndex = SourceSheet.GetCell(row, column).stringIndex;
		}

		if (stringIndex >= 0) {
			byte[] record = new byte[14];
			byte[] type = BitConverter.GetBytes((UInt16)253);
			Buffer.BlockCopy(type, 0, record, 0, type.Length);
			BitConverter.GetBytes((UInt16)10).CopyTo(record, 2);
			BitConverter.GetBytes((UInt16)row).CopyTo(record, 4);
			BitConverter.GetBytes((UInt16)column).CopyTo(record, 6);
			BitConverter.GetBytes(SourceSheet.GetCell(row, column).formatIndex).CopyTo(record, 8);
			BitConverter.GetBytes((UInt32)stringIndex).CopyTo(record, 10);
			AppendBytes(record);
		} else {
			ByteBuffer2 record = new ByteBuffer2();
			byte[] text = StringCodec.EncodeWordLengthUnicode(SourceSheet.GetCell(row, column).text);
			Int32 size = 6 + text.Length;
			record.AddRange(BitConverter.GetBytes((UInt16)516));
			record.AddRange(BitConverter.GetBytes((UInt16)size));
			record.AddRange(BitConverter.GetBytes((UInt16)row));
			record.AddRange(BitConverter.GetBytes((UInt16)column));
			record.AddRange(BitConverter.GetBytes(SourceSheet.GetCell(row, column).formatIndex));
			record.AddRange(text);
			AppendBytes(record.ToArray());
		}
	}
	internal void WriteNumberCell(Int32 row, Int32 column) {
		byte[] record = new byte[18];
		byte[] type = BitConverter.GetBytes((UInt16)515);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)14).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)row).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)column).CopyTo(record, 6);
		BitConverter.GetBytes(SourceSheet.Rows[row][column].formatIndex).CopyTo(record, 8);
		BitConverter.GetBytes((Double)Convert.ToDouble(SourceSheet.Rows[row][column].Value)).CopyTo(record, 10);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 517. A Boolean value writes 1 or 0 with a flag byte of 0; any other value writes
	/// ErrorCode with a flag byte of 1.
	/// </summary>
	internal void WriteBoolErrCell(Int32 row, Int32 column) {
		byte[] record = new byte[12];
		byte[] type = BitConverter.GetBytes((UInt16)517);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)8).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)row).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)column).CopyTo(record, 6);
		BitConverter.GetBytes(SourceSheet.Rows[row][column].formatIndex).CopyTo(record, 8);
		if (SourceSheet.Rows[row][column].Value is Boolean) {
			record[10] = (Byte) (((Boolean)SourceSheet.Rows[row][column].Value ? 1 : 0));
			record[11] = 0;
		} else {
			record[10] = SourceSheet.Rows[row][column].ErrorCode;
			record[11] = 1;
		}
		AppendBytes(record);
	}
	/// <summary>
	/// Type-6 record: row, column, format, an 8-byte result, the FormulaFlags word at 18, zero
	/// bytes at 20 to 23, and the token bytes from 24. The token bytes carry their own 2-byte
	/// prefix, which is why the first token id is read at offset 2 below.
	/// </summary>
	internal void WriteFormulaCell(Int32 row, Int32 column) {
		byte[] tokens = SourceSheet.Rows[row][column].FormulaBytes;
		// Stored FormulaBytes are reused when present. Otherwise the parsed FormulaTokens are
		// serialized.
		if (tokens == null || tokens.Length == 0) {
			tokens = FormulaParser.SerializeTokens(SourceSheet.Rows[row][column].FormulaTokens);
		}

		Int32 size = 20 + tokens.Length;
		byte[] record = new byte[4 + size];
		byte[] linked;

		BitConverter.GetBytes((UInt16)6).CopyTo(record, 0);
		BitConverter.GetBytes((UInt16)size).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)row).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)column).CopyTo(record, 6);
		BitConverter.GetBytes(SourceSheet.Rows[row][column].formatIndex).CopyTo(record, 8);

		// Non-numeric results keep 0xFFFF in the top two bytes and their kind in the lowest byte:
		// 0 string, 1 Boolean (value in byte 2), 2 error (code shifted into byte 2), 3 empty. Case
		// 5 writes the value as a double, and any other ResultType leaves the 8 bytes zero.
		switch (SourceSheet.Rows[row][column].ResultType) {
		case 0:
			BitConverter.GetBytes(0xFFFF000000000000).CopyTo(record, 10);
			break;
		case 1:
			if ((Boolean)SourceSheet.Rows[row][column].Value) {
				BitConverter.GetBytes(0xFFFF000000010001).CopyTo(record, 10);
			} else {
				BitConverter.GetBytes(0xFFFF000000000001).CopyTo(record, 10);
			}
			break;
		case 2:
			BitConverter.GetBytes(0xFFFF000000000002 | (UInt64)SourceSheet.Rows[row][column].ErrorCode << 16).CopyTo(record, 10);
			break;
		case 3:
			BitConverter.GetBytes(0xFFFF000000000003).CopyTo(record, 10);
			break;
		case 5:
			BitConverter.GetBytes((double)Convert.ToDouble(SourceSheet.Rows[row][column].Value)).CopyTo(record, 10);
			break;
		}

		BitConverter.GetBytes((UInt16)SourceSheet.Rows[row][column].FormulaFlags).CopyTo(record, 18);
		Array.Copy(tokens, 0, record, 24, tokens.Length);
		AppendBytes(record);

		// The linked record is looked up by a key of FirstIndex, a decoded separator string and
		// LastIndex. It is appended only at the cell whose row equals FirstIndex and whose column
		// equals LastIndex, so each group gets it once.
		UInt16 offset = 2;
		if (SourceSheet.Rows[row][column].FormulaBytes != null && SourceSheet.Rows[row][column].FormulaBytes.Length > 2) {
			// A first token id of 2 looks up SortState. An id of 1 looks up ArrayFormulas, but
			// only when the 8 bit of FormulaFlags is clear.
			if (SourceSheet.Rows[row][column].FormulaBytes[offset] == 2) {
				ExtendedRangeIndexToken range = (ExtendedRangeIndexToken) Token3.ParseToken(SourceSheet.Rows[row][column].FormulaBytes, offset);
				UInt32 first = range.FirstIndex;
				UInt32 last = range.LastIndex;
				if (SourceSheet.SortState.ContainsKey(first + ResourceStrings.DecodeString("", 59868) + last)) {
					if (row == first && column == last) {
						linked = SourceSheet.SortState[first + ResourceStrings.DecodeString("", 59868) + last].CopyRecord();
						AppendBytes(linked);
					}
				}
			} else if ((SourceSheet.Rows[row][column].FormulaFlags & 8u) != 8 &&
			           SourceSheet.Rows[row][column].FormulaBytes[offset] == 1) {
				RangeIndexToken range = (RangeIndexToken) Token3.ParseToken(SourceSheet.Rows[row][column].FormulaBytes, offset);
				UInt32 first = range.FirstIndex;
				UInt32 last = range.LastIndex;
				if (SourceSheet.ArrayFormulas.ContainsKey(first + ResourceStrings.DecodeString("", 59868) + last)) {
					if (row == first && column == last) {
						linked = SourceSheet.ArrayFormulas[first + ResourceStrings.DecodeString("", 59868) + last].CopyRecord();
						AppendBytes(linked);
					}
				}
			}
		}

		// The same lookups are made again from the parsed FormulaTokens. An
		// ExtendedRangeIndexToken as first token checks SortState; otherwise a shared formula with
		// the 8 bit clear checks ArrayFormulas.
		if (SourceSheet.Rows[row][column].FormulaTokens[0] is ExtendedRangeIndexToken) {
			ExtendedRangeIndexToken range = (ExtendedRangeIndexToken) SourceSheet.Rows[row][column].FormulaTokens[0];
			UInt32 first = range.FirstIndex;
			UInt32 last = range.LastIndex;
			if (SourceSheet.SortState.ContainsKey(first + ResourceStrings.DecodeString("", 59868) + last)) {
				if (row == first && column == last) {
					linked = SourceSheet.SortState[first + ResourceStrings.DecodeString("", 59868) + last].CopyRecord();
					AppendBytes(linked);
				}
			}
		} else if ((SourceSheet.Rows[row][column].FormulaFlags & 8u) != 8 &&
		           SourceSheet.Rows[row][column].IsSharedFormula) {
			RangeIndexToken range = (RangeIndexToken) SourceSheet.Rows[row][column].FormulaTokens[0];
			UInt32 first = range.FirstIndex;
			UInt32 last = range.LastIndex;
			if (SourceSheet.ArrayFormulas.ContainsKey(first + ResourceStrings.DecodeString("", 59868) + last)) {
				if (row == first && column == last) {
					linked = SourceSheet.ArrayFormulas[first + ResourceStrings.DecodeString("", 59868) + last].CopyRecord();
					AppendBytes(linked);
				}
			}
		}
	}
	/// <summary>
	/// Type 519 whose length is the size of the encoded text.
	/// </summary>
	internal void WriteStringResult(Int32 row, Int32 column) {
		ByteBuffer2 record = new ByteBuffer2();
		byte[] text = StringCodec.EncodeWordLengthUnicode(SourceSheet.GetCell(row, column).text);
		record.AddRange(BitConverter.GetBytes((UInt16)519));
		record.AddRange(BitConverter.GetBytes((UInt16)text.Length));
		record.AddRange(text);

		AppendBytes(record.ToArray());
	}
	/// <summary>
	/// Type 574 with an 18-byte body: Layout.Flags, top row and left column 0, the palette index
	/// nearest Tint at 10, and the two scales at 14 and 16. Bytes 12, 13 and 18 to 21 stay zero.
	/// </summary>
	internal void WriteWindowTwo(Worksheet sheet) {
		Int32 size = 18;
		byte[] record = new byte[size + 4];
		BitConverter.GetBytes((UInt16)574).CopyTo(record, 0);
		byte[] field = BitConverter.GetBytes((UInt16)size);
		Buffer.BlockCopy(field, 0, record, 2, field.Length);
		field = BitConverter.GetBytes(sheet.Layout.Flags);
		Buffer.BlockCopy(field, 0, record, 4, field.Length);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 6);
		BitConverter.GetBytes((UInt16)0).CopyTo(record, 8);
		BitConverter.GetBytes((UInt16)PaletteColors.NearestPaletteIndex(sheet.Layout.Tint)).CopyTo(record, 10);
		BitConverter.GetBytes((UInt16)sheet.Layout.HorizontalScale).CopyTo(record, 14);
		BitConverter.GetBytes((UInt16)sheet.Layout.VerticalScale).CopyTo(record, 16);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 160 holding the scale over a denominator of 100, so 75 gives a 75/100 zoom.
	/// </summary>
	internal void WriteZoomScale(UInt32 scale) {
		byte[] record = new byte[8];
		byte[] type = BitConverter.GetBytes((UInt16)160);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)4).CopyTo(record, 2);
		BitConverter.GetBytes((Int16)scale).CopyTo(record, 4);
		BitConverter.GetBytes((Int16)100).CopyTo(record, 6);
		AppendBytes(record);
	}
	/// <summary>
	/// Type 65 with StartTicks, EndTicks, EndIndex, StartIndex, the Mode byte and a zero pad byte.
	/// </summary>
	internal void WritePane(ClipTrack layout) {
		byte[] record = new byte[14];
		byte[] type = BitConverter.GetBytes((UInt16)65);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)10).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)layout.StartTicks).CopyTo(record, 4);
		BitConverter.GetBytes((UInt16)layout.EndTicks).CopyTo(record, 6);
		BitConverter.GetBytes((UInt16)layout.EndIndex).CopyTo(record, 8);
		BitConverter.GetBytes((UInt16)layout.StartIndex).CopyTo(record, 10);
		record[12] = (Byte)layout.Mode;
		record[13] = 0;
		AppendBytes(record);
	}
	/// <summary>
	/// Builds a type-29 record from one FormulaState: owner byte, start and end index, flags, token
	/// count and each token's compact bytes. The length is prefixed only after the body is
	/// complete, so it equals the body size.
	/// </summary>
	internal void WriteTextObject(FormulaState state) {
		ByteBuffer2 record = new ByteBuffer2();
		record.Add((Byte)state.Owner);
		record.AddRange(BitConverter.GetBytes((UInt16)state.StartIndex));
		record.AddRange(BitConverter.GetBytes((UInt16)state.EndIndex));
		record.AddRange(BitConverter.GetBytes((UInt16)state.Flags));
		record.AddRange(BitConverter.GetBytes((Int16)state.Tokens.Count));
		for (Int32 item = 0; item < state.Tokens.Count; item++) {
			record.AddRange(state.Tokens[item].ToCompactBytes());
		}
		record.InsertRange(0, BitConverter.GetBytes((UInt16)record.Length));
		record.InsertRange(0, BitConverter.GetBytes((UInt16)29));

		AppendBytes(record.ToArray());
	}
	/// <summary>
	/// Type 153 holding characterLimit as a 16-bit value.
	/// </summary>
	internal void WriteDefaultRowHeight() {
		byte[] record = new byte[6];
		byte[] type = BitConverter.GetBytes((UInt16)153);
		Buffer.BlockCopy(type, 0, record, 0, type.Length);
		BitConverter.GetBytes((UInt16)2).CopyTo(record, 2);
		BitConverter.GetBytes((UInt16)SourceSheet.characterLimit).CopyTo(record, 4);
		AppendBytes(record);
	}
	/// <summary>
	/// Writes Shapes as type-229 range lists of up to 1027 ranges each, which keeps a body at 2 + 8
	/// × 1027 = 8218 bytes, under 8224. Each range is first row, last row, first column and last
	/// column. Example: 2100 entries give records of 1027, 1027 and 46; no entries give no record.
	/// </summary>
	internal void WriteMergedCells() {
		Int32 item = 0;
		for (Int32 block = 0; block < Math.Ceiling(SourceSheet.Shapes.Count / 1027d); block++) {
			Int32 remaining = SourceSheet.Shapes.Count - (block * 1027);
			Int32 count = remaining > 1027 ? 1027 : remaining;
			byte[] record = new byte[6 + (count * 8)];
			BitConverter.GetBytes((UInt16)229).CopyTo(record, 0);
			BitConverter.GetBytes((UInt16)(2 + (count * 8))).CopyTo(record, 2);
			BitConverter.GetBytes((UInt16)count).CopyTo(record, 4);
			for (Int32 entry = 0; entry < count; entry++) {
				item = (block * 1027) + entry;
				BitConverter.GetBytes((UInt16) SourceSheet.Shapes[item].FirstRow).CopyTo(record, 6 + (entry * 8));
				BitConverter.GetBytes((UInt16) SourceSheet.Shapes[item].LastRow).CopyTo(record, 8 + (entry * 8));
				BitConverter.GetBytes((UInt16) SourceSheet.Shapes[item].FirstColumn).CopyTo(record, 10 + (entry * 8));
				BitConverter.GetBytes((UInt16) SourceSheet.Shapes[item].LastColumn).CopyTo(record, 12 + (entry * 8));
			}
			AppendBytes(record);
		}
	}
	/// <summary>
	/// For each hyperlink, appends its ObjectRecord2 bytes, then a NameRecord when Prefix is
	/// neither null nor empty.
	/// </summary>
	internal void WriteHyperlinks() {
		HyperlinkCollection links = SourceSheet.Hyperlinks;
		if (links != null) {
			for (Int32 link = 0; link < SourceSheet.Hyperlinks.Count; link++) {
				ObjectRecord2 record = new ObjectRecord2(SourceSheet.Hyperlinks[link]);
				byte[] bytes = record.CopyRecord();
				AppendBytes(bytes);

				if (SourceSheet.Hyperlinks[link].Prefix == null) {
					continue;
				}

				if (SourceSheet.Hyperlinks[link].Prefix != string.Empty) {
					NameRecord name = new NameRecord(SourceSheet.Hyperlinks[link]);
					AppendBytes(name.CopyRecord());
				}
			}
		}
	}
}
