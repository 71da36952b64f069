/*
 * Reads a font held in a byte array, builds a handler for each table in a fixed list of tags,
 * answers metric queries from those handlers, and writes a subset font back to a stream. The
 * constructor runs LoadFont, which parses the table directory and passes its entries to
 * LoadTables. LoadTables fills the shared tables dictionary in a set order, because several
 * handlers are built from values read by handlers stored before them. Metric members convert raw
 * font units to a 1000-unit em through Scale, which divides by the HeadTable's UnitsPerEm.
 * WriteFontSubset writes a directory header, then one entry for each table present, then all table
 * bodies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

internal class FontSubsetter
{
	/// <summary>
	/// dataLength is set before loading because every bounds check during loading compares against
	/// it. baseOffset is subtracted from each directory offset, so offsets measured from a larger
	/// enclosing file map into this array.
	/// </summary>
	public FontSubsetter(byte[] data, long baseOffset)
	{
		this.dataLength = data.Length;
		this.LoadFont(new ByteScanner(data), baseOffset);
	}

	public ushort CharToGlyph(char character)
	{
		// The glyph index comes from the CmapTable handler; callers below treat a result of 0 as
		// meaning the character has no glyph.
		return ((CmapTable)this.tables[ResourceStrings.Decode("", 59827)].Handler).GetGlyphIndex(character);
	}

	public int CharAdvanceWidth(char character)
	{
		ushort num = this.CharToGlyph(character);
		int result;
		// An unmapped character gets width 0, not the width stored for glyph 0.
		if (num == 0)
		{
			result = 0;
		}
		else
		{
			// The raw advance is rescaled; for example, 1229 units with UnitsPerEm 2048 gives 1229
			// * 1000 / 2048 = 600.
			result = this.Scale(((HorizontalMetricsTable)this.tables[ResourceStrings.Decode(";", 60492)].Handler).GetAdvanceWidth(num));
		}
		return result;
	}

	/// <summary>
	/// Takes a glyph index directly and skips the character lookup, so glyph 0 returns its own
	/// stored width, scaled.
	/// </summary>
	public int GlyphAdvanceWidth(int glyph)
	{
		return this.Scale(((HorizontalMetricsTable)this.tables[ResourceStrings.Decode("7", 59570)].Handler).GetAdvanceWidth(glyph));
	}

	public virtual ushort[] GetGlyphComponents(char character)
	{
		ushort num = this.CharToGlyph(character);
		ushort[] result;
		if (num == 0)
		{
			result = null;
		}
		else
		{
			result = ((GlyfTable)this.tables[ResourceStrings.Decode("<", 59320)].Handler).GetComponentGlyphs(num);
		}
		return result;
	}

	public virtual void WriteFontSubset(Stream output, ushort[] glyphs, FontFile fontFile)
	{
		// The order of this list sets the order of both the directory entries and the table bodies
		// in the output.
		string[] tags = new string[]
		{
			ResourceStrings.Decode("5", 60270),
			ResourceStrings.Decode("6", 58899),
			ResourceStrings.Decode("4", 63158),
			ResourceStrings.Decode("5", 60939),
			ResourceStrings.Decode("5", 62226),
			ResourceStrings.Decode(" ", 58241),
			ResourceStrings.Decode("7", 59982),
			ResourceStrings.Decode(":", 59068),
			ResourceStrings.Decode("9", 63270)
		};
		int num = tags.Length;
		Stream stream = output;
		int version = 65536;
		this.WriteOffsetTable(stream, (uint)version);
		// Bodies start after the 12-byte header and one 16-byte entry per listed tag; with nine
		// tags that is 12 + 144 = 156.
		long offset = 12 + 16 * num;
		// Bodies are buffered so that each directory entry, which needs its final length, checksum
		// and offset, can be written before any body.
		byte[][] array = new byte[num][];
		int num2 = 0;
		for (int num3 = 0; num3 < tags.Length; num3++)
		{
			if (this.tables.ContainsKey(tags[num3]))
			{
				FontTableEntry entry = this.tables[tags[num3]];
				byte[] array2;
				// The CmapTable is rebuilt from the FontFile, while every other handler serializes
				// only the requested glyphs.
				if (entry.Handler is CmapTable)
				{
					array2 = ((CmapTable)entry.Handler).BuildTable(fontFile);
				}
				else
				{
					array2 = entry.Handler.ToBytes(glyphs);
				}
				array[num2] = array2;
				entry.Length = array2.Length;
				entry.Checksum = this.ComputeChecksum(array2);
				entry.Offset = offset;
				entry.WriteTo(output);
				// Each body follows the previous one directly, so the offset advances by the exact
				// byte length.
				offset += array2.Length;
				num2++;
			}
		}
		for (int num4 = 0; num4 < array.Length; num4++)
		{
			byte[] array3 = array[num4];
			stream.Write(array3, 0, array3.Length);
		}
	}

	/// <summary>
	/// Reads data.Length / 4 words and adds them into a uint; with 10 bytes, two words are summed
	/// and the last two bytes are not read.
	/// </summary>
	protected uint ComputeChecksum(byte[] data)
	{
		ByteScanner scanner = new ByteScanner(data);
		int num = data.Length / 4;
		uint num2 = 0u;
		for (int num3 = 0; num3 < num; num3++)
		{
			num2 += (uint)scanner.ReadUInt32();
		}
		return num2;
	}

	protected virtual void LoadTables(List<FontTableEntry> entries, ByteScanner scanner, long baseOffset)
	{
		// Later handlers read values from tables stored on earlier iterations. HeadTable and
		// FontHeader must come before OffsetTable2, OffsetTable2 before GlyfTable, and HheaTable
		// before HorizontalMetricsTable.
		string[] tags = new string[]
		{
			ResourceStrings.Decode("'", 63400),
			ResourceStrings.Decode(")", 61178),
			ResourceStrings.Decode("%", 63524),
			ResourceStrings.Decode("4 ", 59553),
			ResourceStrings.Decode(".", 61093),
			ResourceStrings.Decode(")", 60123),
			ResourceStrings.Decode(".+", 59002),
			ResourceStrings.Decode(",", 61635),
			ResourceStrings.Decode("3&", 62225)
		};
		for (int num = 0; num < tags.Length; num++)
		{
			int num2 = this.IndexOfTable(entries, tags[num]);
			if (num2 == -1)
			{
				// Every listed tag is required; a font missing any one of them fails to load.
				throw new FontFormatException();
			}
			FontTableEntry entry = entries[num2];
			string tag = tags[num];
			if (tag == ResourceStrings.Decode("'", 63400))
			{
				entry.Handler = new HeadTable();
			}
			else if (tag == ResourceStrings.Decode(")", 61178))
			{
				entry.Handler = new HheaTable();
			}
			else if (tag == ResourceStrings.Decode("%", 63524))
			{
				entry.Handler = new FontHeader();
			}
			else if (tag == ResourceStrings.Decode("4 ", 59553))
			{
				short indexToLocFormat = ((HeadTable)this.tables[ResourceStrings.Decode("'", 63400)].Handler).IndexToLocFormat;
				ushort version = ((FontHeader)this.tables[ResourceStrings.Decode("%", 63524)].Handler).Version;
				entry.Handler = new OffsetTable2(indexToLocFormat, version);
			}
			else if (tag == ResourceStrings.Decode(".", 61093))
			{
				entry.Handler = new CmapTable();
			}
			else if (tag == ResourceStrings.Decode(")", 60123))
			{
				entry.Handler = new GlyfTable(((OffsetTable2)this.tables[ResourceStrings.Decode("4 ", 59553)].Handler).Offsets);
			}
			else if (tag == ResourceStrings.Decode(".+", 59002))
			{
				ushort version = ((FontHeader)this.tables[ResourceStrings.Decode("%", 63524)].Handler).Version;
				ushort numberOfHMetrics = ((HheaTable)this.tables[ResourceStrings.Decode(")", 61178)].Handler).NumberOfHMetrics;
				entry.Handler = new HorizontalMetricsTable(numberOfHMetrics, version);
			}
			else if (tag == ResourceStrings.Decode(",", 61635))
			{
				entry.Handler = new NameTable3();
			}
			else if (tag == ResourceStrings.Decode("3&", 62225))
			{
				entry.Handler = new BoundingTable();
			}
			// Converts the offset to an array position; for example, offset 5000 with baseOffset
			// 4000 reads from position 1000, and the table must end within dataLength.
			long tableOffset = entry.Offset - baseOffset;
			if (tableOffset < 0L || entry.Length < 0L || tableOffset + entry.Length > dataLength)
			{
				throw new FontFormatException();
			}
			entry.Handler.Read(scanner, (int)tableOffset, (int)entry.Length);
			// A zero UnitsPerEm is rejected here because Scale divides by it.
			if (entry.Handler is HeadTable && ((HeadTable)entry.Handler).UnitsPerEm == 0)
			{
				throw new FontFormatException();
			}
			// An entry is stored only after its read succeeds, so later iterations only see tables
			// that were fully read.
			this.tables.Add(tags[num], entry);
		}
	}

	/// <summary>
	/// A linear search returns the first entry with a matching Tag, so a tag repeated in the
	/// directory resolves to its earliest entry; it returns -1 when the tag is absent.
	/// </summary>
	protected int IndexOfTable(List<FontTableEntry> entries, string tag)
	{
		for (int num = 0; num < entries.Count; num++)
		{
			bool flag = entries[num].Tag == tag;
			if (flag)
			{
				return num;
			}
		}
		return -1;
	}

	/// <summary>
	/// Writes the 12-byte directory header. For 9 tables, HighestPowerOfTwo returns 8, which gives
	/// searchRange 128, entrySelector 3 and rangeShift 144 - 128 = 16.
	/// </summary>
	protected void WriteOffsetTable(Stream output, uint version)
	{
		output.Write(ByteConverter.ToUInt32Bytes(version), 0, 4);
		int count = this.tables.Count;
		output.Write(ByteConverter.ToUInt16Bytes((ushort)count), 0, 2);
		uint power = this.HighestPowerOfTwo(count);
		uint searchRange = power * 16u;
		output.Write(ByteConverter.ToUInt16Bytes((ushort)searchRange), 0, 2);
		int entrySelector = (int)Math.Log(power, 2.0);
		output.Write(ByteConverter.ToUInt16Bytes((ushort)entrySelector), 0, 2);
		int rangeShift = (int)(count * 16 - searchRange);
		output.Write(ByteConverter.ToUInt16Bytes((ushort)rangeShift), 0, 2);
	}

	public int MinX
	{
		get
		{
			// Returns the X of the BoundingTable's MaxBounds, narrowed to 16 bits and
			// sign-extended, without the scaling the other metrics apply.
			return (short)((BoundingTable)this.tables[ResourceStrings.Decode(").", 60843)].Handler).MaxBounds.X;
		}
	}

	public int Ascender
	{
		get
		{
			return this.Scale(((HheaTable)this.tables[ResourceStrings.Decode(",", 61310)].Handler).Ascender);
		}
	}

	public int Descender
	{
		get
		{
			return this.Scale(((HheaTable)this.tables[ResourceStrings.Decode("4", 58057)].Handler).Descender);
		}
	}

	public int DefaultAdvance
	{
		get
		{
			// This is glyph 0's advance width, scaled.
			return this.Scale(((HorizontalMetricsTable)this.tables[ResourceStrings.Decode("7", 62563)].Handler).GetAdvanceWidth(0));
		}
	}

	public string FamilyName
	{
		get
		{
			return ((NameTable3)this.tables[ResourceStrings.Decode("7", 63170)].Handler).FamilyName;
		}
	}

	public bool IsBold
	{
		get
		{
			return ((HeadTable)this.tables[ResourceStrings.Decode("&+", 60341)].Handler).IsBold;
		}
	}

	public Rectangle Bounds
	{
		get
		{
			return this.ScaleRectangle(((HeadTable)this.tables[ResourceStrings.Decode("4", 63032)].Handler).GetBounds());
		}
	}

	protected Dictionary<string, FontTableEntry> Tables
	{
		get
		{
			return this.tables;
		}
	}

	private void LoadFont(ByteScanner scanner, long baseOffset)
	{
		// Parsing always starts at position 0, and at least 12 bytes are needed for a directory
		// header.
		scanner.Cursor = 0;
		if (this.dataLength < 12)
		{
			throw new FontFormatException();
		}
		uint num = (uint)scanner.ReadUInt32();
		long num5 = 0L;
		// When the first word equals this constant, a 16-byte header comes first. Its fourth field
		// gives the directory's position, and the cursor skips the 4-byte version there so the
		// next read is the table count.
		if (num == 1953784678u)
		{
			if (this.dataLength < 16)
			{
				throw new FontFormatException();
			}
			scanner.ReadUInt16();
			scanner.ReadUInt16();
			scanner.ReadUInt32();
			uint num3 = (uint)scanner.ReadUInt32();
			if (num3 + 12L > dataLength)
			{
				throw new FontFormatException();
			}
			num5 = num3;
			scanner.Cursor = (int)num3 + 4;
		}
		ushort num2 = (ushort)scanner.ReadUInt16();
		// The whole directory must fit in the data; for 9 tables at position 0 this needs 12 + 144
		// = 156 bytes.
		if (num5 + 12L + 16L * num2 > dataLength)
		{
			throw new FontFormatException();
		}
		// The three search fields are read and discarded, since tables are found with IndexOfTable
		// instead.
		scanner.ReadUInt16();
		scanner.ReadUInt16();
		scanner.ReadUInt16();
		List<FontTableEntry> list = new List<FontTableEntry>();
		for (int num4 = 0; num4 < num2; num4++)
		{
			FontTableEntry entry = new FontTableEntry();
			entry.ReadFrom(scanner);
			list.Add(entry);
		}
		this.LoadTables(list, scanner, baseOffset);
	}

	/// <summary>
	/// Starts at 2 and doubles while the next power does not exceed count: count 9 gives 8, count
	/// 20 gives 16, and any count below 4 gives 2.
	/// </summary>
	private uint HighestPowerOfTwo(int count)
	{
		uint num = 2u;
		while (num * 2u <= (ulong)((long)count))
		{
			num *= 2u;
		}
		return num;
	}

	private int Scale(int value)
	{
		// Integer division truncates toward zero, so negative values such as a descender round
		// toward zero: -410 with UnitsPerEm 2048 gives -200.
		return value * 1000 / ((HeadTable)this.tables[ResourceStrings.Decode("4 ", 57490)].Handler).UnitsPerEm;
	}

	/// <summary>
	/// Each field is scaled on its own, so Width is not derived from the scaled edges.
	/// </summary>
	private Rectangle ScaleRectangle(Rectangle rectangle)
	{
		int num = this.Scale(rectangle.X);
		int num2 = this.Scale(rectangle.Y);
		rectangle.Width = this.Scale(rectangle.Width);
		rectangle.Height = this.Scale(rectangle.Height);
		rectangle.X = num;
		rectangle.Y = num2;
		return rectangle;
	}

	/// <summary>
	/// Keyed by tag, filled only by LoadTables and read by every query; looking up a tag that was
	/// never stored throws KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<string, FontTableEntry> tables = new Dictionary<string, FontTableEntry>();

	private readonly int dataLength;
}
