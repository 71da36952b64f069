/*
 * Parses a font binary into a tag-keyed dictionary of TableRecord entries, each holding a typed
 * FontTable, and answers metric and glyph queries from it. The constructor reads the directory and
 * keeps only entries whose range lies inside the array. ReadTables then builds the tables in a
 * fixed order, because some need values from tables read before them. Metrics are scaled to
 * thousandths of an em using the HeadTable's UnitsPerEm. WriteTables emits a new binary: an offset
 * header, then one record per table, then the table bodies.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System;

internal class TrueTypeFont
{

	/// <summary>
	/// Filled only by ReadTables. Every property below indexes it directly, so a key that was never
	/// added throws KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<string, TableRecord> tables = new Dictionary<string, TableRecord>();

	/// <summary>
	/// Length of the whole byte array; the directory and every table range are checked against it.
	/// </summary>
	private readonly int fontDataLength;

	public string FamilyName
	{
		get
		{
			return ((NameTable)this.tables[StringTable.Get(277128)].Data).FamilyName;
		}
	}

	public bool IsItalic
	{
		get
		{
			return ((HeadTable)this.tables[StringTable.Get(277125)].Data).IsItalic;
		}
	}

	public Rectangle BoundingBox
	{
		get
		{
			return this.ScaleRectangle(((HeadTable)this.tables[StringTable.Get(277122)].Data).GetBoundingBox());
		}
	}

	public int OriginX
	{
		get
		{
			// The short cast keeps the low 16 bits as a signed value, so 65535 becomes -1.
			return (int)((short)((Os2Table)this.tables[StringTable.Get(277151)].Data).Origin.X);
		}
	}

	public int Ascent
	{
		get
		{
			return this.ScaleToThousand(((HheaTable)this.tables[StringTable.Get(277140)].Data).Ascender);
		}
	}

	public int Descent
	{
		get
		{
			return this.ScaleToThousand(((HheaTable)this.tables[StringTable.Get(277137)].Data).Descender);
		}
	}

	public int AdvanceWidth
	{
		get
		{
			// Uses the advance width of glyph 0.
			return this.ScaleToThousand(((HmtxTable)this.tables[StringTable.Get(277230)].Data).GetAdvanceWidth(0));
		}
	}

	protected Dictionary<string, TableRecord> Tables
	{
		get
		{
			return this.tables;
		}
	}

	public TrueTypeFont(byte[] fontData, long baseOffset)
	{
		this.fontDataLength = fontData.Length;
		// All parsing happens here. baseOffset is subtracted from each stored offset to find the
		// table inside fontData, so it is 0 when offsets index fontData directly.
		this.ReadFontDirectory(new BigEndianReader(fontData), baseOffset);
	}

	public ushort GetGlyphIndex(char character)
	{
		return ((CmapTable)this.tables[StringTable.Get(277227)].Data).GetGlyphIndex(character);
	}

	public int GetCharWidth(char character)
	{
		ushort glyphIndex = this.GetGlyphIndex(character);
		// Glyph index 0 counts as unmapped and gives width 0 without reading the metrics.
		if (glyphIndex != 0)
		{
			return this.ScaleToThousand(((HmtxTable)this.tables[StringTable.Get(277216)].Data).GetAdvanceWidth((int)glyphIndex));
		}
		return 0;
	}

	public int GetGlyphWidth(int glyphIndex)
	{
		return this.ScaleToThousand(((HmtxTable)this.tables[StringTable.Get(277245)].Data).GetAdvanceWidth(glyphIndex));
	}

	public virtual ushort[] GetGlyphs(char character)
	{
		ushort glyphIndex = this.GetGlyphIndex(character);
		// An unmapped character returns null. A mapped one is expanded by the GlyfTable into the
		// glyph indices it uses as components.
		if (glyphIndex != 0)
		{
			return ((GlyfTable)this.tables[StringTable.Get(277242)].Data).GetComponentGlyphs(glyphIndex);
		}
		return null;
	}

	public virtual void WriteTables(Stream stream, ushort[] glyphs, SubsetContext context)
	{
		string[] tableNames = new string[]
		{
			StringTable.Get(277239),
			StringTable.Get(277196),
			StringTable.Get(277193),
			StringTable.Get(277190),
			StringTable.Get(277187),
			StringTable.Get(277208),
			StringTable.Get(277205),
			StringTable.Get(277202),
			StringTable.Get(277039)
		};
		int tableCount = tableNames.Length;
		byte[][] tableData = new byte[tableCount][];
		// Bodies start after the 12-byte header and the 16-byte records; with nine names the first
		// body is at 12 + 144 = 156.
		long offset = (long)(12 + 16 * tableCount);
		int index = 0;
		this.WriteOffsetTable(stream, 65536u);
		for (int i = 0; i < tableNames.Length; i++)
		{
			// Names with no loaded entry are skipped, so only tables this object read are written.
			if (this.tables.ContainsKey(tableNames[i]))
			{
				TableRecord record = this.tables[tableNames[i]];
				byte[] bytes;
				// The CmapTable is rebuilt from the SubsetContext, while every other table filters
				// its own data by the glyph list.
				if (record.Data is CmapTable)
				{
					bytes = ((CmapTable)record.Data).GetSubsetData(context);
				}
				else
				{
					bytes = record.Data.GetGlyphData(glyphs);
				}
				tableData[index] = bytes;
				// The stored record is overwritten with the output's length, checksum and offset,
				// so after this call it no longer describes the input.
				record.Length = (long)bytes.Length;
				record.Checksum = (long)((ulong)this.ComputeChecksum(bytes));
				record.Offset = offset;
				record.WriteTo(stream);
				// Bodies are packed back to back with no padding. For example, lengths 54 and 36
				// placed from 156 put the next table at 246.
				offset += (long)bytes.Length;
				index++;
			}
		}
		// A second pass writes the bodies in the same order as their records, matching the offsets
		// computed above.
		for (int j = 0; j < tableData.Length; j++)
		{
			byte[] bytes = tableData[j];
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	protected uint ComputeChecksum(byte[] data)
	{
		// Sums the data as big-endian 32-bit words. In the default unchecked context the uint
		// addition wraps, giving the sum modulo 2^32.
		BigEndianReader reader = new BigEndianReader(data);
		int wordCount = data.Length / 4;
		uint sum = 0u;
		for (int i = 0; i < wordCount; i++)
		{
			sum += (uint)reader.ReadInt32();
		}
		return sum;
	}

	/// <summary>
	/// Dependent tables look up entries already added to tables, so the name order must keep
	/// prerequisites first. The LocaTable needs the HeadTable and MaxpTable, the GlyfTable needs
	/// the LocaTable's offsets, and the HmtxTable needs the MaxpTable and HheaTable.
	/// </summary>
	protected virtual void ReadTables(List<TableRecord> records, BigEndianReader reader, long baseOffset)
	{
		string[] tableNames = new string[]
		{
			StringTable.Get(277028),
			StringTable.Get(277025),
			StringTable.Get(277054),
			StringTable.Get(277051),
			StringTable.Get(277040),
			StringTable.Get(277005),
			StringTable.Get(277002),
			StringTable.Get(276999),
			StringTable.Get(277020)
		};
		for (int i = 0; i < tableNames.Length; i++)
		{
			int recordIndex = this.IndexOfTable(records, tableNames[i]);
			if (recordIndex == -1)
			{
				// A required table that is absent, including one dropped by the range check in
				// ReadFontDirectory, stops the whole parse.
				throw new CacheErrorNine();
			}
			TableRecord record = records[recordIndex];
			string text = tableNames[i];
			if (!(text == StringTable.Get(277028)))
			{
				if (!(text == StringTable.Get(277025)))
				{
					if (!(text == StringTable.Get(277054)))
					{
						if (!(text == StringTable.Get(277051)))
						{
							if (!(text == StringTable.Get(277040)))
							{
								if (!(text == StringTable.Get(277005)))
								{
									if (!(text == StringTable.Get(277002)))
									{
										if (!(text == StringTable.Get(276999)))
										{
											if (text == StringTable.Get(277020))
											{
												record.Data = new Os2Table();
											}
										}
										else
										{
											record.Data = new NameTable();
										}
									}
									else
									{
										ushort numGlyphs = ((MaxpTable)this.tables[StringTable.Get(277054)].Data).NumGlyphs;
										ushort numberOfHMetrics = ((HheaTable)this.tables[StringTable.Get(277025)].Data).NumberOfHMetrics;
										record.Data = new HmtxTable(numberOfHMetrics, numGlyphs);
									}
								}
								else
								{
									record.Data = new GlyfTable(((LocaTable)this.tables[StringTable.Get(277051)].Data).Offsets);
								}
							}
							else
							{
								record.Data = new CmapTable();
							}
						}
						else
						{
							short indexToLocFormat = ((HeadTable)this.tables[StringTable.Get(277028)].Data).IndexToLocFormat;
							ushort glyphCount = ((MaxpTable)this.tables[StringTable.Get(277054)].Data).NumGlyphs;
							record.Data = new LocaTable(indexToLocFormat, glyphCount);
						}
					}
					else
					{
						record.Data = new MaxpTable();
					}
				}
				else
				{
					record.Data = new HheaTable();
				}
			}
			else
			{
				record.Data = new HeadTable();
			}
			// Reads from the shared reader at the offset relative to baseOffset. For example,
			// offset 1200 with baseOffset 1000 starts at index 200 and is bounded by the record's
			// length.
			record.Data.Read(reader, (int)(record.Offset - baseOffset), (int)record.Length);
			this.tables.Add(tableNames[i], record);
		}
	}

	protected int IndexOfTable(List<TableRecord> records, string tag)
	{
		for (int i = 0; i < records.Count; i++)
		{
			if (records[i].Tag == tag)
			{
				return i;
			}
		}
		return -1;
	}

	protected void WriteOffsetTable(Stream stream, uint version)
	{
		stream.Write(BigEndianBytes.FromUInt32(version), 0, 4);
		long count = (long)this.tables.Count;
		stream.Write(BigEndianBytes.FromUInt16((ushort)count), 0, 2);
		// For nine tables, the power of two is 8, searchRange is 128, entrySelector is 3 and
		// rangeShift is 144 - 128 = 16.
		uint powerOfTwo = this.HighestPowerOfTwo((int)count);
		uint searchRange = powerOfTwo * 16u;
		stream.Write(BigEndianBytes.FromUInt16((ushort)searchRange), 0, 2);
		int entrySelector = (int)Math.Log((double)powerOfTwo, 2.0);
		stream.Write(BigEndianBytes.FromUInt16((ushort)entrySelector), 0, 2);
		int rangeShift = (int)(count * 16L - (long)((ulong)searchRange));
		stream.Write(BigEndianBytes.FromUInt16((ushort)rangeShift), 0, 2);
	}

	private void ReadFontDirectory(BigEndianReader reader, long baseOffset)
	{
		reader.Position = 0;
		uint version = (uint)reader.ReadInt32();
		// When the first value equals this constant, a different header follows: two 16-bit parts,
		// a skipped 32-bit value, then the offset of the directory to use.
		if (version == 1953784678u)
		{
			Point collectionVersion = default(Point);
			collectionVersion.X = reader.ReadInt16();
			collectionVersion.Y = reader.ReadInt16();
			reader.ReadInt32();
			uint fontOffset = (uint)reader.ReadInt32();
			// The 12 bytes from fontOffset must fit in the array before the reader jumps there.
			if ((long)fontOffset + 12L > (long)this.fontDataLength)
			{
				throw new CacheErrorNine();
			}
			// Skips the 4-byte version at that offset and lands on the table count; otherwise the
			// reader is already there at position 4.
			reader.Position = (int)fontOffset + 4;
		}
		ushort tableCount = (ushort)reader.ReadInt16();
		// The three 16-bit search fields are ignored because WriteOffsetTable recomputes them.
		reader.ReadInt16();
		reader.ReadInt16();
		reader.ReadInt16();
		// Rejects a directory whose 16-byte records would run past the end of the array.
		if ((long)reader.Position + 16L * (long)tableCount > (long)this.fontDataLength)
		{
			throw new CacheErrorNine();
		}
		List<TableRecord> records = new List<TableRecord>();
		for (int i = 0; i < (int)tableCount; i++)
		{
			TableRecord record = new TableRecord();
			record.ReadFrom(reader);
			// Out-of-range entries are silently dropped. If a required table is among them,
			// ReadTables then fails.
			if (this.IsWithinFontData(record, baseOffset))
			{
				records.Add(record);
			}
		}
		this.ReadTables(records, reader, baseOffset);
	}

	private bool IsWithinFontData(TableRecord record, long baseOffset)
	{
		// For example, offset 300, baseOffset 100 and length 50 give start 200 and end 250, which
		// is kept when the array holds at least 250 bytes.
		long start = record.Offset - baseOffset;
		return start >= 0L && record.Length >= 0L && start + record.Length <= (long)this.fontDataLength;
	}

	private uint HighestPowerOfTwo(int value)
	{
		// Starts at 2 and doubles while the double still fits, so 9 gives 8 and 7 gives 4.
		uint result = 2u;
		while ((long)((ulong)(result * 2u)) <= (long)value)
		{
			result *= 2u;
		}
		return result;
	}

	private int ScaleToThousand(int value)
	{
		// Integer arithmetic truncates toward zero, so 1536 at 2048 units per em gives 750 and
		// -410 gives -200.
		return value * 1000 / ((HeadTable)this.tables[StringTable.Get(277017)].Data).UnitsPerEm;
	}

	private Rectangle ScaleRectangle(Rectangle rectangle)
	{
		// Each field is scaled and truncated on its own, so Width is not derived from the scaled
		// edges.
		rectangle.X = this.ScaleToThousand(rectangle.X);
		rectangle.Y = this.ScaleToThousand(rectangle.Y);
		rectangle.Width = this.ScaleToThousand(rectangle.Width);
		rectangle.Height = this.ScaleToThousand(rectangle.Height);
		return rectangle;
	}
}
