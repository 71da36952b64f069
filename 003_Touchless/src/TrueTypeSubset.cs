/*
 * Variant of TrueTypeFont that reads from offset zero and requires its own set of eight tables,
 * one of which is kept as raw bytes. It builds no GlyfTable or LocaTable, so each character maps
 * to exactly one glyph with no component expansion. It writes seven tables under the same header
 * layout but with a different version value.
 */
using System.Collections.Generic;
using System.IO;

internal class TrueTypeSubset : TrueTypeFont
{

	/// <summary>
	/// A baseOffset of 0 makes each stored offset an index into fontData directly.
	/// </summary>
	public TrueTypeSubset(byte[] fontData) : base(fontData, 0L)
	{
	}

	public override ushort[] GetGlyphs(char character)
	{
		// Returns only the mapped index, or null for glyph 0, without consulting a GlyfTable,
		// because ReadTables here creates none.
		ushort glyphIndex = GetGlyphIndex(character);
		if ((int)glyphIndex != 0)
		{
			return new ushort[]
			{
				glyphIndex
			};
		}
		return null;
	}

	public override void WriteTables(Stream stream, ushort[] glyphs, SubsetContext context)
	{
		string[] tableNames = new string[]
		{
			StringTable.Get(275829),
			StringTable.Get(275826),
			StringTable.Get(275791),
			StringTable.Get(275780),
			StringTable.Get(275777),
			StringTable.Get(275806),
			StringTable.Get(275803)
		};
		int tableCount = tableNames.Length;
		byte[][] tableData = new byte[tableCount][];
		// Seven names give a first body offset of 12 + 16 * 7 = 124.
		long offset = (long)(12 + 16 * tableCount);
		int index = 0;
		// The header layout and the search fields match the base writer; only the version value
		// differs.
		this.WriteOffsetTable(stream, 1330926671u);
		for (int i = 0; i < tableNames.Length; i++)
		{
			// Entries not loaded are skipped, as in the base writer.
			if (Tables.ContainsKey(tableNames[i]))
			{
				TableRecord record = Tables[tableNames[i]];
				byte[] bytes;
				// The CmapTable is subset from the context, while every other table filters its
				// own bytes by the glyph list.
				if (record.Data is CmapTable)
				{
					bytes = ((CmapTable)record.Data).GetSubsetData(context);
				}
				else
				{
					bytes = record.Data.GetGlyphData(glyphs);
				}
				tableData[index] = bytes;
				record.Length = (long)bytes.Length;
				// The record now carries the output length, checksum and offset rather than the
				// input ones.
				record.Checksum = (long)((ulong)this.ComputeChecksum(bytes));
				record.Offset = offset;
				record.WriteTo(stream);
				offset += (long)bytes.Length;
				index++;
			}
		}
		// Bodies follow the records in the same order, matching the running offsets.
		for (int j = 0; j < tableData.Length; j++)
		{
			byte[] bytes = tableData[j];
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	protected override void ReadTables(List<TableRecord> records, BigEndianReader reader, long baseOffset)
	{
		// The order must keep prerequisites first: the HmtxTable is built from the MaxpTable and
		// HheaTable entries that appear earlier in this array.
		string[] tableNames = new string[]
		{
			StringTable.Get(275792),
			StringTable.Get(277165),
			StringTable.Get(277162),
			StringTable.Get(277159),
			StringTable.Get(277180),
			StringTable.Get(277177),
			StringTable.Get(277174),
			StringTable.Get(277171)
		};
		for (int i = 0; i < tableNames.Length; i++)
		{
			int recordIndex = this.IndexOfTable(records, tableNames[i]);
			if (recordIndex == -1)
			{
				// Any missing or out-of-range required table aborts the parse.
				throw new CacheErrorNine();
			}
			TableRecord record = records[recordIndex];
			string text = tableNames[i];
			if (!(text == StringTable.Get(275792)))
			{
				if (!(text == StringTable.Get(277165)))
				{
					if (!(text == StringTable.Get(277162)))
					{
						if (!(text == StringTable.Get(277159)))
						{
							if (!(text == StringTable.Get(277180)))
							{
								if (!(text == StringTable.Get(277177)))
								{
									if (!(text == StringTable.Get(277174)))
									{
										if (text == StringTable.Get(277171))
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
									ushort numGlyphs = ((MaxpTable)this.Tables[StringTable.Get(277159)].Data).NumGlyphs;
									ushort numberOfHMetrics = ((HheaTable)this.Tables[StringTable.Get(277162)].Data).NumberOfHMetrics;
									record.Data = new HmtxTable(numberOfHMetrics, numGlyphs);
								}
							}
							else
							{
								record.Data = new CmapTable();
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
			}
			else
			{
				// This first table is kept without interpretation as a RawFontTable.
				record.Data = new RawFontTable();
			}
			// Reads at the offset relative to baseOffset, which is always 0 here, bounded by the
			// record's length.
			record.Data.Read(reader, (int)(record.Offset - baseOffset), (int)record.Length);
			this.Tables.Add(tableNames[i], record);
		}
	}
}
