using System.Collections.Generic;

/// <summary>
/// The cmap table of a TrueType font: its encoding records, each with the subtable that maps
/// character codes to glyph indexes.
/// </summary>
internal class CmapTable : FontTable
{
	private readonly List<CmapEncodingRecord> records = new List<CmapEncodingRecord>();

	private byte[] data;

	/// <summary>
	/// Reads the version, the record count and every record with its subtable. An offset or
	/// length outside the font throws CacheErrorNine.
	/// </summary>
	public override void Read(BigEndianReader reader, int offset, int length)
	{
		if (length < 0 || offset <= 0 || offset >= reader.Length || length > reader.Length - offset)
		{
			throw new CacheErrorNine();
		}
		reader.Position = offset;
		this.data = new byte[length];
		reader.ReadBytes(this.data);
		reader.Position = offset;
		reader.ReadInt16();
		ushort count = (ushort)reader.ReadInt16();
		for (int i = 0; i < count; i++)
		{
			CmapEncodingRecord record = new CmapEncodingRecord();
			record.ReadSubtable(reader, offset);
			this.records.Add(record);
		}
	}

	/// <summary>
	/// The table as read; a subset font keeps the whole character map.
	/// </summary>
	public override byte[] GetGlyphData(ushort[] glyphIds)
	{
		return this.data;
	}

	/// <summary>
	/// The glyph of a character through the Windows Unicode map (3, 1), else a Unicode map
	/// (platform 0), else the Windows symbol map (3, 0), else the first map; 0 (the missing glyph)
	/// when there is none.
	/// </summary>
	public ushort GetGlyphIndex(char character)
	{
		CmapEncodingRecord record = this.Find(3, 1) ?? this.FindPlatform(0) ?? this.Find(3, 0);
		if (record == null && this.records.Count > 0)
		{
			record = this.records[0];
		}
		if (record == null)
		{
			return 0;
		}
		ushort glyph = record.GetGlyphIndex(character);
		// Symbol fonts often map their codes into the private area F000..F0FF.
		if (glyph == 0 && record.PlatformId == 3 && record.EncodingId == 0 && character < 0x100)
		{
			glyph = record.GetGlyphIndex((ushort)(0xF000 + character));
		}
		return glyph;
	}

	private CmapEncodingRecord Find(ushort platformId, ushort encodingId)
	{
		foreach (CmapEncodingRecord record in this.records)
		{
			if (record.PlatformId == platformId && record.EncodingId == encodingId)
			{
				return record;
			}
		}
		return null;
	}

	private CmapEncodingRecord FindPlatform(ushort platformId)
	{
		foreach (CmapEncodingRecord record in this.records)
		{
			if (record.PlatformId == platformId)
			{
				return record;
			}
		}
		return null;
	}
}
