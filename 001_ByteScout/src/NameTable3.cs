/*
 * Extracts a display name from a naming table, then keeps the table only as raw bytes. Read parses
 * the record directory, and FindFamilyName walks fixed platform, encoding and language
 * combinations through GetName, FindRecord and ReadString. The records are then dropped and the
 * whole table is copied into data, which ToBytes returns unchanged for any glyph list.
 */
using System;
using System.Collections.Generic;
using System.Text;

class NameTable3 : Section
{
	private List<NameRecord4> records = new List<NameRecord4>();
	private byte[] data;
	private string familyName = "";
	public string FamilyName
	{
		get
		{
			return familyName;
		}
	}
	public override void Read(ByteScanner scanner, int offset, int length)
	{
		if (length < 0 || offset <= 0 || offset >= scanner.Length || length > (long)scanner.Length - offset)
		{
			throw new FontFormatException();
		}
		scanner.Cursor = offset;
		scanner.ReadUInt16();
		ushort count = (ushort)scanner.ReadUInt16();
		scanner.ReadUInt16();
		// Each directory entry is 12 bytes, so e.g. 10 records need 120 bytes after the cursor.
		if (count * 12L > (long)scanner.Length - scanner.Cursor)
		{
			throw new FontFormatException();
		}
		records = new List<NameRecord4>();
		for (int i = 0; i < count; i++)
		{
			records.Add(NameRecord4.Read(scanner));
		}
		// String storage is taken to start right after the last record, at the current cursor, not
		// at the skipped third header field.
		FindFamilyName(scanner, scanner.Cursor);
		records.Clear();
		records = null;
		data = new byte[length];
		// ReadString moved the cursor, so it is reset to the table start before the raw copy.
		scanner.Cursor = offset;
		scanner.ReadBytes(data);
	}
	public override byte[] ToBytes(ushort[] glyphIds)
	{
		return data;
	}
	private void FindFamilyName(ByteScanner scanner, long storageOffset)
	{
		// Fallback order is platform 3 encoding 1, then platform 3 encoding 0 (both language
		// 1033), then platform 1 encoding 0 and platform 2 encoding 2 (language 0). The first
		// non-empty name wins; otherwise familyName stays empty.
		string text = GetName(3, 1, 1033, scanner, storageOffset);
		if (text == "")
		{
			text = GetName(3, 0, 1033, scanner, storageOffset);
			if (text == "")
			{
				text = GetName(1, 0, 0, scanner, storageOffset);
				if (text == "")
				{
					text = GetName(2, 2, 0, scanner, storageOffset);
				}
			}
		}
		if (text != "")
		{
			familyName = text;
			return;
		}
		familyName = "";
	}
	private string GetName(ushort platformId, ushort encodingId, ushort languageId, ByteScanner scanner, long storageOffset)
	{
		NameRecord4 fullName = FindRecord(platformId, encodingId, languageId, 4);
		if (fullName != null)
		{
			return ReadString(fullName, scanner, storageOffset);
		}
		NameRecord4 postScriptName = FindRecord(platformId, encodingId, languageId, 6);
		if (postScriptName != null)
		{
			return ReadString(postScriptName, scanner, storageOffset);
		}
		// After name ids 4 and 6, falls back to id 1 followed directly by id 2, e.g. "Arial" and
		// "Bold" give "ArialBold".
		NameRecord4 family = FindRecord(platformId, encodingId, languageId, 1);
		if (family == null)
		{
			return "";
		}
		NameRecord4 subfamily = FindRecord(platformId, encodingId, languageId, 2);
		string text = "";
		if (subfamily != null)
		{
			text = ReadString(subfamily, scanner, storageOffset);
		}
		if (text == "")
		{
			return ReadString(family, scanner, storageOffset);
		}
		return ReadString(family, scanner, storageOffset) + text;
	}
	private string ReadString(NameRecord4 record, ByteScanner scanner, long storageOffset)
	{
		int length = record.Length;
		int offset = record.Offset;
		StringBuilder stringBuilder = new StringBuilder();
		byte[] array = new byte[length];
		scanner.Cursor = (int)(storageOffset + offset);
		scanner.ReadBytes(array);
		// Every zero byte is dropped and each other byte becomes one char, so the UTF-16 bytes 00
		// 41 00 62 read as "Ab".
		for (int num = 0; num < array.Length; num++)
		{
			if (array[num] != 0)
			{
				stringBuilder.Append((char)array[num]);
			}
		}
		return stringBuilder.ToString();
	}
	private NameRecord4 FindRecord(ushort platformId, ushort encodingId, ushort languageId, ushort nameId)
	{
		int num = 0;
		while (num < records.Count)
		{
			NameRecord4 record = records[num];
			if (record.PlatformId == platformId && record.EncodingId == encodingId && record.LanguageId == languageId && record.NameId == nameId)
			{
				return record;
			}
			num++;
		}
		return null;
	}
}
